/*
 * A read-only property fed by one source. It subscribes at construction, keeps the latest value,
 * replays it to each new subscriber, and forwards later values to subscribers kept in a doubly
 * linked list of ObserverNode objects. Equal consecutive values are dropped unless
 * distinctUntilChanged is false. After the source errors or completes, or the property is
 * disposed, the list is cleared and later subscribers get an immediate terminal notification
 * instead of being linked.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;

namespace Garvivik.Client.Reactive
{
    public class ReadOnlyReactiveProperty<T> : IReadOnlyReactiveProperty<T>, IObserverLinkedList<T>, IObserver<T>, IDisposable
    {
        private static readonly IEqualityComparer<T> _defaultEqualityComparer = EqualityComparer<T>.Default;

        private readonly IDisposable? _sourceConnection;
        /// <summary>
        /// Defaults to true; only the two-argument constructor can turn it off.
        /// </summary>
        private readonly bool _distinctUntilChanged = true;

        /// <summary>
        /// True once a value exists, either from initialValue or from the first source value; it
        /// also gates the equality check.
        /// </summary>
        private bool _canPublishValueOnSubscribe;
        private bool _isDisposed;
        private bool _isSourceCompleted;

        // Observer Node Root
        private T _latestValue;
        private Exception? _lastException;
        private ObserverNode<T>? _root;
        private ObserverNode<T>? _last;

        public T Value => _latestValue;
        public bool HasValue => _canPublishValueOnSubscribe;

        protected virtual IEqualityComparer<T> EqualityComparer => _defaultEqualityComparer;

        /// <summary>
        /// With this constructor or the next one, Value stays default(T) and HasValue stays false
        /// until the source's first value.
        /// </summary>
        public ReadOnlyReactiveProperty(IObservable<T> source) => _sourceConnection = source.Subscribe(this);

        public ReadOnlyReactiveProperty(IObservable<T> source, bool distinctUntilChanged)
        {
            _distinctUntilChanged = distinctUntilChanged;
            _sourceConnection = source.Subscribe(this);
        }

        /// <summary>
        /// Example: with initial 0, the source then emits 0 and 1. A subscriber gets 0 on subscribe
        /// and then only 1, because the repeated 0 equals the cached value.
        /// </summary>
        public ReadOnlyReactiveProperty(IObservable<T> source, T initialValue)
        {
            _latestValue = initialValue;
            _canPublishValueOnSubscribe = true;
            _sourceConnection = source.Subscribe(this);
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            // The checks run in the order error, completion, disposal, so an errored property
            // reports the error even if it was also disposed.
            if (_lastException != null)
            {
                observer.OnError(_lastException);
                return Disposable.Empty;
            }

            if (_isSourceCompleted)
            {
                if (_canPublishValueOnSubscribe)
                {
                    observer.OnNext(_latestValue);
                    observer.OnCompleted();
                    return Disposable.Empty;
                }
                else
                {
                    observer.OnCompleted();
                    return Disposable.Empty;
                }
            }

            if (_isDisposed)
            {
                observer.OnCompleted();
                return Disposable.Empty;
            }

            if (_canPublishValueOnSubscribe)
            {
                observer.OnNext(_latestValue);
            }

            var node = new ObserverNode<T>(this, observer);
            if (_root == null)
            {
                _root = _last = node;
            }
            else
            {
                // New nodes go at the tail, so values reach subscribers in subscription order.
                _last!.Next = node; // _last is not null when subscribed
                node.Previous = _last;
                _last = node;
            }

            return node;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Later calls return here, so the source is disconnected and subscribers are completed
            // only once.
            if (_isDisposed)
                return;

            _sourceConnection?.Dispose();

            // The list is detached and _isDisposed is set before the walk, so any Subscribe made
            // while it runs is answered with OnCompleted and not linked.
            var node = _root;
            _root = _last = null;
            _isDisposed = true;

            while (node != null)
            {
                node.OnCompleted();
                node = node.Next;
            }
        }

        void IObserverLinkedList<T>.UnsubscribeNode(ObserverNode<T> node)
        {
            if (node == _root)
                _root = node.Next;
            if (node == _last)
                _last = node.Previous;

            if (node.Previous != null)
                node.Previous.Next = node.Next;
            if (node.Next != null)
                node.Next.Previous = node.Previous;
        }

        void IObserver<T>.OnNext(T value)
        {
            if (_isDisposed)
                return;

            // The comparison is skipped before the first value, so the first value is always
            // published, even when it equals default(T).
            if (_canPublishValueOnSubscribe && _distinctUntilChanged && EqualityComparer.Equals(_latestValue, value))
                return;

            _canPublishValueOnSubscribe = true;
            _latestValue = value;

            var node = _root;
            while (node != null)
            {
                node.OnNext(value);
                node = node.Next;
            }
        }

        void IObserver<T>.OnError(Exception error)
        {
            _lastException = error;
            var node = _root;
            while (node != null)
            {
                node.OnError(error);
                node = node.Next;
            }

            // Clearing the list after notifying means later Subscribe calls take the
            // _lastException path instead.
            _root = _last = null;
        }

        void IObserver<T>.OnCompleted()
        {
            _isSourceCompleted = true;
            var node = _root;
            while (node != null)
            {
                node.OnCompleted();
                node = node.Next;
            }

            _root = _last = null;
        }

        /// <summary>
        /// Prints "(null)" when the cached value is null.
        /// </summary>
        public override string ToString() => _latestValue?.ToString() ?? "(null)";
    }
}
