using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Garvivik.Client.Notifications
{
    /// <summary>
    /// Items grouped by key, groups enumerated in key order. The notification timer and the
    /// calendar updates reach it from different threads, so every member takes the lock, and
    /// enumeration works on a snapshot.
    /// </summary>
    public sealed class SortedLookup<TKey, TItem> : IEnumerable<IReadOnlyList<TItem>>, IDisposable
    {
        private readonly SortedDictionary<TKey, List<TItem>> _groups = new SortedDictionary<TKey, List<TItem>>();

        public void Add(TKey key, TItem item)
        {
            lock (_groups)
            {
                if (!_groups.TryGetValue(key, out var items))
                    _groups.Add(key, items = new List<TItem>());
                items.Add(item);
            }
        }

        /// <summary>
        /// The key's group becomes the given items; an empty set removes the key.
        /// </summary>
        public void Replace(TKey key, IEnumerable<TItem> items)
        {
            lock (_groups)
            {
                var list = items.ToList();
                if (list.Count == 0) _groups.Remove(key);
                else _groups[key] = list;
            }
        }

        /// <summary>
        /// Removes the items that match and returns them, in key order.
        /// </summary>
        public IEnumerable<TItem> ExceptWhere(Func<TItem, bool> predicate)
        {
            lock (_groups)
            {
                var removed = new List<TItem>();
                foreach (var key in _groups.Keys.ToArray())
                {
                    var items = _groups[key];
                    removed.AddRange(items.Where(predicate));
                    items.RemoveAll(x => predicate(x));
                    if (items.Count == 0) _groups.Remove(key);
                }
                return removed;
            }
        }

        public void Clear()
        {
            lock (_groups) _groups.Clear();
        }

        public IEnumerator<IReadOnlyList<TItem>> GetEnumerator()
        {
            lock (_groups)
                return _groups.Values.Select(x => (IReadOnlyList<TItem>)x.ToArray()).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Dispose() => Clear();
    }
}
