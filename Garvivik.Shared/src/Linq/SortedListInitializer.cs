/*
 * Presents two parallel lists, keys and values paired by position, as a read-only dictionary.
 * ToSortedList fills these lists from a sequence and passes this object to the SortedList
 * constructor, which reads its entries to build the sorted list. Only reads are supported; every
 * mutating member throws NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Garvivik.Shared.Linq
{
    internal sealed class SortedListInitializer<TKey, TValue> : IDictionary<TKey, TValue>
    {
        private readonly IList<TKey> _keys;
        private readonly IList<TValue> _values;

        /// <summary>
        /// Entries pair keys and values by position, so unequal lengths are rejected; for example,
        /// 3 keys with 2 values throws ArgumentException. The lists are stored by reference, not
        /// copied.
        /// </summary>
        public SortedListInitializer(IList<TKey> keys, IList<TValue> values)
        {
            if (keys.Count != values.Count)
                throw new ArgumentException();

            _keys = keys;
            _values = values;
        }

        public ICollection<TKey> Keys => _keys;

        public ICollection<TValue> Values => _values;

        public int Count => Keys.Count;

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            // Zip pairs the i-th key with the i-th value; the length check in the constructor
            // ensures no key is left without a value.
            return _keys.Zip(_values, (k, v) => new KeyValuePair<TKey, TValue>(k, v)).GetEnumerator();
        }

        TValue IDictionary<TKey, TValue>.this[TKey key]
        {
            // Lookup is a linear IndexOf scan over the keys, and the first matching key wins.
            get => _values[_keys.IndexOf(key)];
            set => throw new NotSupportedException();
        }

        /// <summary>
        /// Reports read-only so callers know the mutators below throw.
        /// </summary>
        bool ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly => true;

        void IDictionary<TKey, TValue>.Add(TKey key, TValue value)
        {
            throw new NotSupportedException();
        }

        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item)
        {
            throw new NotSupportedException();
        }

        void ICollection<KeyValuePair<TKey, TValue>>.Clear()
        {
            throw new NotSupportedException();
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item)
        {
            // The key is matched first, then its value is compared with the default equality
            // comparer, so a pair matches only if both parts are equal.
            var index = _keys.IndexOf(item.Key);
            return index >= 0 && EqualityComparer<TValue>.Default.Equals(item.Value, _values[index]);
        }

        bool IDictionary<TKey, TValue>.ContainsKey(TKey key)
        {
            return _keys.Contains(key);
        }

        void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            // Writes Count entries starting at arrayIndex; the array must have room for all of
            // them.
            for (var i = 0; i < _keys.Count; i++)
                array[arrayIndex + i] = new KeyValuePair<TKey, TValue>(_keys[i], _values[i]);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        bool IDictionary<TKey, TValue>.Remove(TKey key)
        {
            throw new NotSupportedException();
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item)
        {
            throw new NotSupportedException();
        }

        bool IDictionary<TKey, TValue>.TryGetValue(TKey key, [MaybeNullWhen(false)] out TValue value)
        {
            // A missing key gives index -1, which leads to the false branch with a default value.
            var index = _keys.IndexOf(key);
            if (index >= 0)
            {
                value = _values[index];
                return true;
            }
            else
            {
                value = default;
                return false;
            }
        }
    }
}
