/*
 * Builds the calendar decorator for the horizontal layout and picks which adorner layers it
 * stacks. CreateAsync is the only way to obtain one: it runs the private constructor, then creates
 * the layers, then initializes, awaiting each so that a returned decorator has finished both.
 * CreateLayers yields one layer per flag set in VisibleLayers, each on a surface the container
 * creates under a fixed name. Monthly layers take a staggered week offset, while the band and
 * count layers are wrapped as weekly layers around their cores and read their data from the view
 * model's cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Android.Graphics;
using System.Threading.Tasks;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Calendar;
using Garvivik.Shared;
using Garvivik.Shared.Media;

#nullable enable

namespace Garvivik.Client.Droid.Views
{
    public class HorizontalCalendarAdornerDecorator : CalendarAdornerDecorator
    {
        private HorizontalCalendarAdornerDecorator(
            ICalendarAdornerViewModel viewModel,
            IScrollViewer scrollViewer,
            ICalendarAdornerLayerSurfaceContainer layerSurfaceContainer,
            IAdornerSizeProvider sizeProvider,
            AdornerBandParameters bandParameters) : base(viewModel, scrollViewer, layerSurfaceContainer, sizeProvider,
            bandParameters)
        {
        }

        public static async Task<HorizontalCalendarAdornerDecorator> CreateAsync(
            ICalendarAdornerViewModel viewModel,
            IScrollViewer scrollViewer,
            ICalendarAdornerLayerSurfaceContainer layerSurfaceContainer,
            IAdornerSizeProvider sizeProvider,
            AdornerBandParameters bandParameters)
        {
            var decorator = new HorizontalCalendarAdornerDecorator(
                viewModel,
                scrollViewer,
                layerSurfaceContainer,
                sizeProvider,
                bandParameters);

            // Layer creation completes before InitializeAsync starts, and the caller gets the
            // decorator only after both finish.
            await decorator.CreateLayersAsync();
            await decorator.InitializeAsync();
            return decorator;
        }

        protected override Task<ICalendarAdornerLayer[]> CreateLayersAsync(ICalendarAdornerLayerSurfaceContainer layerSurfaceContainer)
            => Task.FromResult(CreateLayers().ToArray());

        protected IEnumerable<ICalendarAdornerLayer> CreateLayers()
        {
            // Incremented only by the monthly layers, so with all four visible Background, Date,
            // Rokuyo and Ruling get 0, 1, 2 and 3; with only Date and Ruling visible they get 0
            // and 1. The modulo keeps the value within 0 to 3.
            var monthlyLayerUpdateWeekOffset = 0;

            // Zero extra months, passed as both the drawing and the preparing margin of every
            // monthly layer.
            const int drawingMonthlyBuffer = 0;

            if (VisibleLayers.HasFlag(LayerTypes.Background))
            {
                yield return new BackgroundAdornerLayer(
                    LayerSurfaceContainer.CreateLayerSurface("Background"), SizeProvider, drawingMonthlyBuffer,
                    drawingMonthlyBuffer,
                    monthlyLayerUpdateWeekOffset++ % 4,
                    ViewModel);
            }

            if (VisibleLayers.HasFlag(LayerTypes.Date))
            {
                yield return new DateAdornerLayer(
                    LayerSurfaceContainer.CreateLayerSurface("Date"), SizeProvider,
                    ViewModel.StandardMonth.Value,
                    drawingMonthlyBuffer, drawingMonthlyBuffer, monthlyLayerUpdateWeekOffset++ % 4);
            }

            if (VisibleLayers.HasFlag(LayerTypes.Rokuyo))
            {
                yield return new RokuyoAdornerLayer(
                    LayerSurfaceContainer.CreateLayerSurface("Rokuyo"), SizeProvider,
                    ViewModel.StandardMonth.Value,
                    drawingMonthlyBuffer, drawingMonthlyBuffer, monthlyLayerUpdateWeekOffset++ % 4);
            }

            if (VisibleLayers.HasFlag(LayerTypes.Ruling))
            {
                yield return new HorizontalCalendarRulingAdornerLayer(
                    LayerSurfaceContainer.CreateLayerSurface("Ruling"),
                    SizeProvider, drawingMonthlyBuffer, drawingMonthlyBuffer,
                    monthlyLayerUpdateWeekOffset++ % 4);
            }

            if (VisibleLayers.HasFlag(LayerTypes.Band))
            {
                yield return CreateWeeklyLayer(LayerSurfaceContainer.CreateLayerSurface("Band"),
                    new WeeklyAdornerBandAdornerLayerCore(
                        SizeProvider, BandParameters, ViewModel,
                        ViewModel.Cache.GetUpdateSource<BandAdornerData>()));
            }

            if (VisibleLayers.HasFlag(LayerTypes.Highlight))
            {
                yield return new HighlightAdornerLayer(
                    LayerSurfaceContainer.CreateLayerSurface("Highlight"), SizeProvider,
                    ViewModel.DrawerState.Select(x => x.SelectedDate));
            }

            if (VisibleLayers.HasFlag(LayerTypes.Stamp))
            {
                yield return new StampAdornerLayer(
                    LayerSurfaceContainer.CreateLayerSurface("Stamp"), SizeProvider,
                    ViewModel.Cache.GetUpdateSource<StampAdornerData>(),
                    ViewModel.SelectedStamp);
            }

            if (VisibleLayers.HasFlag(LayerTypes.Count))
            {
                yield return CreateWeeklyLayer(LayerSurfaceContainer.CreateLayerSurface("Count"),
                    new WeeklyCountAdornerLayerCore(
                        SizeProvider, ViewModel,
                        ViewModel.Cache.GetUpdateSource<CountAdornerData>()));
            }
        }
    }
}
