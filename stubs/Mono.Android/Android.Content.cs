// Stand-in for Android.Content (Context, Intent, shared preferences, dialog clicks) and Android.Content.PM, written from this app's calls.
// Shared preferences: one JSON file for each name in the folder that the setting ANDROID_DATA names (default android-data), read on each call, written on Commit.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Android.OS;

namespace Android.Content
{
    public enum FileCreationMode
    {
        Private = 0
    }

    public class Context : Java.Lang.Object
    {
        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            string folder = Environment.GetEnvironmentVariable("ANDROID_DATA") ?? "android-data";
            return new SharedPreferences(Path.Combine(folder, name + ".json"));
        }
    }

    public class Intent : Java.Lang.Object
    {
        internal readonly Type Component;

        public Intent()
        {
        }

        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        public Intent(Context packageContext, Java.Lang.Class type) : this(packageContext, type.Type)
        {
        }

        /// <summary>
        /// Never null in this stub, and it is the intent's live bundle. Android's Extras gives null
        /// when the intent has no extras, and otherwise a copy.
        /// </summary>
        public Bundle Extras { get; } = new Bundle();

        public Intent PutExtra(string name, string value)
        {
            Extras.Values[name] = value;
            return this;
        }

        public Intent PutStringArrayListExtra(string name, IList<string> value)
        {
            Extras.Values[name] = new List<string>(value);
            return this;
        }

        public string GetStringExtra(string name)
        {
            return Extras.GetString(name);
        }

        public bool HasExtra(string name)
        {
            return Extras.Values.ContainsKey(name);
        }

        public void RemoveExtra(string name)
        {
            Extras.Values.Remove(name);
        }
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }

    public interface ISharedPreferences
    {
        ISharedPreferencesEditor Edit();
        string GetString(string key, string defValue);
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor Remove(string key);
        bool Commit();
    }

    class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
    {
        readonly string path;
        readonly Dictionary<string, string> changes = new Dictionary<string, string>();

        public SharedPreferences(string path)
        {
            this.path = path;
        }

        Dictionary<string, string> Read()
        {
            return File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
        }

        public ISharedPreferencesEditor Edit()
        {
            return new SharedPreferences(path);
        }

        public string GetString(string key, string defValue)
        {
            return Read().TryGetValue(key, out string value) ? value : defValue;
        }

        public ISharedPreferencesEditor PutString(string key, string value)
        {
            changes[key] = value;
            return this;
        }

        public ISharedPreferencesEditor Remove(string key)
        {
            // The last call for a key wins in this stub, so PutString followed by Remove deletes
            // the key. On Android, Commit applies all removals first, so the put would survive.
            changes[key] = null;
            return this;
        }

        public bool Commit()
        {
            Dictionary<string, string> values = Read();
            foreach (KeyValuePair<string, string> change in changes)
            {
                if (change.Value == null)
                {
                    values.Remove(change.Key);
                }
                else
                {
                    values[change.Key] = change.Value;
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllText(path, JsonSerializer.Serialize(values));
            return true;
        }
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode
    {
        Multiple = 0,
        SingleInstance = 3
    }
}
