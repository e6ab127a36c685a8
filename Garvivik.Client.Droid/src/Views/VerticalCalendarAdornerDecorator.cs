/*
 * Builds the calendar decorator for the vertically scrolling view, which adds its layer set to the
 * shared base behaviour. Callers get an instance from the static factory and must await
 * CreateLayersAsync before InitializeAsync, because initialization walks the layer list that
 * creation fills. Layer creation checks each flag in VisibleLayers and creates a named surface for
 * every enabled layer. For each one it also queues a factory; the factories then run on pool
 * threads and their results become the base class's layer array. The monthly layers share the
 * extra-month constants and a rotating week offset. Band and Count go through CreateWeeklyLayer,
 * which picks the implementation from the surface type, while Highlight and Stamp take streams
 * from the view model.
 */
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Calendar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// Decorator for the vertically scrolling calendar, building the full set of layers in a fixed
    /// order.
    /// </summary>
    public class VerticalCalendarAdornerDecorator : CalendarAdornerDecorator
    {
        /// <summary>
        /// This is the only way to get an instance, since the constructor is private; it forwards
        /// its arguments unchanged and builds no layers yet.
        /// </summary>
        public static VerticalCalendarAdornerDecorator Create(ICalendarAdornerViewModel viewModel
                                                            , IScrollViewer scrollViewer
                                                            , ICalendarAdornerLayerSurfaceContainer layerSurfaceContainer
                                                            , IAdornerSizeProvider sizeProvider
                                                            , AdornerBandParameters bandParameters)
        {
            return new VerticalCalendarAdornerDecorator(viewModel, scrollViewer, layerSurfaceContainer, sizeProvider, bandParameters);
        }

        /// <summary>
        /// These wrappers expose the protected base steps, so callers can run layer creation and
        /// then initialization.
        /// </summary>
        public Task CreateLayersAsync()
        {
            // The call names base explicitly, which reaches the protected base step; calling
            // CreateLayersAsync() unqualified here would resolve to this wrapper and recurse.
            return base.CreateLayersAsync();
        }

        /// <summary>
        /// Calling this before CreateLayersAsync has completed leaves the base layer list unset,
        /// and the base initialization iterates it.
        /// </summary>
        public Task InitializeAsync()
        {
            // As above, base is required to avoid this method calling itself.
            return base.InitializeAsync();
        }

        /// <summary>
        /// Surfaces are created in order on the calling thread, which fixes the stacking and touch
        /// priority; only the layer constructors run in parallel. Task.WhenAll keeps the list order
        /// in its result.
        /// </summary>
        protected override Task<ICalendarAdornerLayer[]> CreateLayersAsync(
            ICalendarAdornerLayerSurfaceContainer layerSurfaceContainer)
        {
            // Captured by the factories below, which run concurrently, so the offsets each layer
            // gets are not tied to its position.
            int monthlyLayerUpdateWeekOffset = 0;
            // Returns 0,1,2,3,0 for successive calls, spreading the five monthly layers over four
            // week offsets so their updates do not all fall on the same week.
            int GetMonthlyLayerUpdateWeekOffset() => monthlyLayerUpdateWeekOffset++ % 4;

            // Passed to every monthly layer: one extra month drawn beyond the visible range and
            // one more prepared ahead.
            const int drawingExtraMonth = 1;
            const int preparingExtraMonths = 1;

            // The list holds deferred constructors rather than layers, so surfaces are made here
            // in flag order while the construction work moves to the pool.
            var items = new List<Func<ICalendarAdornerLayer>>();
            // HasFlag tests one bit; with the default VisibleLayers every one of the nine checks
            // passes, giving nine layers, while a cleared bit skips both the surface and the
            // layer.
            if (VisibleLayers.HasFlag(LayerTypes.Background))
            {
                // The surface is created eagerly, before any factory runs, and the lambda below
                // only captures it.
                var surface = layerSurfaceContainer.CreateLayerSurface("Background");
                // Of the five monthly layers, only Background also receives the view model.
                items.Add(() => new BackgroundAdornerLayer(surface,
                                                           SizeProvider,
                                                           drawingExtraMonth,
                                                           preparingExtraMonths,
                                                           GetMonthlyLayerUpdateWeekOffset(),
                                                           ViewModel)
                         );
            }
            if (VisibleLayers.HasFlag(LayerTypes.MonthNumber))
            {
                // Every layer gets its own surface name, one per flag, matching the layer type.
                var surface = layerSurfaceContainer.CreateLayerSurface("MonthNumber");
                items.Add(() => new MonthNumberAdornerLayer(surface,
                                                            SizeProvider,
                                                            drawingExtraMonth,
                                                            preparingExtraMonths,
                                                            GetMonthlyLayerUpdateWeekOffset()));
            }
            if (VisibleLayers.HasFlag(LayerTypes.Date))
            {
                var surface = layerSurfaceContainer.CreateLayerSurface("Date");
                items.Add(() => new DateAdornerLayer(surface,
                                                     SizeProvider,
                                                     null,
                                                     drawingExtraMonth,
                                                     preparingExtraMonths,
                                                     GetMonthlyLayerUpdateWeekOffset()));
            }
            if (VisibleLayers.HasFlag(LayerTypes.Rokuyo))
            {
                var surface = layerSurfaceContainer.CreateLayerSurface("Rokuyo");
                items.Add(() => new RokuyoAdornerLayer(surface,
                                                       SizeProvider,
                                                       null,
                                                       drawingExtraMonth,
                                                       preparingExtraMonths,
                                                       GetMonthlyLayerUpdateWeekOffset()));
            }
            if (VisibleLayers.HasFlag(LayerTypes.Ruling))
            {
                var surface = layerSurfaceContainer.CreateLayerSurface("Ruling");
                // Ruling uses the vertical-calendar implementation but takes the same monthly
                // arguments as the layers above.
                items.Add(() => new VerticalCalendarRulingAdornerLayer(surface,
                                                                       SizeProvider,
                                                                       drawingExtraMonth,
                                                                       preparingExtraMonths,
                                                                       GetMonthlyLayerUpdateWeekOffset()));
            }
            if (VisibleLayers.HasFlag(LayerTypes.Band))
            {
                var surface = layerSurfaceContainer.CreateLayerSurface("Band");
                // The core is built inside the factory, so GetUpdateSource for band data is called
                // on a pool thread when the factory runs, not while the surfaces are being
                // created.
                items.Add(() => CreateWeeklyLayer(surface,
                                                  new WeeklyAdornerBandAdornerLayerCore(SizeProvider,
                                                                                        BandParameters,
                                                                                        ViewModel,
                                                                                        ViewModel.Cache.GetUpdateSource<BandAdornerData>())));
            }
            if (VisibleLayers.HasFlag(LayerTypes.Highlight))
            {
                // Highlight is not a monthly layer, so it takes no extra months and does not
                // advance the week offset.
                var surface = layerSurfaceContainer.CreateLayerSurface("Highlight");
                // The highlight follows only the selected date from the drawer state.
                items.Add(() => new HighlightAdornerLayer(surface,
                                                          SizeProvider,
                                                          ViewModel.DrawerState.Select(x => x.SelectedDate)));
            }
            if (VisibleLayers.HasFlag(LayerTypes.Stamp))
            {
                var surface = layerSurfaceContainer.CreateLayerSurface("Stamp");
                // Stamp reads stamp data from the cache's update source and also follows the
                // currently selected stamp from the view model.
                items.Add(() => new StampAdornerLayer(surface,
                                                      SizeProvider,
                                                      ViewModel.Cache.GetUpdateSource<StampAdornerData>(),
                                                      ViewModel.SelectedStamp));
            }
            if (VisibleLayers.HasFlag(LayerTypes.Count))
            {
                var surface = layerSurfaceContainer.CreateLayerSurface("Count");
                // Count takes the same weekly path as Band but its core gets no band parameters,
                // only the size provider, view model and count update source.
                items.Add(() => CreateWeeklyLayer(surface,
                                                  new WeeklyCountAdornerLayerCore(SizeProvider,
                                                                                  ViewModel,
                                                                                  ViewModel.Cache.GetUpdateSource<CountAdornerData>())));
            }
            // Each layer is constructed on a pool thread.
            return Task.WhenAll(items.Select(x => Task.Run(() => x())));
        }

        /// <summary>
        /// Private so construction goes through Create; the base constructor stores the arguments
        /// and, for a cleanable container, ties its cleanup to Dispose.
        /// </summary>
        private VerticalCalendarAdornerDecorator(ICalendarAdornerViewModel viewModel
                                               , IScrollViewer scrollViewer
                                               , ICalendarAdornerLayerSurfaceContainer layerSurfaceContainer
                                               , IAdornerSizeProvider sizeProvider
                                               , AdornerBandParameters bandParameters
                                                )
            : base(viewModel
                 , scrollViewer
                 , layerSurfaceContainer
                 , sizeProvider
                 , bandParameters)
        {
        }
    }
}
