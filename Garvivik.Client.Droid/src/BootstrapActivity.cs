/*
 * Launcher entry activity that decides whether this launch should start the app or only hand its
 * intent to notification handling and close. There are two hand-off cases: the activity is not the
 * root of its task, or a plain launcher intent arrives while an app task based on MainTabActivity
 * already exists. In either case it passes the intent to FirebaseMessaging.HandleLauncherIntent
 * and finishes. Otherwise it asks the application to start from the main launcher, creates the
 * analytics tracker, and only then runs base.OnCreate. Each of these steps is wrapped in the
 * profiler session's Profile call.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Content.Res;
using JetBrains.Annotations;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Droid.Diagnostics;
using Garvivik.Client.Droid.Notifications;
using Garvivik.Client.Droid.Views;

namespace Garvivik.Client.Droid
{
    [Activity(Name = "jp.co.garvivik.BootstrapActivity",
        Label = "@string/app_name",
        Theme = "@style/AppTheme.NoActionBar.WelcomeScreen",
        NoHistory = true,
        MainLauncher = true,
        ScreenOrientation = ScreenOrientation.Portrait)]
    [MetaData(name: "android.app.shortcuts", Resource = "@xml/shortcuts")]
    public class BootstrapActivity : AppCompatActivity
    {
        public const string ExtraInitialContentArgs = "InitialContentArgs";

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            Logger.Info("Start BootstrapActivity.OnCreate()");

            // When this activity is not the root of its task, it is treated as a duplicate: the
            // intent is forwarded and the activity closes without starting the app.
            if (!IsTaskRoot)
            {
                Notifications.FirebaseMessaging.HandleLauncherIntent(Intent);
                Logger.Info("BootstrapActivity が多重インスタンス化されたため Finish() します。");
                // base.OnCreate still runs before Finish, because Android throws if an activity's
                // OnCreate skips the base call.
                base.OnCreate(savedInstanceState);
                Finish();
                return;
            }
            using (var profilerSession = GarvivikApplication
                .Current
                .Initialization
                .GetProfilerSession()
                ?.CreateChildSession("BootstrapActivity.OnCreate", PlatformProfilerCategory.PlatformViewLifecycle))
            {
                // The task scan applies only once the app has been launched and the intent carries
                // the main launcher action.
                if (GarvivikApplication.Current.Initialization.IsLaunched)
                {
                    if (Intent?.Action == Intent.ActionMain)
                    {
                        var activityManager = global::Android.App.ActivityManager.FromContext(this);
                        var tasks = activityManager?.AppTasks;
                        // Compares each app task's base activity class name with MainTabActivity's
                        // Java class name. A null anywhere in that chain counts as no match, and a
                        // null task list gives false.
                        var hasTab = tasks?.Any(x =>
                            x.TaskInfo?.BaseActivity?.ClassName ==
                            Java.Lang.Class.FromType(typeof(MainTabActivity)).Name) == true;
                        if (hasTab)
                        {
                            Notifications.FirebaseMessaging.HandleLauncherIntent(Intent);
                            Logger.Info("既に MainTabActivity から起動された画面が存在するにもかかわらず BootstrapActivity から起動されたため BootstrapActivity を終了します。");
                            base.OnCreate(savedInstanceState);
                            Finish();
                            return;
                        }
                    }
                }

                profilerSession.Profile("StartFromMainLauncher",
                    () => { PlatformGarvivikApplication.Current.StartFromMainLauncher(Intent); });
                
                // The property is read only to force the tracker to be created now, and the value
                // is discarded.
                profilerSession.Profile("CreateAnalyticsTracker",() => { var _ = GarvivikApplication.Current.AnalyticsTracker;});

                // base.OnCreate runs last, after application startup has been requested.
                profilerSession.Profile("base.OnCreate",
                    () => base.OnCreate(savedInstanceState), PlatformProfilerCategory.PlatformViewLifecycle);
            }
        }
    }
}
