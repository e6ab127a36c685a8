using Android.App;
using AndroidX.Lifecycle;

namespace Garvivik.Client.Droid
{
    /// <summary>
    /// Name fixes the Java class name recorded in the manifest. Crashlytics collection is off by
    /// default through metadata, and the ads metadata is read by the Google Mobile Ads SDK.
    /// </summary>
    [Application(
        Name = "jp.co.garvivik.GarvivikApplication",
        ExtractNativeLibs = true,
        Label = "@string/app_name",
        NetworkSecurityConfig = "@xml/network_security_config",
        Icon = "@mipmap/ic_launcher",
        RoundIcon = "@mipmap/ic_launcher_round",
        Theme = "@style/AppTheme.NoActionBar",
        HardwareAccelerated = true,
        ResizeableActivity = true)]
    [MetaData("com.google.firebase.messaging.default_notification_icon", Resource = "@drawable/notification_icon")]
    [MetaData("com.google.firebase.messaging.default_notification_color", Resource = "@color/white")]
    [MetaData("firebase_crashlytics_collection_enabled", Value = "false")]
    [MetaData("com.google.android.gms.ads.APPLICATION_ID", Value = "ca-app-pub-0000000000000000~0000000000")]
    [MetaData("com.google.android.gms.ads.AD_MANAGER_APP", Value = "true")]
    public partial class AndroidApplication : Application, ILifecycleObserver
    {
    }
}
