/*
 * Runs asynchronous jobs one at a time, in enqueue order, on a given scheduler, and can be
 * cancelled as a whole. Enqueue either starts a runner or, while one is active, appends to the
 * queue; the runner awaits each job and then takes the next one under the lock until the queue is
 * empty. One CancellationTokenSource is shared by all jobs and is never replaced, so after
 * RequestCancel, CancelAndWait or Dispose the queue accepts nothing further. IsRunning reports
 * whether a runner is active, and CancelAndWait watches it.
 */
using Garvivik.Client.Reactive;
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace Garvivik.Client.Infrastructures
{
    /// <summary>
    /// このクラスの目的は、Disposeされた後に非同期処理が完了したとき、
    /// ScheduleされたContinueが実行されるのを防ぐことです。
    /// </summary>
    public sealed class CancelableAsyncJobQueue : IDisposable
    {
        private readonly Queue<Func<CancellationToken, Task<Unit>>> _queue = new Queue<Func<CancellationToken, Task<Unit>>>();
        private readonly IScheduler _scheduler;
        private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        private readonly object _lock = new object();

        /// <summary>
        /// Written only under _lock. It is true from the moment a runner is started until that
        /// runner drains the queue, sees cancellation, or fails with nothing left queued.
        /// </summary>
        private readonly ReactiveProperty<bool> _isRunning = new ReactiveProperty<bool>(false);
        public IReadOnlyReactiveProperty<bool> IsRunning => this._isRunning;

        public CancelableAsyncJobQueue(IScheduler scheduler)
        {
            this._scheduler = scheduler;
        }

        public void Enqueue(Func<CancellationToken, Task<Unit>> asyncAction)
        {
            var shouldFire = false;
            lock (this._lock)
            {
                // Once cancelled, new jobs are logged and dropped rather than queued, because the
                // token source is never reset.
                if (this._cancellationTokenSource.IsCancellationRequested)
                {
                    Logger.Warn("Requirest enqueue to canceled job queue.");
                    return;
                }

                // The flag is set inside the same lock that makes the decision, so only one caller
                // starts a runner; the scheduler itself is called after the lock is released.
                if (this._isRunning.Value)
                {
                    this._queue.Enqueue(asyncAction);
                }
                else
                {
                    this._isRunning.Value = true;
                    shouldFire = true;
                }
            }

            if (shouldFire)
            {
                this.Fire(asyncAction);
            }
        }

        public void RequestCancel()
        {
            lock (this._lock)
            {
                if (!this._cancellationTokenSource.IsCancellationRequested)
                {
                    this._cancellationTokenSource.Cancel();
                }
                // Clearing drops jobs that never started. A job that is already running is not
                // interrupted; it only sees its token cancelled.
                this._queue.Clear();
            }
        }

        /// <summary>
        /// キューに積まれたタスクはキャンセルされ、実行されません。
        /// </summary>
        public Task<Unit> CancelAndWait()
        {
            lock (this._lock)
            {
                if (!this._cancellationTokenSource.IsCancellationRequested)
                {
                    this._cancellationTokenSource.Cancel();
                }
                this._queue.Clear();

                if (!this._isRunning.Value)
                {
                    return Task.FromResult(Unit.Default);
                }
            }
            // Completes when the active runner sets IsRunning to false, which happens after the
            // current job returns and the runner observes the cancellation.
            return this._isRunning.Where(x => !x).Take(1).Select(_ => Unit.Default).ToTask();
        }

        private void Fire(Func<CancellationToken, Task<Unit>> asyncAction)
        {
            async Task RunAsync()
            {
                try
                {
                    var targetAction = asyncAction;
                    // Each pass takes the token under the lock before the job and checks
                    // cancellation again after it, so a job that finishes after cancellation never
                    // starts the next queued job.
                    while (targetAction != null)
                    {
                        CancellationToken token;
                        lock (this._lock)
                        {
                            if (this._cancellationTokenSource.IsCancellationRequested)
                            {
                                this._queue.Clear();
                                this._isRunning.Value = false;
                                break;
                            }
                            token = this._cancellationTokenSource.Token;
                        }

                        // The job is awaited outside the lock, so Enqueue and the cancel methods
                        // can run in the meantime.
                        await targetAction(token);

                        lock (this._lock)
                        {
                            if (this._cancellationTokenSource.IsCancellationRequested)
                            {
                                this._queue.Clear();
                                this._isRunning.Value = false;
                                break;
                            }

                            if (this._queue.Count <= 0)
                            {
                                this._isRunning.Value = false;
                                break;
                            }
                            targetAction = this._queue.Dequeue();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failing job is logged and later rethrown on the main thread with its
                    // original stack trace, so the failure surfaces while later jobs still run.
                    Logger.Error(ex);
                    // Remaining queued jobs continue in a new runner.
                    Func<CancellationToken, Task<Unit>> nextAction = null;
                    lock (this._lock)
                    {
                        // After cancellation the queue has already been cleared, so this branch
                        // sets IsRunning to false.
                        if (this._queue.Count > 0) nextAction = this._queue.Dequeue();
                        else this._isRunning.Value = false;
                    }
                    if (nextAction != null) this.Fire(nextAction);
                    GarvivikApplication.Current.Schedulers.MainThread.Schedule(() => ExceptionDispatchInfo.Capture(ex).Throw());
                }
            }

            // RunAsync is started from the scheduler and its task is discarded; failures are
            // handled by the catch above, not by callers.
            this._scheduler.Schedule(() => TaskExtensions.Forget(RunAsync()));
        }

        public void Dispose()
        {
            // Only requests cancellation and does not wait for a running job; CancelAndWait is the
            // call that waits.
            this.RequestCancel();
        }
    }
}
