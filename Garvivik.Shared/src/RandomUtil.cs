/*
 * Keeps one process-wide Random instance and uses it to pick a random element from a list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Garvivik.Shared
{
    public static class RandomUtil
    {
        public static Random Random { get; } = new Random();

        /// <summary>
        /// An empty list makes Next(0) return 0, and the indexer then throws.
        /// </summary>
        public static TSource RandomOne<TSource>(this IReadOnlyList<TSource> source)
            => source[Random.Next(source.Count)];
    }
}
