/*
 * Shows one conversation. OnCreate reads the intent's "MessageHolder" string list and puts its
 * fifth entry in the heading. It then starts GetMessages, which awaits the helper's messages for
 * that same list. GetMessages adds one text row per message, or a single noMessages row when none
 * come back.
 */
using System.Collections.Generic;
using AndroidPD.PhotoDatingServiceCloud;
using Android.App;
using Android.OS;
using Android.Widget;

namespace AndroidPD
{
    [Activity(Label = "Chat", Icon = "@drawable/icon")]
    public class Chat : Activity
    {
        private Helper helper = new Helper();
        private TextView UserNameText;
        private LinearLayout MessageLayout;
        private List<string> MessageHolder;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.Chat);

            UserNameText = FindViewById<TextView>(Resource.Id.UserNameText);
            MessageLayout = FindViewById<LinearLayout>(Resource.Id.mainView);

            // vanID, contactID, vanUserName, naarID, naarUserName
            MessageHolder = new List<string>(Intent.Extras.GetStringArrayList("MessageHolder"));
            // Index 4 needs at least five entries, so a shorter list throws here before anything
            // loads.
            UserNameText.Text = MessageHolder[4];

            GetMessages();
        }

        private async void GetMessages()
        {
            Message[] messages = await helper.GetMessageList(MessageHolder);

            if (messages.Length == 0)
            {
                TextView empty = new TextView(this);
                empty.SetText(Resource.String.noMessages);
                MessageLayout.AddView(empty);
                return;
            }

            foreach (Message message in messages)
            {
                TextView row = new TextView(this);
                // The sender name is entry 2 when the message's VanID equals entry 0, and entry 4
                // otherwise. With the list [a, c, Ann, b, Bob], a message from a reads "Ann: hi"
                // and any other reads "Bob: hi".
                row.Text = (message.VanID == MessageHolder[0] ? MessageHolder[2] : MessageHolder[4]) + ": " + message.Tekst;
                MessageLayout.AddView(row);
            }
        }
    }
}
