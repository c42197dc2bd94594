// Stand-in for the Android platform (Mono.Android): Android.Content (contexts, intents, shared preferences),
// Android.Content.PM, Android.OS (bundles, build info), Android.Accounts and Android.Net. Draws nothing.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string LayoutInflaterService = "layout_inflater";
        public const string NotificationService = "notification";
        public const string LocationService = "location";

        private Resources resources;

        public virtual Resources Resources
        {
            get { return resources ??= new Resources(ResourceTable.For(GetType())); }
        }

        public AssetManager Assets
        {
            get { return AssetManager.Instance; }
        }

        public PackageManager PackageManager
        {
            get { return PackageManager.Instance; }
        }

        public string PackageName
        {
            // The name is the lower-cased name of the assembly that holds the context's type; on
            // Android it is the package declared in the manifest.
            get { return ResourceTable.For(GetType()).Assembly?.GetName().Name.ToLowerInvariant(); }
        }

        public string GetString(int resId)
        {
            return Resources.GetString(resId);
        }

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            // Only these three names are known; every other name gives null, where Android returns
            // a service for each system service name it defines.
            switch (name)
            {
                case LayoutInflaterService:
                    return LayoutInflater.From(this);
                case NotificationService:
                    return NotificationManager.Instance;
                case LocationService:
                    return Android.Locations.LocationManager.Instance;
                default:
                    return null;
            }
        }

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            // The mode is ignored, and values live only in memory for this process. Android keeps
            // them in a file that outlives the process.
            return SharedPreferences.Get(name);
        }

        /// <summary>Starts the activity the intent names (later, on the UI thread); other intents are recorded in ActivityThread.ExternalIntents.</summary>
        public virtual void StartActivity(Intent intent)
        {
            ActivityThread.StartActivity(intent);
        }
    }

    public abstract class ContextWrapper : Context
    {
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public string Permission { get; set; }
        public bool Exported { get; set; }
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 0x04000000,
        NewTask = 0x10000000,
        SingleTop = 0x20000000,
    }

    public enum FileCreationMode
    {
        Private = 0,
    }

    public enum DialogButtonType
    {
        Positive = -1,
        Negative = -2,
        Neutral = -3,
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ExtraText = "android.intent.extra.TEXT";

        private Bundle extras;

        public Intent()
        {
        }

        public Intent(Context packageContext, System.Type type)
        {
            // The context is ignored; Android takes the package of the component from it.
            ComponentType = type;
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        internal System.Type ComponentType { get; private set; }

        public string Action { get; set; }

        public Android.Net.Uri Data { get; }

        public string Type { get; private set; }

        public string Package { get; private set; }

        public ActivityFlags Flags { get; private set; }

        /// <summary>The extras, or null when there are none (as on Android).</summary>
        public Bundle Extras
        {
            // The intent's own bundle is returned, so changing it changes the intent. Android's
            // getExtras returns a copy.
            get { return extras; }
        }

        public Intent SetClass(Context packageContext, System.Type type)
        {
            ComponentType = type;
            return this;
        }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent SetPackage(string packageName)
        {
            Package = packageName;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        private Intent Put(string name, object value)
        {
            (extras ??= new Bundle()).Map[name] = value;
            return this;
        }

        public Intent PutExtra(string name, string value) { return Put(name, value); }
        public Intent PutExtra(string name, int value) { return Put(name, value); }
        public Intent PutExtra(string name, bool value) { return Put(name, value); }
        public Intent PutExtra(string name, long value) { return Put(name, value); }
        public Intent PutExtra(string name, double value) { return Put(name, value); }
        public Intent PutExtra(string name, byte[] value) { return Put(name, value); }
        public Intent PutExtra(string name, Bundle value) { return Put(name, value); }

        public bool HasExtra(string name) { return extras != null && extras.ContainsKey(name); }
        public void RemoveExtra(string name) { extras?.Remove(name); }
        public string GetStringExtra(string name) { return extras?.GetString(name); }
        public int GetIntExtra(string name, int defaultValue) { return extras == null ? defaultValue : extras.GetInt(name, defaultValue); }
        public bool GetBooleanExtra(string name, bool defaultValue) { return extras == null ? defaultValue : extras.GetBoolean(name, defaultValue); }
        public long GetLongExtra(string name, long defaultValue) { return extras == null ? defaultValue : extras.GetLong(name, defaultValue); }
        public double GetDoubleExtra(string name, double defaultValue) { return extras == null ? defaultValue : extras.GetDouble(name, defaultValue); }
        public byte[] GetByteArrayExtra(string name) { return extras?.GetByteArray(name); }
        public Bundle GetBundleExtra(string name) { return extras?.GetBundle(name); }

        public override string ToString()
        {
            return "Intent { " + (Action != null ? "act=" + Action + " " : "") + (Data != null ? "dat=" + Data + " " : "")
                + (Type != null ? "typ=" + Type + " " : "") + (Package != null ? "pkg=" + Package + " " : "")
                + (ComponentType != null ? "cmp=" + ComponentType.FullName + " " : "") + (extras != null ? "(has extras) " : "") + "}";
        }
    }

    public interface ISharedPreferences
    {
        ISharedPreferencesEditor Edit();
        string GetString(string key, string defValue);
        int GetInt(string key, int defValue);
        bool GetBoolean(string key, bool defValue);
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        bool Commit();
        void Apply();
    }

    /// <summary>In-memory preferences, one set per name for the whole process.</summary>
    internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        private static readonly Dictionary<string, SharedPreferences> All = new Dictionary<string, SharedPreferences>();
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        internal static SharedPreferences Get(string name)
        {
            lock (All)
            {
                if (!All.TryGetValue(name ?? "", out var prefs))
                {
                    All[name ?? ""] = prefs = new SharedPreferences();
                }
                return prefs;
            }
        }

        private T Read<T>(string key, T defValue)
        {
            lock (values)
            {
                return values.TryGetValue(key, out var v) && v is T t ? t : defValue;
            }
        }

        public string GetString(string key, string defValue) { return Read(key, defValue); }
        public int GetInt(string key, int defValue) { return Read(key, defValue); }
        public bool GetBoolean(string key, bool defValue) { return Read(key, defValue); }

        public ISharedPreferencesEditor Edit()
        {
            return new Editor(this);
        }

        private sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            private readonly SharedPreferences prefs;
            private readonly Dictionary<string, object> changes = new Dictionary<string, object>();

            internal Editor(SharedPreferences prefs)
            {
                this.prefs = prefs;
            }

            public ISharedPreferencesEditor PutString(string key, string value) { changes[key] = value; return this; }
            public ISharedPreferencesEditor PutInt(string key, int value) { changes[key] = value; return this; }
            public ISharedPreferencesEditor PutBoolean(string key, bool value) { changes[key] = value; return this; }

            public bool Commit()
            {
                lock (prefs.values)
                {
                    foreach (var change in changes)
                    {
                        prefs.values[change.Key] = change.Value;
                    }
                }
                // This always reports success, and Apply writes at once in the same way, since
                // there is no file to write.
                return true;
            }

            public void Apply()
            {
                Commit();
            }
        }
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode
    {
        Standard = 0,
        SingleTop = 1,
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
        SensorPortrait = 7,
    }

    [Flags]
    public enum PackageInfoFlags
    {
        MatchDefaultOnly = 0x10000,
    }

    public class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new PackageManager();

        /// <summary>No other application is installed on this device: always empty.</summary>
        public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags)
        {
            return new List<ResolveInfo>();
        }
    }

    public class ResolveInfo : Java.Lang.Object
    {
        public ActivityInfo ActivityInfo { get; set; }
    }

    public class ActivityInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
    }
}

namespace Android.OS
{
    public static class Build
    {
        public static string Tags
        {
            // This is a fixed value; Android reads it from the device's build.
            get { return "release-keys"; }
        }

        public static class VERSION
        {
            /// <summary>The device's API level; the host may change it.</summary>
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.M;
        }
    }

    public enum BuildVersionCodes
    {
        M = 23,
    }

    public sealed class Bundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Map = new Dictionary<string, object>();

        private T Read<T>(string key, T defaultValue)
        {
            return key != null && Map.TryGetValue(key, out var v) && v is T t ? t : defaultValue;
        }

        public bool ContainsKey(string key) { return Map.ContainsKey(key); }
        public void Remove(string key) { Map.Remove(key); }
        public Java.Lang.Object Get(string key) { return Java.Lang.Object.Wrap(Read<object>(key, null)); }

        public void PutString(string key, string value) { Map[key] = value; }
        public void PutInt(string key, int value) { Map[key] = value; }
        public void PutBoolean(string key, bool value) { Map[key] = value; }
        public void PutLong(string key, long value) { Map[key] = value; }
        public void PutDouble(string key, double value) { Map[key] = value; }
        public void PutByteArray(string key, byte[] value) { Map[key] = value; }
        public void PutBundle(string key, Bundle value) { Map[key] = value; }

        public string GetString(string key, string defaultValue = null) { return Read(key, defaultValue); }
        public int GetInt(string key, int defaultValue = 0) { return Read(key, defaultValue); }
        public bool GetBoolean(string key, bool defaultValue = false) { return Read(key, defaultValue); }
        public long GetLong(string key, long defaultValue = 0) { return Read(key, defaultValue); }
        public double GetDouble(string key, double defaultValue = 0) { return Read(key, defaultValue); }
        public byte[] GetByteArray(string key) { return Read<byte[]>(key, null); }
        public Bundle GetBundle(string key) { return Read<Bundle>(key, null); }
    }
}

namespace Android.Accounts
{
    public class Account : Java.Lang.Object
    {
        public Account(string name, string type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; }

        public string Type { get; }
    }

    /// <summary>The device has no accounts.</summary>
    public class AccountManager : Java.Lang.Object
    {
        public static AccountManager Get(Android.Content.Context context)
        {
            return new AccountManager();
        }

        public Account[] GetAccounts()
        {
            return new Account[0];
        }

        public Account[] GetAccountsByType(string type)
        {
            return new Account[0];
        }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        private readonly string text;

        private Uri(string text)
        {
            this.text = text;
        }

        public static Uri Parse(string uriString)
        {
            return new Uri(uriString);
        }

        public override string ToString()
        {
            return text;
        }
    }
}
