/*
 * Registers a new member from a user name and PIN. On Save it checks the input, asks the web
 * service to add the person and reads the reply as a GUID, where the empty GUID means the name is
 * taken. On success it stores the ID under "ID", appends it to the incoming "I_Ds" list and opens
 * MatchList, which takes that last entry as the logged-in member.
 */
using System;
using System.Collections.Generic;
using AndroidPD.PhotoDatingServiceCloud;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;

namespace AndroidPD
{
    [Activity(Label = "My profile", Icon = "@drawable/icon")]
    public class MyProfile : Activity
    {
        private Helper helper = new Helper();
        private EditText UserNameText;
        private EditText PinText;
        private Button SaveButton;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.MyProfile);

            UserNameText = FindViewById<EditText>(Resource.Id.txtMyUserName);
            PinText = FindViewById<EditText>(Resource.Id.txtMyPinCode);
            SaveButton = FindViewById<Button>(Resource.Id.btnSave);

            SaveButton.Click += delegate { SaveClick(); };
        }

        private void SaveClick()
        {
            // The PIN is checked before the name, so when both are bad only the PIN message shows.
            // "123" fails and "1234" passes, because Length counts characters of any kind.
            if (PinText.Text.Length < 4)
            {
                Toast.MakeText(this, Resource.String.minpin, ToastLength.Long).Show();
                PinText.RequestFocus();
                return;
            }
            else if (UserNameText.Text == "")
            {
                Toast.MakeText(this, Resource.String.enterusername, ToastLength.Long).Show();
                UserNameText.RequestFocus();
                return;
            }

            Service1 client = new Service1();
            // new Guid throws if the reply is not in GUID format, so the check below only handles
            // a well-formed empty GUID.
            Guid ID = new Guid(client.AddPersoon(UserNameText.Text, PinText.Text));
            if (ID == Guid.Empty)
            {
                Toast.MakeText(this, "This user name is taken, choose another please.", ToastLength.Long).Show();
                return;
            }
            helper.SaveKey("ID", ID.ToString());

            // Go to the matches, as after a login.
            List<string> IDs = new List<string>(Intent.Extras.GetStringArrayList("I_Ds"));
            // Appending keeps any earlier entries, and MatchList's last-entry rule then picks this
            // new ID.
            IDs.Add(ID.ToString());

            Intent myIntent = new Intent(this, typeof(MatchList));
            myIntent.PutStringArrayListExtra("I_Ds", IDs);
            StartActivity(myIntent);
        }
    }
}
