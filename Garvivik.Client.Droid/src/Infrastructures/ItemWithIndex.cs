/*
 * Pairs each element with its zero-based position. WithIndex lazily projects a sequence into
 * ItemWithIndex values, which deconstruct into (index, item) and sort by index alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Garvivik.Client.Droid.Infrastructures
{
    public readonly struct ItemWithIndex<TItem> : IComparable<ItemWithIndex<TItem>>
    {
        public int Index { get; }
        public TItem Item { get; }
        public ItemWithIndex(int index, TItem item)
        {
            Index = index;
            Item = item;
        }

        public void Deconstruct(out int index, out TItem item)
        {
            index = Index;
            item = Item;
        }

        public int CompareTo(ItemWithIndex<TItem> other)
        {
            // Item is ignored, so two entries with the same index compare as equal.
            return Index.CompareTo(other.Index);
        }
    }

    public static class ItemWithIndexHelper
    {
        public static IEnumerable<ItemWithIndex<T>> WithIndex<T>(this IEnumerable<T> source)
            => source.Select((x, i) => new ItemWithIndex<T>(i, x));
    }
}
