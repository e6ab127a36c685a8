/*
 * Provides the base for monthly calendar fragments that host a drawer adapter.
 * InitializeDrawerView ties the adapter and its request subscriptions to a composite that is
 * cleared when the view is cleaned up. Adapter transition and creation requests first cancel any
 * reserved review request, then start an activity or show the creation UI. Focus requests from the
 * application wait until the view model is prepared before reaching the adapter. Stamp placement
 * hides the drawer and opens a persistent bottom sheet, and that sheet's result is turned into a
 * creation parameter and shown. SetCalendarFilter fades a mask view and the toolbar overlay with
 * the drawer offset.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Annotations;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Calendar;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains.Calendar;
using static Garvivik.Client.Logics.Domains.Calendar.CalendarItemFocus;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Views;

public abstract class MonthlyCalendarFragmentBase<TFragmentArgs, TViewModel, TDelegate>
    : CalendarPerspectiveFragmentBase<TFragmentArgs, TViewModel>
    where TFragmentArgs : FragmentArgs
    where TViewModel : ICalendarPerspectiveViewModel, ICalendarDrawerViewModel
    where TDelegate : ICalendarDrawerAdapterDelegate
{
    [IdRes]
    protected abstract int AdjustTargetId { get; }
    protected abstract ICalendarDrawerAdapter<TDelegate, TViewModel> DrawerAdapter { get; }

    private readonly CompositeCleanable _drawerDisposable = new();
    private View? _dragListenerView;

    protected View? DragListenerView
    {
        get
        {
            // The cached view is reused only while it is still attached to a window; a detached
            // view forces a fresh lookup.
            if (_dragListenerView is not null && _dragListenerView.IsAttachedToWindow)
            {
                return _dragListenerView;
            }

            // The lookup gives null when the host is not an Android Activity, has no window, or
            // lacks the view. A cached null fails the check above, so the next read retries.
            return _dragListenerView = (Activity as Android.App.Activity)?.Window?.DecorView
                .FindViewById(Resource.Id.dragListenerView);
        }
    }

    public override async Task<bool> ShowStampPlacement(StampPlacementViewModel.CreationState creationState)
    {
        // Without a main tab activity there is nowhere to show the sheet, so the method reports
        // false and leaves the drawer as it is.
        if (GetMainTabActivity() is not { } activity)
        {
            return false;
        }

        // The drawer is hidden before the sheet opens so the two are never shown together.
        ViewModel.HideDrawer();

        var fragment = new StampPlacementFragment.Args
        {
            CreationState = creationState,
            AdjustTargetId = AdjustTargetId,
        }.CreateFragment();

        return await activity.ShowPersistentBottomSheetAsync(fragment);
    }

    public override void OnBottomSheetResult(IMainTabBottomSheetResult result)
    {
        // Only stamp placement results are handled; any other result type is silently ignored.
        switch (result)
        {
            case StampPlacementFragment.Result stampPlacementResult:
            {
                // The creation parameter is asserted non-null and shown fire-and-forget. Context!
                // assumes the fragment still has a context when the result arrives.
                stampPlacementResult.CreationArgs
                    .ToCreationParameter()!
                    .ShowAsyncIfAttached(this, Context!)
                    .Forget();
                break;
            }
        }
    }

    protected void InitializeDrawerView<TFragment>(TFragment fragment)
        where TFragment : ICalendarItemCreationViewCaller, IViewActionInvoker, TDelegate
    {
        // Clearing first drops subscriptions from any earlier call, so repeated initialization
        // does not stack duplicate handlers.
        _drawerDisposable.Clear();
        // Puts the adapter in the same composite as its subscriptions so it shares their lifetime.
        _drawerDisposable.Add(DrawerAdapter);
        // Clears the drawer composite when the fragment's view is cleaned up, so nothing outlives
        // the view.
        ViewCleanable.AddDisposable(Disposable.Create(() => _drawerDisposable.Clear()));

        // The adapter is initialized with the fragment before its request streams are subscribed.
        DrawerAdapter.Initialize(fragment);
        DrawerAdapter.TransitionRequested
            .SubscribeAsViewAction(fragment, x =>
            {
                // Leaving for another activity cancels any reserved review request.
                PlatformGarvivikApplication.Current.ReviewRequestTimingDetector.CancelReserve();
                StartActivityForResult(x);
            })
            .AddTo(_drawerDisposable);
        DrawerAdapter.CalendarItemCreationRequested
            .SubscribeAsViewAction(fragment, x =>
            {
                // Opening the item creation UI also cancels a reserved review request.
                PlatformGarvivikApplication.Current.ReviewRequestTimingDetector.CancelReserve();
                x.ShowAsyncIfAttached(fragment, Context!)
                    .Forget();
            })
            .AddTo(_drawerDisposable);
        // Each focus event starts an independent fire-and-forget focus attempt, so overlapping
        // attempts are possible.
        GarvivikApplication.Current.CalendarItemFocus.Source
            .SubscribeWeakWithLogging(x => FocusAsync(x).Forget())
            .AddTo(_drawerDisposable);
        return;

        async Task FocusAsync(IFocus focus)
        {
            // Waits for the first true Prepared value. If the sequence completes without one,
            // FirstOrDefaultAsync yields false and the focus is dropped.
            if (await ViewModel.Prepared.FirstOrDefaultAsync(x => x))
            {
                await DrawerAdapter.FocusAsync(focus);
            }
        }
    }

    protected void SetCalendarFilter([IdRes] int filterViewId, float offset)
    {
        // Does nothing when detached or when the filter view is absent, so callers need no guards.
        if (!this.IsAttached()) return;
        if (View?.FindViewById(filterViewId) is not { } view) return;

        if (offset > 0)
        {
            view.Visibility = ViewStates.Visible;
            var backgroundColor = new Color(Context!.GetColorOrTransparent(Resource.Color.edge_mask));
            // The mask color's own alpha is taken as a fraction and scaled by the offset. For
            // example, A = 204 gives 0.8, and an offset of 0.5 gives 0.4.
            backgroundColor = backgroundColor.SetAlpha(backgroundColor.A / 255f * offset);
            view.SetBackgroundColor(backgroundColor);
            // The toolbar gets the same color so it darkens in step with the filter view.
            RequireMainTabActivity().SetToolbarOverlay(new ColorDrawable(backgroundColor));
        }
        else
        {
            // Any offset of zero or below hides the mask and removes the toolbar overlay.
            view.Visibility = ViewStates.Gone;
            RequireMainTabActivity().SetToolbarOverlay(null);
        }
    }
}
