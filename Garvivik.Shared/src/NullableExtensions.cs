/*
 * LINQ-style mapping over Nullable<T>: the selector runs only when a value is present.
 */
using System;

namespace Garvivik.Shared
{
    public static class NullableExtensions
    {
        /// <summary>
        /// An empty input gives null without calling the selector.
        /// </summary>
        public static TResult? Select<T, TResult>(this T? value, Func<T, TResult> selector)
            where T : struct
            where TResult : struct
            => value.HasValue ? new TResult?(selector(value.Value)) : default;

        /// <summary>
        /// Returns the selector's result unwrapped. An empty input gives default(TResult): null for
        /// reference types, a zeroed value for structs.
        /// </summary>
        public static TResult SelectMany<T, TResult>(this T? value, Func<T, TResult> selector)
            where T : struct
            => value.HasValue ? selector(value.Value) : default;
    }
}
