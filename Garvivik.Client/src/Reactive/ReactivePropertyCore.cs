using System;
using System.Collections.Generic;
using System.Reactive.Disposables;

namespace Garvivik.Client.Reactive
{
    /// <summary>
    /// One subscriber in the doubly linked list of a reactive property. Disposing it unlinks it.
    /// </summary>
    internal sealed class ObserverNode<T> : IObserver<T>, IDisposable
    {
        private readonly IObserver<T> _observer;
        private IObserverLinkedList<T>? _list;

        public ObserverNode<T>? Previous { get; internal set; }
        public ObserverNode<T>? Next { get; internal set; }

        public ObserverNode(IObserverLinkedList<T> list, IObserver<T> observer)
        {
            _list = list;
            _observer = observer;
        }

        public void OnNext(T value) => _observer.OnNext(value);

        public void OnError(Exception error) => _observer.OnError(error);

        public void OnCompleted() => _observer.OnCompleted();

        public void Dispose()
        {
            var list = _list;
            _list = null;
            list?.UnsubscribeNode(this);
        }
    }

    /// <summary>
    /// A settable value that replays its latest value to new subscribers and publishes each
    /// change; setting an equal value publishes nothing unless forced.
    /// </summary>
    public class ReactiveProperty<T> : IReactiveProperty<T>, IObserverLinkedList<T>, IDisposable
    {
        private static readonly IEqualityComparer<T> _defaultEqualityComparer = EqualityComparer<T>.Default;

        private T _latestValue;
        private bool _hasValue;
        private bool _isDisposed;
        private ObserverNode<T>? _root;
        private ObserverNode<T>? _last;
        // Values are set from worker threads while the UI subscribes: a subscriber gets the current
        // value and joins the list in one step, and a change is stored with the list it goes to, so
        // no change falls between the two.
        private readonly object _gate = new object();

        /// <summary>Holds default(T) from the start, so a subscriber (a CombineLatest of the editor's properties) gets it at once.</summary>
        public ReactiveProperty()
            : this(default)
        {
        }

        public ReactiveProperty(T initialValue)
        {
            _latestValue = initialValue;
            _hasValue = true;
        }

        protected virtual IEqualityComparer<T> EqualityComparer => _defaultEqualityComparer;

        public bool HasValue => _hasValue;

        public T Value
        {
            get => _latestValue;
            set
            {
                if (_hasValue && EqualityComparer.Equals(_latestValue, value)) return;
                SetValueAndForceNotify(value);
            }
        }

        public void SetValueAndForceNotify(T value)
        {
            ObserverNode<T>? node;
            lock (_gate)
            {
                _latestValue = value;
                _hasValue = true;
                if (_isDisposed) return;
                node = _root;
            }
            while (node != null)
            {
                var next = node.Next;
                node.OnNext(value);
                node = next;
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (_isDisposed)
            {
                observer.OnCompleted();
                return Disposable.Empty;
            }

            var node = new ObserverNode<T>(this, observer);
            lock (_gate)
            {
                if (_hasValue) observer.OnNext(_latestValue);

                if (_root == null)
                {
                    _root = _last = node;
                }
                else
                {
                    _last!.Next = node;
                    node.Previous = _last;
                    _last = node;
                }
            }

            return node;
        }

        void IObserverLinkedList<T>.UnsubscribeNode(ObserverNode<T> node)
        {
            lock (_gate)
            {
                if (node == _root) _root = node.Next;
                if (node == _last) _last = node.Previous;
                if (node.Previous != null) node.Previous.Next = node.Next;
                if (node.Next != null) node.Next.Previous = node.Previous;
            }
        }

        public void Dispose()
        {
            if (_isDisposed) return;
            _isDisposed = true;
            var node = _root;
            _root = _last = null;
            while (node != null)
            {
                var next = node.Next;
                node.OnCompleted();
                node = next;
            }
        }

        public override string ToString() => _latestValue?.ToString() ?? "(null)";
    }
}
