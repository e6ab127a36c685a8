/*
 * Models changes to a lookup whose keys and items are each paired with an index. Each subclass of
 * the abstract event carries one kind of change: adding or removing a key, adding, removing,
 * replacing or moving items, resetting one key's items, or resetting everything. Consumers pass
 * one handler per kind to Proceed, which picks the handler from the event's runtime type, so the
 * branching over kinds lives in one place.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace Garvivik.Client.Logics.Domains
{
    public abstract class IndexedLookupChangedEvent<TKey, TItem>
    {
        /// <summary>
        /// Exactly one handler runs, chosen by the concrete event type. An event of any subclass
        /// not listed here falls through the switch, and no handler runs. Handlers are not
        /// null-checked, so passing null for the matching kind throws a NullReferenceException on
        /// invocation.
        /// </summary>
        public void Proceed(
            Action<IndexedLookupAddKeyEvent<TKey, TItem>> onAddkey,
            Action<IndexedLookupRemoveKeyEvent<TKey, TItem>> onRemoveKey,
            Action<IndexedLookupAddItemsEvent<TKey, TItem>> onAddItems,
            Action<IndexedLookupRemoveItemsEvent<TKey, TItem>> onRemoveItems,
            Action<IndexedLookupReplaceItemEvent<TKey, TItem>> onReplaceItem,
            Action<IndexedLookupMoveItemEvent<TKey, TItem>> onMoveItem,
            Action<IndexedLookupResetItemsEvent<TKey, TItem>> onResetItems,
            Action<IndexedLookupResetEvent<TKey, TItem>> onReset
        ) {
            switch (this) {
                case IndexedLookupAddKeyEvent<TKey, TItem> eAdd: onAddkey(eAdd); break;
                case IndexedLookupRemoveKeyEvent<TKey, TItem> eRemove: onRemoveKey(eRemove); break;
                case IndexedLookupAddItemsEvent<TKey, TItem> eAddItem: onAddItems(eAddItem); break;
                case IndexedLookupRemoveItemsEvent<TKey, TItem> eRemoveItem: onRemoveItems(eRemoveItem); break;
                case IndexedLookupReplaceItemEvent<TKey, TItem> eReplaceItem: onReplaceItem(eReplaceItem); break;
                case IndexedLookupMoveItemEvent<TKey, TItem> eMoveItem: onMoveItem(eMoveItem); break;
                case IndexedLookupResetItemsEvent<TKey, TItem> eResetItems: onResetItems(eResetItems); break;
                case IndexedLookupResetEvent<TKey, TItem> eReset: onReset(eReset); break;
            }
        }
    }

    /// <summary>
    /// Pairs a key value with an index, so an event carries the key's position along with the key
    /// itself.
    /// </summary>
    public readonly struct IndexedLookupKeyArgs<TKey>
    {
        public TKey Value { get; }

        public int Index { get; }

        public IndexedLookupKeyArgs(TKey value, int index) {
            Value = value;
            Index = index;
        }
    }

    public readonly struct IndexedLookupItemArgs<TItem>
    {
        public TItem Value { get; }

        public int Index { get; }

        public IndexedLookupItemArgs(TItem value, int index) {
            Value = value;
            Index = index;
        }

        /// <summary>
        /// Allows tuple-style deconstruction such as var (item, index) = args for each element of
        /// Items.
        /// </summary>
        public void Deconstruct(out TItem item, out int index) {
            item = Value;
            index = Index;
        }
    }


    public class IndexedLookupRemoveKeyEvent<TKey, TItem> : IndexedLookupChangedEvent<TKey, TItem>
    {
        public IndexedLookupKeyArgs<TKey> Key { get; }

        public IndexedLookupRemoveKeyEvent(IndexedLookupKeyArgs<TKey> key)
        {
            Key = key;
        }
    }

    public class IndexedLookupAddKeyEvent<TKey, TItem> : IndexedLookupChangedEvent<TKey, TItem>
    {
        public IndexedLookupKeyArgs<TKey> Key { get; }

        public IndexedLookupAddKeyEvent(IndexedLookupKeyArgs<TKey> key)
        {
            Key = key;
        }
    }

    public class IndexedLookupAddItemsEvent<TKey, TItem> : IndexedLookupChangedEvent<TKey, TItem>
    {
        public IndexedLookupKeyArgs<TKey> Key { get; }

        public IReadOnlyList<IndexedLookupItemArgs<TItem>> Items { get; }

        /// <summary>
        /// The params array is stored as Items through a reference cast, not copied. If a caller
        /// passes an array explicitly and later changes it, the changes show through the event.
        /// </summary>
        public IndexedLookupAddItemsEvent(IndexedLookupKeyArgs<TKey> key, params IndexedLookupItemArgs<TItem>[] items) :this(key, (IReadOnlyList<IndexedLookupItemArgs<TItem>>) items)
        {
        }

        public IndexedLookupAddItemsEvent(IndexedLookupKeyArgs<TKey> key, IReadOnlyList<IndexedLookupItemArgs<TItem>> items)
        {
            Key = key;
            Items = items;
        }
    }

    public class IndexedLookupRemoveItemsEvent<TKey, TItem> : IndexedLookupChangedEvent<TKey, TItem>
    {
        public IndexedLookupKeyArgs<TKey> Key { get; }

        public IReadOnlyList<IndexedLookupItemArgs<TItem>> Items { get; }


        /// <summary>
        /// Follows the same storing rule as the add event: the params array becomes Items without a
        /// copy.
        /// </summary>
        public IndexedLookupRemoveItemsEvent(IndexedLookupKeyArgs<TKey> key, params IndexedLookupItemArgs<TItem>[] items) : this(key, (IReadOnlyList<IndexedLookupItemArgs<TItem>>)items)
        {
        }

        public IndexedLookupRemoveItemsEvent(IndexedLookupKeyArgs<TKey> key, IReadOnlyList<IndexedLookupItemArgs<TItem>> items)
        {
            Key = key;
            Items = items;
        }
    }

    public class IndexedLookupReplaceItemEvent<TKey, TItem> : IndexedLookupChangedEvent<TKey, TItem>
    {
        public IndexedLookupKeyArgs<TKey> Key { get; }

        public int ItemIndex { get; }

        public TItem NewItem { get; }

        public TItem OldItem { get; }

        /// <summary>
        /// Carries both the old and new values at ItemIndex under Key, so a receiver can update its
        /// view without first looking up the value being replaced.
        /// </summary>
        public IndexedLookupReplaceItemEvent(IndexedLookupKeyArgs<TKey> key, int itemIndex, TItem newItem, TItem oldItem)
        {
            Key = key;
            ItemIndex = itemIndex;
            NewItem = newItem;
            OldItem = oldItem;
        }
    }

    public class IndexedLookupMoveItemEvent<TKey, TItem> : IndexedLookupChangedEvent<TKey, TItem>
    {
        public TItem Item { get; }

        public IndexedLookupKeyArgs<TKey> NewKey { get; }

        public int NewItemIndex { get; }

        public IndexedLookupKeyArgs<TKey> OldKey { get; }

        public int OldItemIndex { get; }

        /// <summary>
        /// The parameters take the new key and index before the old ones, while the assignments
        /// below run old-first. Callers must keep the new-then-old argument order.
        /// </summary>
        public IndexedLookupMoveItemEvent(TItem item, IndexedLookupKeyArgs<TKey> newKey, int newItemIndex, IndexedLookupKeyArgs<TKey> oldKey, int oldItemIndex)
        {
            Item = item;
            OldKey = oldKey;
            NewKey = newKey;
            OldItemIndex = oldItemIndex;
            NewItemIndex = newItemIndex;
        }
    }

    /// <summary>
    /// Signals that the items under one key were reset as a whole. IndexedLookupResetEvent, by
    /// contrast, has no key and applies to the whole lookup.
    /// </summary>
    public class IndexedLookupResetItemsEvent<TKey, TItem> : IndexedLookupChangedEvent<TKey, TItem>
    {
        public IndexedLookupKeyArgs<TKey> Key { get; }

        public IndexedLookupResetItemsEvent(IndexedLookupKeyArgs<TKey> key)
        {
            Key = key;
        }
    }

    public class IndexedLookupResetEvent<TKey, TItem> : IndexedLookupChangedEvent<TKey, TItem>
    {
        public IndexedLookupResetEvent()
        {
        }
    }
}
