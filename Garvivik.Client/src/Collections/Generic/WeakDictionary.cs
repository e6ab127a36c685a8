using System;
using System.Collections.Generic;

namespace Garvivik.Client.Collections.Generic
{
    /// <summary>
    /// A dictionary whose values are held weakly: a value that nothing else references may be
    /// collected, after which its key reads as absent. Compact drops such entries. Not
    /// thread-safe; callers lock.
    /// </summary>
    public sealed class WeakDictionary<TKey, TValue> where TValue : class
    {
        private readonly Dictionary<TKey, WeakReference<TValue>> _entries;

        public WeakDictionary()
        {
            _entries = new Dictionary<TKey, WeakReference<TValue>>();
        }

        public WeakDictionary(IEqualityComparer<TKey> comparer)
        {
            _entries = new Dictionary<TKey, WeakReference<TValue>>(comparer);
        }

        /// <summary>
        /// Number of entries including those whose values were already collected.
        /// </summary>
        public int RoughCount => _entries.Count;

        /// <summary>
        /// The values still alive.
        /// </summary>
        public IEnumerable<TValue> Values
        {
            get
            {
                foreach (var reference in _entries.Values)
                {
                    if (reference.TryGetTarget(out var value)) yield return value;
                }
            }
        }

        public TValue this[TKey key]
        {
            get => TryGetValue(key, out var value) ? value : throw new KeyNotFoundException(key?.ToString());
            set => _entries[key] = new WeakReference<TValue>(value);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            if (_entries.TryGetValue(key, out var reference) && reference.TryGetTarget(out value)) return true;
            value = null;
            return false;
        }

        public TValue GetValueOrNull(TKey key) => TryGetValue(key, out var value) ? value : null;

        public TValue GetOrAdd(TKey key, Func<TKey, TValue> valueFactory)
        {
            if (TryGetValue(key, out var value)) return value;
            value = valueFactory(key);
            this[key] = value;
            return value;
        }

        public bool Remove(TKey key) => _entries.Remove(key);

        public void Clear() => _entries.Clear();

        /// <summary>
        /// Removes the entries whose values were collected; with trimExcess the storage shrinks too.
        /// </summary>
        public void Compact(bool trimExcess)
        {
            var dead = new List<TKey>();
            foreach (var entry in _entries)
            {
                if (!entry.Value.TryGetTarget(out _)) dead.Add(entry.Key);
            }

            foreach (var key in dead) _entries.Remove(key);
            if (trimExcess) _entries.TrimExcess();
        }
    }
}
