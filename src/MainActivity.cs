/*
 * Start screen that logs a user in and opens the match list, or forwards to chat or profile
 * screens. A stored ID from Helper preferences skips the login form when the service still returns
 * a person for it. Otherwise a user name and PIN are checked through Helper.GetID, and a valid
 * result is saved before GoToMatches runs. OnActivityResult reads a "command=userName" parameter
 * and builds the string lists that Chat and Profile expect. GoToMatches sets the ID field, which
 * stops OnResume from opening the match list again.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Gms.Common;
using System.Collections.Generic;
using AndroidPD.PhotoDatingServiceCloud;

namespace AndroidPD
{
    /// <summary>
    /// SingleInstance keeps one instance of this activity, so later launches reuse it and its ID
    /// field.
    /// </summary>
    [Activity(Label = "Photo Dating", MainLauncher = true, Icon = "@drawable/icon", LaunchMode = Android.Content.PM.LaunchMode.SingleInstance)]
    public class MainActivity : Activity
    {
        Helper helper = new Helper();
        /// <summary>
        /// Guid.Empty until GoToMatches runs; OnResume and OnActivityResult depend on it.
        /// </summary>
        Guid ID;

        /// <summary>
        /// Static and shared by all instances; after a login it holds just that user's ID.
        /// </summary>
        static readonly List<string> IDs = new List<string>();

        /// <summary>
        /// Reports false whenever Play Services are not ready, and also closes the activity when
        /// the user cannot resolve the problem.
        /// </summary>
        public bool IsPlayServicesAvailable()
        {
            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            if (resultCode != ConnectionResult.Success)
            {
                if (!GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                {
                    Finish();
                }

                return false;
            }
            else
            {
                return true;
            }
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.Main);

            // GetStringFromKey returns an empty string when nothing is saved, which fails TryParse
            // and shows the register toast.
            string Value = helper.GetStringFromKey("ID");

            if (Value != null)    
            {
                Guid IDValue;
                if (Guid.TryParse(Value, out IDValue))
                {
                    // This check needs a service call, so a network failure shows the error toast
                    // instead of the match list.
                    if (helper.GetPersoonByID(IDValue) != null)
                    {
                        GoToMatches(IDValue);
                    }
                    else
                    {
                        Toast.MakeText(this, "Something went wrong, try again later please.", ToastLength.Long).Show();
                    }

                }
                else
                {
                    Toast.MakeText(this, "Register or fill in your credentials please.", ToastLength.Long).Show();
                }

            }

            Button buttonEnterPin = FindViewById<Button>(Resource.Id.buttonEnterPin);
            Button RegisterButton = FindViewById<Button>(Resource.Id.buttonMainRegister);
            Button buttonEnterPinOK = FindViewById<Button>(Resource.Id.buttonEnterPinOK);
            LinearLayout EnterPinLayout = FindViewById<LinearLayout>(Resource.Id.EnterPinLayout);
            EditText textUserName = FindViewById<EditText>(Resource.Id.texLoginUserName);
            EditText textPIN = FindViewById<EditText>(Resource.Id.texLoginPIN);
            TextView textMainError = FindViewById<TextView>(Resource.Id.textMainError);
            textMainError.Text = "";

            // The PIN form stays hidden until this button is pressed.
            buttonEnterPin.Click += delegate
            {
                EnterPinLayout.Visibility = ViewStates.Visible;
            };

            RegisterButton.Click += delegate
            {
                // The Register screen gets the shared IDs list, which holds at most the last
                // logged-in ID.
                Intent myIntent = new Intent(this, typeof(MyProfile));
                myIntent.PutStringArrayListExtra("I_Ds", IDs);
                StartActivity(myIntent);
            };


            buttonEnterPinOK.Click += delegate
            {
                // The PIN length is checked first, so with both fields empty the PIN error is
                // shown.
                if (textPIN.Text.Length < 4)
                {
                    textMainError.SetText(Resource.String.minpin);
                    textPIN.RequestFocus();
                    return;
                }
                else if (textUserName.Text == "")
                {
                    textMainError.SetText(Resource.String.enterusername);
                    textUserName.RequestFocus();
                    return;
                }
                else
                {
                    // Declares a local ID; the field is set later by GoToMatches.
                    Guid ID = helper.GetID(textUserName.Text, textPIN.Text);
                    if (ID == Guid.Empty)
                    {
                        textMainError.SetText(Resource.String.wrongusernamePIN);
                        // A failed login makes the register button visible.
                        RegisterButton.Visibility = ViewStates.Visible;
                        return;
                    }
                    // Saving before navigating lets OnCreate and OnResume log in automatically
                    // next time.
                    helper.SaveKey("ID", ID.ToString());
                    GoToMatches(ID);
                }
            };

        }

        protected override void OnResume()
        {
            base.OnResume();

            string Value = helper.GetStringFromKey("ID");
            Guid GuidValue;

            if (Value != null)
            {
                if (Guid.TryParse(Value, out GuidValue))
                {
                    // On first start OnCreate may already have opened the match list and set ID,
                    // so this test keeps OnResume from opening it a second time.
                    if (ID == Guid.Empty && helper.GetPersoonByID(GuidValue) != null)
                    {
                        GoToMatches(GuidValue);
                    }
                }
            }
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (data != null && data.HasExtra("customParam"))
            {
                string customParam = data.GetStringExtra("customParam");
                if (!String.IsNullOrEmpty(customParam))
                {
                    // Removed so the same parameter is not handled again.
                    data.RemoveExtra("customParam");

                    string command = "";
                    string userNameOther = "";
                    // A value without "=" leaves command empty, so nothing is opened and only
                    // OnResume runs.
                    string[] customParamArray = customParam.Split(new string[] { "=" }, StringSplitOptions.None);
                    if (customParamArray.Length > 1)
                    {
                        command = customParamArray[0];
                        userNameOther = customParamArray[1];
                    }

                    // Without the current user's name no screen can be built, so the method stops.
                    string userNameFrom = helper.GetPersoonByID(ID)?.UserName;
                    if (userNameFrom == null)
                        return;

                    if ((command == "Profile") || (command == "Mail") || (command == "Favorite"))
                    {
                        if (userNameOther != "")
                        {
                            Service1 client = new Service1();
                            // The other user's ID is looked up by user name; a null result stops
                            // the Mail branch.
                            string IDOther = client.GetIDByUserNameExtern(userNameOther, Helper.ApiKey);

                            if (command == "Mail")
                            {
                                if (IDOther == null)
                                    return;

                                Guid IDChat = new Guid(client.GetContactID(ID.ToString(), IDOther, Helper.ApiKey));
                                List<string> MessageHolder = new List<string>();
                                
                                // No existing contact, so the list is filled from this user's and
                                // the other user's data.
                                if (IDChat == Guid.Empty) // no contact made yet
                                {
                                    MessageHolder.Add(ID.ToString()); //vanID
                                    MessageHolder.Add(IDChat.ToString()); //contactID
                                    MessageHolder.Add(userNameFrom); //vanUserName
                                    MessageHolder.Add(IDOther); //NaarID
                                    MessageHolder.Add(userNameOther); //naarUserName
                                }
                                else
                                {
                                    // Only the contact whose Index equals the contact ID fills the
                                    // list; if none matches, Chat receives an empty list.
                                    Contact[] ContactList = helper.GetChatList(ID.ToString(), userNameFrom);
                                    foreach (Contact contact in ContactList)
                                    {
                                        if (contact.Index == IDChat.ToString())
                                        {
                                            // Fields are swapped as needed so element 0 is always
                                            // this user's ID, whichever side opened the contact.
                                            if (ID.ToString() == contact.VanID)
                                            {
                                                MessageHolder.Add(contact.VanID); //vanID
                                                MessageHolder.Add(IDChat.ToString()); //contactID
                                                MessageHolder.Add(contact.UserNameVan); //vanUserName
                                                MessageHolder.Add(contact.NaarID); //NaarID
                                                MessageHolder.Add(contact.UserNameOther); //naarUserName
                                            }
                                            else
                                            {
                                                MessageHolder.Add(contact.NaarID); //vanID
                                                MessageHolder.Add(IDChat.ToString()); //contactID
                                                MessageHolder.Add(contact.UserNameNaar); //vanUserName
                                                MessageHolder.Add(contact.VanID); //NaarID
                                                MessageHolder.Add(contact.UserNameVan); //naarUserName
                                            }
                                        }
                                    }
                                }

                                Intent myIntent = new Intent(this, typeof(Chat));
                                myIntent.PutStringArrayListExtra("MessageHolder", MessageHolder);
                                StartActivity(myIntent);
                            }
                            else // profile favorite
                            {
                                // Profile and Favorite both open Profile with this user's ID then
                                // the other user's ID.
                                List<string> MessageHolder = new List<string>();
                                MessageHolder.Add(ID.ToString());
                                MessageHolder.Add(IDOther);

                                Intent myIntent = new Intent(this, typeof(Profile));
                                myIntent.PutStringArrayListExtra("I_Ds", MessageHolder);
                                StartActivity(myIntent);

                            }
                        }
                    }
                    // Re-runs the auto-login check after the parameter has been handled.
                    OnResume();
                }
            }
        }

        /// <summary>
        /// Stores the ID first so OnResume will not navigate again, then replaces the shared list's
        /// contents with this single ID before passing it on.
        /// </summary>
        private void GoToMatches(Guid ID)
        {
            this.ID = ID;
            IDs.Clear();
            IDs.Add(ID.ToString());

            Intent myIntent = new Intent(this, typeof(MatchList));
            myIntent.PutStringArrayListExtra("I_Ds", IDs);                
            StartActivity(myIntent);

        }
    }
}
