/*
 * Base for operator observers; it holds the downstream observer and the subscription's cancel
 * handle.
 */
using System;
using System.Reactive.Disposables;
using System.Threading;

namespace Garvivik.Client.Reactive
{
    public abstract class OperatorObserverBase<TSource, TResult> : IDisposable, IObserver<TSource>
    {
        protected internal volatile IObserver<TResult> Observer;
        private IDisposable _cancel;

        protected OperatorObserverBase(IObserver<TResult> observer, IDisposable cancel)
        {
            Observer = observer;
            _cancel = cancel;
        }

        public abstract void OnNext(TSource value);
        public abstract void OnError(Exception error);
        public abstract void OnCompleted();

        public void Dispose()
        {
            // Swapping in the empty observer turns later notifications into no-ops.
            // Interlocked.Exchange ensures cancel is disposed at most once, even when Dispose
            // calls race.
            Observer = EmptyObserver<TResult>.Instance;
            Interlocked.Exchange(ref _cancel, null)?.Dispose();
        }
    }
}
