/*
 * Loads master tables, runs startup and restart steps once each, and supplies the Android
 * overrides for user initialization. The partial MasterCache reads one file per master type,
 * deserializes it, converts each record to a response object and stores the array on a
 * MasterDataResponse. InitialArgs carries the storages and pending startup tasks. Reinitializer
 * and PlatformInitializer each start their work on the thread pool under a lock and give the same
 * task to every later caller. Reinitializer restarts the application, checks its startup state and
 * initializes the user, then starts calendar and platform setup without awaiting them.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Serialization;
using Garvivik.Client.Droid.Serialization.MasterData;
using Garvivik.Client.Droid.Tracking;
using Garvivik.Client.Droid.Views;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Infrastructures.Tracking;
using Garvivik.Client.Logics;
using Garvivik.Client.Repositories;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Client.Themes;
using Garvivik.Shared;
using Garvivik.Shared.Disposables;
using Garvivik.Shared.Responses;
using IPreferencesStorage = Garvivik.Client.Infrastructures.IPreferencesStorage;

namespace Garvivik.Client.Droid
{
    public partial class PlatformGarvivikApplication
    {
        private partial class MasterCache : IMasterCache
        {
            /// <summary>
            /// Finds the file for TResponse through _fileNamesByType, then reads, deserializes and
            /// converts it in three steps. Each step is timed separately when a session is given.
            /// ConfigureAwait(false) lets the steps after the read continue on a pool thread. The
            /// result keeps the order of the deserialized records.
            /// </summary>
            private async Task<TResponse[]> ConvertAsync<TResponse, TMessagePackObject>(Func<TMessagePackObject, TResponse> converter, IProfilerSession? session)
                where TResponse : MasterResponseBase
            {
                var type = typeof(TResponse);
                var path = _fileNamesByType[type];
                byte[] data;
                // A null session gives using (null), which C# allows, so the step runs untimed.
                // With a session the scope name is built from the type, e.g.
                // "MasterCache.StampMasterResponse.ReadBytes".
                using (session?.Profile($"MasterCache.{type.Name}.ReadBytes", ProfilerCategory.Logics))
                {
                    data = await path.ReadAllBytesAsync().ConfigureAwait(false);
                }

                TMessagePackObject[] datas;
                using (session?.Profile($"MasterCache.{type.Name}.Deserialize", ProfilerCategory.Logics))
                {
                    datas = MasterDataSerializer.Deserialize<TMessagePackObject[]>(data);
                }

                using (session?.Profile($"MasterCache.{type.Name}.Convert", ProfilerCategory.Logics))
                {
                    // ToArray runs inside the using block. Select is lazy, so without it the
                    // converter would run after the Convert scope was disposed and its time would
                    // go unmeasured.
                    return datas.Select(x => converter(x))
                        .ToArray();
                }
            }

            /// <summary>
            /// Each Get*Async method awaits ConvertAsync, assigns the array to the matching
            /// MasterDataResponse property and returns that same array, since an assignment
            /// expression yields the assigned value.
            /// </summary>
            private async Task<ReadOnlyCalendarMasterResponse[]> GetReadOnlyCalendarMastersAsync(MasterDataResponse response, IProfilerSession? session)
            {
                // The property is assigned only after the await completes. If reading,
                // deserializing or converting throws, ReadOnlyCalendars keeps its earlier value.
                return response.ReadOnlyCalendars = await ConvertAsync<ReadOnlyCalendarMasterResponse, ReadOnlyCalendarMasterMessagePackObject>(x => x.ToResponse(), session)
                    .ConfigureAwait(false);
            }

            private async Task<ReadOnlyScheduleMasterResponse[]> GetReadOnlyScheduleMastersAsync(MasterDataResponse response, IProfilerSession? session)
            {
                return response.ReadOnlySchedules = await ConvertAsync<ReadOnlyScheduleMasterResponse, ReadOnlyScheduleMasterMessagePackObject>(x => x.ToResponse(), session)
                    .ConfigureAwait(false);
            }

            private async Task<StampSetContentMasterResponse[]> GetStampSetContentMastersAsync(MasterDataResponse response, IProfilerSession? session)
            {
                return response.StampSetContents = await ConvertAsync<StampSetContentMasterResponse, StampSetContentMasterMessagePackObject>(x => x.ToResponse(), session)
                    .ConfigureAwait(false);
            }

            private async Task<PredefinedContentUriMasterResponse[]> GetPredefinedContentUrisAsync(MasterDataResponse response, IProfilerSession? session)
            {
                return response.PredefinedContentUris = await ConvertAsync<PredefinedContentUriMasterResponse, PredefinedContentUriMasterMessagePackObject>(x => x.ToResponse(), session)
                    .ConfigureAwait(false);
            }

            private async Task<MasterNotificationFeedMasterResponse[]> GetMasterNotificationFeedsAsync(MasterDataResponse response, IProfilerSession? session)
            {
                return response.MasterNotificationFeeds = await ConvertAsync<MasterNotificationFeedMasterResponse, MasterNotificationFeedMasterMessagePackObject>(x => x.ToResponse(), session)
                    .ConfigureAwait(false);
            }

            private async Task<StampMasterResponse[]> GetStampMastersAsync(MasterDataResponse response, IProfilerSession? session)
            {
                return response.Stamps = await ConvertAsync<StampMasterResponse, StampMasterMessagePackObject>(x => x.ToResponse(), session)
                    .ConfigureAwait(false);
            }

            private async Task<StampSetMasterResponse[]> GetStampSetMastersAsync(MasterDataResponse response, IProfilerSession? session)
            {
                return response.StampSets = await ConvertAsync<StampSetMasterResponse, StampSetMasterMessagePackObject>(x => x.ToResponse(), session)
                    .ConfigureAwait(false);
            }

            private async Task<ThemeMasterResponse[]> GetThemeMastersAsync(MasterDataResponse response, IProfilerSession? session)
            {
                return response.Themes = await ConvertAsync<ThemeMasterResponse, ThemeMasterMessagePackObject>(x => x.ToResponse(), session)
                    .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Immutable holder for the objects and startup tasks that are passed in at launch. The
        /// nullable tasks may be null.
        /// </summary>
        public class InitialArgs
        {
            [NotNull]
            public GarvivikDirectories Directories { get; }
            [NotNull]
            public MasterCacheOperator MasterCacheOperator { get; }
            [NotNull]
            public IPreferencesStorage PreferencesStorage { get; }
            [NotNull]
            public PlatformVolatileStorage PlatformVolatileStorage { get; }
            [NotNull]
            public DefaultDbRepositoryFactory RepositoryFactory { get; }
            /// <summary>
            /// This task and ObjectIdInitializationTask and MetricsCollectorTask may be null.
            /// Callers must check before awaiting them.
            /// </summary>
            public Task<UserData>? DatabaseInitializationTask { get; }
            public Task? ObjectIdInitializationTask { get; }
            [NotNull]
            public Task EnsureDirectoriesCreatedTask { get; }
            [NotNull]
            public Task<FirebaseAnalyticsTracker> AnalyticsTrackerTask { get; }
            public Task<IMetricsCollector>? MetricsCollectorTask { get; }

            public InitialArgs([NotNull] GarvivikDirectories directories, [NotNull] MasterCacheOperator masterCacheOperator, [NotNull] IPreferencesStorage preferencesStorage, [NotNull] PlatformVolatileStorage platformVolatileStorage, [NotNull] DefaultDbRepositoryFactory repositoryFactory, Task<UserData>? databaseInitializationTask, Task? objectIdInitializationTask, [NotNull] Task ensureDirectoriesCreatedTask, [NotNull] Task<FirebaseAnalyticsTracker> analyticsTrackerTask, Task<IMetricsCollector>? metricsCollectorTask)
            {
                Directories = directories;
                MasterCacheOperator = masterCacheOperator;
                PreferencesStorage = preferencesStorage;
                PlatformVolatileStorage = platformVolatileStorage;
                RepositoryFactory = repositoryFactory;
                DatabaseInitializationTask = databaseInitializationTask;
                ObjectIdInitializationTask = objectIdInitializationTask;
                EnsureDirectoriesCreatedTask = ensureDirectoriesCreatedTask;
                AnalyticsTrackerTask = analyticsTrackerTask;
                MetricsCollectorTask = metricsCollectorTask;
            }
        }

        /// <summary>
        /// Runs reinitialization at most once per reset. Concurrent and later callers share a
        /// single Task&lt;bool&gt;.
        /// </summary>
        private class Reinitializer
        {
            private readonly object _lockObject = new object();
            private Task<bool>? _task;

            public Task<bool> ReinitializeAsync([NotNull] PlatformGarvivikApplication application, bool waitForCalendarInitialize)
            {
                lock (_lockObject)
                {
                    // Only the first call after construction or a reset starts work. A completed
                    // task, even one that returned false, is handed back again unchanged. Later
                    // callers' waitForCalendarInitialize is ignored, so the shared task follows
                    // the first caller's flag.
                    if (_task is null)
                    {
                        Logger.Info("Reinitialize 処理を開始します。");
                        // Task.Run unwraps the async lambda into a Task<bool>, so the lock is held
                        // only while the work is started.
                        _task = Task.Run(() => ReinitializeCoreAsync(application, waitForCalendarInitialize));
                    }
                    else if (!_task.IsCompleted)
                    {
                        Logger.Info("Reinitialize 処理は別のところで開始済なので、完了を待ちます。");
                    }

                    return _task;
                }
            }

            // 既に実行済の Reinitialize が失敗した時などに再実行できるようにする用
            public void ResetReinitializationResult()
            {
                lock (_lockObject)
                {
                    // Clears the stored task so the next ReinitializeAsync starts a new run. A run
                    // still in progress keeps going, and callers already holding its task still
                    // see its result.
                    _task = null;
                }
            }

            private async Task<bool> ReinitializeCoreAsync([NotNull] PlatformGarvivikApplication application, bool waitForCalendarInitialize)
            {
                // The session is named "Reinitialize(WaitCalendar)" when waiting is requested,
                // otherwise "Reinitialize". It is disposed when the method returns.
                using var session = Profiler.Instance.CreateSession("Reinitialize" + (waitForCalendarInitialize ? "(WaitCalendar)" : ""));
                try
                {
                    await session.ProfileAsync("RestartAsync", () => application.RestartAsync())
                        .ConfigureAwait(false);
                    GarvivikApplication.StartupState startupState = await session.ProfileAsync("GetStartupState", () => application.GetStartupStateAsync())
                        .ConfigureAwait(false);

                    Logger.Info($"Reinitialize State: {startupState}");
                    // Any state other than Ok ends the run with false, before the user is
                    // initialized.
                    if (startupState != GarvivikApplication.StartupState.Ok)
                    {
                        return false;
                    }

                    // User initialization is awaited, so it finishes before calendar and platform
                    // setup are started below.
                    await session.ProfileAsync("InitializeUser", () => application.Initialization.InitializeUserAsync(null))
                        .ConfigureAwait(false);
                    Logger.Info("ユーザーの初期化が終わりました。");

                    // The calendar task is not awaited, so this profile entry measures only its
                    // start. Its exceptions are not caught by the surrounding try.
                    session.Profile("RunInitializeCalendar", () => application.Initialization.InitializeCalendar(null).Forget());
                    // ContinueWith runs on any completion, including faults, so this message is
                    // logged even when platform setup failed.
                    session.Profile("RunPlatformInitializer", () =>
                        application._platformInitializersInstance.PlatformInitializer.InitializeAsync(application, Android.App.Application.Context)
                            .ContinueWith(_ =>
                            {
                                Logger.Info("プラットフォーム固有の初期化が終わりました。");
                                return;
                            }).Forget());

                    // Only when the flag is true does the run wait for CalendarInitialized and
                    // report launch completion. Otherwise it returns true as soon as both setups
                    // have started.
                    if (waitForCalendarInitialize)
                    {
                        await session.ProfileAsync("WaitForCalendarInitialized", () => application.Initialization.CalendarInitialized)
                            .ConfigureAwait(false);
                        Logger.Info("カレンダーの初期化完了を受け取りました。");
                        session.Profile("ReportLaunchCompleted", () => application.Initialization.ReportLaunchCompleted());
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    // Any exception from the awaited steps is logged and turned into false. That
                    // false result stays cached until ResetReinitializationResult is called.
                    Logger.Fatal(ex);
                    // Crashlytics,FirebasePerformance は固有のプロセスで初期化可能か試行している
                    // ので、ここで報告する必要はない。
                    return false;
                }
            }
        }

        /// <summary>
        /// Holds a task registered later through SetTask. PrepareAsync hands the same stored task
        /// to every caller, and SetTask may replace it.
        /// </summary>
        private class ApplicationPreparation
        {
            private Task _task;

            public void SetTask(Task task)
            {
                _task = task;
            }

            public Task PrepareAsync()
            {
                if (_task is null)
                {
                    // Calling PrepareAsync before SetTask throws instead of returning a null task.
                    throw new InvalidOperationException("実際の処理を登録しないまま ApplicationPreparation を呼びだしました。");
                }

                return _task;
            }
        }

        private class PlatformInitializer
        {
            private readonly object _lockObject = new object();
            private Task? _task;

            /// <summary>
            /// Uses the same lock-and-share pattern as Reinitializer, but there is no reset here,
            /// so InitializeCore runs at most once per instance.
            /// </summary>
            public Task InitializeAsync([NotNull] PlatformGarvivikApplication application, Android.Content.Context context)
            {
                lock (_lockObject)
                {
                    if (_task is null)
                    {
                        Logger.Info("PlatformInitialize 処理を開始します。");
                        _task = Task.Run(() => InitializeCore(application, context));
                    }
                    else if (!_task.IsCompleted)
                    {
                        Logger.Info("PlatformInitialize 処理は別のところで開始済なので、完了を待ちます。");
                    }

                    return _task;
                }
            }

            /// <summary>
            /// Runs synchronously. It only starts the modal checks and wires subscriptions, so the
            /// returned task finishes once wiring is done.
            /// </summary>
            private void InitializeCore([NotNull] PlatformGarvivikApplication application, Android.Content.Context context)
            {
                // 「メンテナンス中です」といったモーダルを表示する系の処理
                async Task ShowModalsAsync()
                {
                    // The version check is awaited first, so the announcement is shown only after
                    // it completes.
                    await application.CheckVersionControlAsync();
                    await application.ShowAnnouncementAsync();
                }

                // Not awaited, so the subscriptions below are wired without waiting for the modals
                // to close.
                ShowModalsAsync().Forget();

                // Server directives (e.g. check the password) for the application's lifetime; it adds itself to LifetimeDisposable.
                application.RegisterServerDirectivesNotation();

                // 容量オーバーのアラート系
                application.AttachmentFileOperator.QuotaExceeded
                    .SubscribeWeakWithLogging(_ =>
                    {
                        // Each QuotaExceeded emission starts the activity with the context passed
                        // to InitializeAsync. The subscription lives until LifetimeDisposable is
                        // disposed.
                        new AttachmentsQuotaExceededActivity.Args()
                            .Start(context);
                    })
                    .AddTo(application.LifetimeDisposable);

                // カレンダー枠に関わるものは今はウィジェットぐらいだと思うので、そちらの更新をスケジュールしておく
                application.Calendar.Restarted
                    .Merge(application.Theme.Changed.Select(_ => Unit.Default))
                    .SubscribeWeakWithLogging(_ =>
                    {
                        // Calendar restarts and theme changes are merged into one Unit stream.
                        // Each event from either source schedules one one-time widget update.
                        Workers.WidgetUpdateWorker.OneTimeRequest(Android.App.Application.Context, Workers.WidgetUpdateWorker.OneTimeRequestParameters.InAppDefault);
                    })
                    .AddTo(application.LifetimeDisposable);
            }
        }

        /// <summary>
        /// Each override casts the application to PlatformGarvivikApplication, so passing any other
        /// GarvivikApplication throws InvalidCastException.
        /// </summary>
        private sealed class PlatformUserInitializer : GarvivikApplication.UserInitializer
        {
            protected override async Task<IUserAuthenticationProvider?> GetAuthenticationProviderAsync(IUserAuthenticationProvider? authenticationProvider, GarvivikApplication application, IProfilerSession? session)
            {
                // Lookup order: renew the token if needed (the result is discarded), then use the
                // given provider, then the backup storage, then the base lookup.
                var platformApplication = (PlatformGarvivikApplication)application;
                // 初期化した時点でトークンの更新有無を確かめておく。
                // 問題があれば Reinitialize() が呼ばれる。
                _ = await session.ProfileAsync("RenewIfNeeded", () => application.CreateUserClientEdit().RenewIfNeeded())
                    .ConfigureAwait(false);

                if (authenticationProvider != null)
                {
                    return authenticationProvider;
                }

                using (session?.Profile("GetAuthenticationProviderFromBackupStorage", ProfilerCategory.Logics))
                {
                    var result = platformApplication.BackupStorage.GetAuthenticationOrNull();
                    if (result != null)
                    {
                        // The backup storage returns a nullable tuple. Its three parts become a
                        // provider built only from the stored credentials.
                        var (userId, userClientId, authenticationToken) = result.Value;
                        return new AdHocUserAuthenticationProvider(userId, userClientId, authenticationToken);
                    }
                }

                // Null is passed because this point is reached only when authenticationProvider
                // was already null.
                return await base.GetAuthenticationProviderAsync(null, application, session).ConfigureAwait(false);
            }

            protected override async Task OnBeforeMasterRunSubscriberAsync(GarvivikApplication application, IProfilerSession? session)
            {
                var platformApplication = (PlatformGarvivikApplication)application;
                // The base hook runs first and is awaited without ConfigureAwait. Only then does
                // the code wait for _masterUpdateTask.
                await base.OnBeforeMasterRunSubscriberAsync(application, session);
                // マスタの上書き完了を待ってから
                await session.ProfileAsync("WaitForMasterUpdate", () => platformApplication._masterUpdateTask)
                    .ConfigureAwait(false);
            }

            protected override Task OnBeforeEnsureUserContextInitialized(GarvivikApplication application, IProfilerSession? session)
            {
                var platformApplication = (PlatformGarvivikApplication)application;
                // UserEdit 用の IUserContext を作る。
                if (platformApplication._databaseInitializationTask is not null)
                {
                    // UserContextCache is replaced only when a database initialization task
                    // exists. Otherwise it keeps its current value, and the base hook runs in both
                    // cases.
                    platformApplication.UserContextCache = new DefaultUserContext(platformApplication._databaseInitializationTask,
                        platformApplication.InitializeProfilerSession);
                }

                return base.OnBeforeEnsureUserContextInitialized(application, session);
            }

            protected override void SetInitialTheme(GarvivikApplication application, IProfilerSession? session)
            {
                var platformApplication = (PlatformGarvivikApplication)application;
                // A theme id stored in volatile storage takes priority. For example, a stored 3
                // becomes new ThemeId(3) and the base default is skipped.
                var currentThemeIdRaw = platformApplication.PlatformVolatileStorage.GetInt32(PlatformVolatileStorage.Key.CurrentThemeId);
                if (currentThemeIdRaw is null)
                {
                    // No stored id, so the base class picks the initial theme.
                    base.SetInitialTheme(application, session);
                    return;
                }

                application.Theme.SetInitialTheme(new ThemeId(currentThemeIdRaw.Value));
            }

            protected override void OnError(GarvivikApplication application, Exception ex)
            {
                var platformApplication = (PlatformGarvivikApplication)application;
                // Every initialization error is passed to the application's handler. Nothing is
                // rethrown here.
                platformApplication.HandleUserContextInitializationException(ex);
            }

            /// <summary>
            /// A fixed five-second value for the base class's InitializationDelay, created once per
            /// instance.
            /// </summary>
            protected override TimeSpan InitializationDelay { get; } = TimeSpan.FromSeconds(5);
        }
    }
}
