/*
 * Declares the horizontal schedule drawer adapter, which reports the Schedule drawer type through
 * an expression-bodied property. It exposes the same transition and item-creation request streams
 * as the other drawer adapters. Update and the main-tab-deselected hook are no-ops here. Unlike
 * the day adapter, its nested bottom-sheet callback also holds a HorizontalCalendarDrawerCache and
 * an integer slide height alongside the slide-suspension flag. It reads the current view model
 * through a selector.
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
using AndroidX.CoordinatorLayout.Widget;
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

public class HorizontalScheduleDrawerAdapter : IHorizontalCalendarDrawerAdapter
{
    private readonly Context _context;
    private readonly FrameLayout _container;
    private readonly CompositeCleanable _compositeCleanable;
    private readonly SerialDisposable _viewModelListener;
    private BottomSheetCallback? _callback;
    private ICalendarDrawerViewModel? _viewModel;
    private IHorizontalCalendarDrawerAdapterDelegate? _calendarDrawerAdapterDelegate;

    /// <summary>
    /// Evaluated on every read, but it always yields the same Schedule value.
    /// </summary>
    public CalendarDrawerType TargetDrawerType => CalendarDrawerType.Schedule;
    public IObservable<Intent> TransitionRequested { get; }

    public IObservable<ICalendarItemCreationParameter> CalendarItemCreationRequested { get; }

    /// <summary>
    /// Has no effect, so callers can invoke it through the interface without checking the drawer
    /// type.
    /// </summary>
    public void Update() { }

    /// <summary>
    /// Deselecting the main tab needs no handling here, so the delegate argument is ignored.
    /// </summary>
    public void OnMainTabDeselected(IHorizontalCalendarDrawerAdapterDelegate calendarDelegate) { }

    private class BottomSheetCallback : BottomSheetBehavior.BottomSheetCallback
    {
        private readonly IHorizontalCalendarDrawerAdapterDelegate _calendarDelegate;
        private readonly FrameLayout _container;
        private readonly HorizontalCalendarDrawerCache _cache;
        private readonly Func<ICalendarDrawerViewModel?> _viewModelSelector;
        /// <summary>
        /// Mutable integer state kept between slide callbacks, unlike the readonly references above
        /// it.
        /// </summary>
        private int _slideHeight;
        private bool _suspendOnSlide;
    }
}
