/*
 * Base for custom operators that routes each Subscribe call to SubscribeCore, optionally deferred
 * onto the current-thread trampoline. The returned SingleAssignmentDisposable is also passed as
 * cancel, so disposing it, even before SubscribeCore has assigned it, tears down the operator's
 * subscription.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;

namespace Garvivik.Client.Reactive
{
    public abstract class OperatorObservableBase<T> : IObservable<T>
    {
        private readonly bool _isRequiredSubscribeOnCurrentThread;

        protected OperatorObservableBase(bool isRequiredSubscribeOnCurrentThread)
        {
            _isRequiredSubscribeOnCurrentThread = isRequiredSubscribeOnCurrentThread;
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            var subscription = new SingleAssignmentDisposable();
            if (_isRequiredSubscribeOnCurrentThread)
            {
                Scheduler.Schedule(Scheduler.CurrentThread, () =>
                {
                    // If a trampoline is already running on this thread, this runs after the
                    // current work, so Subscribe can return before SubscribeCore runs.
                    subscription.Disposable = SubscribeCore(observer, subscription);
                });
            }
            else
            {
                subscription.Disposable = SubscribeCore(observer, subscription);
            }

            return subscription;
        }

        protected abstract IDisposable SubscribeCore(IObserver<T> observer, IDisposable cancel);
    }
}
