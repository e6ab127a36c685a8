using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace Garvivik.Shared.Collections.Generic
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// Gets or adds an existing value in a dictionary.
        /// </summary>
        /// <typeparam name="TKey">The dictionary key type.</typeparam>
        /// <typeparam name="TValue">The dictionary value type.</typeparam>
        /// <param name="source">The source dictionary.</param>
        /// <param name="key">The value key.</param>
        /// <param name="valueSelector">A delegate that produces a value from a dictionary key. Called if a value with the specified key doesn't exist in the dictionary.</param>
        /// <returns>An existing or newly-computed value.</returns>
        public static TValue GetOrAdd<TKey, TValue>(this IDictionary<TKey, TValue> source, TKey key, [InstantHandle] Func<TKey, TValue> valueSelector)
        {
            if (!source.TryGetValue(key, out var value))
            {
                // The selector runs only on a miss, so its cost and side effects happen once per
                // absent key.
                value = valueSelector(key);
                // Add throws if the key appears between the lookup and this call, for example if
                // the selector inserts it.
                source.Add(key, value);
            }

            return value;
        }

        /// <summary>
        /// Gets a dictionary value by its key, or returns the default value returned by calling the specified function.
        /// </summary>
        public static TValue GetValueOrDefault<TKey, TValue>(this IReadOnlyDictionary<TKey, TValue> source, TKey key, Func<TValue> defaultValueSelector)
        {
            // The default is computed lazily and is never stored in the dictionary. A present key
            // holding a default value is still returned as is.
            return source.TryGetValue(key, out var value) ? value : defaultValueSelector();
        }
    }
}
