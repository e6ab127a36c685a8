/*
 * Extension that moves an observable's notifications onto a new MainThreadScheduler through
 * ObserveOn.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;

namespace Garvivik.Client.Droid.Reactive
{
    public static class MainThreadSchedulerHelper
    {
        public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> source)
        {
            return source.ObserveOn(new MainThreadScheduler());
        }
    }
}
