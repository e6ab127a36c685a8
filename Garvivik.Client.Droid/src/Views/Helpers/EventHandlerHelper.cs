/*
 * Wires Android view events to synchronous or asynchronous handlers and returns IDisposable
 * objects that detach exactly the handler they attached. The click helpers run work through an
 * IViewActionInvoker. Depending on ExecutingViewState, they disable the view while the work runs
 * through SetExecutingEnabled, whose returned action restores the earlier Enabled value
 * afterwards. BindTwoWay keeps a TextView and a reactive string property in step in both
 * directions.
 */
using System;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using Android.Text;
using Android.Views;
using Android.Widget;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Reactive;
using Button = Android.Widget.Button;

namespace Garvivik.Client.Droid.Views.Helpers
{
    public static class EventHandlerHelper
    {
        /// <summary>
        /// A shared no-op restore action, returned whenever the view's enabled state is left
        /// untouched.
        /// </summary>
        private static readonly Action _emptyAction = () => { };

        public static IDisposable ClickAsViewAction(this View view, IViewActionInvoker invoker, Func<Task> action, ExecutingViewState executingState = ExecutingViewState.KeepCurrent)
        {
            async Task ExecuteAsync()
            {
                // The restore runs in finally, so the view gets its state back even when the
                // invoked action throws.
                var restoreAction = SetExecutingEnabled(view, executingState);
                try
                {
                    await invoker.InvokeViewActionAsync(action);
                }
                finally
                {
                    // The await above may resume off the UI thread, and Enabled must be set on the
                    // main thread, so control moves back there before restoring.
                    await UIDispatcher.OnMainThread();
                    restoreAction();
                }
            }

            // The handler is kept in a variable so the disposable can unsubscribe the same
            // delegate instance. The click event does not await the task.
            EventHandler handler = (_, __) => ExecuteAsync().Forget();
            view.Click += handler;
            return Disposable.Create(() =>
            {
                view.Click -= handler;
            });
        }

        public static IDisposable ClickAsViewAction(this View view, IViewActionInvoker invoker, Action action, ExecutingViewState executingState = ExecutingViewState.KeepCurrent)
        {
            EventHandler handler = (_, __) =>
            {
                var restoreAction = SetExecutingEnabled(view, executingState);
                try
                {
                    invoker.InvokeViewAction(action);
                }
                finally
                {
                    // Click fires on the UI thread and the action completes synchronously, so this
                    // restore needs no thread switch.
                    restoreAction();
                }
            };
            view.Click += handler;
            return Disposable.Create(() =>
            {
                view.Click -= handler;
            });
        }

        public static IDisposable TouchForget(this TextView view, Func<View.TouchEventArgs, Task> func)
        {
            EventHandler<View.TouchEventArgs> handler = (object sender, View.TouchEventArgs e) =>
            {
                func(e).Forget();
                return;
            };
            view.Touch += handler;
            return Disposable.Create(() => { view.Touch -= handler; });
        }

        public static IDisposable EditorActionForget(this TextView view, Func<TextView.EditorActionEventArgs, Task> func)
        {
            EventHandler<TextView.EditorActionEventArgs> handler = (object sender, TextView.EditorActionEventArgs e) =>
            {
                func(e).Forget();
                return;
            };
            view.EditorAction += handler;
            return Disposable.Create(() => { view.EditorAction -= handler; });
        }

        /// <remarks>
        /// 内部のIReadOnlyReactiveProperty.SynchronizeTo()利用は反応前にnullが流れ文字列が失われる事が多く本メソッドを利用する。
        /// ここでは後で戻すためnull-safeにしたりしないこと。
        /// </remarks>
        public static IDisposable BindTwoWay(this TextView view, IReactiveProperty<string> source)
        {
            view.Text = source.Value;

            EventHandler<TextChangedEventArgs> textChanged = (_, __) => { source.Value = view.Text; };
            view.TextChanged += textChanged;

            // The view was already given the current value above, so the subscription skips the
            // value that is current at subscribe time.
            var s = source.SkipLatestValueOnSubscribe().SubscribeWeakWithLogging(x =>
            {
                // This check breaks the echo loop. Typing sets source.Value, which notifies here
                // with the same text, and setting Text again would raise TextChanged once more.
                if (view.Text == x) return;
                view.Text = x;
            });
            var d = Disposable.Create(() => { view.TextChanged -= textChanged; });
            // Disposing the result ends both the property subscription and the TextChanged
            // handler.
            return StableCompositeDisposable.Create(s, d);
        }

        private static Action SetExecutingEnabled(View view, ExecutingViewState executingState)
        {
            switch (executingState)
            {
                case ExecutingViewState.KeepCurrent:
                    return _emptyAction;
                case ExecutingViewState.Disable:
                {
                    // The earlier state is captured, so a view that was already disabled
                    // (current=false) stays disabled after the restore.
                    var current = view.Enabled;
                    view.Enabled = false;
                    return () => view.Enabled = current;
                }
                case ExecutingViewState.DisableIfButton:
                    // Only Button views, subclasses included, are disabled; any other view gets
                    // the no-op.
                    if (view is Button)
                    {
                        var current = view.Enabled;
                        view.Enabled = false;
                        return () => view.Enabled = current;
                    }

                    return _emptyAction;
                default:
                    throw new ArgumentOutOfRangeException(nameof(executingState), executingState, null);
            }
        }
    }
}
