using System;
using System.Threading.Tasks;
using Android.App;
using Android.Runtime;
using AndroidX.Lifecycle;
using AndroidX.Work;
using Garvivik.Client.Droid.Workers;

namespace Garvivik.Client.Droid
{
    /// <summary>
    /// Name fixes the Java class name recorded in the manifest. Crashlytics collection is off by
    /// default through metadata, and the ads metadata is read by the Google Mobile Ads SDK.
    /// </summary>
    // The Name sets the Java class name written into the manifest, so any code or configuration
    // that refers to the application by that name must change along with it.
    [Application(
        Icon = "@mipmap/ic_launcher", RoundIcon = "@mipmap/ic_launcher_round", Name = "jp.co.garvivik.GarvivikApplication", Label = "@string/app_name", Theme = "@style/AppTheme.NoActionBar", 
        // ネイティブライブラリのサイズを縮小するための指定
        // 参考：https://developer.android.com/guide/topics/manifest/application-element?hl=ja#extractNativeLibs
        ExtractNativeLibs = true, 
        // ネットワークセキュリティ設定のXMLを配置するための情報
        // 参考：https://developer.android.com/training/articles/security-config?hl=ja#manifest
        NetworkSecurityConfig = "@xml/network_security_config",
        // ハードウェアアクセラレーションの有効化
        // アプリケーション要素で有効化すると全画面でハードウェアアクセラレーションが効く
        // 参考：https://developer.android.com/guide/topics/graphics/hardware-accel?hl=ja#controlling
        HardwareAccelerated = true,
        ResizeableActivity = true)]
    // 通知アイコン：Firebase Cloud Messaging で既定として使用されるイメージ
    [MetaData("com.google.firebase.messaging.default_notification_icon", Resource = "@drawable/notification_icon")]
    // 通知色：Firebase Cloud Messaging で既定として使用される通知色
    [MetaData("com.google.firebase.messaging.default_notification_color", Resource = "@color/white")]
    // Firebase Crashlytics の既定とする自動収集を無効化する
    [MetaData("firebase_crashlytics_collection_enabled", Value = "false")]
    // 一貫ビューアビリティのためAdMobアプリID設定(本番)
    [MetaData("com.google.android.gms.ads.APPLICATION_ID", Value = "ca-app-pub-0000000000000000~0000000000")]
    // Ad Manager向けにアプリを設定する(Rubicon遅延ロードを使用しているため必要)
    [MetaData("com.google.android.gms.ads.AD_MANAGER_APP", Value = "true")]
    public class AndroidApplication : Application, ILifecycleEventObserver
    {
        public AndroidApplication(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();
            // BootstrapActivity reads GarvivikApplication.Current at once, so creation is awaited here.
            PlatformGarvivikApplication.Register(PlatformGarvivikApplication.CreateForAndroidApplicationAsync(this, Task.CompletedTask, null).GetAwaiter().GetResult());
            PlatformGarvivikApplication.Current.ObserveCurrentActivity(this);
            // The observer subscribes before the notification starts, so messages held until now are shown.
            PlatformGarvivikApplication.Current.NotificationObserver.Start();
            PlatformGarvivikApplication.Current.GarvivikNotification.Start();
            ProcessLifecycleOwner.Get().Lifecycle.AddObserver(this);
        }

        /// <summary>The whole app comes to the foreground (ON_START) or goes to the background (ON_STOP).</summary>
        public void OnStateChanged(ILifecycleOwner source, Lifecycle.Event e)
        {
            var app = PlatformGarvivikApplication.Current;
            if (e == Lifecycle.Event.OnStart)
                app.SystemNotifier.PrepareForForeground();
            else if (e == Lifecycle.Event.OnStop)
            {
                app.SystemNotifier.PrepareForBackground();
                if (!app.SuspendSyncOnApplicationSwitch)
                    WorkManager.GetInstance(this).EnqueueUniqueWork(nameof(OnEnterBackgroundWorker), ExistingWorkPolicy.Keep,
                        OneTimeWorkRequest.Builder.From<OnEnterBackgroundWorker>().Build());
                // The suspension covers only this switch to the camera or picker.
                app.SuspendSyncOnApplicationSwitch = false;
            }
        }
    }
}
