/*
 * Runs the application's startup flow. It works out a startup state from a recorded initialization
 * error, a stored user and the database setup. It starts the main tab activity and any overlay
 * screens on top of it, and it shows announcement and version-control dialogs. Several steps wait
 * on the CurrentActivity stream for the first GarvivikActivityBase, because dialogs and overlays
 * need a live activity. Both database error paths share one local function, which also queues
 * error reporting for after launch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Garvivik.Client.Diagnostics;
using static Garvivik.Client.Droid.Migration.FromV1.Locations;
using Garvivik.Client.Droid.Notifications;
using Garvivik.Client.Droid.Serialization;
using static Garvivik.Client.Droid.ViewModels.WebContentsViewModel;
using Garvivik.Client.Droid.Views;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics.Domains;
using Garvivik.Client.Logics.Procedures.Common;
using Garvivik.Shared.Linq;

namespace Garvivik.Client.Droid
{
    public partial class PlatformGarvivikApplication : GarvivikApplication
    {
        /// <summary>
        /// Fetches one announcement and acts on its runtime type. None ends at once, ShowAlert
        /// shows a dialog, and OpenInAppWeb opens the web contents activity. Any other type is only
        /// logged.
        /// </summary>
        private async Task ShowAnnouncementAsync()
        {
            Announcement.IPayload payload = await Announcement.GetAsync();
            if (payload is Announcement.None)
                return;

            if (payload is Announcement.ShowAlert showAlert)
            {
                // This waits until a GarvivikActivityBase is current, because the dialog needs an
                // activity to attach to.
                GarvivikActivityBase garvivikActivityBase = await CurrentActivity
                    .OfType<GarvivikActivityBase>()
                    .FirstAsync(x => x != null);
                // A non-null negative button text selects the two-button dialog; a null one gives
                // a dialog with only an OK button.
                IGarvivikDialog garvivikDialog = showAlert.NegativeButtonText != null
                    ? OkCancelAnnouncementDialog.Create(showAlert)
                    : OkOnlyAnnouncementDialog.Create(showAlert);
                await garvivikDialog.ShowAsync(garvivikActivityBase);
            }
            else if (payload is Announcement.OpenInAppWeb openInAppWeb)
            {
                // With no current activity the application context is used, which is why the
                // NewTask flag is set below: Android needs it to start an activity from a
                // non-activity context.
                var context = CurrentActivity.Value ?? Application.Context;
                Intent intent = new WebContentsActivity.Args(new
                        GenericWebViewContents(openInAppWeb.Href))
                    .ToIntent(context);
                intent.SetFlags(ActivityFlags.NewTask);
                context.StartActivity(intent);
            }
            else
            {
                Logger.Info($"Unknown type: {payload.GetType().Name}");
            }
        }

        /// <summary>
        /// Returns without showing anything when no version control data is found. Otherwise it
        /// waits for an activity and shows the force or suggest dialog with the same title, message
        /// and URL.
        /// </summary>
        private async Task CheckVersionControlAsync()
        {
            VersionControl versionControl = await VersionControl.GetOrNullAsync(new VersionControlSettings());
            if (versionControl == null)
                return;

            GarvivikActivityBase garvivikActivityBase = await CurrentActivity
                .OfType<GarvivikActivityBase>()
                .FirstAsync(x => x != null);
            // A forced update gets the dialog that cannot be cancelled.
            IGarvivikDialog garvivikDialog = versionControl.IsForceUpdate
                ? VersionControlForceUpdateDialog.Create(garvivikActivityBase, versionControl.Title, versionControl.Message, versionControl.UrlToOpen)
                : VersionControlSuggestUpdateDialog.Create(garvivikActivityBase, versionControl.Title, versionControl.Message, versionControl.UrlToOpen);
            await garvivikDialog.ShowAsync(garvivikActivityBase);
        }

        /// <summary>
        /// Decides how startup continues, in a fixed order. If already launched it returns Ok at
        /// once. Otherwise it checks for a recorded error, then arms error detection and registers
        /// the after-launch handler, then checks for a user. Only after that does it initialize the
        /// database, and only when no initialization task already exists. The first failing step
        /// decides the returned state.
        /// </summary>
        private async Task<StartupState> GetStartupStateCoreCoreAsync()
        {
            StartupState result;
            using (IProfilerSession session = InitializeProfilerSession?.CreateChildSession("GetStartupStateCoreAsync", ProfilerCategory.Logics))
            {
                result = StartupState.Ok;
                if (IsLaunched)
                    return result;

                // Shared by both error paths. It closes error detection, queues ReportError to run
                // after launch and stops the sticky notification service. Any exception from
                // stopping the service is swallowed, so the Error state is still returned.
                void OnDatabaseInitializationError()
                {
                    InitializationError.EndDetect(Directories);
                    Initialization.RegisterHandlerOnLaunched(new Action(ReportError));
                    try
                    {
                        StickyNotificationBar.Instance.StopService();
                    }
                    catch
                    {
                    }
                }

                // The profiled lambdas write to the captured result, so the check after each one
                // sees the outcome.
                session.Profile("HasError", () =>
                {
                    if (InitializationError.HasError(Directories))
                        result = StartupState.Error;
                });
                if (result == StartupState.Error)
                {
                    OnDatabaseInitializationError();
                    return result;
                }

                // Detection is begun only for a launch through the main launcher intent. The
                // handler registered next closes it with EndDetect once launch completes.
                session.Profile("BeginDetect", () =>
                {
                    if (_mainLauncherIntent != null)
                        InitializationError.BeginDetect(Directories);
                });
                session.Profile("RegisterHandlerOnLaunched", () =>
                {
                    // Runs after launch. It ends error detection, prepares notifications for the
                    // foreground and reports errors. It then flushes the log on a thread-pool task
                    // that nothing waits for.
                    Initialization.RegisterHandlerOnLaunched(() =>
                    {
                        InitializationError.EndDetect(Directories);
                        // On a cold start the process's ON_START comes before the user context
                        // exists, so the alarms of the last run are cancelled here, once it does.
                        SystemNotifier.PrepareForForeground();
                        ReportError();
                        Task.Run(() => Logger.FlushLog()).Forget();
                    });
                });

                await session.ProfileAsync("HasUserAsync", async () =>
                {
                    bool flag = await HasUserAsync().ConfigureAwait(false);
                    if (!flag)
                    {
                        // For example, with no user and the original database files present the
                        // state is MigrationFromV3; without those files it is FirstRun. Either way
                        // the database is disabled and the method returns before any
                        // initialization.
                        result = OriginalDatabaseFiles.Exists
                            ? StartupState.MigrationFromV3
                            : StartupState.FirstRun;
                        DisableDatabase();
                    }
                }, null, false).ConfigureAwait(false);

                if (result != StartupState.Ok)
                    return result;

                // When an initialization task already exists this block is skipped and the result
                // stays Ok.
                if (_databaseInitializationTask == null)
                {
                    Logger.Info("データベースの投機的ではない初期化を行います。");
                    await session.ProfileAsync("InitializeDatabase", async () =>
                    {
                        var repositoryFactory = _repositoryFactory;
                        // On success the schema version is stored and the flag requiring safe
                        // initialization is removed. On failure the state becomes Error and the
                        // shared error handling runs below.
                        bool flag = await SafeInitializeDatabaseAsync(repositoryFactory);
                        if (flag)
                        {
                            PlatformVolatileStorage.Set(PlatformVolatileStorage.Key.LastSchemaVersion,
                                repositoryFactory.RepositorySettings.SchemaVersion);
                            PlatformVolatileStorage.Remove(PlatformVolatileStorage.Key
                                .RequireSafeDatabaseInitialization);
                        }
                        else
                        {
                            result = StartupState.Error;
                        }
                    }, null, false);
                    Logger.FlushLog();
                }

                if (result == StartupState.Error)
                {
                    OnDatabaseInitializationError();
                    return result;
                }

                return result;
            }
        }

        /// <summary>
        /// Starts the main screen and then layers overlays over it. The sticky notification bar is
        /// started first when asked. The activity is then started, the caller's callback runs, and
        /// overlay screens are gathered and shown. Last, unfinished purchases are completed without
        /// being awaited.
        /// </summary>
        public async Task ShowNormalRun(
            Context context,
            bool startStickyNotificationBar,
            ActivityFlags flags,
            bool requirePasscode,
            Intent prefetchedIntent = null,
            Action postStartActivity = null,
            IProfilerSession session = null)
        {
            if (startStickyNotificationBar)
            {
                using (session?.Profile("StartOrUpdateStickyNotificationBar", ProfilerCategory.Logics))
                {
                    StickyNotificationBar.Instance.StartOrUpdateService(StickyNotificationBar.Args.Default);
                }
            }

            using (session?.Profile("StartActivity", ProfilerCategory.Logics))
            {
                // Initial content args come from the launcher intent's "InitialContentArgs" extra.
                // When it is missing, MainTab opens with the first ContentKind.
                IInitialContentFragmentArgs initialContentFragmentArgs = (_mainLauncherIntent?.HasExtra("InitialContentArgs") ?? false)
                    ? BundleSerializer.Get<IInitialContentFragmentArgs>(_mainLauncherIntent, "InitialContentArgs")
                    : null;
                // A prefetched intent replaces the MainTab intent entirely. The given flags are
                // set on whichever intent is used.
                Intent intent = prefetchedIntent ?? new MainTabActivity.Args
                {
                    InitialContentKind = initialContentFragmentArgs != null ? initialContentFragmentArgs.ContentKind : default(MainTabContentKind),
                    InitialContentArgs = initialContentFragmentArgs
                }.ToIntent(context);
                intent.SetFlags(flags);
                context.StartActivity(intent);
            }

            using (session?.Profile("PostStartActivity", ProfilerCategory.Logics))
            {
                postStartActivity?.Invoke();
            }

            var overlayActivityArgsList = new List<OverlayActivityArgs>();
            // Plan expiration takes precedence: when it applies, the monthly authentication check
            // is not run at all.
            if (UserContext.PlanStatus.ShouldRaiseExpirationProcess.Value)
            {
                GarvivikActivityBase garvivikActivityBase = await CurrentActivity
                    .OfType<GarvivikActivityBase>()
                    .FirstAsync(x => x != null);
                Current.TransitToPlanExpirationIfNeeded(garvivikActivityBase);
            }
            else if (await SmartPassMonthlyAuthActivity.IsAuthenticationRequired())
            {
                overlayActivityArgsList.Add(new SmartPassMonthlyAuthActivity.Args());
            }

            // Passcode verification is added only when the caller asks for it and the user has a
            // passcode enabled.
            if (requirePasscode && UserContext.IsPasscodeEnabled.Value)
            {
                overlayActivityArgsList.Add(new PasscodeActivity.Args
                {
                    Mode = PasscodeInput.InputMode.Verify,
                    ActivityFlags = ActivityFlags.NoAnimation
                });
            }

            if (!overlayActivityArgsList.IsEmpty())
            {
                // With a passcode enabled, the other overlays are started on the PasscodeActivity
                // once it becomes current, and the passcode args are filtered out of the merge.
                // This continuation is not awaited, so the method goes on without waiting for the
                // passcode screen.
                if (UserContext.IsPasscodeEnabled.Value)
                {
                    CurrentActivity
                        .OfType<PasscodeActivity>()
                        .FirstAsync(x => x != null)
                        .ToTask()
                        .ContinueWith(t =>
                        {
                            PasscodeActivity result = t.Result;
                            OverlayActivityArgsExtensions.MergeByPriority(overlayActivityArgsList
                                    .Where(x => !(x is PasscodeActivity.Args)))
                                ?.Start(result);
                        })
                        .Forget();
                }
                else
                {
                    GarvivikActivityBase garvivikActivityBase = await CurrentActivity
                        .OfType<GarvivikActivityBase>()
                        .FirstAsync(x => x != null);
                    // MergeByPriority can yield null, in which case no overlay is started.
                    OverlayActivityArgs overlayActivityArgs = OverlayActivityArgsExtensions.MergeByPriority(overlayActivityArgsList);
                    if (overlayActivityArgs != null)
                        garvivikActivityBase.TransitToOverlay(overlayActivityArgs);
                }
            }

            // Purchase completion is started and left running; ShowNormalRun returns without
            // waiting for it.
            CompleteUnfinishedPurchases().Forget();
        }
    }
}
