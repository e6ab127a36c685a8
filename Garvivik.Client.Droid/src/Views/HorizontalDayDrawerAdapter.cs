/*
 * Declares the horizontal-day calendar drawer adapter. It reports its drawer type and exposes two
 * request streams, one for activity transitions and one for calendar item creation. It keeps the
 * current view model and delegate in nullable fields, and serial disposables hold the live
 * listener and callback registrations. A nested bottom-sheet callback reads the view model through
 * a selector, so it sees whichever one is current.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.Content;
using Android.Widget;
using AndroidX.CoordinatorLayout.Widget;
using Google.Android.Material.BottomSheet;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Calendar;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Views;

public class HorizontalDayDrawerAdapter : IHorizontalCalendarDrawerAdapter
{
    private readonly FrameLayout _container;
    private readonly CompositeCleanable _compositeCleanable;
    /// <summary>
    /// A SerialDisposable holds one disposable at a time, and assigning a new one disposes the
    /// previous one.
    /// </summary>
    private readonly SerialDisposable _removeCallback;
    private readonly SerialDisposable _viewModelListener;
    private BottomSheetCallback? _callback;
    private ICalendarDrawerViewModel? _viewModel;
    private IHorizontalCalendarDrawerAdapterDelegate? _calendarDrawerAdapterDelegate;

    public CalendarDrawerType TargetDrawerType { get; } = CalendarDrawerType.HorizontalDay;

    public IObservable<Intent> TransitionRequested { get; }

    public IObservable<ICalendarItemCreationParameter> CalendarItemCreationRequested { get; }

    /// <summary>
    /// Reads the view model through a selector on each use instead of capturing one instance, so a
    /// later view-model swap is seen.
    /// </summary>
    private class BottomSheetCallback : BottomSheetBehavior.BottomSheetCallback
    {
        private readonly IHorizontalCalendarDrawerAdapterDelegate _calendarDelegate;
        private readonly FrameLayout _container;
        private readonly Func<ICalendarDrawerViewModel?> _viewModelSelector;
        /// <summary>
        /// A flag for suppressing slide handling, mutable unlike the callback's other fields.
        /// </summary>
        private bool _suspendOnSlide;
    }
}
