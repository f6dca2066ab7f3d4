// Stand-in for the Android device itself: one activity stack, one main thread with a looper, the toasts shown,
// the open dialog, a log of the activities started and finished, and the app's resources read beside its assembly.
// stubs/Device and the tests drive it as a user would: type, tap, back, dialog buttons, results and notifications.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public static class Device
    {
        public static readonly List<Activity> Stack = new List<Activity>();
        public static readonly List<string> Toasts = new List<string>();
        public static readonly List<string> Log = new List<string>();
        public static AlertDialog Dialog;
        internal static Assembly App;
        static readonly Looper looper = new Looper();

        public static Activity Top
        {
            get { return Stack.LastOrDefault(); }
        }

        // A fresh device that launches this activity of the app.
        public static void Start(Type activity, Intent intent = null)
        {
            App = activity.Assembly;
            Stack.Clear();
            Toasts.Clear();
            Log.Clear();
            Dialog = null;
            Run(() => Launch(activity, intent ?? new Intent()));
        }

        // Runs one action on the main thread, then the looper until idle.
        public static void Run(Action action)
        {
            looper.Post(_ => action(), null);
            looper.RunUntilIdle();
        }

        public static T Find<T>(string idName) where T : View
        {
            return Views().FirstOrDefault(v => IdName(v) == idName) as T;
        }

        public static string Type(string idName, string text)
        {
            EditText edit = Find<EditText>(idName);
            if (edit == null || !edit.IsShown)
            {
                return edit == null ? "no text field " + idName : idName + " is hidden";
            }
            Run(() => edit.Text = text);
            return null;
        }

        // Taps the view with that id, or the shown view with that text.
        public static string Tap(string target)
        {
            View view = Find<View>(target) ?? Views().FirstOrDefault(v => v.IsShown && (v as TextView)?.Text == target);
            if (view == null || !view.IsShown || !view.Enabled)
            {
                return view == null ? "no view " + target : target + (view.IsShown ? " is disabled" : " is hidden");
            }
            Run(() => view.PerformClick());
            return null;
        }

        public static void Back()
        {
            Run(() => Top?.OnBackPressed());
        }

        public static string PressDialog(string text)
        {
            AlertDialog dialog = Dialog;
            int which = dialog == null ? -1 : dialog.Buttons.FindIndex(b => b.Text == text);
            if (which < 0)
            {
                return "no dialog button " + text;
            }
            Dialog = null;
            Run(() => dialog.Buttons[which].Handler(dialog, new DialogClickEventArgs(-1 - which)));
            return null;
        }

        // The top activity finishes with a result holding that string extra, or cancelled with no intent when key is null.
        public static void Result(string key, string value)
        {
            Intent data = key == null ? null : new Intent().PutExtra(key, value);
            Run(() => Finish(Top, data, true));
        }

        // That activity of the app starts with that string extra, as from a notification.
        public static void Notify(string activity, string key, string value)
        {
            Intent intent = new Intent().PutExtra(key, value);
            Run(() => Launch(App.GetTypes().First(t => t.Name == activity), intent));
        }

        public static string Screen()
        {
            StringBuilder screen = new StringBuilder("== " + Top?.GetType().Name + " ==\n");
            foreach (View view in Views().Where(v => v.IsShown && !(v is ViewGroup && v.Id == 0)))
            {
                string text = view is TextView textView ? " \"" + textView.Text + "\"" : "";
                if (view is ImageView image)
                {
                    text = image.Bitmap == null ? " (no image)" : " " + image.Bitmap.Width + "x" + image.Bitmap.Height;
                }
                screen.Append("  " + (IdName(view) ?? "-") + " " + view.GetType().Name + text + (view.Enabled ? "" : " (disabled)") + "\n");
            }
            foreach (string line in Log)
            {
                screen.Append(line + "\n");
            }
            foreach (string toast in Toasts)
            {
                screen.Append("toast: " + toast + "\n");
            }
            if (Dialog != null)
            {
                screen.Append("dialog: " + Dialog.Title + ": " + Dialog.Message + " [" + string.Join("] [", Dialog.Buttons.Select(b => b.Text)) + "]\n");
            }
            return screen.ToString();
        }

        static IEnumerable<View> Views()
        {
            return Top?.ContentView?.Tree() ?? Enumerable.Empty<View>();
        }

        static string IdName(View view)
        {
            return view.Id == 0 ? null : AppResources.Name("Id", view.Id);
        }

        internal static void StartActivity(Intent intent)
        {
            looper.Post(_ => Launch(intent.Component, intent), null);
        }

        static void Launch(Type type, Intent intent)
        {
            Activity activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent;
            Stack.Add(activity);
            Log.Add("started " + type.Name);
            // The new activity gets OnCreate with a null bundle and then OnResume, with no OnStart
            // between them and no OnPause for the activity it covers, unlike Android, which runs
            // onStart and pauses the activity underneath.
            activity.OnCreate(null);
            activity.OnResume();
        }

        internal static void Finish(Activity activity, Intent result, bool withResult = false)
        {
            if (!Stack.Remove(activity))
            {
                return;
            }
            // The finished activity only leaves the stack and the log; it gets no OnPause, OnStop
            // or OnDestroy, unlike Android, which calls these on a finishing activity.
            Log.Add("finished " + activity.GetType().Name);
            Activity top = Top;
            if (top != null && withResult)
            {
                // The request code is always 0 here, unlike Android, which hands back the code the
                // caller gave to StartActivityForResult.
                top.OnActivityResult(0, result == null ? Android.App.Result.Canceled : Android.App.Result.Ok, result);
            }
            top?.OnResume();
        }

        internal static void RunOnUiThread(Action action)
        {
            if (Thread.CurrentThread == looper.Thread)
            {
                action();
            }
            else
            {
                looper.Post(_ => action(), null);
            }
        }

        // The main thread's looper: queues posted work and counts async-void operations, so the device can run until idle.
        class Looper : SynchronizationContext
        {
            readonly BlockingCollection<(SendOrPostCallback Callback, object State)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
            int pending;
            internal Thread Thread;

            public override void Post(SendOrPostCallback d, object state)
            {
                queue.Add((d, state));
            }

            public override void OperationStarted()
            {
                Interlocked.Increment(ref pending);
            }

            public override void OperationCompleted()
            {
                Interlocked.Decrement(ref pending);
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }

            internal void RunUntilIdle()
            {
                SynchronizationContext caller = Current;
                Thread = Thread.CurrentThread;
                SetSynchronizationContext(this);
                try
                {
                    while (queue.Count > 0 || Volatile.Read(ref pending) > 0)
                    {
                        if (!queue.TryTake(out var work, 10000))
                        {
                            throw new TimeoutException("the device did not get idle");
                        }
                        work.Callback(work.State);
                    }
                }
                finally
                {
                    SetSynchronizationContext(caller);
                }
            }
        }
    }

    // The app's resources: names from its generated Resource class, files from Resources/ beside its assembly.
    static class AppResources
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";

        static Type Class(string name)
        {
            return Device.App.GetTypes().First(t => t.Name == "Resource").GetNestedType(name);
        }

        internal static int Value(string cls, string name)
        {
            return (int)Class(cls).GetField(name).GetValue(null);
        }

        internal static string Name(string cls, int value)
        {
            return Class(cls).GetFields().FirstOrDefault(f => f.GetValue(null) is int v && v == value)?.Name;
        }

        static XElement Load(string file)
        {
            return XDocument.Load(Path.Combine(Path.GetDirectoryName(Device.App.Location), "Resources", file)).Root;
        }

        internal static string Text(int resId)
        {
            return Load("values/Strings.xml").Elements("string").First(e => (string)e.Attribute("name") == Name("String", resId)).Value;
        }

        internal static View Inflate(int layoutResID, Context context)
        {
            return Build(Load("layout/" + Name("Layout", layoutResID) + ".axml"), context);
        }

        static View Build(XElement element, Context context)
        {
            string kind = element.Name.LocalName.Split('.').Last();
            // Views are found by the last part of the tag name among this stub's own types, and
            // only the id, text, visibility and enabled attributes are read. Android's
            // LayoutInflater, by contrast, also builds the app's own view classes and applies
            // layout and style attributes.
            View view = (View)Activator.CreateInstance(typeof(View).Assembly.GetTypes().First(t => t.Name == kind), context);
            string id = (string)element.Attribute(android + "id");
            string text = (string)element.Attribute(android + "text");
            string visibility = (string)element.Attribute(android + "visibility");
            if (id != null)
            {
                view.Id = Value("Id", id.Substring(id.IndexOf('/') + 1));
            }
            if (text != null && view is TextView textView)
            {
                textView.Text = text.StartsWith("@string/") ? Text(Value("String", text.Substring(8))) : text;
            }
            if (visibility != null)
            {
                view.Visibility = Enum.Parse<ViewStates>(visibility, true);
            }
            view.Enabled = (string)element.Attribute(android + "enabled") != "false";
            foreach (XElement child in element.Elements())
            {
                ((ViewGroup)view).AddView(Build(child, context));
            }
            return view;
        }
    }
}
