// Stand-in for Android.App (Activity, Application, AlertDialog, the [Activity] attribute), written from this app's calls.
// Activities live on the stand-in device's stack (Device.cs); nothing here talks to a real Android.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public LaunchMode LaunchMode { get; set; }
    }

    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }

    public class Application : Context
    {
        public static Context Context { get; } = new Application();
    }

    public class Activity : Context
    {
        internal View ContentView;

        public Intent Intent { get; set; }

        protected internal virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected internal virtual void OnResume()
        {
        }

        protected internal virtual void OnNewIntent(Intent intent)
        {
        }

        protected internal virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        public void SetContentView(int layoutResID)
        {
            ContentView = AppResources.Inflate(layoutResID, this);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return ContentView?.Find(id) as T;
        }

        public void StartActivity(Intent intent)
        {
            Device.StartActivity(intent);
        }

        public virtual void Finish()
        {
            Device.Finish(this, null);
        }

        public void RunOnUiThread(Action action)
        {
            Device.RunOnUiThread(action);
        }
    }

    public class AlertDialog
    {
        internal string Title, Message;
        internal readonly System.Collections.Generic.List<(string Text, EventHandler<DialogClickEventArgs> Handler)> Buttons = new System.Collections.Generic.List<(string, EventHandler<DialogClickEventArgs>)>();

        public class Builder
        {
            public Builder(Context context)
            {
            }

            public AlertDialog Create()
            {
                return new AlertDialog();
            }
        }

        public void SetTitle(string title)
        {
            Title = title;
        }

        /// <summary>
        /// The icon is ignored in this stub, whereas Android's AlertDialog shows it in the title.
        /// </summary>
        public void SetIcon(int iconId)
        {
        }

        public void SetMessage(string message)
        {
            Message = message;
        }

        /// <summary>
        /// Ignored in this stub; on Android, false stops the back key from cancelling the dialog.
        /// </summary>
        public void SetCancelable(bool flag)
        {
        }

        /// <summary>
        /// Each call appends a button here, so setting the same slot twice gives two buttons.
        /// Android's SetButton and SetButton2 fill the positive and negative slots instead, and a
        /// later call replaces the earlier one.
        /// </summary>
        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler)
        {
            Buttons.Add((text, handler));
        }

        public void SetButton2(string text, EventHandler<DialogClickEventArgs> handler)
        {
            Buttons.Add((text, handler));
        }

        public void Show()
        {
            Device.Dialog = this;
        }

        public void Cancel()
        {
            if (Device.Dialog == this)
            {
                Device.Dialog = null;
            }
        }
    }
}
