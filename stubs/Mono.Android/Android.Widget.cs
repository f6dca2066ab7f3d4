// Stand-in for Android.Widget (TextView, EditText, Button, ImageView, LinearLayout, Toast), written from this app's calls.
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        public TextView(Context context) : base(context)
        {
        }

        public enum BufferType
        {
            Normal,
            Spannable,
            Editable
        }

        public string Text { get; set; } = "";
        public Color TextColor { get; private set; }

        public void SetText(int resid)
        {
            Text = AppResources.Text(resid);
        }

        public void SetText(string text, BufferType type)
        {
            Text = text;
        }

        public void SetTextColor(Color color)
        {
            TextColor = color;
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        public Bitmap Bitmap { get; private set; }

        public void SetImageBitmap(Bitmap bm)
        {
            Bitmap = bm;
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public class Toast
    {
        readonly string text;

        Toast(string text)
        {
            this.text = text;
        }

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            return new Toast(text);
        }

        public static Toast MakeText(Context context, int resId, ToastLength duration)
        {
            return new Toast(AppResources.Text(resId));
        }

        public void Show()
        {
            Device.Toasts.Add(text);
        }
    }
}

namespace Android.Support.V4.Widget
{
    // Stand-in for the support library's ContentLoadingProgressBar: Show and Hide set its visibility.
    public class ContentLoadingProgressBar : View
    {
        public ContentLoadingProgressBar(Context context) : base(context)
        {
        }

        public void Show()
        {
            // Visibility changes at once in this stub. The support library's bar waits a short
            // delay before showing and stays shown for a minimum time before hiding.
            Visibility = ViewStates.Visible;
        }

        public void Hide()
        {
            Visibility = ViewStates.Gone;
        }
    }
}
