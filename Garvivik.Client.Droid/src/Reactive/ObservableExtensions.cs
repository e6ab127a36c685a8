/*
 * Subscription helpers that subscribe through the shared SubscribeWeak, with every callback
 * wrapped. The wrapper logs an exception through Logger.Error and then rethrows it. The
 * SubscribeAsViewAction variants run each value through an IViewActionInvoker. The Action overload
 * first moves delivery onto the main-thread scheduler. The Task overload stays on the source's
 * thread and does not await the invoker's task, handing it to TaskExtensions.Forget.
 */
using System;
using System.Threading.Tasks;
using Garvivik.Client.Droid.Views.Infrastructures;

namespace Garvivik.Client.Droid.Reactive
{
    public static class ObservableExtensions
    {
        public static IDisposable SubscribeWeakWithLogging<T>(this IObservable<T> source, Action<T> onNext) =>
            Client.Reactive.ObservableExtensions.SubscribeWeak(source, WithLogging(onNext));

        /// <summary>
        /// The error handler is wrapped too, so an exception thrown while handling an error is also
        /// logged.
        /// </summary>
        public static IDisposable SubscribeWeakWithLogging<T>(
            this IObservable<T> source, Action<T> onNext, Action<Exception> onError
        ) =>
            Client.Reactive.ObservableExtensions.SubscribeWeak(source, WithLogging(onNext), WithLogging(onError));

        public static IDisposable SubscribeWeakWithLogging<T>(
            this IObservable<T> source, Action<T> onNext, Action onCompleted
        ) =>
            Client.Reactive.ObservableExtensions.SubscribeWeak(source, WithLogging(onNext), WithLogging(onCompleted));

        public static IDisposable SubscribeWeakWithLogging<T>(
            this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted
        ) =>
            Client.Reactive.ObservableExtensions.SubscribeWeak(source, WithLogging(onNext), WithLogging(onError), WithLogging(onCompleted));

        public static IDisposable SubscribeAsViewAction<T>(
            this IObservable<T> source, IViewActionInvoker invoker, Action<T> onNext
        ) =>
            Client.Reactive.ObservableExtensions.SubscribeWeak(source.ObserveOnMainThread(), x =>
                invoker.InvokeViewAction(() => WithLogging(onNext)(x)));

        public static IDisposable SubscribeAsViewAction<T>(
            this IObservable<T> source, IViewActionInvoker invoker, Func<T, Task> onNext
        ) =>
            Client.Reactive.ObservableExtensions.SubscribeWeak(source, x =>
                TaskExtensions.Forget(invoker.InvokeViewActionAsync(() => WithLogging(onNext)(x))));

        private static Action<T> WithLogging<T>(Action<T> action) =>
            x =>
            {
                try
                {
                    action(x);
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                    // A bare throw keeps the original stack trace, so logging does not change what
                    // the caller's error path receives.
                    throw;
                }
            };

        private static Action WithLogging(Action action) =>
            () =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                    throw;
                }
            };

        /// <summary>
        /// Exceptions from the synchronous part of action and from the awaited task are both
        /// caught. The rethrow faults the returned task instead of throwing to the caller.
        /// </summary>
        private static Func<T, Task> WithLogging<T>(Func<T, Task> action) =>
            async x =>
            {
                try
                {
                    await action(x);
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                    throw;
                }
            };
    }
}
