// Stands in for the Android host: Android.Content of Mono.Android. A Context answers its folders
// under the host's data folder; shared preferences are kept in a file there.
using System;
using System.Collections.Generic;
using System.IO;
using Android.Runtime;

namespace Android.Content
{
    [Register("android/content/Context", DoNotGenerateAcw = true)]
    public abstract class Context : Java.Lang.Object
    {
        /// <summary>The host's data folder (the app's private storage); set by the host runner.</summary>
        public static string HostDataDirectory { get; set; } =
            Environment.GetEnvironmentVariable("ANDROID_HOST_DATA") ?? Path.Combine(Path.GetTempPath(), "android-host-data");

        public const string InputMethodService = "input_method";
        public const string WindowService = "window";
        public const string NotificationService = "notification";
        public const string AlarmService = "alarm";
        public const string ClipboardService = "clipboard";
        public const string ActivityService = "activity";
        public const string LayoutInflaterService = "layout_inflater";

        protected Context() { }
        protected Context(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        static readonly Dictionary<string, ISharedPreferences> preferences = new();
        static readonly Dictionary<string, Java.Lang.Object> services = new();
        static readonly Res.Resources sharedResources = new(new Res.AssetManager(), null, null);

        public virtual Context ApplicationContext => Android.App.Application.Context ?? this;
        public virtual string PackageName { get; } = HostPackageName;
        public static string HostPackageName { get; set; } = "com.host.app";
        public virtual Res.Resources Resources { get { sharedResources.Owner ??= this; return sharedResources; } }
        public virtual Res.AssetManager Assets => Resources.Assets;
        public virtual Res.Resources.Theme Theme => theme ??= Resources.NewTheme();
        Res.Resources.Theme theme;
        public virtual void SetTheme(int resid) => Theme.ApplyStyle(resid, true);
        public virtual ContentResolver ContentResolver => contentResolver;
        static readonly ContentResolver contentResolver = new ContentResolver();
        public virtual PM.PackageManager PackageManager => packageManager;
        static readonly PM.PackageManager packageManager = new PM.PackageManager();
        public virtual PM.ApplicationInfo ApplicationInfo => packageManager.GetApplicationInfo(PackageName, 0);
        public virtual Android.OS.Looper MainLooper => Android.OS.Looper.MainLooper;
        public virtual Java.Lang.ClassLoader ClassLoader => new Java.Lang.ClassLoader();

        public virtual Java.IO.File FilesDir => Dir("files");
        public virtual Java.IO.File CacheDir => Dir("cache");
        public virtual Java.IO.File DataDir => Dir("");
        public virtual Java.IO.File GetExternalFilesDir(string type) => Dir(Path.Combine("external-files", type ?? ""));

        static Java.IO.File Dir(string name)
        {
            var path = Path.Combine(HostDataDirectory, name);
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        /// <summary>
        /// The mode argument is ignored in this stub; Android, from API 24 on, throws a
        /// SecurityException for the world-readable or world-writeable modes.
        /// </summary>
        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            lock (preferences)
            {
                if (!preferences.TryGetValue(name, out var p))
                    preferences[name] = p = new FileSharedPreferences(Path.Combine(Dir("shared_prefs").Path, name + ".xml"));
                return p;
            }
        }

        public virtual bool DeleteSharedPreferences(string name)
        {
            lock (preferences)
            {
                preferences.Remove(name);
                var f = Path.Combine(Dir("shared_prefs").Path, name + ".xml");
                if (!File.Exists(f)) return false;
                File.Delete(f);
                return true;
            }
        }

        public string GetString(int resId) => Resources.GetString(resId);
        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);
        public string GetText(int resId) => Resources.GetText(resId);
        public Java.Lang.ICharSequence GetTextFormatted(int resId) => Resources.GetTextFormatted(resId);
        public Android.Graphics.Color GetColor(int id) => Resources.GetColor(id, Theme);
        public Res.ColorStateList GetColorStateList(int id) => Resources.GetColorStateList(id, Theme);
        public Android.Graphics.Drawables.Drawable GetDrawable(int id) => Resources.GetDrawable(id, Theme);
        public Res.TypedArray ObtainStyledAttributes(int[] attrs) => Theme.ObtainStyledAttributes(attrs);
        public Res.TypedArray ObtainStyledAttributes(int resid, int[] attrs) => Theme.ObtainStyledAttributes(resid, attrs);
        public Res.TypedArray ObtainStyledAttributes(Android.Util.IAttributeSet set, int[] attrs) => Theme.ObtainStyledAttributes(set, attrs, 0, 0);
        public Res.TypedArray ObtainStyledAttributes(Android.Util.IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes) => Theme.ObtainStyledAttributes(set, attrs, defStyleAttr, defStyleRes);

        /// <summary>The system services the host has: made once, then shared.</summary>
        public virtual Java.Lang.Object GetSystemService(string name)
        {
            if (name == LayoutInflaterService) return Android.Views.LayoutInflater.From(this);
            lock (services)
            {
                if (services.TryGetValue(name, out var s)) return s;
                s = HostServices.Create(name, this);
                if (s != null) services[name] = s;
                return s;
            }
        }

        /// <summary>
        /// This stub always returns null, while Android looks up the system service that matches
        /// the given class.
        /// </summary>
        public Java.Lang.Object GetSystemService(Java.Lang.Class serviceClass) => null;

        // Requests to the host (activities, services, broadcasts) are queued for the host runner.
        public virtual void StartActivity(Intent intent) => HostRequests.Add(HostRequestKind.StartActivity, this, intent);
        /// <summary>
        /// The options bundle is dropped here, while Android passes it on with the launch.
        /// </summary>
        public virtual void StartActivity(Intent intent, Android.OS.Bundle options) => StartActivity(intent);
        public virtual void StartActivities(Intent[] intents) { foreach (var i in intents) StartActivity(i); }
        public virtual ComponentName StartService(Intent service) { HostRequests.Add(HostRequestKind.StartService, this, service); return service.Component; }
        public virtual ComponentName StartForegroundService(Intent service) => StartService(service);
        /// <summary>
        /// This stub always returns true, while Android returns true only when a matching running
        /// service was stopped, and false otherwise.
        /// </summary>
        public virtual bool StopService(Intent service) { HostRequests.Add(HostRequestKind.StopService, this, service); return true; }
        public virtual void SendBroadcast(Intent intent) => HostRequests.Add(HostRequestKind.SendBroadcast, this, intent);
        public virtual void SendBroadcast(Intent intent, string receiverPermission) => SendBroadcast(intent);

        /// <summary>
        /// This stub always returns null, while Android returns the first sticky broadcast that
        /// matches the filter, if there is one.
        /// </summary>
        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (HostRequests.Receivers) HostRequests.Receivers.Add((this, receiver, filter));
            return null;
        }

        /// <summary>
        /// The flags are ignored in this stub, while Android uses them to set whether the receiver
        /// is exported.
        /// </summary>
        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter, ActivityFlags flags) => RegisterReceiver(receiver, filter);

        public virtual void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (HostRequests.Receivers)
                if (HostRequests.Receivers.RemoveAll(r => r.Receiver == receiver) == 0)
                    throw new Java.Lang.IllegalArgumentException("Receiver not registered: " + receiver);
        }

        /// <summary>
        /// Every permission is reported as granted here, while Android reports Denied for any
        /// permission the app does not hold.
        /// </summary>
        public virtual PM.Permission CheckSelfPermission(string permission) => PM.Permission.Granted;
        public virtual Stream OpenFileOutput(string name, FileCreationMode mode)
            => new FileStream(new Java.IO.File(FilesDir, name).Path, (mode & FileCreationMode.Append) != 0 ? FileMode.Append : FileMode.Create);
        /// <summary>
        /// This stub returns the same context and ignores the override, while Android returns a new
        /// context whose resources use the given configuration.
        /// </summary>
        public virtual Context CreateConfigurationContext(Res.Configuration overrideConfiguration) => this;
    }

    public enum HostRequestKind { StartActivity, StartService, StopService, SendBroadcast, StartActivityForResult }

    /// <summary>What the app asked of the host; the host runner takes these in order.</summary>
    public static class HostRequests
    {
        public static readonly System.Collections.Concurrent.ConcurrentQueue<(HostRequestKind Kind, Context From, Intent Intent, int RequestCode)> Queue = new();
        public static readonly List<(Context Owner, BroadcastReceiver Receiver, IntentFilter Filter)> Receivers = new();
        public static void Add(HostRequestKind kind, Context from, Intent intent, int requestCode = -1) => Queue.Enqueue((kind, from, intent, requestCode));
    }

    /// <summary>Factory of the host's system services, filled by the stand-ins that provide them.</summary>
    public static class HostServices
    {
        public static readonly Dictionary<string, Func<Context, Java.Lang.Object>> Factories = new();
        internal static Java.Lang.Object Create(string name, Context context)
        {
            Android.App.HostServiceRegistry.EnsureRegistered();
            lock (Factories) return Factories.TryGetValue(name, out var f) ? f(context) : null;
        }
    }

    [Flags]
    public enum FileCreationMode { Private = 0, WorldReadable = 1, WorldWriteable = 2, Append = 32768, MultiProcess = 4 }

    public interface ISharedPreferences : IJavaObject
    {
        IDictionary<string, object> All { get; }
        bool Contains(string key);
        ISharedPreferencesEditor Edit();
        bool GetBoolean(string key, bool defValue);
        float GetFloat(string key, float defValue);
        int GetInt(string key, int defValue);
        long GetLong(string key, long defValue);
        string GetString(string key, string defValue);
        ICollection<string> GetStringSet(string key, ICollection<string> defValues);
    }

    public interface ISharedPreferencesEditor : IJavaObject
    {
        void Apply();
        ISharedPreferencesEditor Clear();
        bool Commit();
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutFloat(string key, float value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutLong(string key, long value);
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values);
        ISharedPreferencesEditor Remove(string key);
    }

    /// <summary>No activity on the phone takes the intent (Android throws it from StartActivity).</summary>
    public class ActivityNotFoundException : Java.Lang.RuntimeException
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }
}
