/*
 * Base for weekly adorner cores. It holds the size provider for derived cores and a subject
 * through which they raise rendering requests for a week. Derived cores supply listener
 * registration and a cache lookup by week.
 */
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Logics.Calendar.Adorner;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using MessagePack;
using MessagePack.Resolvers;
using Nito.AsyncEx;
using System;
using System.Collections.Concurrent;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Uri = Android.Net.Uri;

namespace Garvivik.Client.Droid.Views
{
    public abstract class WeeklyAdornerLayerCoreBase : IWeeklyAdornerLayerCore
    {
        /// <summary>
        /// Created lazily on the first read of RenderingRequested. Until then, RequestRendering
        /// finds no subject and its requests are discarded.
        /// </summary>
        private Subject<WeeklyLayerRenderRequestArgs> _renderingRequested;

        public IObservable<WeeklyLayerRenderRequestArgs> RenderingRequested =>
            _renderingRequested ??= new Subject<WeeklyLayerRenderRequestArgs>();
        
        protected IAdornerSizeProvider SizeProvider { get; }

        protected WeeklyAdornerLayerCoreBase(IAdornerSizeProvider sizeProvider)
        {
            SizeProvider = sizeProvider;
        }

        public abstract IDisposable RegisterListeners();
        public abstract bool TryGetRenderers(UserWeek week, out WeeklyLayerCachedRenderers renderers);

        /// <summary>
        /// Unpacks a cached renderer set and its timestamp into request args, together with the
        /// urgency flag. Subscribers receive the renderers and timestamp as separate values rather
        /// than the cached object.
        /// </summary>
        protected void RequestRendering(UserWeek week, WeeklyLayerCachedRenderers renderers, bool isUrgent)
        {
            _renderingRequested?.OnNext(new WeeklyLayerRenderRequestArgs(
                week,
                renderers.Renderers,
                renderers.Timestamp,
                isUrgent));
        }
    }
}
