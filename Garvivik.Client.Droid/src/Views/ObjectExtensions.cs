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

        /// <summary>
        /// The action form hands on the receiver, so a chain can go on after it.
        /// </summary>
        public static T Let<T>(this T self, Action<T> action)
        {
            action(self);
            return self;
        }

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
