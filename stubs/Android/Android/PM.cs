// Stands in for the Android host: Android.Content.PM of Mono.Android (package manager and the
// manifest enums). The package manager knows the one app the host runs.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Content.PM
{
    public enum Permission { Granted = 0, Denied = -1 }
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1, User = 2, Behind = 3, Sensor = 4, Nosensor = 5, SensorLandscape = 6, SensorPortrait = 7, FullSensor = 10, Locked = 14, FullUser = 13, UserPortrait = 12 }
    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }
    public enum DocumentLaunchMode { None = 0, IntoExisting = 1, Always = 2, Never = 3 }
    [Flags] public enum ForegroundService { TypeNone = 0, TypeDataSync = 1, TypeMediaPlayback = 2, TypeLocation = 8, TypeShortService = 2048 }
    [Flags] public enum PackageInfoFlags { Activities = 1, Receivers = 2, Services = 4, MetaData = 128, Signatures = 64, MatchAll = 131072, MatchDefaultOnly = 65536 }
    [Flags] public enum ApplicationInfoFlags { Debuggable = 2, System = 1 }
    public enum ComponentEnabledState { Default = 0, Enabled = 1, Disabled = 2 }

    public class PackageItemInfo : Java.Lang.Object
    {
        public string Name;
        public string PackageName;
        public Android.OS.Bundle MetaData = new();
        /// <summary>Resource id of the icon; 0 when the host was given none.</summary>
        public int Icon;
    }

    public class ApplicationInfo : PackageItemInfo
    {
        public ApplicationInfoFlags Flags;
        public string DataDir;
        public string SourceDir;
        public int Theme;
        /// <summary>The manifest's description of the app; the host is given none, so it stays null.</summary>
        public string Description;
        public string LoadDescription(PackageManager pm) => Description;
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName;
        public string VersionName;
        public int VersionCode;
        public long LongVersionCode;
        public long LastUpdateTime;
        public ApplicationInfo ApplicationInfo;
    }

    public class ResolveInfo : Java.Lang.Object { public ActivityInfo ActivityInfo; }
    public class ActivityInfo : PackageItemInfo { public int Theme; public int ThemeResource => Theme; }

    /// <summary>Answers for the app the host runs (its version comes from the host's settings).</summary>
    public class PackageManager : Java.Lang.Object
    {
        public static string HostVersionName { get; set; } = "1.0";
        public static int HostVersionCode { get; set; } = 1;
        /// <summary>Where the app's package (on the host: its assembly) lies; set by the host runner.</summary>
        public static string HostSourceDir { get; set; } = System.Reflection.Assembly.GetEntryAssembly()?.Location;
        readonly Dictionary<string, ComponentEnabledState> componentStates = new();

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) => GetPackageInfo(packageName, (int)flags);
        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            if (packageName != Context.HostPackageName) throw new NameNotFoundException(packageName);
            return new PackageInfo { PackageName = packageName, VersionName = HostVersionName, VersionCode = HostVersionCode, LongVersionCode = HostVersionCode, ApplicationInfo = GetApplicationInfo(packageName, 0) };
        }

        public ApplicationInfo GetApplicationInfo(string packageName, PackageInfoFlags flags) => GetApplicationInfo(packageName, (int)flags);
        public ApplicationInfo GetApplicationInfo(string packageName, int flags) => new ApplicationInfo { PackageName = packageName, Name = packageName, DataDir = Context.HostDataDirectory, SourceDir = HostSourceDir };
        public ActivityInfo GetActivityInfo(ComponentName component, PackageInfoFlags flags) => new ActivityInfo { Name = component.ClassName, PackageName = component.PackageName };
        /// <summary>The phone's own apps that the app pins or looks for: Google Play's store app, a maps app (geo: links),
        /// a browser (web links) and the system settings; no other app is here.</summary>
        public const string StorePackage = "com.android.vending";
        public const string MapsPackage = "com.google.android.apps.maps";
        public const string BrowserPackage = "com.android.chrome";
        public const string SettingsPackage = "com.android.settings";
        public static string PhoneAppFor(Intent intent) => intent.Package == StorePackage ? StorePackage
            : intent.Package != null ? null : intent.Action?.StartsWith("android.settings.") == true ? SettingsPackage
            : intent.Action != Intent.ActionView ? null
            : intent.Data?.Scheme == "geo" ? MapsPackage : intent.Data?.Scheme is "http" or "https" ? BrowserPackage : null;
        public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags) => PhoneAppFor(intent) is string app
            ? new List<ResolveInfo> { new() { ActivityInfo = new ActivityInfo { Name = app, PackageName = app } } } : new List<ResolveInfo>();

        public class NameNotFoundException : Android.Util.AndroidException
        {
            public NameNotFoundException() { }
            public NameNotFoundException(string name) : base(name) { }
        }
    }
}
