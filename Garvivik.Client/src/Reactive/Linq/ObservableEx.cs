/*
 * Extension entry points that wrap reactive sources in custom observable types. Each one forwards
 * its arguments to a constructor. BufferCalm without a scheduler uses Scheduler.Default.
 * CombineLatestWithLatestValue copies the source sequence into an array once at call time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;

namespace Garvivik.Client.Reactive.Linq
{
    public static class ObservableEx
    {
        public static IObservable<Pair<TSource>> Pairwise<TSource>(this IObservable<TSource> source)
        {
            return new PairwiseObservable<TSource>(source);
        }

        public static IObservable<IList<TSource>> BufferCalm<TSource>(this IObservable<TSource> source, TimeSpan dueTime)
        {
            return source.BufferCalm<TSource>(dueTime, Scheduler.Default);
        }

        public static IObservable<IList<TSource>> BufferCalm<TSource>(this IObservable<TSource> source, TimeSpan dueTime, IScheduler scheduler)
        {
            return new BufferCalmObservable<TSource>(source, dueTime, scheduler);
        }

        public static IObservable<CombinedAndLatest<TSource>> CombineLatestWithLatestValue<TSource>(this IEnumerable<IObservable<TSource>> sources, bool publishLackedValue = false)
        {
            // ToArray enumerates the sources once here, so later changes to the sequence are not
            // seen; publishLackedValue defaults to false.
            return new CombineLatestWithLatestValueObservable<TSource>(sources.ToArray(), publishLackedValue);
        }
    }
}
