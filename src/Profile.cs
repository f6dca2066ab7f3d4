/*
 * Shows one member's profile to the current user and lets them chat, mark the member as a
 * favourite, view extra photos, read the member's text or, for the admin account, delete the
 * member. OnCreate first runs OnNewIntent on the launching intent, which fills OtherPersonID when
 * a notification's customParam names a user; otherwise the two GUIDs come from the I_Ds extra.
 * Either way GetProfile then loads both Persoon records through Helper, fills the views and
 * enables or disables buttons. The click handlers read SelectedPersoon and ThisPersoon as
 * GetProfile left them. Back navigation returns to MatchList only when the screen was opened from
 * a notification.
 */
using System.Collections.Generic ;
using AndroidPD.PhotoDatingServiceCloud;
using Android.Content ;
using Android.Support.V4.Widget ;
using Android.OS ;
using Android.Views;
using Android.Widget ;
using Android.App;
using Android.Graphics;
using System;


namespace AndroidPD
{
    [Activity(Label = "Profile", Icon = "@drawable/icon")]
    public class Profile : Activity
    {
        /// <summary>
        /// GUID of the signed-in user: the parsed value of the stored "ID" or the first I_Ds entry.
        /// </summary>
        private Guid IDThis;
        /// <summary>
        /// GUID of the member being viewed, from the notification lookup or the second I_Ds entry.
        /// </summary>
        private Guid IDSelected;
        private bool isFromNotification = false ;
        /// <summary>
        /// Static, so it is shared by every Profile instance and keeps entries added by earlier
        /// back presses.
        /// </summary>
        static readonly List<string> IDs = new List<string>();
        private Helper helper = new Helper();
        public AlertDialog alertDialog ;
        /// <summary>
        /// Member ID returned by the service lookup; an empty string tells OnCreate to fall back to
        /// the I_Ds extra.
        /// </summary>
        private string OtherPersonID = "" ;

        private Persoon SelectedPersoon;
        private Persoon ThisPersoon;
        private Service1 client;
        private ImageView Image;
        private TextView UserNameText;
        private TextView AfstandText;
        private TextView LeeftijdText;
        private TextView GeaardheidText;
        private Button InfoButton;
        private Button ChatButton;
        private Button HeartButton;
        private Button PhotosButton;
        private Button DeleteButton;
        private TextView InfoText;
        /// <summary>
        /// Set the first time InfoClick shows the text, so the credit is taken once per activity
        /// instance.
        /// </summary>
        private bool IsInfoOpened;
        private ContentLoadingProgressBar ProgressBar;

        public override void OnBackPressed()
        {
            // Only after a notification launch is MatchList started, with the current user's ID,
            // before this activity closes.
            if(isFromNotification)
            {
                // Go to Matchfragment
                IDs.Add( IDThis.ToString());

                Intent intent = new Intent(this, Java.Lang.Class.FromType(typeof(MatchList)));
                intent.PutStringArrayListExtra("I_Ds", IDs);
                StartActivity(intent);
            }
            base.OnBackPressed();
            Finish();
        }

        public Profile()
        {
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);

            // Bundle has extras data that pass in puServiceIntent.PutExtra(key, value)
            string key = Intent.Extras.GetString("customParam" , "" );

            if(!string.IsNullOrEmpty( key ))
            {
                isFromNotification = true;
     
                // Read customParam
                string userName = "";

                string[] keySplit = { "match:" , "from:" };

                // For example customParam "match: user1" splits into an empty first piece and "
                // user1", and Trim gives "user1"; text with neither marker yields one piece and
                // leaves userName empty.
                string[] names = key.Split( keySplit , StringSplitOptions.None );
                if( names.Length > 1)
                {
                    userName = names[1].Trim();
                }

                // Search profile fot this user
                if( userName != "" )
                {
                    client = new Service1();

                    // Resolves the user name to the member ID as a string; OnCreate parses it into
                    // IDSelected.
                    OtherPersonID = client.GetIDByUserNameExtern( userName, "YOUR_SERVICE_KEY");
                }
            }
            else
            {
                // Else set customparam to empty.
                OtherPersonID  = "";
            }
        }
 
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.Profile);

            // Called by hand because Android does not call OnNewIntent for the intent that creates
            // the activity; it must run before the OtherPersonID check below.
            OnNewIntent(Intent);

            // Create your application here
            SelectedPersoon = new Persoon();
            ThisPersoon = new Persoon();
            helper = new Helper();
            client = new Service1();
            Image = FindViewById<ImageView>(Resource.Id.imagePerson);
            UserNameText = FindViewById<TextView>(Resource.Id.UserNametextView);
            AfstandText = FindViewById<TextView>(Resource.Id.AfstandtextView);
            LeeftijdText = FindViewById<TextView>(Resource.Id.LeeftijdtextView);
            GeaardheidText = FindViewById<TextView>(Resource.Id.Geaardheidtext);

            InfoButton = FindViewById<Button>(Resource.Id.profiel);
            ChatButton = FindViewById<Button>(Resource.Id.chat);
            HeartButton = FindViewById<Button>(Resource.Id.like);
            PhotosButton = FindViewById<Button>(Resource.Id.photos);
            DeleteButton = FindViewById<Button>(Resource.Id.delete);

            InfoText = FindViewById<TextView>(Resource.Id.InfoText);
            IsInfoOpened = false;

            ProgressBar = FindViewById<ContentLoadingProgressBar>(Resource.Id.progressBarProfile);

            // Current user's ID, saved earlier through Helper under the key "ID".
            string actieveID = helper.GetStringFromKey("ID");

            if(OtherPersonID != "" && !string.IsNullOrEmpty( actieveID ))
            {
                // The TryParse results are not checked here, so an unparsable value leaves the
                // GUID as Guid.Empty and GetProfile runs with it.
                Guid.TryParse( actieveID , out IDThis );
                Guid.TryParse( OtherPersonID , out IDSelected);

                GetProfile();
            }
            else
            {                

                // Expected order: index 0 is the current user and index 1 the member to show;
                // further entries are ignored.
                IList<string> _IDs = Intent.Extras.GetStringArrayList("I_Ds");
                if (_IDs == null)
                { _IDs = new string[0]; }

                if (_IDs == null || _IDs.Count < 2)
                {
                    Toast.MakeText(this, "Error finding new member",
                                ToastLength.Long).Show();
                    // Returning here leaves the click handlers below unattached.
                    return;
                }

                bool isSuccess = Guid.TryParse(_IDs[0], out IDThis);
                // The second parse runs only when the first succeeded, because && short-circuits.
                bool isSuccess2 = isSuccess && Guid.TryParse(_IDs[1], out IDSelected);

                if (isSuccess && isSuccess2)
                {             
                    GetProfile();
                }
                else
                {
                    Toast.MakeText(this, "Member is no longer active.",
                        ToastLength.Short).Show();
                }            

            }

            PhotosButton.Click += delegate { ShowPhotos(); };

            HeartButton.Click += delegate { FavorietClick(); };

            DeleteButton.Click += delegate { DeleteClick();};

            ChatButton.Click += delegate { // Accessing the chatbutton

                // Compares for equality, so only API level 21 is turned away; all other versions
                // fall through.
                if (Build.VERSION.SdkInt == BuildVersionCodes.Lollipop)
                {
                    Toast.MakeText(this, "Please upgrade to higher version of Android to chat.",
                     ToastLength.Long).Show();
                    return;
                }

                List<string> MessageHolder = new List<string>();

                // The service returns the contact ID as a string; Guid.Empty means the two users
                // have no contact yet.
                Guid ContactId = new Guid(client.GetContactID(ThisPersoon.Id, SelectedPersoon.Id , "YOUR_SERVICE_KEY"));

                if(ContactId == Guid.Empty)
                {
                    // Chat reads MessageHolder by position: own ID, contact ID, own user name,
                    // other ID, other user name.
                    MessageHolder.Add(ThisPersoon.Id);
                    MessageHolder.Add(ContactId.ToString());
                    MessageHolder.Add(ThisPersoon.UserName);
                    MessageHolder.Add(SelectedPersoon.Id);
                    MessageHolder.Add(SelectedPersoon.UserName);
                }
                else
                {
                    // Haal de contacts
                    Contact[] contacts = helper.GetChatList(ThisPersoon.Id , ThisPersoon.UserName);

                    // Find contact
                    foreach (Contact item in contacts)
                    {
                        // Picks the chat list entry for this contact; if none matches,
                        // MessageHolder stays empty and Chat still starts.
                        if (item.Index == ContactId.ToString())
                        {
                            // Orders the entry so the current user comes first, whichever side
                            // (VanID or NaarID) they hold.
                            if (ThisPersoon.Id == item.VanID)
                            {
                                MessageHolder.Add(item.VanID);
                                MessageHolder.Add(ContactId.ToString());
                                MessageHolder.Add(item.UserNameVan);
                                MessageHolder.Add(item.NaarID);
                                MessageHolder.Add(item.UserNameOther);
                            }
                            else
                            {
                                MessageHolder.Add(item.NaarID);
                                MessageHolder.Add(ContactId.ToString());
                                MessageHolder.Add(item.UserNameNaar);
                                MessageHolder.Add(item.VanID);
                                MessageHolder.Add(item.UserNameVan);
                            }
                        }
                    }
                }

                var intent = new Intent(this, typeof(Chat));
                intent.PutStringArrayListExtra("MessageHolder", MessageHolder);

                StartActivity(intent);
            };

            InfoButton.Click += delegate { InfoClick(); };

        }

        private void ShowPhotos()
        {
            // Local list that hides the static IDs field, so Photos receives only the viewed
            // member's ID.
            List<string> IDs = new List<string>();
            IDs.Add(SelectedPersoon.Id);
            var intent = new Intent(this, typeof(Photos));
            intent.PutStringArrayListExtra("I_Ds", IDs);
            StartActivity(intent);
        }

        private void FavorietClick()
        {
            // Not awaited, so the toast below appears before the service call finishes, whatever
            // its outcome.
            client.SetFavorietAsync(ThisPersoon.Id , SelectedPersoon.Id , "YOUR_SERVICE_KEY" );
            Toast.MakeText(this, Resource.String.add_favoriet,
            ToastLength.Long).Show();
        }

        

        private void DeleteClick()
        {
            // Refuses when the viewed member is the account named AdminUser01.
            if( SelectedPersoon.UserName == "AdminUser01")
            {
                Toast.MakeText(this, "Hey, niet jezelf verwijderen!",
                        ToastLength.Long).Show();
                return ;
            }

            AlertDialog.Builder alert = new AlertDialog.Builder(this);
            alertDialog = alert.Create ();

            alertDialog.SetTitle ("DELETE USER");
            alertDialog.SetIcon(17301533);
            alertDialog.SetMessage("Delete this user????");
            alertDialog.SetCancelable (true);

            // YES calls DeleteUser and shows the toast right after; No only cancels the dialog.
            alertDialog.SetButton ("YES", (s, ev) => {
                client.DeleteUser("YOUR_SERVICE_KEY" , SelectedPersoon.Id , SelectedPersoon.UserName);
                Toast.MakeText(this, "This account is deleted",
                        ToastLength.Long).Show();
            });
	    
            alertDialog.SetButton2("No", (s, ev) => {
                alertDialog.Cancel();
            });

            alertDialog.Show ();
        }

        private async void GetProfile()
        {
            // Loads the viewed member in the context of the current user; an empty UserName is
            // taken to mean the member is gone, so the action buttons are disabled and the rest is
            // skipped.
            SelectedPersoon = helper.GetPersoonByIDProfile(IDSelected , IDThis );

            if (string.IsNullOrEmpty(SelectedPersoon.UserName))
            {
                Toast.MakeText(this, "Member is no longer active.", ToastLength.Long).Show();

                RunOnUiThread(() => ProgressBar.Hide());

                ChatButton.Enabled = false;
                HeartButton.Enabled = false;
                InfoButton.Enabled = false;
                PhotosButton.Enabled = false;
                return;
            }
            if (SelectedPersoon.UserName == string.Empty)
                return;

            // Loaded after the viewed member because its IsMiles, Credits and user name drive the
            // distance unit, InfoClick and the delete button.
            ThisPersoon = helper.GetPersoonByID(IDThis);

            // The delete button is shown and enabled only when the current user is AdminUser01.
            if( ThisPersoon.UserName.Trim() == "AdminUser01" )
            {
                DeleteButton.Visibility = Android.Views.ViewStates.Visible ;
                DeleteButton.Enabled = true ;
            }

            SelectedPersoon.IsMiles = ThisPersoon.IsMiles;

            if(ThisPersoon.IsMiles)
            {
                // Dividing by 1.609344 turns kilometres into miles; for example 16 gives 9.94,
                // which Convert.ToInt16 rounds to 10.
                SelectedPersoon.Afstand = Convert.ToInt16( SelectedPersoon.Afstand / 1.609344);
            }

            SelectedPersoon.UserName = SelectedPersoon.UserName.Trim();
            UserNameText.Text = SelectedPersoon.UserName;
            
            string strMiles = string.Empty ;
            if(  ThisPersoon.IsMiles )
            {
                strMiles = " mi";
            }
            else
            {
                strMiles = " km";
            }
            AfstandText.Text = helper.GetAfstandString(SelectedPersoon.Afstand.ToString()) + strMiles;

            LeeftijdText.Text = helper.GetYear(SelectedPersoon.GeboorteDatum);

            // A value of "OO" is shown as no extra text, and "transgender" is shortened to
            // "transg." before being put in brackets.
            if (SelectedPersoon.Stad == "OO")
                SelectedPersoon.Stad = "";

            string Stad = SelectedPersoon.Stad.ToLower() ;

            if (Stad == "transgender")
                Stad = "transg.";

            string shortCity = "";

            if (Stad != "")
            {
                shortCity = "(" + Stad + ")";
            }

            // Checked in turn without else, so a later flag overwrites an earlier one: Other beats
            // Man, Man beats Vrouw; if none is set, the text keeps its layout value.
            if (SelectedPersoon.Vrouw)
            {
                GeaardheidText.Text = "woman " + shortCity;
            }
            if (SelectedPersoon.Man)
            {
                GeaardheidText.Text = "man " + shortCity;
            }
            if (SelectedPersoon.Other)
            {
                GeaardheidText.Text = "other " + shortCity;
            }

            // Without extra photos the Photos button is disabled and greyed out.
            if (!SelectedPersoon.ExtraFotos)
            {
                PhotosButton.Enabled = false;
                PhotosButton.SetTextColor(Color.LightGray);
            }

            RunOnUiThread(() => ProgressBar.Show());

            // The progress bar is shown only while the photo is fetched; Image is set once the
            // await completes.
            Image.SetImageBitmap(await helper.GetBitmapPhoto(SelectedPersoon.Id));

            RunOnUiThread(() => ProgressBar.Hide());
        }

        private void InfoClick()
        {
            // At least 2 credits are required, even though reading the text costs 1.
            if (ThisPersoon.Credits <= 1)
            {
                Toast.MakeText(this, Resource.String.NotEnoughCredits,
                ToastLength.Long).Show();
                return;
            }

            // Toggles the text; hiding and reopening it later costs nothing once IsInfoOpened is
            // set.
            if (InfoText.Visibility == ViewStates.Visible)
            {
                InfoText.Visibility = ViewStates.Invisible;
            }
            else
            {
                InfoText.Visibility = ViewStates.Visible;
                InfoText.SetText( SelectedPersoon.Omschrijving , TextView.BufferType.Spannable);


                if(!IsInfoOpened)
                {
                    // Open text.
                    IsInfoOpened = true;
                    // Charges one credit; the toast then shows whatever Credits holds after
                    // Helper's update.
                    helper.AddCredits( ThisPersoon, -1 );

                    Toast.MakeText(this, "Credits left = " + ThisPersoon.Credits.ToString() ,
                    ToastLength.Short).Show();
                }

            }
        }
    }
}
