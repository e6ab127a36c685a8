/*
 * Holds the list a RecyclerView adapter currently shows, and moves the adapter from that list to a
 * new one with a DiffUtil diff, so the adapter gets item-level insert, remove, move and change
 * notifications instead of a full refresh. The default diff treats two items as the same item if
 * they are the same reference or if either one, as IItemEquatable, says so. It treats their
 * contents as equal by Equals. Subclasses can replace the diff callback.
 */
using AndroidX.RecyclerView.Widget;
using System;
using System.Collections.Generic;

namespace Garvivik.Client.Droid.Views.Components;

public abstract class CachedRecyclerViewUpdater<TItem>
{
    public IReadOnlyList<TItem> Items { get; private set; } = Array.Empty<TItem>();
    public int ItemCount => Items.Count;

    public void SetItems(IReadOnlyList<TItem> newItems, RecyclerView.Adapter adapter)
    {
        var oldItems = Items;
        // The diff is computed while Items still holds the old list. Items is swapped before
        // dispatch so that ItemCount and bindings read the new list when the adapter is notified.
        var result = DiffUtil.CalculateDiff(GetDiffUtilCallback(oldItems, newItems));
        Items = newItems;

        result.DispatchUpdatesTo(adapter);
    }

    protected virtual DiffUtil.Callback GetDiffUtilCallback(in IReadOnlyList<TItem> oldItems, in IReadOnlyList<TItem> newItems)
        => new EquatableDiffUtilCallback(oldItems, newItems);

    /// <summary>
    /// Contents are compared with Equals.
    /// </summary>
    private sealed class EquatableDiffUtilCallback : DiffUtil.Callback
    {
        private readonly IReadOnlyList<TItem> _oldItems;
        private readonly IReadOnlyList<TItem> _newItems;

        public override int OldListSize => _oldItems.Count;
        public override int NewListSize => _newItems.Count;

        public EquatableDiffUtilCallback(in IReadOnlyList<TItem> oldItems, in IReadOnlyList<TItem> newItems)
        {
            _oldItems = oldItems;
            _newItems = newItems;
        }

        /// <summary>
        /// Either side may implement IItemEquatable, so only one of the two items needs to support
        /// it for a match.
        /// </summary>
        public override bool AreItemsTheSame(int oldItemPosition, int newItemPosition)
            => object.ReferenceEquals(_oldItems[oldItemPosition], _newItems[newItemPosition]) ||
                (_oldItems[oldItemPosition] is IItemEquatable oldEquatable && oldEquatable.IsItemSame(_newItems[newItemPosition])) ||
                (_newItems[newItemPosition] is IItemEquatable newEquatable && newEquatable.IsItemSame(_oldItems[oldItemPosition]));

        /// <summary>
        /// The static object.Equals treats two nulls as equal and a null paired with a non-null as
        /// different.
        /// </summary>
        public override bool AreContentsTheSame(int oldItemPosition, int newItemPosition)
            => Equals(_oldItems[oldItemPosition], _newItems[newItemPosition]);
    }
}
