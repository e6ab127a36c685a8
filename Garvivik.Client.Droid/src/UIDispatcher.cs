/*
 * Runs work on Android's main thread through one Handler bound to Looper.MainLooper, held in a
 * static DispatcherHelper that every member shares. The public entry points run the action inline
 * when the caller is already on the main thread, unless forceDispatch is set, and otherwise post
 * it to the handler. The Task-returning forms tie the posted call to a TaskCompletionSource, so an
 * awaiting caller sees its result, cancellation or exception. OnMainThread returns an awaitable,
 * so an async method can write await UIDispatcher.OnMainThread() to continue on the main thread.
 * Fire-and-forget posts are wrapped in BreakWhenCatch, which rethrows whatever the action throws.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Android.OS;
using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;

namespace Garvivik.Client.Droid
{
    /// <summary>
    /// UIスレッドへのディスパッチを補助します。
    /// </summary>
    public static class UIDispatcher
    {
        /// <summary>
        /// Created once, when the class is first used; every post in this file goes through this
        /// single handler.
        /// </summary>
        private static readonly DispatcherHelper _dispatcher = new DispatcherHelper(Looper.MainLooper);

        /// <summary>
        /// UIスレッドでアクションを実行します。
        /// </summary>
        /// <param name="action">実行するアクション。</param>
        /// <param name="forceDispatch">
        /// 指定がある場合はUIスレッドにかかわらずアクションをUIスレッドにポストします。
        /// </param>
        public static void DispatchAndForget([NotNull] Action action, bool forceDispatch = false)
        {
            // On the main thread the action finishes before this method returns, so callers get
            // deferred execution only by passing forceDispatch.
            if (!forceDispatch && _dispatcher.IsCurrentThread)
            {
                action();
                return;
            }
            // The action runs later, in the handler's queue order, and nothing is reported back to
            // the caller.
            _dispatcher.DispatchAndForgetCore(action);
        }

        /// <summary>
        /// UIスレッドで指定の時間だけ遅らせて実行します。
        /// </summary>
        /// <param name="action">実行するアクション。</param>
        /// <param name="dueTime">遅延時間。</param>
        public static void DispatchAndForget([NotNull] Action action, TimeSpan dueTime)
        {
            // Always posted, even from the main thread, so a zero dueTime still defers the action
            // to a later turn of the message loop.
            _dispatcher.DispatchAndForgetCore(action, dueTime);
        }

        /// <summary>
        /// UIスレッドでアクションを実行するタスクを生成します。
        /// </summary>
        /// <param name="action">実行するアクション。</param>
        /// <param name="forceDispatch">
        /// 指定がある場合はUIスレッドにかかわらずアクションをUIスレッドにポストします。
        /// </param>
        /// <returns>アクションを実行するタスク。</returns>
        [MustUseReturnValue]
        public static Task DispatchTaskAsync([NotNull] Action action, bool forceDispatch = false)
        {
            // Runs inline, so an exception from action reaches the caller directly rather than as
            // a faulted task.
            if (!forceDispatch && _dispatcher.IsCurrentThread)
            {
                action();
                return Task.CompletedTask;
            }
            return _dispatcher.DispatchTaskAsyncCore(action);
        }

        /// <summary>
        /// UIスレッドでアクションを実行するタスクを生成します。
        /// </summary>
        /// <param name="func">実行するファンクション。</param>
        /// <param name="forceDispatch">
        /// 指定がある場合はUIスレッドにかかわらずアクションをUIスレッドにポストします。
        /// </param>
        /// <returns>アクションを実行するタスク。</returns>
        [MustUseReturnValue]
        public static Task<T> DispatchTaskAsync<T>([NotNull] Func<T> func, bool forceDispatch = false)
        {
            if (!forceDispatch && _dispatcher.IsCurrentThread)
            {
                // func runs synchronously and its value is wrapped in an already completed task;
                // as in the non-generic overload, an exception escapes at once.
                return Task.FromResult(func());
            }
            return _dispatcher.DispatchTaskAsyncCore(func);
        }

        /// <summary>
        /// Awaiting OnMainThread() continues without a thread switch when already on the main
        /// thread; otherwise the continuation is posted to the shared handler. IsCompleted is read
        /// at the await itself, so the check reflects the thread the await runs on.
        /// </summary>
        public readonly struct OnMainThreadAwaiter : ICriticalNotifyCompletion
        {
            public OnMainThreadAwaiter GetAwaiter()
            {
                return this;
            }

            /// <summary>
            /// The await machinery calls OnCompleted or UnsafeOnCompleted only when this is false.
            /// </summary>
            public bool IsCompleted => _dispatcher.IsCurrentThread;

            public void OnCompleted(Action continuation)
            {
                // Capturing lets values such as AsyncLocal flow into the continuation on the main
                // thread; Capture returns null while flow is suppressed, and then the continuation
                // is posted without a context.
                var context = System.Threading.ExecutionContext.Capture();
                if (context == null)
                {
                    UnsafeOnCompleted(continuation);
                    return;
                }
                _dispatcher.DispatchAndForgetCore(() =>
                    System.Threading.ExecutionContext.Run(context, _ => continuation(), null));
            }

            /// <summary>
            /// Posts the continuation as it is; the async method builder uses this form for
            /// ICriticalNotifyCompletion and carries the execution context itself.
            /// </summary>
            public void UnsafeOnCompleted(Action continuation)
            {
                _dispatcher.DispatchAndForgetCore(continuation);
            }

            [SuppressMessage("ReSharper", "ClassCannotBeInstantiated")]
            [SuppressMessage("ReSharper", "NotDisposedResourceIsReturned")]
            public void GetResult()
            {
                // Nothing to return or rethrow: the await only moves execution onto the main
                // thread.
                return;
            }
        }

        /// <summary>
        /// default works because the struct has no fields and reads the shared dispatcher.
        /// </summary>
        public static OnMainThreadAwaiter OnMainThread()
        {
            return default;
        }

        internal static void BreakWhenCatch(Action action)
        {
            // A bare throw rethrows the original exception with its stack trace, so it still
            // leaves the handler callback on the main thread.
            try
            {
                action();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// <see cref="Handler"/>クラスの処理を補助します。
        /// </summary>
        private class DispatcherHelper
        {
            /// <summary>
            /// Bound to the looper passed to the constructor; UIDispatcher only ever passes the
            /// main looper.
            /// </summary>
            private readonly Handler _handler;

            public bool IsCurrentThread => _handler.Looper.IsCurrentThread;

            public DispatcherHelper(Looper looper)
            {
                _handler = new Handler(looper);
            }

            /// <summary>
            /// このハンドラーのスレッドでアクションを実行します。必要に応じて待ち行列に登録します。
            /// 戻り値を返しません。
            /// </summary>
            public void DispatchAndForgetCore(Action action)
            {
                // BreakWhenCatch wraps the action so its exception is rethrown inside the posted
                // callback; the bool returned by Post is discarded.
                _ = _handler.Post(() => BreakWhenCatch(action));
            }

            public void DispatchAndForgetCore(Action action, TimeSpan dueTime)
            {
                // The cast truncates to whole milliseconds; for example, 1.9 ms becomes a delay of
                // 1 ms.
                _ = _handler.PostDelayed(() => BreakWhenCatch(action), (long) dueTime.TotalMilliseconds);
            }

            /// <summary>
            /// このハンドラーのスレッドでアクションを実行します。必要に応じて待ち行列に登録します。
            /// 指定したアクションが完了した時点で、返されたタスクを完了します。
            /// </summary>
            /// <param name="action">実行するアクションです。</param>
            public Task DispatchTaskAsyncCore(Action action)
            {
                // Unit fills the type argument because only completion matters; the Task<Unit> is
                // handed out as a plain Task.
                var tcs = new TaskCompletionSource<System.Reactive.Unit>();
                _ = _handler.Post(() =>
                {
                    try
                    {
                        action();
                        tcs.TrySetResult(System.Reactive.Unit.Default);
                    }
                    catch (OperationCanceledException oce)
                    {
                        // An OperationCanceledException yields a canceled task that carries the
                        // exception's token rather than a faulted one, so awaiters see a
                        // cancellation.
                        tcs.TrySetCanceled(oce.CancellationToken);
                    }
                    catch (Exception ex)
                    {
                        tcs.TrySetException(ex);
                    }
                });
                // Returned before the posted action runs; it completes only once the handler has
                // executed the action.
                return tcs.Task;
            }

            /// <summary>
            /// このハンドラーのスレッドでアクションを実行します。必要に応じて待ち行列に登録します。
            /// 戻り値をタスクのプロパティ値にし、返されたタスクを完了します。
            /// </summary>
            /// <param name="func">実行するファンクションを指定します。</param>
            public Task<T> DispatchTaskAsyncCore<T>(Func<T> func)
            {
                var tcs = new TaskCompletionSource<T>();
                _ = _handler.Post(() =>
                {
                    try
                    {
                        // func's return value becomes the task result; exceptions are sorted into
                        // canceled or faulted in the same way as in the Action overload.
                        tcs.TrySetResult(func());
                    }
                    catch (OperationCanceledException oce)
                    {
                        tcs.TrySetCanceled(oce.CancellationToken);
                    }
                    catch (Exception ex)
                    {
                        tcs.TrySetException(ex);
                    }
                });
                return tcs.Task;
            }
        }
    }
}
