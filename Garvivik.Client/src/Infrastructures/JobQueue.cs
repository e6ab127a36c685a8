/*
 * Runs synchronous actions one at a time, in enqueue order, on a given scheduler. The first
 * Enqueue while idle schedules a runner, which executes that action and then keeps dequeuing under
 * the lock until the queue is empty, all within one scheduled work item. Later Enqueue calls made
 * while it runs only append to the queue. Dispose sets a flag that stops the runner between
 * actions and makes further Enqueue calls do nothing.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Runtime.ExceptionServices;

namespace Garvivik.Client.Infrastructures
{
    public sealed class JobQueue : IDisposable
    {
        private readonly IScheduler _scheduler;
        private readonly Queue<Action> _queue = new Queue<Action>();
        private readonly object _lock = new object();
        /// <summary>
        /// Read without the lock, so a runner checks it only between actions; an action that is
        /// already executing runs to completion.
        /// </summary>
        private bool _disposed;

        private bool _isRunning = false;

        public JobQueue(IScheduler scheduler)
        {
            _scheduler = scheduler;
        }

        public void Enqueue(Action action)
        {
            if (_disposed) return;

            var shouldFire = false;
            lock (this._lock)
            {
                if (this._isRunning)
                {
                    this._queue.Enqueue(action);
                }
                else
                {
                    this._isRunning = true;
                    shouldFire = true;
                }
            }

            if (shouldFire)
            {
                this.Fire(action);
            }
        }

        private void Fire(Action action)
        {
            if (this._disposed) return;

            this._scheduler.Schedule(() =>
            {
                try
                {
                    var targetAction = action;
                    while (targetAction != null)
                    {
                        if (this._disposed) return;
                        targetAction();
                        // After disposal the runner returns without clearing _isRunning; since
                        // Enqueue ignores calls once disposed, the flag no longer matters.
                        if (this._disposed) return;
                        lock (this._lock)
                        {
                            if (this._queue.Count <= 0)
                            {
                                this._isRunning = false;
                                break;
                            }
                            targetAction = this._queue.Dequeue();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // If another action is queued it gets a new runner; otherwise _isRunning is
                    // reset so that the next Enqueue starts one.
                    Logger.Error(ex);
                    // An exception ends this runner and is rethrown on the main thread with its
                    // original stack trace. Remaining queued actions continue in a new runner.
                    Action nextAction = null;
                    lock (this._lock)
                    {
                        if (this._queue.Count > 0) nextAction = this._queue.Dequeue();
                        else this._isRunning = false;
                    }
                    if (nextAction != null) this.Fire(nextAction);
                    GarvivikApplication.Current.Schedulers.MainThread.Schedule(() => ExceptionDispatchInfo.Capture(ex).Throw());
                }
            });
        }

        public void Dispose()
        {
            _disposed = true;
            lock (this._lock)
            {
                this._queue.Clear();
            }
        }
    }
}
