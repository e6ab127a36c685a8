using System.Collections;
using System.Collections.Generic;

namespace Garvivik.Shared.Collections.Generic
{
    /// <summary>
    /// Read-only view of a <see cref="SortedList{TKey, TValue}"/>: enumerates in key order and
    /// follows later changes made to the list it wraps.
    /// </summary>
    public class ReadOnlySortedList<TKey, TValue> : IReadOnlyDictionary<TKey, TValue>
    {
        private readonly SortedList<TKey, TValue> _list;

        public ReadOnlySortedList(SortedList<TKey, TValue> list)
        {
            _list = list;
        }

        public TValue this[TKey key] => _list[key];

        public IEnumerable<TKey> Keys => _list.Keys;

        public IEnumerable<TValue> Values => _list.Values;

        public int Count => _list.Count;

        public bool ContainsKey(TKey key) => _list.ContainsKey(key);

        public bool TryGetValue(TKey key, out TValue value) => _list.TryGetValue(key, out value);

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => _list.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
