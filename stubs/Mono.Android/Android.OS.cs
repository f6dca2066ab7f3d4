// Stand-in for Android.OS (Bundle, Build), written from this app's calls.
using System.Collections.Generic;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public string GetString(string key)
        {
            return GetString(key, null);
        }

        public string GetString(string key, string defaultValue)
        {
            return Values.TryGetValue(key, out object value) && value is string text ? text : defaultValue;
        }

        public IList<string> GetStringArrayList(string key)
        {
            return Values.TryGetValue(key, out object value) ? value as IList<string> : null;
        }
    }

    /// <summary>
    /// Android names every API level here; this holds only two.
    /// </summary>
    public enum BuildVersionCodes
    {
        Lollipop = 21,
        P = 28
    }

    public static class Build
    {
        public static class VERSION
        {
            // The device's level: above Lollipop unless a test sets it.
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.P;
        }
    }
}
