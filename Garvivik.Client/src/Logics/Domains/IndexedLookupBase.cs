/*
 * Keeps a sorted map from keys to item lists and turns every mutation into an event on an Rx
 * Subject, so an observer can replay the changes on its own copy. New keys always come from
 * GetOrAddList, which announces the key before any item event for it. Single-item removals, moves
 * and per-key clears are left to abstract members that publish through NotifyChanged. Grouping
 * views send their edits back to the owner, and both enumerations walk a snapshot, so the map may
 * change while they run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using JetBrains.Annotations;

namespace Garvivik.Client.Logics.Domains
{
    /// <summary>
    /// Items grouped under sorted keys, each group an ordered list. Every change is published as an
    /// <see cref="IndexedLookupChangedEvent{TKey,TItem}"/>, so a copy made by <see cref="Clone"/>
    /// can follow it. Subclasses decide what happens to a key whose group empties.
    /// </summary>
    public abstract class IndexedLookupBase<TKey, TItem>
        : IEnumerable<IndexedLookupBase<TKey, TItem>.Grouping>, IObservable<IndexedLookupChangedEvent<TKey, TItem>>
    {
        /// <summary>
        /// OnNext runs the observers synchronously, so each one sees the lists already changed when
        /// its event arrives.
        /// </summary>
        private readonly Subject<IndexedLookupChangedEvent<TKey, TItem>> _changed = new Subject<IndexedLookupChangedEvent<TKey, TItem>>();

        protected SortedList<TKey, List<TItem>> Items { get; }

        protected IndexedLookupBase([CanBeNull] IComparer<TKey> keyComparer)
        {
            // A null comparer falls back to the default one; key order fixes every key index
            // reported in events.
            Items = new SortedList<TKey, List<TItem>>(keyComparer ?? Comparer<TKey>.Default);
        }

        protected IndexedLookupBase([NotNull] SortedList<TKey, List<TItem>> dictionary)
        {
            // The given map is used as is, not copied, so changes made to it directly raise no
            // events.
            Items = dictionary;
        }

        public IList<TKey> Keys => Items.Keys;

        public abstract Grouping this[TKey key] { get; }

        /// <summary>
        /// The key at keyIndex and the item at itemIndex of its group.
        /// </summary>
        public (TKey, TItem) this[int keyIndex, int itemIndex] => (Items.Keys[keyIndex], Items.Values[keyIndex][itemIndex]);

        public bool Contains(TKey key) => Items.ContainsKey(key);

        public void Add(TKey key, TItem item)
        {
            var list = GetOrAddList(key);
            // Inserting at the current count appends, so the item event reports the item's final
            // position; for a new key the add-key event has already been published and the item
            // lands at index 0.
            Insert(key, list.Count, item);
        }

        public void Insert(TKey key, int index, TItem item)
        {
            var list = GetOrAddList(key);
            list.Insert(index, item);
            NotifyChanged(new IndexedLookupAddItemsEvent<TKey, TItem>(WithIndex(key), new IndexedLookupItemArgs<TItem>(item, index)));
        }

        public void AddRange(TKey key, IEnumerable<TItem> items)
        {
            var list = GetOrAddList(key);
            var start = list.Count;
            // Indexes continue from the old count: with two items present, adding three reports 2,
            // 3 and 4. ToArray reads the input sequence only once.
            var added = items.Select((x, i) => new IndexedLookupItemArgs<TItem>(x, start + i)).ToArray();
            // An empty input raises no item event, though a key that was missing has already been
            // created and announced above.
            if (added.Length == 0) return;
            list.AddRange(added.Select(x => x.Value));
            NotifyChanged(new IndexedLookupAddItemsEvent<TKey, TItem>(WithIndex(key), added));
        }

        public void Replace(TKey key, int index, TItem item)
        {
            // Replace never creates a key: a missing one throws before any change or event. The
            // event carries both the new and the old item.
            if (!Items.TryGetValue(key, out var list)) throw new KeyNotFoundException();
            var oldItem = list[index];
            list[index] = item;
            NotifyChanged(new IndexedLookupReplaceItemEvent<TKey, TItem>(WithIndex(key), index, item, oldItem));
        }

        /// <summary>
        /// Removes the key and its whole group.
        /// </summary>
        public bool Remove(TKey key)
        {
            var index = Items.IndexOfKey(key);
            if (index < 0) return false;
            Items.RemoveAt(index);
            // The event reports the index the key had before removal, which is where an observer
            // must remove it.
            NotifyChanged(new IndexedLookupRemoveKeyEvent<TKey, TItem>(new IndexedLookupKeyArgs<TKey>(key, index)));
            return true;
        }

        public abstract bool Remove(TKey key, TItem item);

        public abstract void RemoveAt(TKey key, int index);

        public abstract void RemoveRange(TKey key, int index, int count);

        public abstract void MoveAt(TKey currentKey, int currentIndex, TKey newKey, int newIndex);

        public void MoveAt(TKey key, int currentIndex, int newIndex) => MoveAt(key, currentIndex, key, newIndex);

        public void Clear()
        {
            Items.Clear();
            // One reset event replaces per-key removal events, so observers must rebuild from
            // scratch.
            NotifyChanged(new IndexedLookupResetEvent<TKey, TItem>());
        }

        protected abstract void Clear(TKey key);

        /// <summary>
        /// The (key, index in its group) of every item that matches, in key order.
        /// </summary>
        public IEnumerable<(TKey, int)> FindIndexes(Func<TItem, bool> predicate)
        {
            // Keys are walked over a snapshot, but each group's list is live. Example: A [1, 2], B
            // [3] with an even-number test yields only (A, 1).
            foreach (var pair in Items.ToArray())
            {
                for (var i = 0; i < pair.Value.Count; i++)
                {
                    if (predicate(pair.Value[i])) yield return (pair.Key, i);
                }
            }
        }

        /// <summary>
        /// A copy with its own lists and no subscribers.
        /// </summary>
        public IndexedLookupBase<TKey, TItem> Clone()
        {
            var cloned = CreateNewInstance(Items.Comparer);
            // Each group gets a fresh list holding the same item references; adding straight to
            // Items raises no events, so building the copy is silent.
            foreach (var pair in Items) cloned.Items.Add(pair.Key, new List<TItem>(pair.Value));
            return cloned;
        }

        /// <summary>
        /// Must return an empty lookup of the same kind that uses the given comparer, since Clone
        /// fills its Items without checking.
        /// </summary>
        protected abstract IndexedLookupBase<TKey, TItem> CreateNewInstance(IComparer<TKey> keyComparer);

        protected List<TItem> GetOrAddList(TKey key)
        {
            if (Items.TryGetValue(key, out var list)) return list;
            list = new List<TItem>();
            Items.Add(key, list);
            // The event is raised after the key is stored, so WithIndex finds its real position.
            NotifyChanged(new IndexedLookupAddKeyEvent<TKey, TItem>(WithIndex(key)));
            return list;
        }

        protected IndexedLookupKeyArgs<TKey> WithIndex(TKey key) => new IndexedLookupKeyArgs<TKey>(key, Items.IndexOfKey(key));

        protected void NotifyChanged(IndexedLookupChangedEvent<TKey, TItem> changedEvent) => _changed.OnNext(changedEvent);

        public IDisposable Subscribe(IObserver<IndexedLookupChangedEvent<TKey, TItem>> observer) => _changed.Subscribe(observer);

        public IEnumerator<Grouping> GetEnumerator()
        {
            // Each Grouping is built from a snapshot pair and keeps the list it saw then.
            foreach (var pair in Items.ToArray()) yield return new Grouping(this, pair.Key, pair.Value);
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// One key's group. Changes go through the owning lookup, so they are published.
        /// </summary>
        public class Grouping : IGrouping<TKey, TItem>
        {
            private readonly IndexedLookupBase<TKey, TItem> _owner;
            private readonly List<TItem> _items;

            public Grouping(IndexedLookupBase<TKey, TItem> owner, TKey key, List<TItem> items)
            {
                _owner = owner;
                Key = key;
                _items = items;
            }

            public TKey Key { get; }

            /// <summary>
            /// Reads the owner's current list for the key, so a key that was removed and added
            /// again shows the new list; once the key is gone, the list captured at creation is
            /// shown.
            /// </summary>
            public IReadOnlyList<TItem> Items => _owner.Items.TryGetValue(Key, out var list) ? list : _items;

            public int Count => Items.Count;

            public TItem this[int index] => Items[index];

            public void Add(TItem item) => _owner.Add(Key, item);

            public void AddRange(IEnumerable<TItem> items) => _owner.AddRange(Key, items);

            public void Insert(int index, TItem item) => _owner.Insert(Key, index, item);

            public void Replace(int index, TItem item) => _owner.Replace(Key, index, item);

            /// <summary>
            /// Replaces the first item that matches; false when none does.
            /// </summary>
            public bool Replace(Func<TItem, bool> predicate, TItem item)
            {
                var items = Items;
                for (var i = 0; i < items.Count; i++)
                {
                    if (!predicate(items[i])) continue;
                    // The index found in Items matches the owner's list while the key exists; if
                    // the key has been removed, the owner throws KeyNotFoundException.
                    _owner.Replace(Key, i, item);
                    return true;
                }

                return false;
            }

            public bool Remove(TItem item) => _owner.Remove(Key, item);

            public void RemoveAt(int index) => _owner.RemoveAt(Key, index);

            public void RemoveRange(int index, int count) => _owner.RemoveRange(Key, index, count);

            public void Clear() => _owner.Clear(Key);

            public IEnumerator<TItem> GetEnumerator() => Items.GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }
    }
}
