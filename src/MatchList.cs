/*
 * Lists a member's matches as tappable names. OnCreate takes the last entry of the intent's "I_Ds"
 * list as this member's ID. GetMatches looks that member up, awaits the helper's matches
 * (arguments 0 and 50) and adds one row per match. Tapping a row opens Profile with a fresh list
 * holding this member's ID, then the match's ID.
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
    [Activity(Label = "Matches", Icon = "@drawable/icon")]
    public class MatchList : Activity
    {
        private Helper helper = new Helper();
        private LinearLayout MatchLayout;
        private string IDThis;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.MatchList);

            MatchLayout = FindViewById<LinearLayout>(Resource.Id.LinMain);

            // The logged-in member's ID is the last entry.
            IList<string> _IDs = Intent.Extras.GetStringArrayList("I_Ds");
            // The last entry wins: [x, y] gives y, and an empty list throws.
            IDThis = _IDs[_IDs.Count - 1];

            GetMatches();
        }

        private async void GetMatches()
        {
            Persoon ThisPersoon = helper.GetPersoonByID(new Guid(IDThis));
            Persoon[] matches = await helper.GetMatches(ThisPersoon, 0, 50);

            foreach (Persoon match in matches)
            {
                TextView row = new TextView(this);
                row.Text = match.UserName;
                // Each foreach pass has its own match variable, so every row's handler keeps the
                // match it was built for.
                row.Click += delegate
                {
                    List<string> IDs = new List<string>();
                    IDs.Add(IDThis);
                    IDs.Add(match.Id);

                    var intent = new Intent(this, typeof(Profile));
                    intent.PutStringArrayListExtra("I_Ds", IDs);
                    StartActivity(intent);
                };
                MatchLayout.AddView(row);
            }
        }
    }
}
