/*
 * Keeps home-screen widgets current through WorkManager. Start registers a 30-minute periodic job
 * plus a one-shot job at the next local midnight, both under the periodic tag. OneTimeRequest and
 * OneTimeRequestForInteraction queue immediate one-shot jobs, and OneTimeRequest also makes sure
 * the periodic job exists. Every job runs DoWork, which blocks on WorkCore: it restarts and
 * reinitializes the application, renews the user client, may run an outbound sync, and redraws one
 * widget or all of them as the input data says. Runs without the ignore flag re-enqueue the
 * midnight job, and a shared CompositeDisposable lets OnStopped cancel runs in progress.
 */
using System;
using System.Reactive.Disposables;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.Runtime;
using AndroidX.Work;
using JetBrains.Annotations;
using Newtonsoft.Json;
using Java.Lang;
using Garvivik.Client.Droid.Views;
using Garvivik.Client.Logics.Procedures.Sync;
using Garvivik.Shared;
using Exception = System.Exception;

namespace Garvivik.Client.Droid.Workers
{
    /// <summary>
    /// ウィジェット更新処理を定義するクラスです。
    /// </summary>
    [UsedImplicitly]
    public class WidgetUpdateWorker : Worker
    {
        /// <summary>
        /// Repeat interval of the periodic request built in Start.
        /// </summary>
        private static readonly TimeSpan _defaultUpdateInterval
            = TimeSpan.FromMinutes(30d);

        /// <summary>
        /// Shared by the periodic job and the midnight one-shot job, so cancelling this tag stops
        /// both.
        /// </summary>
        private const string _periodicWorkerTag = "Garvivik.WidgetUpdateWorker.Tag.Periodic";
        private const string _oneTimeWorkerTag = "Garvivik.WidgetUpdateWorker.Tag.OneTime";

        [NotNull]
        private static TimeSpan UpdateInterval => _defaultUpdateInterval;

        private const string _intervalWorkerIdentifier
            = "Garvivik.WidgetUpdateWorker.Identifier.Periodic.Interval";

        private const string _dailyWorkerIdentifier
            = "Garvivik.WidgetUpdateWorker.Identifier.Periodic.Daily";

        private const string _workerIdentifierOneTime
            = "Garvivik.WidgetUpdateWorker.Identifier.OneTime";

        /// <summary>
        /// OneTimeRequestForInteraction appends the widget id to this name, giving each widget its
        /// own unique queue.
        /// </summary>
        private const string _workerIdentifierOneTimeForInteraction
            = "Garvivik.WidgetUpdateWorker.Identifier.OneTime.Interaction";

        /// <summary>
        /// Absent input reads as false, so periodic and midnight jobs, which carry no input data,
        /// do run the outbound sync.
        /// </summary>
        private const string _skipOutboundKey = "Garvivik.WidgetUpdateWorker.InputKey.SkipOutbound";

        /// <summary>
        /// When true, the finally block in WorkCore skips re-enqueuing the midnight job; both
        /// one-shot request methods set it, so they leave the daily schedule as it is.
        /// </summary>
        private const string _ignoreDailyWorkerKey = "Garvivik.WidgetUpdateWorker.InputKey.IgnoreDailyWorker";

        /// <summary>
        /// When missing, WorkCore reads -1 and updates every enabled widget.
        /// </summary>
        private const string _targetWidgetIdKey = "Garvivik.WidgetUpdateWorker.InputKey.TargetWidgetId";

        /// <summary>
        /// The first periodic run starts 5 minutes after Start.
        /// </summary>
        private const long _initialDelayMinutes = 5L;

        /// <summary>
        /// Static, so one set serves every worker instance in the process: each running DoWork adds
        /// a disposable that cancels its own token, and OnStopped clearing the set cancels every
        /// run registered at that moment.
        /// </summary>
        private static readonly CompositeDisposable _cancellation = new();

        public class OneTimeRequestParameters
        {
            public bool SkipOutbound { get; }
            public ExistingWorkPolicy WorkPolicy { get; }

            public OneTimeRequestParameters(bool skipOutbound, ExistingWorkPolicy policy)
            {
                SkipOutbound = skipOutbound;
                WorkPolicy = policy;
            }

            /// <summary>
            /// Keep: while a one-shot run under the same unique name is pending or running, the new
            /// request is dropped.
            /// </summary>
            public static OneTimeRequestParameters InAppDefault
            {
                get;
            } = new(skipOutbound: true, ExistingWorkPolicy.Keep);

            /// <summary>
            /// Replace: a pending one-shot run under the same unique name is cancelled and the new
            /// request takes its place.
            /// </summary>
            public static OneTimeRequestParameters FromWidgetDefault
            {
                get;
            } = new(skipOutbound: true, ExistingWorkPolicy.Replace);

            public static OneTimeRequestParameters FromSystemDefault
            {
                get;
            } = new(skipOutbound: true, ExistingWorkPolicy.Replace);
        }

        /// <summary>
        /// Uses Keep, but because the unique name includes the widget id, only a repeat request for
        /// the same widget is dropped.
        /// </summary>
        public class InteractionRequestParameters : OneTimeRequestParameters
        {
            public int TargetWidgetId { get; }

            public InteractionRequestParameters(int targetId)
                : base(skipOutbound: true, ExistingWorkPolicy.Keep)
            {
                TargetWidgetId = targetId;
            }
        }

        public WidgetUpdateWorker(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public WidgetUpdateWorker(Context context, WorkerParameters workerParams)
            : base(context, workerParams)
        {
        }

        public static void Start(
            [NotNull] Context context,
            [CallerFilePath] string callerFilePath = "",
            [CallerMemberName] string callerMemberName = "",
            [CallerLineNumber] int callerLineNumber = 0)
        {
            Logger.Info($"ウィジェット更新処理の定期実行を登録します。[{callerFilePath}:{callerLineNumber} {callerMemberName}]");
            var workManager = WorkManager.GetInstance(context);
            // Cancelling the tag also drops the pending midnight job, which EnqueueDailyWorker
            // adds back below; Replace then swaps in the new periodic request.
            workManager.CancelAllWorkByTag(_periodicWorkerTag);
            var request = (PeriodicWorkRequest) PeriodicWorkRequest.Builder.From<WidgetUpdateWorker>(UpdateInterval)
                .SetInitialDelay(_initialDelayMinutes, Java.Util.Concurrent.TimeUnit.Minutes)
                .AddTag(_periodicWorkerTag)
                .Build();
            workManager.EnqueueUniquePeriodicWork(
                _intervalWorkerIdentifier,
                ExistingPeriodicWorkPolicy.Replace,
                request);
            EnqueueDailyWorker(workManager);
        }

        public static void Stop(
            [NotNull] Context context,
            [CallerFilePath] string callerFilePath = "",
            [CallerMemberName] string callerMemberName = "",
            [CallerLineNumber] int callerLineNumber = 0)
        {
            var appWidgetManager = AppWidgetManager.GetInstance(context);
            if (appWidgetManager == null)
                return;
            // While any widget is still enabled, Stop returns without logging or cancelling
            // anything.
            if (GarvivikWidgetBase.HasEnabledWidget(appWidgetManager, context))
                return;
            Logger.Info($"ウィジェット更新処理の定期実行を解除します。[{callerFilePath}:{callerLineNumber} {callerMemberName}]");
            var workManager = WorkManager.GetInstance(context);
            // Cancels the periodic and midnight jobs through their shared tag; one-shot jobs carry
            // a different tag and stay queued.
            workManager.CancelAllWorkByTag(_periodicWorkerTag);
        }

        public static void OneTimeRequest(
            [NotNull] Context context,
            [NotNull] OneTimeRequestParameters parameters)
        {
            // Does nothing when there is no widget manager or no widget is enabled.
            var appWidgetManager = AppWidgetManager.GetInstance(context);
            if (appWidgetManager == null)
                return;
            if (!GarvivikWidgetBase.HasEnabledWidget(appWidgetManager, context))
                return;
            // Registers the periodic work again if WorkManager holds none under the periodic tag.
            EnsureStartPeriodicWork(context);
            var data = new AndroidX.Work.Data.Builder();
            data.PutBoolean(_skipOutboundKey, parameters.SkipOutbound);
            // Always true here, so one-shot runs never re-enqueue the midnight job.
            data.PutBoolean(_ignoreDailyWorkerKey, value: true);
            var request = OneTimeWorkRequest.Builder.From<WidgetUpdateWorker>()
                .AddTag(_oneTimeWorkerTag)
                .SetInputData(data.Build())
                .Build();
            var workManager = WorkManager.GetInstance(context);
            // The caller's policy decides between this request and one already queued under the
            // same name, as the presets above describe.
            workManager.EnqueueUniqueWork(_workerIdentifierOneTime, parameters.WorkPolicy, request);
        }

        public static void OneTimeRequestForInteraction(
            [NotNull] Context context,
            [NotNull] InteractionRequestParameters parameters)
        {
            // Unlike OneTimeRequest, this does not call EnsureStartPeriodicWork; it only queues
            // the refresh of one widget.
            var appWidgetManager = AppWidgetManager.GetInstance(context);
            if (!GarvivikWidgetBase.HasEnabledWidget(appWidgetManager, context))
                return;
            var data = new AndroidX.Work.Data.Builder();
            data.PutBoolean(_skipOutboundKey, parameters.SkipOutbound);
            data.PutBoolean(_ignoreDailyWorkerKey, value: true);
            data.PutInt(_targetWidgetIdKey, parameters.TargetWidgetId);
            var request = OneTimeWorkRequest.Builder.From<WidgetUpdateWorker>()
                .AddTag(_oneTimeWorkerTag)
                .SetInputData(data.Build())
                .Build();
            var workManager = WorkManager.GetInstance(context);
            // For widget 42 the unique name ends in ".OneTime.Interaction.42".
            workManager.EnqueueUniqueWork(
                $"{_workerIdentifierOneTimeForInteraction}.{parameters.TargetWidgetId}",
                parameters.WorkPolicy,
                request);
        }

        public override ListenableWorker.Result DoWork()
        {
            // Each run has its own token source; the disposable registered in the shared set
            // cancels it when OnStopped clears that set.
            var cts = new CancellationTokenSource();
            // Both CompositeDisposable.Remove in finally and this using dispose it, but
            // Disposable.Create runs its action at most once, and cancelling after the work has
            // finished does not change the result.
            using var disposable = Disposable.Create(() => cts.Cancel());
            _cancellation.Add(disposable);
            try
            {
                // Blocking is acceptable because Worker.DoWork runs on a WorkManager background
                // thread.
                WorkCore(cts.Token)
                    .GetAwaiter()
                    .GetResult();
                return Result.InvokeSuccess();
            }
            catch (Exception e)
            {
                // This includes cancellation: a canceled task from WorkCore throws when its result
                // is read, and the run is logged and reported as failed.
                Logger.Error(e);
                return Result.InvokeFailure();
            }
            finally
            {
                _cancellation.Remove(disposable);
            }
        }

        public override void OnStopped()
        {
            base.OnStopped();
            // Clear disposes every registered disposable, so every run tracked by the shared set
            // is cancelled, not only this instance's.
            _cancellation.Clear();
        }

        private static void EnsureStartPeriodicWork(
            [NotNull] Context context,
            [CallerFilePath] string callerFilePath = "",
            [CallerMemberName] string callerMemberName = "",
            [CallerLineNumber] int callerLineNumber = 0)
        {
            var workManager = WorkManager.GetInstance(context);
            // Get blocks until WorkManager returns the work infos for the tag.
            var future = workManager.GetWorkInfosByTag(_periodicWorkerTag);
            // Every WorkInfo under the tag counts, whatever its state; Start is called only when
            // the count is zero.
            var list = future.Get() as JavaList;
            var count = list?.Count ?? 0;
            if (0 < count)
                return;
            // Passes on the caller details it received, so Start logs the caller of
            // EnsureStartPeriodicWork rather than this method.
            Start(context, callerFilePath, callerMemberName, callerLineNumber);
        }

        private static void EnqueueDailyWorker([NotNull] WorkManager workManager)
        {
            var now = DateTime.Now;
            // At 23:45 the delay is 15 minutes; Replace below keeps a single midnight job, timed
            // from the latest call.
            var diff = now.Date.AddDays(1d) - now;
            var request = OneTimeWorkRequest.Builder.From<WidgetUpdateWorker>()
                .AddTag(_periodicWorkerTag)
                .SetInitialDelay(diff)
                .Build();
            // Tagged with the periodic tag, so Stop and the no-widget branch of WorkCore cancel it
            // too.
            workManager.EnqueueUniqueWork(_dailyWorkerIdentifier, ExistingWorkPolicy.Replace, request);
        }

        private async Task WorkCore(CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
                return;
            var context = Application.Context;
            var widgetManager = AppWidgetManager.GetInstance(context);
            if (widgetManager == null)
                return;
            var input = InputData;
            var workManager = WorkManager.GetInstance(context);
            // With no enabled widget, the periodic and midnight jobs are cancelled and the run
            // ends before the try block, so its finally does not re-enqueue the midnight job.
            if (!GarvivikWidgetBase.HasEnabledWidget(widgetManager, context))
            {
                Logger.Info("有効なウィジェットが存在しないのでウィジェット更新処理を中止します。");
                workManager.CancelAllWorkByTag(_periodicWorkerTag);
                return;
            }
            try
            {
                if (cancellationToken.IsCancellationRequested)
                    return;
                // In a process started only for this job, the current application object may be
                // missing or of another type, so a worker-specific one is registered first.
                if (GarvivikApplication.Current is not PlatformGarvivikApplication)
                {
                    PlatformGarvivikApplication.Register(PlatformGarvivikApplication.CreateForWorker(context));
                }
                await PlatformGarvivikApplication.Current.RestartAsync();
                if (cancellationToken.IsCancellationRequested)
                    return;
                var ret = await PlatformGarvivikApplication.Current.ReinitializeAsync(true);
                if (!ret)
                {
                    // When reinitialization fails, the widgets get their no-user views instead of
                    // data, and no sync runs.
                    GarvivikWidgetBase.UpdateNoUserViewsAsync(widgetManager, context, cancellationToken);
                    return;
                }
                if (cancellationToken.IsCancellationRequested)
                    return;
                (await GarvivikApplication.Current.CreateUserClientEdit().RenewIfNeeded(cancellationToken))
                    .ThrowIfNotSucceeded();
                // Periodic and midnight runs carry no input and so sync first; one-shot runs use
                // their SkipOutbound value, which every preset shown sets to true.
                if (!input.GetBoolean(_skipOutboundKey, false))
                {
                    var outboundResult = await new OutboundSynchronizer()
                        .RunAsync(OutboundSyncType.PeriodicBackground, cancellationToken: cancellationToken);
                    if (cancellationToken.IsCancellationRequested)
                        return;
                    await outboundResult.UpdateStatesAsync();
                }
                if (cancellationToken.IsCancellationRequested)
                    return;
                // Interaction requests store a widget id; any value of 0 or more redraws only that
                // widget, and -1 redraws all of them.
                var targetId = input.GetInt(_targetWidgetIdKey, -1);
                if (-1 < targetId)
                {
                    await GarvivikWidgetBase.UpdateSingleViewAsync(widgetManager, context, cancellationToken, targetId);
                }
                else
                {
                    await GarvivikWidgetBase.UpdateViewsAsync(widgetManager, context, cancellationToken);
                }
            }
            finally
            {
                // Runs even after an early return or an exception inside the try, so a failed
                // periodic run still schedules the next midnight job.
                if (!input.GetBoolean(_ignoreDailyWorkerKey, false))
                {
                    EnqueueDailyWorker(workManager);
                }
            }
        }
    }
}
