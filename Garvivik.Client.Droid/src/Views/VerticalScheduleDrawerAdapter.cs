/*
 * Declares the vertical schedule drawer adapter, which reports the Schedule drawer type and
 * exposes transition and item-creation request streams. Update and the main-tab-deselected hook
 * are no-ops, so callers can invoke them through the interface with no effect. Its state is a
 * context, a container, a cleanup composite, a serial view-model listener and nullable callback,
 * view-model and delegate references. The nested bottom-sheet callback reads the current view
 * model and vertical size provider through selectors. It overrides OnSlide with an empty body, so
 * slide movements cause no work here.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.Content;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.View.Menu;
using AndroidX.AppCompat.Widget;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.Core.View;
using Google.Android.Material.BottomSheet;
using Java.Lang;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Calendar;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains.Calendar;
using static Garvivik.Client.Logics.Domains.Calendar.CalendarItemFocus;
using Garvivik.Shared;
using Syncfusion.Android.Schedule;
using Android.App;

namespace Garvivik.Client.Droid.Views;

public class VerticalScheduleDrawerAdapter : IVerticalCalendarDrawerAdapter
{
    private readonly Context _context;
    private readonly FrameLayout _container;
    private readonly CompositeCleanable _compositeCleanable;
    private readonly SerialDisposable _viewModelListener;
    private BottomSheetCallback? _callback;
    private ICalendarDrawerViewModel? _viewModel;
    private IVerticalCalendarDrawerAdapterDelegate? _calendarDrawerAdapterDelegate;

    /// <summary>
    /// Evaluated on every read, but it always yields the same Schedule value.
    /// </summary>
    public CalendarDrawerType TargetDrawerType => CalendarDrawerType.Schedule;
    public IObservable<Intent> TransitionRequested { get; }

    public IObservable<ICalendarItemCreationParameter> CalendarItemCreationRequested { get; }

    /// <summary>
    /// Has no effect, so a refresh request through the interface changes nothing here.
    /// </summary>
    public void Update() { }

    /// <summary>
    /// Deselecting the main tab needs no handling, so the delegate argument is ignored.
    /// </summary>
    public void OnMainTabDeselected(IVerticalCalendarDrawerAdapterDelegate calendarDelegate) { }

    private class BottomSheetCallback : BottomSheetBehavior.BottomSheetCallback
    {
        private readonly IVerticalCalendarDrawerAdapterDelegate _calendarDelegate;
        private readonly FrameLayout _container;
        private readonly Func<ICalendarDrawerViewModel?> _viewModelSelector;
        private readonly Func<VerticalCalendarSizeProvider> _sizeProviderSelector;
        /// <summary>
        /// Slide notifications from the bottom sheet are received and ignored; the callback keeps
        /// no slide state.
        /// </summary>
        public override void OnSlide(View? bottomSheet, float slideOffset) { }
    }
}
