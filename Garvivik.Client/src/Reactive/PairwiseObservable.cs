/*
 * Turns a stream of values into a stream of pairs of consecutive values. For each downstream
 * subscriber, PairwiseObservable subscribes a fresh Pairwise observer to the source. That observer
 * keeps the last value it saw and, from the second value on, forwards a Pair<T> of that value and
 * the new one. It passes errors and completion through and then disposes itself. Pair<T> compares
 * by both members, and EmptyObserver<T> is one shared observer whose callbacks do nothing.
 */
using System;
using System.Collections.Generic;

namespace Garvivik.Client.Reactive
{
    /// <summary>
    /// Two successive values of a sequence.
    /// </summary>
    public readonly struct Pair<T> : IEquatable<Pair<T>>
    {
        public T Previous { get; }

        public T Current { get; }

        public Pair(T previous, T current)
        {
            Previous = previous;
            Current = current;
        }

        /// <summary>
        /// EqualityComparer&lt;T&gt;.Default copes with null members, so two pairs of nulls compare
        /// equal instead of throwing.
        /// </summary>
        public bool Equals(Pair<T> other)
            => EqualityComparer<T>.Default.Equals(Previous, other.Previous) && EqualityComparer<T>.Default.Equals(Current, other.Current);

        public override bool Equals(object obj) => obj is Pair<T> other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(Previous, Current);

        public override string ToString() => $"({Previous}, {Current})";
    }

    /// <summary>
    /// Publishes each value paired with the one before it; the first value only becomes the
    /// previous of the second.
    /// </summary>
    internal class PairwiseObservable<T> : OperatorObservableBase<Pair<T>>
    {
        private readonly IObservable<T> _source;

        public PairwiseObservable(IObservable<T> source)
            : base(false)
        {
            _source = source;
        }

        protected override IDisposable SubscribeCore(IObserver<Pair<T>> observer, IDisposable cancel)
        {
            // A new Pairwise for each subscription keeps every subscriber's previous value
            // separate.
            return _source.Subscribe(new Pairwise(observer, cancel));
        }

        private class Pairwise : OperatorObserverBase<T, Pair<T>>
        {
            private T _previous;
            /// <summary>
            /// This flag is needed because a first value equal to default(T) would otherwise look
            /// the same as having no value yet.
            /// </summary>
            private bool _hasPrevious;

            public Pairwise(IObserver<Pair<T>> observer, IDisposable cancel)
                : base(observer, cancel)
            {
            }

            public override void OnNext(T value)
            {
                if (!_hasPrevious)
                {
                    _hasPrevious = true;
                    _previous = value;
                    return;
                }

                // For source values 1, 2, 3, the first value only sets _previous, and then (1, 2)
                // and (2, 3) are sent.
                var pair = new Pair<T>(_previous, value);
                _previous = value;
                Observer.OnNext(pair);
            }

            public override void OnError(Exception error)
            {
                // The finally block runs Dispose even when the downstream observer throws.
                try { Observer.OnError(error); } finally { Dispose(); }
            }

            public override void OnCompleted()
            {
                try { Observer.OnCompleted(); } finally { Dispose(); }
            }
        }
    }

    /// <summary>
    /// An observer that ignores everything; a disposed operator hands on to it.
    /// </summary>
    internal class EmptyObserver<T> : IObserver<T>
    {
        public static readonly EmptyObserver<T> Instance = new EmptyObserver<T>();

        private EmptyObserver()
        {
        }

        public void OnNext(T value)
        {
        }

        public void OnError(Exception error)
        {
        }

        public void OnCompleted()
        {
        }
    }
}
