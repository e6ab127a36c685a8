using System;
using System.Collections.Generic;
using System.Linq;

namespace Garvivik.Shared.Collections.Generic
{
    public static class HashSetExtensions
    {
        /// <summary>
        /// Produces a <see cref="HashSet{T}"/> by running elements in the <paramref name="source"/> sequence through a projection <paramref name="selector"/>.
        /// </summary>
        public static HashSet<TResult> ToHashSet<T, TResult>(this IEnumerable<T> source, Func<T, TResult> selector)
        {
            // Duplicate projections collapse under the default comparer for TResult, so the set
            // may hold fewer elements than the source has.
            return new HashSet<TResult>(source.Select(selector));
        }
    }
}
