using System;

namespace Garvivik.Client.Reactive
{
    public static class ReactivePropertyExtensions
    {
        /// <summary>
        /// Holds the latest value of source; it has no value until source publishes one.
        /// </summary>
        public static ReadOnlyReactiveProperty<T> ToReadOnlyReactiveProperty<T>(this IObservable<T> source)
            => new ReadOnlyReactiveProperty<T>(source);

        /// <summary>
        /// Holds initialValue until source publishes another value.
        /// </summary>
        public static ReadOnlyReactiveProperty<T> ToReadOnlyReactiveProperty<T>(this IObservable<T> source, T initialValue)
            => new ReadOnlyReactiveProperty<T>(source, initialValue);
    }
}
