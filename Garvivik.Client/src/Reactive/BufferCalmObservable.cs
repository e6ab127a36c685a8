/*
 * Batches a source's values into lists by time. The first value after an idle period schedules one
 * flush after the due time, and later values just join the pending list. The flush emits that list
 * and clears the timer slot, so the next value starts a new window. For example, with 100 ms and
 * values at 0, 30 and 90 ms, one list of three is emitted near 100 ms, and a value at 150 ms opens
 * a window ending near 250 ms.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;

namespace Garvivik.Client.Reactive
{
    /// <summary>
    /// Call [dueTime] interval function of [scheduler], buffer if called OnNext until time pass.
    /// </summary>
    internal class BufferCalmObservable<T> : OperatorObservableBase<IList<T>>
    {
        private readonly IObservable<T> _source;
        private readonly TimeSpan _dueTime;
        private readonly IScheduler _scheduler;

        public BufferCalmObservable(IObservable<T> source, TimeSpan dueTime, IScheduler scheduler)
            : base(scheduler == Scheduler.CurrentThread)
        {
            _source = source;
            _dueTime = dueTime;
            _scheduler = scheduler;
        }

        protected override IDisposable SubscribeCore(IObserver<IList<T>> observer, IDisposable cancel)
        {
            return new BufferCalm(this, observer, cancel).Run();
        }

        private class BufferCalm : OperatorObserverBase<T, IList<T>>
        {
            private readonly BufferCalmObservable<T> _parent;

            private readonly object _gate = new object();
            /// <summary>
            /// Holds the pending flush; a null Disposable means no window is open.
            /// </summary>
            private readonly SerialDisposable _cancelable = new SerialDisposable();
            private List<T> _list = new List<T>();

            public BufferCalm(BufferCalmObservable<T> parent, IObserver<IList<T>> observer, IDisposable cancel)
                : base(observer, cancel)
            {
                _parent = parent;
            }

            public IDisposable Run()
            {
                var sourceDisposable = _parent._source.Subscribe(this);
                return StableCompositeDisposable.Create(_cancelable, sourceDisposable);
            }

            private void OnNext()
            {
                List<T> currentList;
                lock (_gate)
                {
                    // Clearing the slot under the lock is what lets the next value schedule a
                    // fresh flush. The list is swapped so that values arriving during delivery go
                    // into a new list.
                    _cancelable.Disposable = null;
                    currentList = _list;
                    _list = new List<T>();
                }

                // Delivered outside the lock so that a slow or re-entrant observer does not block
                // producers.
                Observer.OnNext(currentList);
            }

            public override void OnNext(T value)
            {
                lock (_gate)
                {
                    if (_cancelable.Disposable == null)
                    {
                        var cancelable = new SingleAssignmentDisposable();
                        _cancelable.Disposable = cancelable;
                        cancelable.Disposable = _parent._scheduler.Schedule(_parent._dueTime, OnNext);
                    }

                    _list.Add(value);
                }
            }

            public override void OnError(Exception error)
            {
                // The pending flush is cancelled first, so values still buffered are not emitted
                // before the terminal notification.
                _cancelable.Dispose();
                lock (_gate)
                {
                    try
                    {
                        Observer.OnError(error);
                    }
                    finally
                    {
                        Dispose();
                    }
                }
            }

            public override void OnCompleted()
            {
                _cancelable.Dispose();
                lock (_gate)
                {
                    try
                    {
                        Observer.OnCompleted();
                    }
                    finally
                    {
                        Dispose();
                    }
                }
            }
        }
    }
}
