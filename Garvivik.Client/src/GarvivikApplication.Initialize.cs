/*
 * Drives application startup and the one-time initialization steps that follow it. Start runs on
 * the thread pool and fetches the startup state while it prepares the application. For the Ok
 * state it initializes the user, fires calendar initialization without awaiting it, then hands off
 * to NormalRunAsync; other states go to their own abstract handlers. StartupStateProvider,
 * UserInitializer and CalendarInitializer each keep one cached Task behind a lock, so concurrent
 * callers share a single run until ClearInitializationResult drops the caches. The calendar step
 * reports its outcome through the shared CalendarInitialized source and can register a startup
 * sync that runs when ReportLaunchCompleted is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Infrastructures.Tracking;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Logics.Procedures.Introduction;
using Garvivik.Client.Logics.Procedures.Sync;
using Garvivik.Client.Stamps;
using Garvivik.Client.Themes;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Requests;
using Garvivik.Shared.Responses;
using Mio;
using Mio.Destructive;
using Newtonsoft.Json;

namespace Garvivik.Client
{
    partial class GarvivikApplication
    {
        /// <summary>
        /// Start switches on this value. Any value not listed here, including
        /// default(StartupState), which is 0, falls to the default branch and
        /// OnInitializationErrorAsync.
        /// </summary>
        public enum StartupState
        {
            Ok = 1,
            FirstRun = 2,
            Error = 3,
            MigrationFromV3 = 4,
        }

        protected abstract Initializers InitializersInstance { get; }

        protected abstract StartupPerformanceTracer StartupPerformanceTracer { get; }

        protected abstract Task PrepareApplicationAsync();

        protected abstract Task<StartupState> GetStartupStateCoreAsync();

        protected abstract Task FirstRunAsync();

        protected abstract Task NormalRunAsync();

        protected abstract Task MigrationFromV3RunAsync();

        protected abstract Task OnInitializationErrorAsync();

        protected abstract Task InitializePlatformCalendar();

        /// <summary>
        /// Detector for repeated unfinished launches; InitializationErrorDetector shows how a
        /// launch is counted.
        /// </summary>
        protected InitializationErrorDetector InitializationError => InitializersInstance.InitializationError;

        /// <summary>
        /// Completes when CalendarInitializer finishes. On success it carries a result; on failure
        /// it carries the calendar exception, so awaiting it rethrows that exception.
        /// </summary>
        Task IGarvivikApplicationInitialization.CalendarInitialized => InitializersInstance.CalendarInitialized.Task;

        /// <summary>
        /// These wrappers forward to InitializeProfilerSession, the session handed to the
        /// constructor, so every profiled startup step is recorded under that one session.
        /// </summary>
        protected Task ProfileAsync(string name, [InstantHandle] Func<Task> action, ProfilerCategory category = null)
        {
            return InitializeProfilerSession.ProfileAsync(name, action, category);
        }

        protected Task ProfileRunAsync(string name, [InstantHandle] Action action, ProfilerCategory category = null)
        {
            return InitializeProfilerSession.ProfileRunAsync(name, action, category);
        }

        protected Task<T> ProfileRunAsync<T>(string name, [InstantHandle] Func<T> action, ProfilerCategory category = null)
        {
            return InitializeProfilerSession.ProfileRunAsync<T>(name, action, category);
        }

        /// <summary>
        /// Returns at once, and the work runs on the thread pool. In the Ok case the user must be
        /// initialized before the calendar, because the Calendar getter may read UserContext to
        /// find the default calendar set id.
        /// </summary>
        public void Start()
        {
            Task.Run(async () =>
            {
                await ProfileAsync("Start", async () =>
                {
                    await ProfileAsync("OnBeforeStart", () => OnBeforeStartAsync()).ConfigureAwait(false);

                    using (StartupPerformanceTracer.Start())
                    {
                        // Needs an initial value because the lambda below assigns it; it changes
                        // only once GetStartupStateAsync returns.
                        StartupState state = StartupState.Error;
                        // The startup state lookup and application preparation run concurrently,
                        // and the switch below waits for both.
                        await Task.WhenAll(
                            ProfileAsync("GetStartupState", async () =>
                            {
                                Logger.Info("StartupState の取得を開始します。");
                                state = await GetStartupStateAsync().ConfigureAwait(false);
                                Logger.Info($"StartupState: {state}");
                            }),
                            ProfileAsync("PrepareApplication", () => PrepareApplicationAsync())).ConfigureAwait(false);

                        StartupPerformanceTracer.RecordStartupState(state);

                        switch (state)
                        {
                            case StartupState.Ok:
                                ApplicationUpdater.ExecuteIfNeeded();
                                await ProfileAsync("OnBeforeUserInitialize", () => OnBeforeUserInitializeAsync()).ConfigureAwait(false);
                                // Passing null makes UserInitializer read the authentication
                                // provider from the database through CreateUserClientEdit.
                                await ProfileAsync("InitializeUser", () => Initialization.InitializeUserAsync(null)).ConfigureAwait(false);
                                await ProfileAsync("OnUserInitialized", () => OnUserInitializedAsync()).ConfigureAwait(false);
                                // Not awaited: NormalRunAsync starts while the calendar loads, and
                                // code that needs the calendar awaits CalendarInitialized instead.
                                // The true flag asks the calendar step to register SyncOnLaunched
                                // for when the launch is reported.
                                Initialization.InitializeCalendar(null, true).Forget();
                                await ProfileAsync("NormalRun", NormalRunAsync).ConfigureAwait(false);
                                break;
                            case StartupState.FirstRun:
                                await FirstRunAsync().ConfigureAwait(false);
                                break;
                            case StartupState.MigrationFromV3:
                                await MigrationFromV3RunAsync().ConfigureAwait(false);
                                break;
                            default:
                                await OnInitializationErrorAsync().ConfigureAwait(false);
                                break;
                        }
                    }
                }).ConfigureAwait(false);

                // Disposed only after the chosen branch finishes, since every profiled step above
                // writes into this session.
                InitializeProfilerSession?.Dispose();
            }).Forget();
        }

        /// <summary>
        /// A null _onLaunched means ReportLaunchCompleted has already run, so the action runs
        /// immediately on the caller's thread. Otherwise it is chained onto the delegate and runs
        /// when the launch is reported.
        /// </summary>
        void IGarvivikApplicationInitialization.RegisterHandlerOnLaunched(Action action)
        {
            if (_onLaunched is null)
            {
                action();
                return;
            }
            _onLaunched += action;
        }

        void IGarvivikApplicationInitialization.ReportLaunchCompleted()
        {
            // Swaps the delegate for null in one atomic step and invokes the chain, so the
            // handlers run at most once; a second call finds null and does nothing. The chain
            // starts with the field initializer that records the current app version.
            Interlocked.Exchange(ref _onLaunched, null)?.Invoke();
        }

        /// <summary>
        /// HasUserInitialized is set only after the shared initialization task succeeds; if that
        /// task throws, the flag keeps its previous value.
        /// </summary>
        async Task IGarvivikApplicationInitialization.InitializeUserAsync(IUserAuthenticationProvider authenticationProvider)
        {
            await InitializersInstance.UserInitializer.InitializeAsync(authenticationProvider, this).ConfigureAwait(false);
            HasUserInitialized = true;
        }

        Task IGarvivikApplicationInitialization.InitializeCalendar(IUserAuthenticationProvider authenticationProvider, bool syncOnLaunched)
        {
            return InitializersInstance.CalendarInitializer.InitializeAsync(authenticationProvider, syncOnLaunched, this);
        }

        /// <summary>
        /// Drops all three cached tasks, so the next call to each initializer starts a fresh run.
        /// The final hook lets subclasses clear their own state.
        /// </summary>
        void IGarvivikApplicationInitialization.ClearInitializationResult()
        {
            InitializersInstance.StartupStateProvider.ClearStateCache();
            InitializersInstance.UserInitializer.ResetUserInitializationResult();
            InitializersInstance.CalendarInitializer.ResetCalendarInitializationResult();
            OnInitializationResultCleared();
        }

        IProfilerSession IGarvivikApplicationInitialization.GetProfilerSession()
        {
            return InitializeProfilerSession;
        }

        /// <summary>
        /// Goes through the cached provider, so repeated calls share one lookup until the cache is
        /// cleared.
        /// </summary>
        protected Task<StartupState> GetStartupStateAsync()
        {
            return InitializersInstance.StartupStateProvider.GetStartupStateAsync(this);
        }

        /// <summary>
        /// Runs the startup synchronization as a named background task, capped by
        /// NetworkBackgroundTaskEstimatedTimeToCancel. Each step goes through RunSafelyAsync, so a
        /// failed step is logged and the next one still runs. The token is checked between steps,
        /// so a cancelled task starts no further network work.
        /// </summary>
        private void SyncOnLaunched(IUserAuthenticationProvider authenticationProvider)
        {
            // Logs and swallows any exception from the action, which is what lets the sequence
            // continue past a failing step.
            static async Task RunSafelyAsync(Func<Task> action)
            {
                try
                {
                    await action().ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                }
            }

            RunBackgroundTaskAsync("SyncOnLaunched", async cancellationToken =>
            {
                try
                {
                    if (cancellationToken.IsCancellationRequested) return;
                    await RunSafelyAsync(() => BeforeSyncOnLaunched(cancellationToken)).ConfigureAwait(false);
                    if (cancellationToken.IsCancellationRequested) return;

                    // Both synchronizers use the same provider, and each one's previous session is
                    // closed before any new sync starts.
                    InboundSynchronizer inboundSynchronizer = new InboundSynchronizer(authenticationProvider);
                    OutboundSynchronizer outboundSynchronizer = new OutboundSynchronizer(authenticationProvider);

                    await RunSafelyAsync(() => inboundSynchronizer.ClosePreviousSessionIfNeededAsync(cancellationToken)).ConfigureAwait(false);
                    if (cancellationToken.IsCancellationRequested) return;
                    await RunSafelyAsync(() => outboundSynchronizer.ClosePreviousSessionIfNeededAsync(cancellationToken)).ConfigureAwait(false);
                    if (cancellationToken.IsCancellationRequested) return;

                    // Inbound sync runs first and outbound second; awaiting each one keeps that
                    // order.
                    await RunSafelyAsync(() => inboundSynchronizer.RunAsync(InboundSyncType.Startup, true, cancellationToken)).ConfigureAwait(false);
                    if (cancellationToken.IsCancellationRequested) return;

                    // Stays null if RunAsync throws, because RunSafelyAsync swallows the
                    // exception; the null check below then skips the state update.
                    IOutboundSynchronizationResult outboundResult = null;
                    await RunSafelyAsync(async () =>
                    {
                        outboundResult = await outboundSynchronizer.RunAsync(OutboundSyncType.Startup, false, cancellationToken);
                    }).ConfigureAwait(false);
                    if (cancellationToken.IsCancellationRequested) return;

                    if (outboundResult != null)
                    {
                        await RunSafelyAsync(() => outboundResult.UpdateStatesAsync(OutboundResultCategory.PreferenceStorage | OutboundResultCategory.UserContext | OutboundResultCategory.Calendar)).ConfigureAwait(false);
                        if (cancellationToken.IsCancellationRequested) return;
                    }

                    // Attachment uploads run last, after both syncs and the state update.
                    await RunSafelyAsync(() => AttachmentFileOperator.RequestAndRunUploadAsync(UserContext, cancellationToken)).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                }
            }, NetworkBackgroundTaskEstimatedTimeToCancel).ForgetAllowingToBeCancelled();
        }

        /// <summary>
        /// Hooks for subclasses; the defaults do nothing and complete at once. OnBeforeStartAsync
        /// is awaited before the startup performance tracer starts.
        /// </summary>
        protected virtual Task OnBeforeStartAsync()
        {
            return Task.CompletedTask;
        }

        protected virtual void OnInitializationResultCleared()
        {
        }

        protected virtual Task OnBeforeUserInitializeAsync()
        {
            return Task.CompletedTask;
        }

        protected virtual Task OnUserInitializedAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Awaited first in SyncOnLaunched. An exception from it is logged and the sync continues.
        /// </summary>
        protected virtual Task BeforeSyncOnLaunched(CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// アプリケーションの起動状態を取得する Task を一度だけ生成して保持します。
        /// </summary>
        protected sealed class StartupStateProvider
        {
            /// <summary>
            /// Guards _task so that two threads calling at once get the same Task instead of
            /// starting two lookups.
            /// </summary>
            private readonly object _lockObject = new object();
            private Task<StartupState> _task;

            /// <summary>
            /// Starts GetStartupStateCoreAsync on the thread pool on the first call and returns the
            /// cached task after that. A faulted task is also cached and returned until
            /// ClearStateCache resets it.
            /// </summary>
            public Task<StartupState> GetStartupStateAsync([NotNull] GarvivikApplication application)
            {
                lock (_lockObject)
                {
                    if (_task is null)
                    {
                        _task = Task.Run(() => application.GetStartupStateCoreAsync());
                    }
                    return _task;
                }
            }

            /// <summary>
            /// The next GetStartupStateAsync call runs the lookup again; callers that already hold
            /// the old task keep it.
            /// </summary>
            public void ClearStateCache()
            {
                lock (_lockObject)
                {
                    _task = null;
                }
            }
        }

        /// <summary>
        /// Runs user initialization once per reset and caches the task, just as
        /// StartupStateProvider does. Subclasses adjust the steps through the virtual hooks and
        /// InitializationDelay.
        /// </summary>
        protected class UserInitializer
        {
            private readonly object _lockObject = new object();
            private Task _task;

            /// <summary>
            /// Waited before the analytics update and before the stamp and theme refresh, and also
            /// passed to the master subscriber. Zero skips the waits.
            /// </summary>
            protected virtual TimeSpan InitializationDelay { get; } = TimeSpan.Zero;

            /// <summary>
            /// After a failed run the faulted task stays cached, so later callers see the same
            /// exception until ResetUserInitializationResult is called.
            /// </summary>
            public Task InitializeAsync(IUserAuthenticationProvider authenticationProvider, [NotNull] GarvivikApplication application)
            {
                lock (_lockObject)
                {
                    if (_task is null)
                    {
                        _task = Task.Run(() => InitializeCoreAsync(authenticationProvider, application));
                    }
                    return _task;
                }
            }

            public void ResetUserInitializationResult()
            {
                lock (_lockObject)
                {
                    _task = null;
                }
            }

            /// <summary>
            /// Resolves the provider first. It then runs user context setup, package loading and
            /// the master data fetch in parallel, and applies the theme once the user context and
            /// packages are done. After waiting for master data it starts the analytics and
            /// stamp/theme work without awaiting them. Any exception is reported along with the
            /// recorded progress, then rethrown.
            /// </summary>
            protected async Task InitializeCoreAsync(IUserAuthenticationProvider authenticationProvider, [NotNull] GarvivikApplication application)
            {
                IProfilerSession session = application.InitializeProfilerSession?.CreateChildSession("InitializeUserCoreAsync", ProfilerCategory.Logics);

                try
                {
                    // Collects each log line with its level, so a failure report shows how far
                    // initialization got.
                    List<string> progress = new();
                    void LogInfo(string log)
                    {
                        Logger.Info(log);
                        progress.Add("Info " + log);
                    }
                    void LogWarn(string log)
                    {
                        Logger.Warn(log);
                        progress.Add("Warn " + log);
                    }

                    try
                    {
                        LogInfo("ユーザー初期化を開始します。");

                        // Overwrites the parameter, so later steps, including the master
                        // subscriber and the error report, use the resolved provider.
                        authenticationProvider = await session.ProfileRunAsync("GetAuthenticationProvider", () => GetAuthenticationProviderAsync(authenticationProvider, application, session), configureAwait: false).ConfigureAwait(false);
                        LogInfo("AuthenticationProvider を取得しました。");

                        void LoadPackage()
                        {
                            application.PackageManager.LoadAllDeployed();
                            LogInfo("パッケージの読込が完了しました。");
                        }

                        async Task InitializeUserContext()
                        {
                            // Only an explicit true in preferences triggers the full outbound
                            // sync; null or false skips it. A failed sync is logged as a warning
                            // and does not stop initialization.
                            if (application.PreferencesStorage.GetBoolean(Infrastructures.PreferencesStorage.Key.ForceOutboundSynchronizeAll) == true)
                            {
                                LogInfo("Outbound 同期による全取得を行います。");

                                IOutboundSynchronizationResult outboundSyncResult = await new OutboundSynchronizer(authenticationProvider)
                                    .RunAsync(OutboundSyncType.BeforeStartup, false)
                                    .ConfigureAwait(false);
                                if (outboundSyncResult.IsSucceeded)
                                {
                                    LogInfo("Outbound 同期による全取得が完了しました。");
                                }
                                else
                                {
                                    LogWarn("Outbound 同期による全取得が失敗しました。");
                                }
                            }

                            await OnBeforeEnsureUserContextInitialized(application, session).ConfigureAwait(false);
                            LogInfo("UserContext 構築の前処理が完了しました。");

                            session.Profile("InitializeUserContex.EnsureUserContextInitialized", () => application.EnsureUserContextInitialized());
                            LogInfo("UserContext の構築が完了しました。");

                            // Stores the user client id from the newly built context into
                            // preferences.
                            Infrastructures.PreferencesStorage.SetUserClientId(application.PreferencesStorage, application.UserContext.UserClientId);
                            LogInfo("UserContext の初期化が完了しました。");
                        }

                        void ApplyInitialTheme()
                        {
                            SetInitialTheme(application, session);
                            LogInfo("着せかえの初期化が完了しました。");
                        }

                        Task userCotextTask = session.ProfileRunAsync("InitializeUserContext", InitializeUserContext, configureAwait: false);
                        Task masterTask = session.ProfileRunAsync("GetMasterData", async () =>
                        {
                            // Subscribes to the first master update before the subscriber starts,
                            // so an update published right away is not missed; ToTask subscribes
                            // immediately.
                            Task<MasterDataResponse> waitTask = session.Profile("SubscribeOnMasterDataUpdated", () => application.Repositories.Master.OnMasterDataUpdated.FirstAsync().ToTask());
                            await session.ProfileAsync("OnBeforeMasterRunSubscriberAsync", () => OnBeforeMasterRunSubscriberAsync(application, session)).ConfigureAwait(false);
                            // The subscriber starts on the thread pool and is not awaited; only
                            // the first update it publishes is awaited below.
                            session.Profile("RunSubscriberAsync", () => Task.Run(() => application.Repositories.Master.RunSubscriberAsync(authenticationProvider, InitializationDelay, session)).Forget());
                            await session.ProfileAsync("GetMasterData.WaitForMasterData", () => waitTask).ConfigureAwait(false);
                            LogInfo("Master の取得が完了しました。");
                        }, configureAwait: false);
                        Task packageTask = session.ProfileRunAsync("LoadPackage", LoadPackage);
                        // The theme reads UserContext.UserClientPreference, so it is applied only
                        // after the user context task completes. The package task is awaited first
                        // as well.
                        await Task.WhenAll(userCotextTask, packageTask).ConfigureAwait(false);
                        session.Profile("InitializeUser.SetInitialTheme", ApplyInitialTheme);

                        // Master data is awaited after the theme is applied, so a master failure
                        // still surfaces here and reaches the catch below.
                        await masterTask.ConfigureAwait(false);

                        async Task ApplyUserContextForExternalAnalyticsAsync()
                        {
                            try
                            {
                                // TotalMilliseconds is positive only for a positive delay; zero or
                                // a negative value skips the wait.
                                if (InitializationDelay.TotalMilliseconds > 0)
                                {
                                    await Task.Delay(InitializationDelay).ConfigureAwait(false);
                                }

                                // Errors here are only logged, so an analytics failure never
                                // changes the initialization result.
                                application.AnalyticsTracker.TrackUserIdChanged(application.UserContext!.UserId);
                                application.AnalyticsTracker.TrackUserClientIdChanged(application.UserContext.UserClientId);
                                application.AnalyticsTracker.TrackUserPropertyChanged();
                            }
                            catch (Exception ex)
                            {
                                Logger.Error(ex);
                            }
                        }
                        Task.Run(ApplyUserContextForExternalAnalyticsAsync).Forget();

                        // Stamp status and theme status are refreshed independently, each in its
                        // own try, so a stamp failure still lets the theme refresh run. Stamp sets
                        // are downloaded only when the stamp status was fetched and refreshed.
                        async Task RefreshStampAndThemeStatusAsync()
                        {
                            if (InitializationDelay.TotalMilliseconds > 0)
                            {
                                await Task.Delay(InitializationDelay).ConfigureAwait(false);
                            }

                            IProfilerSession assetSession = Profiler.Instance.CreateSession("StampAndThemeStatus");
                            try
                            {
                                bool stampRefreshed = false;
                                try
                                {
                                    bool stampStatusFetched;
                                    using (assetSession?.Profile("FetchStampSetStatus", ProfilerCategory.Logics))
                                    {
                                        stampStatusFetched = await application.UserContext!.StampSetStatus.FetchAsync().ConfigureAwait(false);
                                    }
                                    if (stampStatusFetched)
                                    {
                                        using (assetSession?.Profile("RefrestampSetStatus", ProfilerCategory.Logics))
                                        {
                                            application.UserContext.StampSetStatus.Refresh();
                                            application.UserContext.StampSets.Refresh();
                                            stampRefreshed = true;
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Logger.Error(ex);
                                }

                                try
                                {
                                    bool themeStatusFetched;
                                    using (assetSession?.Profile("FetchThemeStatus", ProfilerCategory.Logics))
                                    {
                                        themeStatusFetched = await application.UserContext!.ThemeStatus.FetchAsync().ConfigureAwait(false);
                                    }
                                    if (themeStatusFetched)
                                    {
                                        using (assetSession?.Profile("RefresThemeStatus", ProfilerCategory.Logics))
                                        {
                                            application.UserContext.ThemeStatus.Refresh();
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Logger.Error(ex);
                                }

                                if (stampRefreshed)
                                {
                                    try
                                    {
                                        using (assetSession?.Profile("DownloadStamps", ProfilerCategory.Logics))
                                        {
                                            // Downloads every stamp set concurrently. If one
                                            // fails, WhenAll faults and the error is logged, while
                                            // the other downloads keep running.
                                            await Task.WhenAll(application.UserContext!.StampSets.GetStampSets().Select(x => x.EnsureDownloadAsync()))
                                                .ConfigureAwait(false);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger.Error(ex);
                                    }
                                }
                            }
                            finally
                            {
                                assetSession?.Dispose();
                            }
                        }
                        Task.Run(RefreshStampAndThemeStatusAsync).Forget();

                        LogInfo("ユーザー初期化が完了しました。");
                    }
                    catch (Exception ex)
                    {
                        // Sending the report is guarded on its own, so a reporting failure cannot
                        // replace the original exception.
                        try
                        {
                            // The provider may still be null if resolving it failed; the user ids
                            // are then sent as null.
                            UserAuthentication userAuthentication = authenticationProvider?.GetUserAuthentication();
                            ProblemReport.Send(ProblemReportCategory.UserInitialization, "ユーザー初期化に失敗しました。" + Environment.NewLine + progress.JoinString(Environment.NewLine), userAuthentication?.UserId, userAuthentication?.UserClientId, ex);
                        }
                        catch (Exception eex)
                        {
                            Logger.Error(eex);
                        }

                        OnError(application, ex);
                        // Rethrows with the original stack, so the cached task faults and the
                        // caller sees the failure.
                        throw;
                    }
                }
                finally
                {
                    // Uses ?. because InitializeProfilerSession may be null, in which case there
                    // is no child session.
                    session?.Dispose();
                }
            }

            /// <summary>
            /// Called after the user context is built; it reads the theme id from the user client
            /// preference.
            /// </summary>
            protected virtual void SetInitialTheme([NotNull] GarvivikApplication application, IProfilerSession session)
            {
                ThemeId setThemeId = application.UserContext.UserClientPreference.ThemeId.Value;
                application.Theme.SetInitialTheme(setThemeId);
            }

            /// <summary>
            /// A provider passed in by the caller is used as is. With null, the provider is read
            /// from the database, and GetDataOrThrow turns a failed read into an exception.
            /// </summary>
            protected virtual Task<IUserAuthenticationProvider> GetAuthenticationProviderAsync(IUserAuthenticationProvider authenticationProvider, [NotNull] GarvivikApplication application, IProfilerSession session)
            {
                if (!(authenticationProvider is null)) return Task.FromResult(authenticationProvider);
                return session.ProfileAsync("GetAuthenticationProviderFromDatabase", async () => (await application.CreateUserClientEdit().GetAuthenticationProvider(default).ConfigureAwait(false)).GetDataOrThrow());
            }

            protected virtual Task OnBeforeMasterRunSubscriberAsync([NotNull] GarvivikApplication application, IProfilerSession session)
            {
                return Task.CompletedTask;
            }

            protected virtual Task OnBeforeEnsureUserContextInitialized([NotNull] GarvivikApplication application, IProfilerSession session)
            {
                return Task.CompletedTask;
            }

            protected virtual void OnError(GarvivikApplication application, Exception ex)
            {
            }
        }

        /// <summary>
        /// Runs calendar initialization once per reset and caches the task behind a lock. Its
        /// outcome is reported through CalendarInitialized rather than through the returned task.
        /// </summary>
        protected class CalendarInitializer
        {
            private readonly object _lockObject = new object();
            private Task _task;

            public Task InitializeAsync(IUserAuthenticationProvider authenticationProvider, bool syncOnLaunched, [NotNull] GarvivikApplication application)
            {
                lock (_lockObject)
                {
                    if (_task is null)
                    {
                        _task = Task.Run(() => InitializeCoreAsync(authenticationProvider, syncOnLaunched, application));
                    }
                    return _task;
                }
            }

            public void ResetCalendarInitializationResult()
            {
                lock (_lockObject)
                {
                    _task = null;
                }
            }

            /// <summary>
            /// Reloads the calendar set items, starts the calendar and starts the system notifier
            /// in the background. It then registers the launch sync if asked and completes
            /// CalendarInitialized. On any exception it asks the server for a directive and faults
            /// CalendarInitialized; the exception is not rethrown, so the task from InitializeAsync
            /// still completes normally.
            /// </summary>
            private async Task InitializeCoreAsync(IUserAuthenticationProvider authenticationProvider, bool syncOnLaunched, [NotNull] GarvivikApplication application)
            {
                IProfilerSession calendarSession = Profiler.Instance.CreateSession("CalendarInitializer", true);
                try
                {
                    Logger.Info("カレンダーを初期化します。");

                    using (calendarSession?.Profile("OnBeforeInitialize", ProfilerCategory.Logics))
                    {
                        await OnBeforeInitialize(application, calendarSession).ConfigureAwait(false);
                    }

                    using (IProfilerBlock profilerBlock = calendarSession?.Profile("ReloadCalendarSetItems", ProfilerCategory.Logics))
                    {
                        try
                        {
                            // If Reload throws, recovery is tried below only when the calendar's
                            // set id differs from the one in UserContext.SpecialObjectIds;
                            // otherwise the exception is rethrown.
                            application.Calendar.CalendarSetItems.Reload(application.Calendar.CalendarSetItems.CalendarSetId);
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ex);

                            // マスターに新たに追加された DefaultCalendarSetId を Preference の DefaultCalendarSetId が上書きしているかもしれないため，チェックして復旧を試みます．
                            ClientCalendarSetId specialObjectIdsDefaultCalendarSetId = application.UserContext!.SpecialObjectIds.DefaultCalendarSetId;
                            if (application.Calendar.CalendarSetItems.CalendarSetId != specialObjectIdsDefaultCalendarSetId)
                            {
                                Logger.Warn("DefaultCalendarSetId が SpecialObjectIds に記載された値と食い違っていたのでカレンダーを作り直します。");
                                // Removing the preference and clearing _calendar makes the
                                // Calendar getter rebuild the calendar. With no stored value, the
                                // getter reads DefaultCalendarSetId from UserContext and saves it
                                // back. For example, with 5 stored and 7 in SpecialObjectIds, the
                                // stored 5 is removed, the new calendar uses 7, and 7 is stored.
                                application.PreferencesStorage.Remove(Infrastructures.PreferencesStorage.Key.DefaultCalendarSetId);
                                application._calendar = null;
                                application.Calendar.CalendarSetItems.Reload(application.Calendar.CalendarSetItems.CalendarSetId);
                                Logger.Info("カレンダーを作り直しました。");
                            }
                            else
                            {
                                throw;
                            }
                        }
                    }

                    using (calendarSession?.Profile("StartCalendar", ProfilerCategory.Logics))
                    {
                        await application.Calendar.StartAsync(true).ConfigureAwait(false);
                    }

                    using (calendarSession?.Profile("RunStartSystemNotifier", ProfilerCategory.Logics))
                    {
                        // Starts the notifier on the thread pool without waiting for it, so
                        // calendar initialization does not block on it.
                        Task.Run(() =>
                        {
                            using (Profiler.Instance.CreateSession("StartSystemNotifier", true))
                            {
                                application.SystemNotifier.Start();
                            }
                        }).Forget();
                    }

                    Logger.Info("カレンダードメインモデルの初期化が完了しました。");

                    // _onLaunched はあとで明示的にセットするだけなので，ここでカレンダードメインモデルの状態が壊れることはない
                    if (syncOnLaunched)
                    {
                        // SyncOnLaunched runs when ReportLaunchCompleted fires, or immediately if
                        // the launch has already been reported.
                        application.Initialization.RegisterHandlerOnLaunched(() => application.SyncOnLaunched(authenticationProvider));
                    }

                    // Completes the shared source behind CalendarInitialized, releasing everything
                    // that is waiting for the calendar.
                    application.InitializersInstance.CalendarInitialized.SetResult(Unit.Default);
                    Logger.Info("カレンダーの初期化完了を通知しました。");
                }
                catch (Exception ex)
                {
                    Logger.Fatal(ex, "カレンダー初期化時に例外が発生しました。");
                    try
                    {
                        // Falls back to the user context for credentials when no provider was
                        // passed, which is the case on the Start path.
                        if (authenticationProvider is null && application.HasUserContextInitialized)
                        {
                            authenticationProvider = application.UserContext;
                        }

                        if (authenticationProvider is null)
                        {
                            throw new InvalidOperationException("認証情報がありません。");
                        }

                        // Asks the server for a directive after a calendar failure. Any error
                        // here, including missing credentials, is only logged.
                        GarvivikApiClient.IApplication client = new GarvivikApiClient(authenticationProvider).Application;

                        PleaseDirectionRequest request = new();
                        await client.PleaseDirectionAsync(request).ConfigureAwait(false);
                    }
                    catch (Exception dEx)
                    {
                        Logger.Error(dEx, "ServerDirective の受信もできませんでした。");
                    }
                    // Awaiters of CalendarInitialized receive the original calendar exception, not
                    // the directive error.
                    application.InitializersInstance.CalendarInitialized.SetException(ex);
                }
                finally
                {
                    calendarSession?.Dispose();
                }
            }

            protected virtual Task OnBeforeInitialize([NotNull] GarvivikApplication application, IProfilerSession session)
            {
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// Each BeginDetect appends one timestamp line to the .launching file in the cache
        /// directory, and EndDetect deletes the file. The line count therefore equals the launches
        /// begun and not ended since the last EndDetect. HasError is true at three or more: two
        /// unfinished launches leave two lines and return false, and a third makes it true.
        /// </summary>
        protected class InitializationErrorDetector
        {
            /// <summary>
            /// アプリケーションが正常ではない直前のバージョンで渡されたデータベースからのロールバックなどを検討するために利用します。
            /// アプリケーションが起動しなくなる原因は様々なので表示したり、区別して扱ったりしないでください。
            /// </summary>
            public bool HasError(GarvivikDirectories garvivikDirectories)
            {
                DestructiveFilePath filePath = GetFilePath(garvivikDirectories);
                return filePath.Exists() && filePath.ReadAllLines().Length >= 3;
            }

            public void BeginDetect(GarvivikDirectories garvivikDirectories)
            {
                // Each launch writes one line, a timestamp in the sortable "s" format.
                GetFilePath(garvivikDirectories).Append(Current.Clock.RealNow().DateTimeOffset.ToString("s") + Environment.NewLine);
            }

            public void EndDetect(GarvivikDirectories garvivikDirectories)
            {
                GetFilePath(garvivikDirectories).Delete();
            }

            private DestructiveFilePath GetFilePath(GarvivikDirectories garvivikDirectories)
            {
                return garvivikDirectories.Cache.ChildFile(".launching").AsDestructive();
            }
        }

        /// <summary>
        /// Holds the initialization helpers. Each is created on first access, and later accesses
        /// return that same instance. UserInitializer and CalendarInitializer are virtual, so a
        /// subclass can return derived initializers.
        /// </summary>
        protected class Initializers
        {
            private InitializationErrorDetector _initializationError;
            private TaskCompletionSource<Unit> _calendarInitialized;
            private StartupStateProvider _startupStateProvider;
            private UserInitializer _userInitializer;
            private CalendarInitializer _calendarInitializer;

            public InitializationErrorDetector InitializationError => _initializationError ??= new InitializationErrorDetector();

            public TaskCompletionSource<Unit> CalendarInitialized => _calendarInitialized ??= new TaskCompletionSource<Unit>();

            public StartupStateProvider StartupStateProvider => _startupStateProvider ??= new StartupStateProvider();

            public virtual UserInitializer UserInitializer => _userInitializer ??= new UserInitializer();

            public virtual CalendarInitializer CalendarInitializer => _calendarInitializer ??= new CalendarInitializer();
        }
    }
}
