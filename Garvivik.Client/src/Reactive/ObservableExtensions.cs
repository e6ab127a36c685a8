/*
 * Subscription helpers that hold the callbacks weakly. Each overload wraps the callbacks in
 * WeakReference objects for the Rx subscription and returns a ReferenceHoldingSubscription that
 * keeps the strong references. The callbacks therefore stay alive only while the caller keeps that
 * returned object reachable. When a value arrives after onNext was collected, the subscription
 * disposes itself and logs a warning with a stack trace; a collected error or completion callback
 * is only logged. SubscribeWeak delivers on the application's main-thread scheduler, and the
 * OnOriginalThread overloads deliver on the source's own thread.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using JetBrains.Annotations;

namespace Garvivik.Client.Reactive
{
    public static class ObservableExtensions
    {
        public static IDisposable SubscribeWeak<T>(this IObservable<T> source, Action<T> onNext)
        {
            // Passed into every log message as the Subscribe Info section; these overloads leave
            // it null.
            string? subscribeInfo = null;
            // Created before Subscribe so the callback can capture it and cancel its own
            // subscription. An Rx SingleAssignmentDisposable that is disposed before assignment
            // also disposes whatever is assigned later, which covers a value delivered during
            // Subscribe.
            var cancelable = new SingleAssignmentDisposable();
            var weakOnNext = new WeakReference<Action<T>>(onNext);
            // ObserveOn moves notifications onto the main-thread scheduler, so the callbacks run
            // there rather than on the source's thread.
            cancelable.Disposable = source.ObserveOn(GarvivikApplication.Current.Schedulers.MainThread).Subscribe(x => InvokeWeakOnNext(weakOnNext, x, cancelable, subscribeInfo));
            return new ReferenceHoldingSubscription<T>(cancelable, onNext);
        }

        public static IDisposable SubscribeWeak<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError)
        {
            string? subscribeInfo = null;
            var cancelable = new SingleAssignmentDisposable();
            var weakOnNext = new WeakReference<Action<T>>(onNext);
            var weakOnError = new WeakReference<Action<Exception>>(onError);
            cancelable.Disposable = source.ObserveOn(GarvivikApplication.Current.Schedulers.MainThread).Subscribe(x => InvokeWeakOnNext(weakOnNext, x, cancelable, subscribeInfo), ex => InvokeWeakOnError(weakOnError, ex, subscribeInfo));
            return new ReferenceHoldingSubscription<T>(cancelable, onNext, onError);
        }

        public static IDisposable SubscribeWeak<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted)
        {
            string? subscribeInfo = null;
            var cancelable = new SingleAssignmentDisposable();
            var weakOnNext = new WeakReference<Action<T>>(onNext);
            var weakOnCompleted = new WeakReference<Action>(onCompleted);
            cancelable.Disposable = source.ObserveOn(GarvivikApplication.Current.Schedulers.MainThread).Subscribe(x => InvokeWeakOnNext(weakOnNext, x, cancelable, subscribeInfo), () => InvokeWeakOnCompleted(weakOnCompleted, subscribeInfo));
            // No error handler is given to Subscribe here, so a source error follows the default
            // Rx Subscribe behaviour instead of reaching a callback.
            return new ReferenceHoldingSubscription<T>(cancelable, onNext, null, onCompleted);
        }

        public static IDisposable SubscribeWeak<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted)
        {
            string? subscribeInfo = null;
            var cancelable = new SingleAssignmentDisposable();
            var weakOnNext = new WeakReference<Action<T>>(onNext);
            var weakOnError = new WeakReference<Action<Exception>>(onError);
            var weakOnompleted = new WeakReference<Action>(onCompleted);
            cancelable.Disposable = source.ObserveOn(GarvivikApplication.Current.Schedulers.MainThread).Subscribe(x => InvokeWeakOnNext(weakOnNext, x, cancelable, subscribeInfo), ex => InvokeWeakOnError(weakOnError, ex, subscribeInfo), () => InvokeWeakOnCompleted(weakOnompleted, subscribeInfo));
            return new ReferenceHoldingSubscription<T>(cancelable, onNext, onError, onCompleted);
        }

        public static IDisposable SubscribeWeakOnOriginalThread<T>(this IObservable<T> source, Action<T> onNext)
        {
            string? subscribeInfo = null;
            var cancelable = new SingleAssignmentDisposable();
            var weakOnNext = new WeakReference<Action<T>>(onNext);
            // There is no ObserveOn here: the callback runs synchronously on the thread that calls
            // the source's OnNext.
            cancelable.Disposable = source.Subscribe(x => InvokeWeakOnNext(weakOnNext, x, cancelable, subscribeInfo));
            return new ReferenceHoldingSubscription<T>(cancelable, onNext);
        }

        public static IDisposable SubscribeWeakOnOriginalThread<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError)
        {
            string? subscribeInfo = null;
            var cancelable = new SingleAssignmentDisposable();
            var weakOnNext = new WeakReference<Action<T>>(onNext);
            var weakOnError = new WeakReference<Action<Exception>>(onError);
            cancelable.Disposable = source.Subscribe(x => InvokeWeakOnNext(weakOnNext, x, cancelable, subscribeInfo), ex => InvokeWeakOnError(weakOnError, ex, subscribeInfo));
            return new ReferenceHoldingSubscription<T>(cancelable, onNext, onError);
        }

        /// <summary>
        /// When <see cref="source"/> notified OnNext by <see cref="IObserver{T}.OnNext"/>, <see cref="onNext"/> will be called with weak reference.
        /// That is, if the referenced object of <see cref="onNext"/> is expired then dispose subscription and log.
        /// </summary>
        private static void InvokeWeakOnNext<T>(WeakReference<Action<T>> weakAction, T value, IDisposable cancelable, string? subscribeInfo)
        {
            // TryGetTarget fails once the delegate has been collected, which can only happen after
            // the ReferenceHoldingSubscription no longer holds it.
            if (!weakAction.TryGetTarget(out var onNext))
            {
                Logger.Warn(GetLog("Cancel subscription because weak referenced 'OnNext' is expired.", subscribeInfo));
                // Only the OnNext path cancels the subscription; the error and completion paths
                // below just log, because the source ends after those notifications anyway.
                cancelable.Dispose();
                return;
            }

            onNext?.Invoke(value);
        }

        /// <summary>
        /// When <see cref="source"/> notified OnCompleted by <see cref="IObserver{T}.OnCompleted"/>, <see cref="onCompleted"/> will be called with weak reference.
        /// That is, if the referenced object of <see cref="onCompleted"/> is expired then log.
        /// </summary>
        private static void InvokeWeakOnCompleted(WeakReference<Action> weakAction, string? subscribeInfo)
        {
            if (!weakAction.TryGetTarget(out var onCompleted))
            {
                Logger.Warn(GetLog("Weak referenced 'OnCompleted' is expired.", subscribeInfo));
                return;
            }

            onCompleted?.Invoke();
        }

        /// <summary>
        /// When <see cref="source"/> notified OnError by <see cref="IObserver{T}.OnError"/>, <see cref="onError"/> will be called with weak reference.
        /// That is, if the referenced object of <see cref="onError"/> is expired then log.
        /// </summary>
        private static void InvokeWeakOnError(WeakReference<Action<Exception>> weakAction, Exception ex, string? subscribeInfo)
        {
            if (!weakAction.TryGetTarget(out var onError))
            {
                Logger.Warn(GetLog("Weak referenced 'OnError' is expired.", subscribeInfo));
                return;
            }

            onError?.Invoke(ex);
        }

        /// <summary>
        /// Environment.StackTrace is taken when the warning is written, so it shows the
        /// notification's call path, not the place where the subscription was made.
        /// </summary>
        private static string GetLog(string message, string? subscribeInfo)
        {
            return message + Environment.NewLine +
                   "Caller StackTrace" + Environment.NewLine +
                   Environment.StackTrace + Environment.NewLine +
                   "Subscribe Info" + Environment.NewLine +
                   subscribeInfo;
        }

        /// <summary>
        /// Casting to object lets the null test work for any reference T; the Select with ! only
        /// changes the nullable annotation, not the values.
        /// </summary>
        public static IObservable<T> WhereNotNull<T>(this IObservable<T> source) where T : class
        {
            return source.Where(x => ((object?)x) != null).Select(x => x!);
        }
        
        /// <summary>
        /// Ensure to hold delegates while subscribing.
        /// If hoding delegates in original code only then GC will collect contexts and keep subscribing,
        /// so we manage delegate references and pass only weak references in original codes when subscribing.
        /// </summary>
        private sealed class ReferenceHoldingSubscription<T> : IDisposable
        {
            /// <summary>
            /// These strong references are what keep the callbacks alive; the Rx subscription sees
            /// them only through WeakReference.
            /// </summary>
            private Action<T>? _onNext;
            private Action<Exception>? _onError;
            private Action? _onCompleted;

            private IDisposable? _originalSubscription;

            public ReferenceHoldingSubscription([NotNull] IDisposable originalSubscription, Action<T> onNext, Action<Exception>? onError = null, Action? onCompleted = null)
            {
                _originalSubscription = originalSubscription;
                _onNext = onNext;
                _onError = onError;
                _onCompleted = onCompleted;
            }

            public void Dispose()
            {
                _originalSubscription?.Dispose(); // first, stop subscribe

                // Dropping the delegates after stopping lets them be collected. A second Dispose
                // finds everything null and does nothing more.
                _originalSubscription = null;
                _onNext = null;
                _onError = null;
                _onCompleted = null;
            }
        }
    }
}
