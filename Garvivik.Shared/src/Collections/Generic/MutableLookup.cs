/*
 * Keeps a mutable multi-map from keys to item lists that still satisfies ILookup. A dictionary of
 * List<TItem> holds all state, and Grouping is a readonly struct over one of those lists, so edits
 * made through a grouping change the lookup. The public indexer inserts an empty list for an
 * unknown key, while the ILookup indexer and Contains only read. Lists can sit empty in the
 * dictionary, so enumeration and Keys filter them out.
 */
#nullable enable
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Garvivik.Shared.Collections.Generic
{
    public partial class MutableLookup<TKey, TItem>
        : ILookup<TKey, TItem>
    {
        public MutableLookup(IEqualityComparer<TKey>? keyComparer = default)
            : this(default, keyComparer)
        {
        }
        public MutableLookup(ILookup<TKey, TItem>? lookup, IEqualityComparer<TKey>? keyComparer = default)
        {
            _keyComparer = keyComparer ?? EqualityComparer<TKey>.Default;
            // Each source group is copied into a new List, so later edits here do not reach the
            // source lookup.
            _items = lookup is null ? new(keyComparer) : new(lookup.ToDictionary(g => g.Key, g => new List<TItem>(g)), keyComparer);
        }

        public IEnumerator<IGrouping<TKey, TItem>> GetEnumerator()
        {
            foreach (var pair in _items)
            {
                if (pair.Value.Any()) // IGrouping は要素数 0 のグループをキーごと列挙してはならない
                    yield return new Grouping(pair.Key, pair.Value);
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// Reading an unknown key inserts an empty list and returns a grouping over it, which is
        /// how Add works for a new key.
        /// </summary>
        public Grouping this[TKey key]
            => new(key, _items.TryGetValue(key, out var items) ? items : AddNewList(key));

        /// <summary>
        /// An unknown key gives an empty sequence and leaves the lookup unchanged.
        /// </summary>
        IEnumerable<TItem> ILookup<TKey, TItem>.this[TKey key]
            => _items.TryGetValue(key, out var items) ? items : Enumerable.Empty<TItem>();

        [SuppressMessage("Style", "IDE0036:Order modifiers", Justification = "<保留中>")]
        public ICollection<TKey> Keys
            => _items.Keys.Where(x => this[x].Any()).ToArray();

        public bool Contains(TKey key, TItem item)
            => _items.TryGetValue(key, out var items) && items.Contains(item);

        public void Add(TKey key, TItem item)
        {
            this[key].Items.Add(item);
        }

        public bool Remove(TKey key)
            => _items.Remove(key);

        public bool Remove(TKey key, TItem item)
        {
            var removed = _items.TryGetValue(key, out var items) && items.Remove(item);
            // Drops the key once its last item goes; removed being true guarantees items was set
            // by TryGetValue.
            if (removed && items!.Count is 0)
                Remove(key);
            return removed;
        }

        public void Clear()
        {
            _items.Clear();
        }

        private List<TItem> AddNewList(TKey key)
        {
            var items = new List<TItem>();
            _items.Add(key, items);
            return items;
        }

        public readonly partial struct Grouping : IGrouping<TKey, TItem>, ICollection<TItem>, IReadOnlyCollection<TItem>
        {
            /// <summary>
            /// Holds the list by reference, so Add or Clear on a copy still edits the lookup; Clear
            /// leaves the key in place for enumeration to skip.
            /// </summary>
            public Grouping(TKey key, List<TItem> items)
            {
                Key = key;
                Items = items;
            }

            /// <summary>
            /// List's struct enumerator lets foreach over a Grouping avoid boxing.
            /// </summary>
            public List<TItem>.Enumerator GetEnumerator() => Items.GetEnumerator();

            IEnumerator<TItem> IEnumerable<TItem>.GetEnumerator() => GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

            public void Add(TItem item)
            {
                Items.Add(item);
            }

            public void Clear() => Items.Clear();

            public bool Contains(TItem item) => Items.Contains(item);

            public void CopyTo(TItem[] array, int arrayIndex) => Items.CopyTo(array, arrayIndex);

            public bool Remove(TItem item) => Items.Remove(item);

            public int Count => Items.Count;

            bool ICollection<TItem>.IsReadOnly => false;
        }
    }
}
