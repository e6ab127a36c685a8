/*
 * Combines several sources like a combine-latest, but each output also carries the value that
 * triggered it. Each source gets an index-tagged inner observer that, under one shared lock,
 * stores its value in _values and calls Publish. Once every source has produced at least once,
 * each new value emits a copy of all latest values with HasFullValue true. Before that, depending
 * on publishLackedValue, either the values of the sources that have started are emitted with
 * HasFullValue false, or nothing is emitted. The output completes when all sources complete, and a
 * source error is forwarded and ends the subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using JetBrains.Annotations;

namespace Garvivik.Client.Reactive
{
    internal class CombineLatestWithLatestValueObservable<T> : OperatorObservableBase<CombinedAndLatest<T>>
    {
        private readonly IReadOnlyList<IObservable<T>> _sources;
        private readonly bool _publishLackedValue;

        public CombineLatestWithLatestValueObservable(IReadOnlyList<IObservable<T>> sources, bool publishLackedValue) : base(true)
        {
            _sources = sources;
            _publishLackedValue = publishLackedValue;
        }

        protected override IDisposable SubscribeCore(IObserver<CombinedAndLatest<T>> observer, IDisposable cancel)
        {
            return new CombineLatestWithLatestValue(this, observer, cancel).Run();
        }

        private class CombineLatestWithLatestValue : OperatorObserverBase<CombinedAndLatest<T>, CombinedAndLatest<T>>
        {
            // _length and _sources can manage from number of parents
            private readonly CombineLatestWithLatestValueObservable<T> _parent;
            private readonly int _length;
            private readonly T[] _values;
            /// <summary>
            /// _isStarted marks sources that have produced at least one value; _isCompleted marks
            /// sources that have completed.
            /// </summary>
            private readonly bool[] _isStarted;
            private readonly bool[] _isCompleted;
            /// <summary>
            /// Cached once true so that later Publish calls skip the scan; it never returns to
            /// false.
            /// </summary>
            private bool _isAllValueStarted;

            private readonly object _gate = new object();

            public CombineLatestWithLatestValue(CombineLatestWithLatestValueObservable<T> parent, IObserver<CombinedAndLatest<T>> observer, IDisposable cancel)
                : base(observer, cancel)
            {
                _parent = parent;
                _length = _parent._sources.Count;
                _values = new T[_length];
                _isStarted = new bool[_length];
                _isCompleted = new bool[_length];
                _isAllValueStarted = false;
            }

            public IDisposable Run()
            {
                var subscriptions = new IDisposable[_length];

                // With an empty source list nothing is subscribed, so the output neither emits nor
                // completes.
                for (var i = 0; i < _length; i++)
                {
                    var source = _parent._sources[i];
                    subscriptions[i] = source.Subscribe(new MergeAndCombineLatestObserver(this, i));
                }

                return StableCompositeDisposable.Create(subscriptions);
            }

            private void Publish(int index)
            {
                // Publish is called under the shared lock after _values[index] is updated. Example
                // with three sources and publishLackedValue true: A emits 1, giving Combined [1]
                // and Latest 1; C emits 3, giving [1, 3]; B emits 2, giving [1, 2, 3], Latest 2,
                // HasFullValue true.
                _isStarted[index] = true;

                if (!_isAllValueStarted)
                {
                    var flag = true;
                    for (var i = 0; i < _length; i++)
                    {
                        if (!_isStarted[i])
                        {
                            flag = false;
                            break;
                        }
                    }

                    _isAllValueStarted = flag;
                }

                if (_isAllValueStarted)
                {
                    // A fresh copy per emission keeps an already emitted Combined from changing
                    // when later values arrive.
                    var array = new T[_length];
                    Array.Copy(_values, array, _length);
                    var latestVal = _values[index];
                    OnNext(new CombinedAndLatest<T>(latestVal, array, true));
                }
                else
                {
                    if (_parent._publishLackedValue)
                    {
                        // Only started sources are listed, in index order, so positions in
                        // Combined do not match source indexes until every source has started.
                        var variableValues = new List<T>();
                        for (var i = 0; i < _length; i++)
                        {
                            if (_isStarted[i])
                            {
                                variableValues.Add(_values[i]);
                            }
                        }

                        var latestVal = _values[index];
                        OnNext(new CombinedAndLatest<T>(latestVal, variableValues, false));
                    }
                    else
                    {
                        // This is reached only while some source has not started. If every other
                        // source has already completed, that source can never produce, so the full
                        // set is unreachable and the output completes at once.
                        if (_isCompleted.Where((x, ix) => ix != index).All(x => x))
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

            /// <summary>
            /// Passes results straight through. Publish calls this so that emissions go through the
            /// current Observer, which is the empty observer after Dispose.
            /// </summary>
            public override void OnNext(CombinedAndLatest<T> value)
            {
                Observer.OnNext(value);
            }

            public override void OnError(Exception error)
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

            public override void OnCompleted()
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

            private class MergeAndCombineLatestObserver : IObserver<T>
            {
                private readonly CombineLatestWithLatestValue _parent;
                private readonly int _index;

                public MergeAndCombineLatestObserver(CombineLatestWithLatestValue parent, int index)
                {
                    _parent = parent;
                    _index = index;
                }

                public void OnNext(T value)
                {
                    lock (_parent._gate)
                    {
                        _parent._values[_index] = value;
                        _parent.Publish(_index);
                    }
                }

                public void OnError(Exception ex)
                {
                    lock (_parent._gate)
                    {
                        _parent.OnError(ex);
                    }
                }

                public void OnCompleted()
                {
                    lock (_parent._gate)
                    {
                        _parent._isCompleted[_index] = true;
                        // Completion waits for every source; a completed source's last value stays
                        // in _values for later combinations.
                        if (_parent._isCompleted.All(x => x))
                        {
                            _parent.OnCompleted();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// One output item: Latest is the value that triggered it. Combined holds all latest values
    /// when HasFullValue is true, and only those of started sources otherwise.
    /// </summary>
    public readonly struct CombinedAndLatest<T>
    {
        public T Latest { get; }

        [NotNull]
        public IReadOnlyList<T> Combined { get; }

        public bool HasFullValue { get; }

        public CombinedAndLatest(T latest, [NotNull] IReadOnlyList<T> combined, bool hasFullValue)
        {
            Latest = latest;
            Combined = combined;
            HasFullValue = hasFullValue;
        }
    }
}
