/*
 * Eagerly maps a read-only list into a new array of the same length, optionally passing each
 * element's index to the selector, unlike lazy LINQ Select.
 */
using System;
using System.Collections.Generic;

// ReSharper disable once CheckNamespace

namespace Garvivik.Client
{
    public static class ListExtensions
    {
        /// <remarks>
        /// LINQ と違って即時評価（配列に変換して返す）
        /// </remarks>
        public static IReadOnlyList<TResult> ConvertAll<TSource, TResult>(this IReadOnlyList<TSource> source,
                                                                          Func<TSource, TResult> selector)
        {
            // The selector runs once per element, in index order, before the method returns. An
            // empty source gives an empty array.
            var buf = new TResult[source.Count];
            for (var i = 0; i < buf.Length; i++)
                buf[i] = selector(source[i]);
            return buf;
        }

        public static IReadOnlyList<TResult> ConvertAll<TSource, TResult>(this IReadOnlyList<TSource> source,
                                                                          Func<TSource, int, TResult> selector)
        {
            var buf = new TResult[source.Count];
            for (var i = 0; i < buf.Length; i++)
                buf[i] = selector(source[i], i);
            return buf;
        }
    }
}
