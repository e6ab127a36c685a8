/*
 * Base for adorner size providers that keeps a column-width table in step with the layer surface's
 * width. Each width value from the container is turned into a new AdornerDayWidthProvider, which
 * subclasses read through DayWidthProvider when implementing the abstract date, term and rect
 * mappings. LayoutChanged signals each such rebuild, and resource lookups are passed straight to
 * the container.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using AndroidX.Annotations;
using Garvivik.Client.Droid.Logics.Calendar.Adorner;
using Garvivik.Client.Reactive;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Views.Calendar.Adorner
{
    public abstract class AdornerSizeProviderBase : IAdornerSizeProvider
    {
        private readonly ICalendarAdornerLayerSurfaceContainer _layerSurfaceContainer;

        private readonly Client.Reactive.IReadOnlyReactiveProperty<AdornerDayWidthProvider> _dayWidthProvider;

        public abstract Garvivik.Shared.UserTerm GetTerm(AdornerRect viewport);

        public abstract DayRect GetRect(UserDate date);

        public abstract UserDate GetDate(AdornerLocation location);

        protected AdornerDayWidthProvider DayWidthProvider => _dayWidthProvider.Value;
        /// <summary>
        /// Emits once for each column table published by the width property, so listeners can
        /// recompute positions after the width changes.
        /// </summary>
        public IObservable<Unit> LayoutChanged => _dayWidthProvider.Select(_ => Unit.Default);

        public int Width => _layerSurfaceContainer.Width.Value;

        protected AdornerSizeProviderBase(ICalendarAdornerLayerSurfaceContainer layerSurfaceContainer)
        {
            _layerSurfaceContainer = layerSurfaceContainer;
            _dayWidthProvider =  layerSurfaceContainer.Width.Select(x => new AdornerDayWidthProvider(x)).ToReadOnlyReactiveProperty();
        }

        public int ResolveDimensionPixelSize([DimenRes] int resourceId)
        {
            return _layerSurfaceContainer.ResolveDimensionPixelSize(resourceId);
        }

        public Android.Graphics.Drawables.Drawable ResolveDrawable([DrawableRes] int resourceId)
        {
            return _layerSurfaceContainer.ResolveDrawable(resourceId);
        }
    }
}
