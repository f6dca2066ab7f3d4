// Stand-in for Android.Views (View, ViewGroup, ViewStates), written from this app's calls.
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
        }

        public int Id { get; set; }
        public ViewStates Visibility { get; set; }
        public bool Enabled { get; set; } = true;
        public ViewGroup Parent { get; internal set; }

        public event EventHandler Click;

        public bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        public bool RequestFocus()
        {
            // This stub always returns true. On Android, it returns true only when the view
            // actually took focus, which needs it to be focusable and shown.
            return true;
        }

        // Shown: visible, and so is every parent.
        public bool IsShown
        {
            get { return Visibility == ViewStates.Visible && (Parent == null || Parent.IsShown); }
        }

        internal virtual IEnumerable<View> Tree()
        {
            yield return this;
        }

        internal View Find(int id)
        {
            foreach (View view in Tree())
            {
                if (view.Id == id)
                {
                    return view;
                }
            }
            return null;
        }
    }

    public abstract class ViewGroup : View
    {
        readonly List<View> children = new List<View>();

        protected ViewGroup(Context context) : base(context)
        {
        }

        public void AddView(View child)
        {
            child.Parent = this;
            children.Add(child);
        }

        internal override IEnumerable<View> Tree()
        {
            yield return this;
            foreach (View child in children)
            {
                foreach (View view in child.Tree())
                {
                    yield return view;
                }
            }
        }
    }
}
