/*
 * Fire-and-forget helpers that send the failure of an unobserved task to the application's
 * AbortWithException. Cancellation is sent too unless the caller allows it.
 * GarvivikApplication.Current has to be set before any Forget call, or InvalidOperationException
 * is thrown at once. A Task is checked inline if it has already completed; otherwise a
 * continuation is attached. A ValueTask is awaited in an async void local function instead. The
 * file also provides an awaiter whose continuations run synchronously on the thread that completes
 * the task.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace Garvivik.Client
{
    public static class TaskExtensions
    {
        public static void Forget(this Task task)
        {
            ForgetCore(task, false);
        }

        public static void Forget(this ValueTask task)
        {
            ForgetCore(task, false);
        }

        public static void ForgetAllowingToBeCancelled(this Task task)
        {
            ForgetCore(task, true);
        }

        private static void ForgetCore(Task task, bool allowCancelled)
        {
            var app = GarvivikApplication.Current;
            if (app == null)
                throw new InvalidOperationException("GarvivikApplication が初期化されていません。");
            // An already completed task is examined right away, without scheduling a continuation.
            if (task.IsCompleted)
            {
                F(task);
                return;
            }

            // The continuation runs only for a canceled or faulted task; ExecuteSynchronously runs
            // F on the completing thread.
            task.ContinueWith(F, System.Threading.CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously | System.Threading.Tasks.TaskContinuationOptions.NotOnRanToCompletion, TaskScheduler.Default);

            // private local functions

            // ReSharper disable once ParameterHidesMember
            void F(Task t)
            {
                switch (t.Status)
                {
                    case System.Threading.Tasks.TaskStatus.Canceled:
                        if (allowCancelled)
                            break;
                        // The throw is wrapped in a lambda, so AbortWithException receives a
                        // delegate rather than an exception that has already been raised.
                        app.AbortWithException(() => throw new TaskCanceledException(t));
                        break;
                    case System.Threading.Tasks.TaskStatus.Faulted:
                        var e = t.Exception!;
                        // A single inner exception is unwrapped so the original exception is
                        // reported; with several, the whole AggregateException is kept. Capture
                        // preserves the original stack trace for when Throw is called.
                        var dispatchInfo = ExceptionDispatchInfo.Capture(e.InnerExceptions.Count == 1
                                                                             ? e.InnerException!
                                                                             : e);
                        app.AbortWithException(dispatchInfo.Throw);
                        break;
                }
            }
        }

        private static void ForgetCore(ValueTask task, bool allowCancelled)
        {
            var app = GarvivikApplication.Current;
            if (app == null)
                throw new InvalidOperationException("GarvivikApplication が初期化されていません。");
            // F runs synchronously up to its first await, so for an already completed ValueTask
            // any exception is handled before Forget returns.
            F(); // ValueTask への ContinueWith は使用できない

            // private local functions

            async void F()
            {
                try
                {
                    await task.ConfigureAwait(false);
                }
                catch (TaskCanceledException) when (allowCancelled)
                {
                }
                catch (Exception e)
                {
                    var dispatchInfo = ExceptionDispatchInfo.Capture(e);
                    app.AbortWithException(dispatchInfo.Throw);
                }
            }
        }

        /// <summary>
        /// Used as await task.ContinueSynchronously(); GetAwaiter returns the struct itself, so it
        /// acts as both the awaitable and its awaiter.
        /// </summary>
        public readonly struct ContinueSynchronouslyAwaiter : INotifyCompletion
        {
            private readonly Task _task;

            public ContinueSynchronouslyAwaiter(Task task)
            {
                _task = task;
            }

            public ContinueSynchronouslyAwaiter GetAwaiter() => this;

            /// <summary>
            /// When this is true, await skips OnCompleted and calls GetResult straight away.
            /// </summary>
            public bool IsCompleted => _task.IsCompleted;

            public void OnCompleted(Action continuation)
            {
                // The continuation is passed as state to a cached static delegate, so no closure
                // is allocated. Forget on the continuation task sends any exception thrown by the
                // continuation to the abort path.
                _task.ContinueWith(_runContinuation, continuation,
                                   CancellationToken.None,
                                   TaskContinuationOptions.ExecuteSynchronously,
                                   TaskScheduler.Default).Forget();
            }

            /// <summary>
            /// Going through the task's awaiter rethrows the original exception rather than an
            /// AggregateException.
            /// </summary>
            public void GetResult() => _task.GetAwaiter().GetResult();
        }

        public static ContinueSynchronouslyAwaiter ContinueSynchronously(this Task task)
        {
            return new ContinueSynchronouslyAwaiter(task);
        }

        private static void RunContinuation(Task task, object state) => (state as Action)!();

        // ReSharper disable once InconsistentNaming
        private static readonly Action<Task, object?> _runContinuation = RunContinuation;
    }
}
