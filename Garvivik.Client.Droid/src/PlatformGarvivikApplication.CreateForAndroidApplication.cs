/*
 * Builds the Android application object at startup while running slow setup work alongside it.
 * CreateForAndroidApplicationAsync starts CreateArgs on the thread pool, constructs the
 * application meanwhile, waits for the arguments and passes them to InitializeApplication.
 * CreateArgs creates directories, the master cache operator, preferences, repository factory and
 * volatile storage in sequence. It then starts background tasks (speculative user load, analytics,
 * metrics, directory creation, object id setup) and returns them unawaited inside InitialArgs. The
 * nested initializers replace the base user and calendar initializers so the calendar step can
 * wait for the application's calendar creation task.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Droid.Tracking;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Infrastructures.Tracking;
using Garvivik.Client.Repositories;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared;
using ProfilerSessionExtensions = Garvivik.Client.ProfilerSessionExtensions;

namespace Garvivik.Client.Droid
{
    public partial class PlatformGarvivikApplication : GarvivikApplication
    {
        #region クラス

        /// <summary>
        /// Calendar initializer that defers enabling the calendar provider service until the
        /// application's pending calendar creation has finished.
        /// </summary>
        private sealed class PlatformCalendarInitializer : CalendarInitializer
        {
            /// <summary>
            /// Runs the base preparation first, then waits for calendar creation, then applies the
            /// preference. The cast throws if the application is not a PlatformGarvivikApplication.
            /// </summary>
            protected override async Task OnBeforeInitialize(GarvivikApplication application, IProfilerSession session)
            {
                var platformApplication = (PlatformGarvivikApplication)application;
                await base.OnBeforeInitialize(application, session).ConfigureAwait(false);

                // A null task means no calendar creation was started, so there is nothing to wait
                // for.
                if (platformApplication._calendarCreationTask != null)
                {
                    await session.ProfileAsync("WaitForCalendarCreationTask", () => platformApplication._calendarCreationTask).ConfigureAwait(false);
                }

                // Enabling happens only after the creation task completes, so the service sees the
                // calendar once it exists.
                session.Profile(nameof(platformApplication.CalendarProviderCalendarService), () =>
                {
                    platformApplication.CalendarProviderCalendarService.SetEnabledByPreference();
                });
            }
        }

        /// <summary>
        /// Each initializer is created on first access and the same instance is returned
        /// afterwards. The overrides make the base class use the platform user and calendar
        /// initializers.
        /// </summary>
        private sealed class PlatformInitializers : Initializers
        {
            private Reinitializer _reinitializerI;
            public Reinitializer Reinitializer => _reinitializerI ??= new Reinitializer();

            private PlatformInitializer _platformInitializer;
            public PlatformInitializer PlatformInitializer => _platformInitializer ??= new PlatformInitializer();

            private PlatformUserInitializer _userInitializer;
            public override UserInitializer UserInitializer => _userInitializer ??= new PlatformUserInitializer();

            private PlatformCalendarInitializer _calendarInitializer;
            public override CalendarInitializer CalendarInitializer => _calendarInitializer ??= new PlatformCalendarInitializer();
        }

        #endregion

        #region 初期化

        /// <summary>
        /// Returns only after InitializeApplication has run. The tasks carried inside InitialArgs
        /// may still be running at that point.
        /// </summary>
        public static async Task<PlatformGarvivikApplication> CreateForAndroidApplicationAsync(IProfilerSession initializeProfilerSession, Context context, Task masterLoadPreparationTask)
        {
            using var createSession = initializeProfilerSession?.CreateChildSession("CreateGarvivikApplication", ProfilerCategory.Logics);
            // CreateArgs runs on the thread pool so its file and storage work overlaps with the
            // constructor on the next line.
            var argsTask = Task.Run(() => CreateArgs());
            var application = createSession.Profile("Create", () => new PlatformGarvivikApplication(initializeProfilerSession));
            // Because of ConfigureAwait(false), InitializeApplication may run on a thread pool
            // thread rather than the caller's thread.
            var args = await createSession.ProfileAsync("WaitForArgs", () => argsTask).ConfigureAwait(false);
            createSession.Profile("Initialize", () => InitializeApplication(application, args));
            return application;

            InitialArgs CreateArgs()
            {
                // This session shadows the outer createSession and is disposed when CreateArgs
                // returns.
                using var createSession = initializeProfilerSession?.CreateChildSession("CreateArgs", ProfilerCategory.Logics);

                GarvivikDirectories directories;
                using (createSession?.Profile("CreateDirectories", ProfilerCategory.Logics))
                {
                    directories = CreateGarvivikDirectories(context);
                    // Only the database directory is created synchronously, because the repository
                    // factory and the speculative database read below need it. The remaining
                    // directories are created in the background further down.
                    directories.Databases.EnsureCreated();
                }

                MasterCacheOperator masterCacheOperator;
                using (createSession?.Profile("RunMasterCachePreload", ProfilerCategory.Logics))
                {
                    masterCacheOperator = CreateMasterCacheOperator(directories, initializeProfilerSession);
                    // The continuation has no options, so preloading starts after
                    // masterLoadPreparationTask finishes, even if that task faulted. The
                    // continuation itself is not awaited.
                    masterLoadPreparationTask.ContinueWith(_ =>
                    {
                        try
                        {
                            masterCacheOperator.BeginPreloadCache();
                        }
                        catch (Exception ex)
                        {
                            // A failure to start the preload is logged as a warning and does not
                            // stop startup.
                            Logger.Warn(Logger.StringifyException("マスターキャッシュのプリロード開始に失敗しました。", ex));
                        }
                    });
                }

                IPreferencesStorage preferences;
                using (createSession?.Profile("CreatePreferencesStorage", ProfilerCategory.Logics))
                {
                    preferences = new PlatformPreferencesStorage(context);
                }

                DefaultDbRepositoryFactory repositoryFactory;
                using (createSession?.Profile("CreateRepositoryFactory", ProfilerCategory.Logics))
                {
                    repositoryFactory = new DefaultDbRepositoryFactory(GetRepositorySettings(directories, preferences), null);
                }

                PlatformVolatileStorage volatileStorage;
                using (createSession?.Profile("CreatePlatformVolatileStorage", ProfilerCategory.Logics))
                {
                    volatileStorage = new PlatformVolatileStorage(context);
                }

                Task<UserData> userDataTask;
                using (createSession?.Profile("RunDatabaseInitialization", ProfilerCategory.Logics))
                {
                    // The value can be null, which never equals the current schema version, so the
                    // speculative read is skipped in that case.
                    var lastSchemaVersion = volatileStorage.GetLastSchemaVersion();

                    // 前回起動時と異なるスキーマバージョンで起動した場合には最適化を行わない
                    if (lastSchemaVersion != repositoryFactory.RepositorySettings.SchemaVersion)
                    {
                        Logger.Info($"スキーマバージョンが {lastSchemaVersion?.ToString() ?? "(不明)"} から {repositoryFactory.RepositorySettings.SchemaVersion} に変更されたためデータベース初期化の投機的実行を行いませんでした。");
                        userDataTask = null;
                    }
                    // 前回起動時に最適化を行ってクラッシュした場合には最適化を行わない
                    else if (volatileStorage.GetBoolean(PlatformVolatileStorage.Key.RequireSafeDatabaseInitialization) ?? false)
                    {
                        // A missing flag counts as false. Once the catch block below sets it,
                        // later launches take this branch, since nothing here resets it.
                        Logger.Info("前回起動時にデータベース初期化の投機的実行に失敗したためデータベース初期化の投機的実行を行いませんでした。");
                        userDataTask = null;
                    }
                    else
                    {
                        Logger.Info("データベース初期化の投機的実行を行います。");
                        // Opens the user context repository and reads the first user in the
                        // background. The task's result is null both when there is no user and
                        // when the read fails. A null userDataTask means the read was not
                        // attempted.
                        userDataTask = Task.Run(() =>
                        {
                            using var initializeDatabaseSession = initializeProfilerSession?.CreateChildSession("InitializeDatabase", ProfilerCategory.Logics);
                            try
                            {
                                var repository = initializeDatabaseSession.Profile("CreateRepository", () => (IUserContextRepository)repositoryFactory.CreateDbRepository(typeof(IUserContextRepository)));
                                // The repository is disposed as soon as GetFirstUserOrNull
                                // returns.
                                using (repository)
                                {
                                    return initializeDatabaseSession.Profile("GetUser", () => repository.GetFirstUserOrNull());
                                }
                            }
                            catch (Exception e)
                            {
                                // The flag is set before the report is sent, so the next launch
                                // skips the speculative read even if sending the report throws.
                                volatileStorage.Set(PlatformVolatileStorage.Key.RequireSafeDatabaseInitialization, true);
                                ProblemReport.Send(ProblemReportCategory.DatabaseInitialization, "データベース初期化の投機的実行に失敗しました", null, null, e);
                                return null;
                            }
                        });
                    }
                }


                // region 以下は非同期で実行する.

                Task<FirebaseAnalyticsTracker> analyticsTrackerTask;
                // These tasks are only started here and are handed on unawaited through
                // InitialArgs.
                using (createSession?.Profile("RunAnalyticsTracker", ProfilerCategory.Logics)) analyticsTrackerTask = initializeProfilerSession.ProfileRunAsync("AnalyticsTracker", () => new FirebaseAnalyticsTracker(context));

                Task<IMetricsCollector> metricsCollectorTask;
                // The aggregate currently wraps a single collector, WidgetCountMetricsCollector.
                using (createSession?.Profile("RunMetricsCollector", ProfilerCategory.Logics)) metricsCollectorTask = initializeProfilerSession.ProfileRunAsync<IMetricsCollector>("MetricsCollector", () => new AggregateMetricsCollector(new IMetricsCollector[] { new WidgetCountMetricsCollector() }));

                Task ensureDirectoriesCreatedTask;
                using (createSession?.Profile("RunEnsureDirectoriesCreated", ProfilerCategory.Logics)) ensureDirectoriesCreatedTask = initializeProfilerSession.ProfileRunAsync("EnsureDirectoriesCreated", () => EnsureDirectoriesCreated());

                Task objectIdInitializationTask;
                using (createSession?.Profile("RunObjectIdInitializationTask", ProfilerCategory.Logics)) objectIdInitializationTask = Task.Run(() =>
                {
                    // Anything that depends on ClientObjectId must wait for
                    // objectIdInitializationTask.
                    ClientObjectId.Initialize();
                    Logger.Info("ClientObjectId の初期化が完了しました。");
                });
                // The InitialArgs arguments are positional, so the order must match its
                // constructor. It holds finished objects and pending tasks side by side.
                return new InitialArgs(directories, masterCacheOperator, preferences, volatileStorage, repositoryFactory, userDataTask, objectIdInitializationTask, ensureDirectoriesCreatedTask, analyticsTrackerTask, metricsCollectorTask);

                // Captures the directories created above and creates all of them, including
                // Databases, which already exists by this point.
                void EnsureDirectoriesCreated()
                {
                    directories.EnsureCreated();
                }
            }
        }

        #endregion
    }
}
