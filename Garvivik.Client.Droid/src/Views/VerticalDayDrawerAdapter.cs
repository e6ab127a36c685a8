/*
 * Declares the vertical-day calendar drawer adapter. It reports the VerticalDay drawer type and
 * exposes transition and item-creation request streams. Three serial disposables each hold one
 * live registration at a time: the callback removal, the view-model listener and the delegate
 * listener. Assigning a new registration disposes the old one. The nested bottom-sheet callback
 * reads both the current view model and the current vertical size provider through selectors. It
 * therefore uses up-to-date layout measurements rather than values captured when it was built.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.Content;
using Android.OS;
using Android.Text;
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
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Views;

public class VerticalDayDrawerAdapter : IVerticalCalendarDrawerAdapter
{
    private readonly FrameLayout _container;
    private readonly CompositeCleanable _compositeCleanable;
    private readonly SerialDisposable _removeCallback;
    private readonly SerialDisposable _viewModelListener;
    /// <summary>
    /// Unlike the horizontal adapter, this one also subscribes to its delegate, and that
    /// registration is replaced whenever a new one is assigned.
    /// </summary>
    private readonly SerialDisposable _calendarDrawerAdapterDelegateListener;
    private BottomSheetCallback? _callback;
    private ICalendarDrawerViewModel? _viewModel;
    private IVerticalCalendarDrawerAdapterDelegate? _calendarDrawerAdapterDelegate;

    /// <summary>
    /// A fixed VerticalDay value, set once at construction.
    /// </summary>
    public CalendarDrawerType TargetDrawerType { get; } = CalendarDrawerType.VerticalDay;

    public IObservable<Intent> TransitionRequested { get; }

    public IObservable<ICalendarItemCreationParameter> CalendarItemCreationRequested { get; }

    private class BottomSheetCallback : BottomSheetBehavior.BottomSheetCallback
    {
        private readonly IVerticalCalendarDrawerAdapterDelegate _calendarDelegate;
        private readonly FrameLayout _container;
        private readonly Func<ICalendarDrawerViewModel?> _viewModelSelector;
        /// <summary>
        /// A selector rather than a stored instance, so each use gets the size provider current at
        /// that moment.
        /// </summary>
        private readonly Func<VerticalCalendarSizeProvider> _sizeProviderSelector;
    }
}
