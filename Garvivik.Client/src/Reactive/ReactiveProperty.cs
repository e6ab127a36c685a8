/*
 * Reactive building blocks: a gate state, an unsubscribe hook for observer list nodes, and a
 * property whose writable form redeclares Value with new to add a setter.
 */
using System;
using JetBrains.Annotations;

namespace Garvivik.Client.Reactive
{
    public enum GateStatus
    {
        Open = 0,
        Closed = 1,
    }

    internal interface IObserverLinkedList<T>
    {
        void UnsubscribeNode(ObserverNode<T> node);
    }

    public interface IReactiveProperty<T> : IReadOnlyReactiveProperty<T>, IObservable<T>
    {
        new T Value { get; set; }
    }

    public interface IReadOnlyReactiveProperty<out T> : IObservable<T>
    {
        T Value { get; }
        bool HasValue { get; }
    }
}
