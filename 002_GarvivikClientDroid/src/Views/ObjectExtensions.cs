using System;

namespace Garvivik.Client.Droid
{
    /// <summary>
    /// Scope function over any value: hands the receiver to a function and returns its result,
    /// so a value can be converted or set up inside one expression.
    /// </summary>
    public static class ObjectExtensions
    {
        public static TResult Let<T, TResult>(this T self, Func<T, TResult> func) => func(self);

        public static void Let<T>(this T self, Action<T> action) => action(self);

        /// <summary>
        /// Runs the action on the receiver and returns the receiver itself.
        /// </summary>
        public static T Also<T>(this T self, Action<T> action)
        {
            action(self);
            return self;
        }
    }
}
