/*
 * Groups the band, stamp and count providers for one run of weeks and routes their data to callers
 * by source type. A caller names a TSource, and only providers implementing IAdornerSourceProvider
 * of that type are used. Listener subscriptions are kept until Dispose, which also disposes every
 * provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Views.Calendar
{
    public class CalendarAdornerContainer : IDisposable
    {
        private readonly IReadOnlyList<UserWeek> _weeks;

        private readonly IReadOnlyList<IAdornerSourceProvider> _providers;

        /// <summary>
        /// Spans from the first day of the first week to the seventh day of the last week; First
        /// and Last throw on an empty week list.
        /// </summary>
        public UserTerm Term => new(_weeks.First()[0], _weeks.Last()[6]);

        private readonly CompositeDisposable _disposables = new();

        public CalendarAdornerContainer(IReadOnlyList<UserWeek> weeks, int bandCapacityInCell)
        {
            _weeks = weeks;
            _providers = new IAdornerSourceProvider[]
            {
                new BandAdornerSourceProvider(weeks, bandCapacityInCell),
                new StampAdornerSourceProvider(weeks),
                new CountAdornerSourceProvider(weeks)
            };
        }

        public void RegisterListener<TSource>(Action<TSource> listener)
            where TSource : IAdornerSource
        {
            var providers = _providers.OfType<IAdornerSourceProvider<TSource>>().ToArray();
            // Merging lets one listener receive updates from every matching provider; if none
            // match, the listener is never called.
            var disposable = providers.Select(x => x.Updated).Merge().Subscribe(listener);
            _disposables.Add(disposable);
        }

        public IReadOnlyList<TSource> GetCurrentSources<TSource>()
            where TSource : IAdornerSource
            => _providers.OfType<IAdornerSourceProvider<TSource>>().Select(x => x.Current).ToArray();

        public IReadOnlyList<TSource> GetRemoveSources<TSource>()
            where TSource : IAdornerSource
            => _providers.OfType<IAdornerSourceProvider<TSource>>().Select(x => x.GetRemoveSource()).ToArray();

        public void Dispose()
        {
            foreach (var provider in _providers)
            {
                provider.Dispose();
            }
            _disposables.Dispose();
        }
    }
}
