using System;

namespace Garvivik.Client
{
    public static class PipeExtensions
    {
        /// <summary>
        /// Passes the value to selector, so a conversion reads left to right, e.g.
        /// <c>data.StartTime?.Pipe(RealmConvert.UserTimeToInt)</c>.
        /// </summary>
        public static TResult Pipe<T, TResult>(this T value, Func<T, TResult> selector) => selector(value);
    }
}
