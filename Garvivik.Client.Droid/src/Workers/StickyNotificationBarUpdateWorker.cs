/*
 * Refreshes the sticky notification bar service from a one-shot WorkManager job timed for the next
 * local midnight. EnqueueDailyWorker schedules the job under a unique name, CancelDailyWorker
 * cancels it by tag, and DoWork starts or updates the service with default arguments. DoWork does
 * not enqueue another run, so the next day's job exists only if EnqueueDailyWorker is called
 * again.
 */
using System;
using Android.Content;
using Android.Runtime;
using AndroidX.Work;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Notifications;

namespace Garvivik.Client.Droid.Workers
{
    /// <summary>
    /// 常駐通知（ステータスバー）の更新処理を定義するクラスです。
    /// </summary>
    [UsedImplicitly]
    public class StickyNotificationBarUpdateWorker : Worker
    {
        private const string _dailyWorkerTag = "Garvivik.StickyNotificationBarUpdateWorker.Tag.Daily";

        private const string _dailyWorkerIdentifier
            = "Garvivik.StickyNotificationBarUpdateWorker.Identifier.Periodic.Daily";

        public StickyNotificationBarUpdateWorker(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public StickyNotificationBarUpdateWorker(Context context, WorkerParameters workerParams)
            : base(context, workerParams)
        {
        }

        public static void EnqueueDailyWorker([NotNull] Context context)
        {
            var workManager = WorkManager.GetInstance(context);
            var now = DateTime.Now;
            // Delay until the next local midnight; called at 22:30, it is 1 hour 30 minutes.
            var diff = now.Date.AddDays(1d) - now;
            var request = OneTimeWorkRequest.Builder.From<StickyNotificationBarUpdateWorker>()
                .AddTag(_dailyWorkerTag)
                .SetInitialDelay(diff)
                .Build();
            // Replace cancels any pending job under the same unique name, so repeated calls leave
            // one job timed from the latest call.
            workManager.EnqueueUniqueWork(_dailyWorkerIdentifier, ExistingWorkPolicy.Replace, request);
        }

        public static void CancelDailyWorker([NotNull] Context context)
        {
            var workManager = WorkManager.GetInstance(context);
            // Cancels by the tag that EnqueueDailyWorker attaches, so a job queued there is
            // removed, pending or running.
            workManager.CancelAllWorkByTag(_dailyWorkerTag);
        }

        public override ListenableWorker.Result DoWork()
        {
            StickyNotificationBar.Instance.StartOrUpdateService(StickyNotificationBar.Args.Default);
            return Result.InvokeSuccess();
        }
    }
}
