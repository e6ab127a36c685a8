/*
 * A WorkManager job that runs the OnDeactivate outbound sync outside any screen. DoWork blocks its
 * worker thread on WorkCore, which makes sure a worker-flavored application object is registered,
 * restarts and reinitializes it, then renews the user client before and after the sync. The sync
 * result updates local state only once the calendar has started. Any exception is logged and
 * returned to WorkManager as a failure.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Runtime;
using AndroidX.Work;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Logics.Procedures.Sync;
using Garvivik.Shared;
using Application = Android.App.Application;

namespace Garvivik.Client.Droid.Workers
{
    /// <summary>
    /// アプリバックグラウンド遷移ワーカー。
    /// Marked as used because WorkManager creates it by reflection, not by direct code.
    /// </summary>
    [JetBrains.Annotations.UsedImplicitly]
    public class OnEnterBackgroundWorker : Worker
    {
        /// <summary>
        /// JNI constructor the Xamarin runtime uses when wrapping an existing Java worker object.
        /// </summary>
        public OnEnterBackgroundWorker(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public OnEnterBackgroundWorker(Context context, WorkerParameters workerParams)
            : base(context, workerParams)
        {
        }

        public override ListenableWorker.Result DoWork()
        {
            try
            {
                var cts = new CancellationTokenSource();
                // Blocking is acceptable here because Worker.DoWork runs on a WorkManager
                // background thread and must return its result synchronously.
                WorkCore(cts.Token)
                    .GetAwaiter()
                    .GetResult();
                return Result.InvokeSuccess();
            }
            catch (Exception e)
            {
                Logger.Error(e);
                // A failure result marks this run as failed rather than asking WorkManager to
                // retry it.
                return Result.InvokeFailure();
            }
        }

        private async Task WorkCore(CancellationToken cancellationToken)
        {
            // In a process started only for this job, the current application object may be
            // missing or of another type, so a worker-specific one is created and registered
            // before use.
            if (GarvivikApplication.Current is not PlatformGarvivikApplication)
            {
                PlatformGarvivikApplication.Register(PlatformGarvivikApplication.CreateForWorker(Application.Context));
            }

            await PlatformGarvivikApplication.Current.RestartAsync();
            var ret = await PlatformGarvivikApplication.Current.ReinitializeAsync(true);
            // A false result ends the work early, and DoWork still reports success.
            if (!ret)
                return;
            (await GarvivikApplication.Current.CreateUserClientEdit().RenewIfNeeded(cancellationToken))
                .ThrowIfNotSucceeded();
            // Runs only after the renewal above succeeded; ThrowIfNotSucceeded turns a failed
            // renewal on either side of the sync into an exception that DoWork logs.
            var outboundResult = await new OutboundSynchronizer()
                .RunAsync(OutboundSyncType.OnDeactivate, cancellationToken: cancellationToken);
            (await GarvivikApplication.Current.CreateUserClientEdit().RenewIfNeeded(cancellationToken))
                .ThrowIfNotSucceeded();
            cancellationToken.ThrowIfCancellationRequested();
            // Until the calendar has started, the sync result is dropped without applying its
            // states.
            if (GarvivikApplication.Current.HasCalendarStarted)
            {
                await outboundResult.UpdateStatesAsync();
            }
        }
    }
}
