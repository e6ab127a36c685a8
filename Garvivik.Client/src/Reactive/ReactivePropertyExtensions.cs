using System;
using System.Reactive.Linq;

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

        /// <summary>
        /// Like ToReadOnlyReactiveProperty, but every value is handed on in order, also one equal
        /// to the current value.
        /// </summary>
        public static ReadOnlyReactiveProperty<T> ToSequentialReadOnlyReactiveProperty<T>(this IObservable<T> source)
            => new ReadOnlyReactiveProperty<T>(source, distinctUntilChanged: false);

        /// <summary>
        /// Subscribers get only the changes after subscribing: the value the property replays on
        /// subscribe, if it has one, is skipped.
        /// </summary>
        public static IObservable<T> SkipLatestValueOnSubscribe<T>(this IReadOnlyReactiveProperty<T> source)
            => Observable.Defer(() => source.HasValue ? source.Skip(1) : source);
    }
}
