/*
 * Runs the Android side of application startup for the shared GarvivikApplication base. Overrides
 * pick the screen the bootstrap activity hands off to: first run, normal run, data migration or
 * initialization error. Each hand-off waits for the first BootstrapActivity published by
 * CurrentActivity, switches to the main thread, starts the next activity without animation and
 * then finishes the bootstrap activity. Database startup tries the existing file, then the last
 * backup of the previous schema version, then a new login from backed-up credentials, moving a
 * failing file aside first. Crash hooks unwrap unobserved task exceptions, restart on
 * ItemNotFoundException and clear the stored user client id when user context setup fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using JetBrains.Annotations;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Logics;
using Garvivik.Client.Droid.Migration.FromV1;
using Garvivik.Client.Droid.Notifications;
using Garvivik.Client.Droid.Serialization;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views;
using Garvivik.Client.Droid.Views.Calendar;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Procedures.Miscellaneous;
using Garvivik.Client.Packaging;
using Garvivik.Client.Repositories;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared;
using Mio;
using Mio.Destructive;
using PreferencesKey = Garvivik.Client.Infrastructures.PreferencesStorage.Key;

namespace Garvivik.Client.Droid
{
    public partial class PlatformGarvivikApplication
    {
        /// <summary>
        /// Applies purchases the store still holds unhandled to the local user context, then
        /// refreshes the in-memory copies from the stored data.
        /// </summary>
        public async Task CompleteUnfinishedPurchases()
        {
            RestorationResponseSet restoration = await PlatformCommerceService.ActivateUnhandledPurchasesAsync();
            // A null response means there is nothing to apply, so no repository is opened and no
            // status is refreshed.
            if (restoration == null)
            {
                return;
            }

            // All three status updates share one transaction, and CompleteTransaction commits them
            // together at the end of the block.
            using (IUserContextRepository repository = DbRepositories.UserContextWithTransaction())
            {
                UserContext.PlanStatus.UpdateWith(repository, restoration.PlanStatuses);
                UserContext.StampSetStatus.UpdateWith(repository, restoration.StampSetStatuses, null);
                UserContext.ThemeStatus.UpdateWith(repository, restoration.ThemeStatuses);
                repository.CompleteTransaction();
            }

            // The refreshes come after the using block, so they read the statuses only once the
            // transaction has been committed and the repository disposed.
            UserContext.PlanStatus.Refresh();
            UserContext.ThemeStatus.Refresh();
            // This tests only HasValue, so ad removal is activated whenever the response carries
            // any value, whatever that value is.
            if (restoration.AdRemovalStatus.HasValue)
            {
                new AdRemoval().Activate();
            }

            UserContext.StampSets.Refresh();
        }

        protected override GarvivikApplication.Initializers InitializersInstance => _platformInitializersInstance;

        /// <summary>
        /// Created on first access and kept in _migrator for every later call.
        /// </summary>
        public Migrator Migrator => _migrator ?? (_migrator = new Migrator());

        public void StartFromMainLauncher(Intent mainLauncherIntent)
        {
            // Stored before Start runs; OnBeforeUserInitializeAsync reads this field to find the
            // InitialContentArgs extra.
            _mainLauncherIntent = mainLauncherIntent;
            Start();
            FirebaseMessaging.HandleLauncherIntent(mainLauncherIntent);
        }

        public Task RestartAsync()
        {
            return PrepareApplicationAsync();
        }

        public Task<bool> ReinitializeAsync(bool waitForCalendarInitialize = true)
        {
            return _platformInitializersInstance.Reinitializer.ReinitializeAsync(this, waitForCalendarInitialize);
        }

        /// <summary>
        /// Opens the plan-expired screen in either of two cases. The first is a previous plan
        /// stored for expiration guidance whose string form is not empty. The second is
        /// ShouldRaiseExpirationProcess being true. If neither holds, nothing is started.
        /// </summary>
        public void TransitToPlanExpirationIfNeeded(Context context)
        {
            Logger.Info("プラン期限切れ状態のチェックを行います。");
            string planExpiredState = PreferencesStorage.GetPreviousPlanForExpirationGuidance()?.ToString();
            bool hasPlanExpiredState = !string.IsNullOrEmpty(planExpiredState);
            if (hasPlanExpiredState || UserContext.PlanStatus.ShouldRaiseExpirationProcess.Value)
            {
                new PlanExpiredActivity.Args().Start(context);
            }
        }

        public void ObserveCurrentActivity(Application application)
        {
            // _activityObserver receives the lifecycle callbacks; the hand-off methods below wait
            // on CurrentActivity for the bootstrap activity.
            application.RegisterActivityLifecycleCallbacks(_activityObserver);
        }

        protected override Task PrepareApplicationAsync()
        {
            return _preparation.PrepareAsync();
        }

        protected override Task<GarvivikApplication.StartupState> GetStartupStateCoreAsync()
        {
            // Returns the task cached in _startupStateTask; OnInitializationResultCleared replaces
            // it, so later calls see the new task.
            return _startupStateTask;
        }

        protected override async Task OnBeforeStartAsync()
        {
            // The Android update operations are registered before the base start logic runs. The
            // analytics tracker task is awaited only after that.
            ApplicationUpdater.RegisterOperations(_updateOperations, DeviceTypes.Android);
            await base.OnBeforeStartAsync().ConfigureAwait(false);
            await _analyticsTracker.ConfigureAwait(false);
        }

        protected override Task OnBeforeUserInitializeAsync()
        {
            // The extra is read only when a launcher intent was stored and it carries
            // "InitialContentArgs"; otherwise the args stay null.
            IInitialContentFragmentArgs initialContentArgs = _mainLauncherIntent?.HasExtra("InitialContentArgs") ?? false
                ? BundleSerializer.Get<IInitialContentFragmentArgs>(_mainLauncherIntent, "InitialContentArgs")
                : null;

            // The main tab intent is built in a profiled task here, so NormalRunAsync can await it
            // later instead of building it then.
            _mainTabActivityIntentTask = ProfileRunAsync("MainTabActivityIntentTask", () =>
            {
                var args = new MainTabActivity.Args();
                // With no args the kind falls back to 0 before the cast to MainTabContentKind.
                args.InitialContentKind = (MainTabContentKind)(initialContentArgs?.ContentKind ?? 0);
                args.InitialContentArgs = initialContentArgs;
                return args.ToIntent(Application.Context);
            });

            BeforeUserInitializeAsync(() =>
            {
                // Reads UpdateNotification and discards the value, so only the getter's work runs,
                // on a pool thread. Any exception is logged as a warning.
                _ = UpdateNotification;
            }).Forget();

            BeforeUserInitializeAsync(() =>
            {
                // The serialized result is discarded; only running the serializer for these
                // calendar args matters here.
                BundleSerializer.Serialize(new VerticalCalendarFragment.Args
                {
                    InitialDate = Clock.Now().UserDate,
                    ShowDrawer = false,
                });
            }).Forget();

            return base.OnBeforeUserInitializeAsync();
        }

        protected override async Task OnUserInitializedAsync()
        {
            SafeInitializeOnWorkThread(() =>
            {
                // Each SafeInitializeOnWorkThread call reads a value only to make its getter run
                // away from the caller; the tasks are not awaited.
                _ = UserContext.PlanStatus;
            }).Forget();

            // The package name is read only for a theme that is not built in.
            if (!((IGarvivikPackage)Theme.Current).IsBuiltin)
            {
                SafeInitializeOnWorkThread(() =>
                {
                    _ = ((IGarvivikPackage)Theme.Current).Name;
                }).Forget();
            }

            SafeInitializeOnWorkThread(async () =>
            {
                await Initialization.CalendarInitialized.ConfigureAwait(false);
                // The one-millisecond delay makes the rest run as a later continuation instead of
                // inside the completion of CalendarInitialized.
                await Task.Delay(1).ConfigureAwait(false);
                // The container is built for the single week that holds the user's current date,
                // starting on the preferred head day of week, and then discarded.
                new CalendarAdornerContainer(
                    new[]
                    {
                        UserWeek.FromDate(Clock.Now().UserDate, UserContext.UserPreference.HeadDayOfWeek.Value.ToDayOfWeek()),
                    },
                    4);
            }).Forget();

            await base.OnUserInitializedAsync();
        }

        protected override async Task FirstRunAsync()
        {
            // FirstAsync skips null values and completes on the first BootstrapActivity that
            // CurrentActivity publishes.
            BootstrapActivity activity = await CurrentActivity
                .OfType<BootstrapActivity>()
                .FirstAsync(x => x != null)
                .ToTask()
                .ConfigureAwait(false);
            await UIDispatcher.OnMainThread();
            // Starts the introduction before finishing the bootstrap activity, so the task still
            // has an activity from which to launch it.
            ShowFirstRun(activity, ActivityFlags.NoAnimation);
            activity.Finish();
        }

        public void ShowFirstRun(Context context, ActivityFlags flags = 0)
        {
            Intent intent = new IntroductionActivity.Args().ToIntent(context);
            intent.SetFlags(flags);
            context.StartActivity(intent);
            // Launch is reported as completed once the introduction activity has been requested.
            Initialization.ReportLaunchCompleted();
        }

        protected override async Task NormalRunAsync()
        {
            using (IProfilerSession session = InitializeProfilerSession?.CreateChildSession("NormalRun", ProfilerCategory.Logics))
            {
                // Set before any waiting, so the flag is already true while the bootstrap activity
                // and intent are still pending.
                FromNormalRun = true;
                BootstrapActivity activity = await session.ProfileAsync(
                        "WaitForBootstrapActivity",
                        () => CurrentActivity
                            .OfType<BootstrapActivity>()
                            .FirstAsync(x => x != null)
                            .ToTask())
                    .ConfigureAwait(false);

                Intent intent = null;
                // The task exists only if OnBeforeUserInitializeAsync built it; otherwise a null
                // prefetched intent is passed on.
                if (_mainTabActivityIntentTask != null)
                {
                    intent = await session.ProfileAsync(
                            "WaitForMainTabActivityIntent",
                            () => _mainTabActivityIntentTask)
                        .ConfigureAwait(false);
                }

                using (session?.Profile("OnMainThread", ProfilerCategory.Logics))
                {
                    await UIDispatcher.OnMainThread();
                }

                using (session?.Profile("ShowNormalRun", ProfilerCategory.Logics))
                {
                    // Passing a transition override of (0, 0) after the activity starts keeps the
                    // hand-off from the bootstrap screen free of animation.
                    await ShowNormalRun(
                        activity,
                        startStickyNotificationBar: true,
                        flags: ActivityFlags.NoAnimation,
                        requirePasscode: false,
                        prefetchedIntent: intent,
                        postStartActivity: () => activity.OverridePendingTransition(0, 0),
                        session: session);
                }

                activity.Finish();
            }
        }

        protected override async Task MigrationFromV3RunAsync()
        {
            BootstrapActivity activity = await CurrentActivity
                .OfType<BootstrapActivity>()
                .FirstAsync(x => x != null)
                .ToTask()
                .ConfigureAwait(false);
            await UIDispatcher.OnMainThread();
            // The migration screen gets the FromV1 migrator provider and is started with request
            // code 0 just before the bootstrap activity finishes.
            Intent intent = new DataMigrationActivity.Args
                {
                    MigratorProvider = new DataMigrationViewModel.IMigratorProvider.FromV1(),
                }
                .ToIntent(activity)
                .SetFlags(ActivityFlags.NoAnimation);
            activity.StartActivityForResult(intent, 0);
            activity.Finish();
        }

        protected override async Task OnInitializationErrorAsync()
        {
            // Here the main-thread switch and the launch report both come before the wait for the
            // bootstrap activity.
            await UIDispatcher.OnMainThread();
            Initialization.ReportLaunchCompleted();
            BootstrapActivity activity = await CurrentActivity
                .OfType<BootstrapActivity>()
                .FirstAsync(x => x != null)
                .ToTask();
            Intent intent = new InitializationErrorActivity.Args().ToIntent(activity);
            intent.SetFlags(ActivityFlags.NoAnimation);
            activity.StartActivity(intent);
            activity.Finish();
        }

        protected override Task InitializePlatformCalendar()
        {
            ExternalCalendarService.RegisterService(CalendarProviderCalendarService);
            return Task.CompletedTask;
        }

        protected override void OnInitializationResultCleared()
        {
            base.OnInitializationResultCleared();
            // A new startup state task is created, so GetStartupStateCoreAsync stops returning the
            // cleared result. The reinitializer result is reset along with it.
            _startupStateTask = GetStartupStateCoreCoreAsync();
            _platformInitializersInstance.Reinitializer.ResetReinitializationResult();
        }

        protected override Task BeforeSyncOnLaunched(CancellationToken cancellationToken)
        {
            // Waits five seconds before the launch sync. A cancelled token ends the delay early as
            // a cancelled task.
            return Task.Delay(5000, cancellationToken);
        }

        public static DefaultDbRepositorySettings GetRepositorySettings([NotNull] GarvivikDirectories garvivikDirectories, IPreferencesStorage preferencesStorage)
        {
            return new DefaultDbRepositorySettings(garvivikDirectories, null, null);
        }

        /// <summary>
        /// Moves the current database file aside instead of deleting it, then removes the stored
        /// default calendar set id and the current theme id.
        /// </summary>
        private void DisableDatabase()
        {
            FilePath databasePath = Directories.GetCurrentDatabase(this);
            if (databasePath.Exists())
            {
                DirectoryPath disabledDirectory = databasePath.Parent.ChildDirectory("DisabledDatabases").EnsureCreated();
                try
                {
                    // Older moved files are removed first; any failure there is ignored so that
                    // the move below still happens.
                    disabledDirectory.DeleteEntriesSafely(null);
                }
                catch
                {
                }

                // The name uses the real clock with seven fractional-second digits, so two moves
                // seldom produce the same backup name.
                string fileName = $"backup_{Clock.RealNow().DateTime:yyyyMMdd-HHmmss-fffffff}.realm";
                databasePath.AsDestructive().MoveTo(disabledDirectory.ChildFile(fileName).AsDestructive());
                Logger.Warn("DB を初期化しました; 以前の DB は '" + fileName + "' に移動されました");
            }

            PreferencesStorage.Remove(PreferencesKey.DefaultCalendarSetId);
            PlatformVolatileStorage.Remove(PlatformVolatileStorage.Key.CurrentThemeId);
        }

        internal static void OnTaskScheduler_UnobservedTaskException(object _, UnobservedTaskExceptionEventArgs e)
        {
            // An exception already observed is left alone.
            if (e.Observed) return;
            AggregateException exception = e.Exception;

            // A single inner exception is unwrapped; with two or more, the whole
            // AggregateException is kept.
            Exception unhandled = exception.InnerExceptions.Count == 1
                ? exception.InnerException
                :exception;

            var unhandledException = new UnhandledException(unhandled);
            // Throwing from a pool work item makes the wrapped exception escape as an unhandled
            // exception instead of staying unobserved.
            ThreadPool.QueueUserWorkItem(s => { throw (Exception)s; }, unhandledException);
            e.SetObserved();
        }

        private void OnAppDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Exception objects that are not Exception instances are ignored.
            if (e.ExceptionObject is Exception ex)
            {
                // A missing item is sent as a problem report and the app restarts; the crash
                // report and the user client id cleanup are skipped.
                if (ex is ItemNotFoundException _)
                {
                    ProblemReport.Send(ProblemReportCategory.ItemNotFound, Logger.StringifyException(null, ex));
                    this.ShutdownAndRestart();
                    return;
                }

                CrashReport.Collect(ex);

                HandleUserContextInitializationException(ex);
            }
        }

        internal static string BaseInstallationPath()
        {
            // 使用可能容量の確認
            using (StatFs stat = new StatFs(Android.App.Application.Context.DataDir.CanonicalPath))
            {
                // Integer division by 1 << 20 (1,048,576) floors to whole megabytes: 3,500,000
                // available bytes gives 3.
                long freeSizeMb = stat.AvailableBytes / (1 << 20);
                return $"DocumentFreeSizeMB={freeSizeMb}";
            }
        }

        /// <summary>
        /// Makes absolutePath relative to origin and adds the prefix. For example, origin
        /// "/data/app", path "/data/app/db/x.realm" and prefix "Docs" give "Docs/db/x.realm".
        /// </summary>
        internal static string ConstructRelativePath(string prefix, DirectoryPath origin, string absolutePath)
        {
            // The trailing slash makes the origin act as a directory for MakeRelativeUri.
            // UnescapeDataString turns escapes such as %20 back into their characters.
            var baseUri = new Uri("file://" + origin.AsDestructive().FullName + "/");
            return prefix + "/" + Uri.UnescapeDataString(baseUri.MakeRelativeUri(new Uri("file://" + absolutePath)).ToString());
        }

        /// <summary>
        /// Runs the action on a pool thread and logs any exception as a warning, so the returned
        /// task never faults and can safely be discarded with Forget.
        /// </summary>
        internal static Task BeforeUserInitializeAsync(Action action)
        {
            return Task.Run(() =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    Logger.Warn(Logger.StringifyException("投機的初期化で例外が発生しました。", ex));
                }
            });
        }

        private void ReportError()
        {
            Task.Run(() => TryReportCrashesAsync()).Forget();
        }

        private async Task<bool> HasUserAsync()
        {
            // With no user client id stored, the user counts as present only if backed-up
            // credentials exist and a login with them succeeds.
            if (!PreferencesStorage.IsUserClientIdSet())
            {
                (UserId userId, UserClientId userClientId, PlainAuthenticationToken apiToken)? backupAuthentication = BackupStorage.GetAuthenticationOrNull();

                if (backupAuthentication == null)
                {
                    return false;
                }

                (UserId userId, UserClientId userClientId, PlainAuthenticationToken apiToken) = backupAuthentication.Value;
                var authenticationProvider = new AdHocUserAuthenticationProvider(userId, userClientId, apiToken);
                Logger.Info($"認証情報のバックアップが存在するため、復元を試みます (UserId: {backupAuthentication.Value.userId}, UserClientId: {backupAuthentication.Value.userClientId})。");

                // The database is moved aside before the backup login; a failed login throws out
                // of this method through ThrowIfNotSucceeded.
                DisableDatabase();

                var result = await ((PlatformUserCreation)CreateUserCreation()).LoginFromBackupAsync(authenticationProvider, true).ConfigureAwait(false);
                result.ThrowIfNotSucceeded();
            }

            // DisableDatabase removes DefaultCalendarSetId, so after the backup path this key is
            // absent unless the login writes it again.
            bool isCalendarCustomized = (PreferencesStorage.GetInt64(PreferencesKey.DefaultCalendarSetId) != null);
            if (isCalendarCustomized)
            {
                // Calendar set creation is started and stored in _calendarCreationTask; it is not
                // awaited here.
                _calendarCreationTask = this.ProfileRunAsync(
                    "CalendarCreationTask",
                    () => Calendar.CalendarSetItems.InitializeIfNeeded());
            }

            return true;
        }

        /// <summary>
        /// Removes the stored UserClientId when the exception is a
        /// UserContextInitializationException or an AggregateException whose direct inner
        /// exceptions include one. A failure during removal is logged and not rethrown.
        /// </summary>
        private void HandleUserContextInitializationException(Exception ex)
        {
            try
            {
                if (ex is UserContextInitializationException)
                {
                    Logger.Error($"UserContext の初期化に失敗したため PreferencesStorage から UserClientId を削除します。");
                    PreferencesStorage.Remove(PreferencesKey.UserClientId);
                }
                else if (ex is AggregateException aex && aex.InnerExceptions.OfType<UserContextInitializationException>().Any())
                {
                    Logger.Error($"UserContext の初期化に失敗したため PreferencesStorage から UserClientId を削除します。");
                    PreferencesStorage.Remove(PreferencesKey.UserClientId);
                }
            }
            catch (Exception removeEx)
            {
                Logger.Error(Logger.StringifyException("PreferencesStorage から UserClientId を削除するのに失敗しました。", removeEx));
            }
        }

        /// <summary>
        /// Returns true as soon as one stage gets a usable database, and false once all stages
        /// fail. Any exception is reported and turned into false.
        /// </summary>
        private async Task<bool> SafeInitializeDatabaseAsync(DefaultDbRepositoryFactory repositoryFactory)
        {
            try
            {
                ulong? lastSchemaVersion = PlatformVolatileStorage.GetLastSchemaVersion();
                DestructiveFilePath databasePath = repositoryFactory.RepositorySettings.DatabasePath.AsDestructive();
                // A schema change is detected only when a previous version was recorded. The
                // last-version backup is taken here, before DisableDatabase can move the file
                // away.
                if (lastSchemaVersion != null && lastSchemaVersion != repositoryFactory.RepositorySettings.SchemaVersion)
                {
                    Logger.Info($"スキーマバージョンが異なるため前回のスキーマバージョンの最終バックアップを取得します。");
                    TryCreateLastVersionBackup(lastSchemaVersion.Value, databasePath);
                }

                if (databasePath.Exists())
                {
                    // If the existing file cannot be opened, it is moved aside so that the later
                    // stages start from an empty path.
                    var dbResult = await InitializeDatabaseFileAsync(repositoryFactory, "データベース初期化");
                    if (dbResult)
                    {
                        return true;
                    }

                    DisableDatabase();
                    Logger.Info($"前回のデータベースファイルを無効化しました。");
                }
                else
                {
                    ProblemReport.Send(
                        ProblemReportCategory.DatabaseInitialization,
                        "現在のデータベースファイルが存在しません。");
                }

                // Same test as above. For example, a recorded version 12 with current version 13
                // tries the version 12 backup; when the two are equal, this stage is skipped.
                if (lastSchemaVersion != null && lastSchemaVersion.Value != repositoryFactory.RepositorySettings.SchemaVersion)
                {
                    Logger.Info($"前回のスキーマバージョン {lastSchemaVersion.Value} の最終バックアップから復元し、再試行を試みます。");
                    DestructiveFilePath lastSchemaVersionBackup = GetSchemaLatestBackupFile(databasePath, lastSchemaVersion.Value);

                    if (lastSchemaVersionBackup.Exists())
                    {
                        try
                        {
                            // A copy failure is reported, but the retry below still runs against
                            // whatever file is then at the path.
                            lastSchemaVersionBackup.CopyTo(databasePath);
                        }
                        catch (Exception ex)
                        {
                            ProblemReport.Send(ProblemReportCategory.DatabaseInitialization, "バックアップ DB を復元しての初期化再試行に失敗しました。", e: ex);
                        }

                        var dbResult = await InitializeDatabaseFileAsync(repositoryFactory, "バックアップ DB を復元しての初期化再試行");
                        if (dbResult)
                        {
                            ProblemReport.Send(
                                ProblemReportCategory.DatabaseInitialization,
                                $"前回のスキーマバージョン {lastSchemaVersion.Value} の最終バックアップから復元して成功しました。");
                            return true;
                        }
                    }
                    else
                    {
                        Logger.Info($"前回のスキーマバージョン {lastSchemaVersion.Value} の最終バックアップが存在しません。");
                    }
                }

                (UserId userId, UserClientId userClientId, PlainAuthenticationToken apiToken)? backupAuthentication = BackupStorage.GetAuthenticationOrNull();
                // The last stage moves any file aside and logs in again from backed-up
                // credentials. The false argument differs from the one used in HasUserAsync.
                if (backupAuthentication.HasValue)
                {
                    (UserId userId, UserClientId userClientId, PlainAuthenticationToken apiToken) = backupAuthentication.Value;
                    var authenticationProvider = new AdHocUserAuthenticationProvider(userId, userClientId, apiToken);
                    Logger.Info($"データベースの初期化に失敗しているため、バックアップ情報を用いて再ログインを試みます (UserId: {backupAuthentication.Value.userId}, UserClientId: {backupAuthentication.Value.userClientId})。");

                    DisableDatabase();

                    var loginResult = await ((PlatformUserCreation)CreateUserCreation()).LoginFromBackupAsync(authenticationProvider, false).ConfigureAwait(false);
                    if (loginResult.IsSucceeded)
                    {
                        ProblemReport.Send(ProblemReportCategory.DatabaseInitialization, "BackupStorage を利用した再ログインして成功しました。");
                        return true;
                    }

                    ProblemReport.Send(ProblemReportCategory.DatabaseInitialization, "BackupStorage を利用した再ログインに失敗しました。", e: loginResult.Exception);
                }
                else
                {
                    ProblemReport.Send(ProblemReportCategory.DatabaseInitialization, "BackupStorage に認証情報が存在しませんでした。");
                }

                return false;
            }
            catch (Exception ex)
            {
                ProblemReport.Send(
                    ProblemReportCategory.DatabaseInitialization,
                    "データベースの初期化中に例外が発生しました。",
                    e: ex);
                return false;
            }
        }

        /// <summary>
        /// Opens the database file through a user context repository and reads its first user;
        /// a failure is reported under the given label and gives false.
        /// </summary>
        private static Task<bool> InitializeDatabaseFileAsync(DefaultDbRepositoryFactory repositoryFactory, string label)
        {
            // Opening runs on a pool thread, so the caller's thread is not held while the file is
            // read.
            return Task.Run(() =>
            {
                try
                {
                    using (var repository = (IUserContextRepository)repositoryFactory.CreateDbRepository(typeof(IUserContextRepository)))
                    {
                        // The returned user is discarded; succeeding at the read is the test.
                        repository.GetFirstUserOrNull();
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    ProblemReport.Send(ProblemReportCategory.DatabaseInitialization, $"{label}に失敗しました。", e: ex);
                    return false;
                }
            });
        }

        /// <summary>
        /// Update operations keyed by version string; OnBeforeStartAsync registers them with
        /// ApplicationUpdater for Android.
        /// </summary>
        private static readonly Dictionary<string, ApplicationUpdater.Operation> _updateOperations =
            new Dictionary<string, ApplicationUpdater.Operation>
            {
                ["4.1.6"] = _ => { ConvertOnboardingStepToPlatform(); },
            };

        private static object _creationLock = new object();
    }
}
