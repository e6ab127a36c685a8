/*
 * Shared base for monthly calendar fragments. It opens the stamp placement bottom sheet, turns its
 * result into an item creation screen, and wires the calendar drawer's transition and creation
 * requests to the fragment. It also draws a filter overlay on a view and the toolbar whose opacity
 * follows an offset. Subclasses supply the adjust target id and the drawer.
 */
using System;
using System.Threading.Tasks;
using AndroidX.Fragment.App;
using AndroidX.Annotations;
using AndroidX.AppCompat.Widget;
using AndroidX.Lifecycle;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Reactive;
using System.Reactive.Linq;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Garvivik.Client.Droid.Logics;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Shared.Disposables;
using JetBrains.Annotations;
using Android.Content;
using Android.Content.Res;
using Google.Android.Material.Snackbar;
using Garvivik.Client.Diagnostics;

namespace Garvivik.Client.Droid.Views
{
    public abstract class MonthlyCalendarFragmentBase<
        TFragmentArgs,
        TViewModel> : CalendarPerspectiveFragmentBase<TFragmentArgs, TViewModel>
        where TFragmentArgs : FragmentArgs
        where TViewModel : ICalendarPerspectiveViewModel, ICalendarDrawerViewModel
    {
        /// <summary>
        /// Forwarded to the stamp placement fragment's arguments.
        /// </summary>
        [IdRes]
        protected abstract int AdjustTargetId { get; }

        protected abstract CalendarDrawer Drawer { get; }

        private View? _dragListenerView;
        /// <summary>
        /// The cached view is reused while it is attached to a window; otherwise it is looked up
        /// again in the activity's decor view, which yields null without an activity.
        /// </summary>
        protected View? DragListenerView => 
            _dragListenerView is { IsAttachedToWindow: true } 
                ? _dragListenerView 
                : _dragListenerView = Activity?.Window?.DecorView.FindViewById(Resource.Id.calendar_layout);

        /// <summary>
        /// Returns false without a main tab activity; otherwise returns whether the bottom sheet
        /// was shown.
        /// </summary>
        public override async Task<bool> ShowStampPlacement(StampPlacementViewModel.CreationState creationState)
        {
            var mainTabActivity = GetMainTabActivity();
            if (mainTabActivity == null) return false;
            var stampPlacement = new StampPlacementFragment.Args
            {
                CreationState = creationState,
                AdjustTargetId = AdjustTargetId
            }.CreateFragment();
            var success = await mainTabActivity.ShowPersistentBottomSheetAsync(stampPlacement);
            return success;
        }

        public override void OnBottomSheetResult(IMainTabBottomSheetResult result)
        {
            // Only stamp placement results are handled; any other result is ignored.
            switch (result)
            {
                case StampPlacementFragment.Result castedResult:
                    CalendarItemCreationHelper.ToCreationParameter(castedResult.CreationArgs).ShowAsyncIfAttached(this, Context).Forget();
                    break;
            }
        }

        protected void InitializeDrawerView<TFragment>(TFragment fragment) 
            where TFragment : ICalendarItemCreationViewCaller, IViewActionInvoker
        {
            // The drawer and both subscriptions are registered with ViewCleanable, so they are
            // released together with the view.
            ViewCleanable.Add(Drawer);
            
            // Every transition starts an activity with request code 0.
            Drawer.TransitionRequested
                  .SubscribeAsViewAction(fragment, x => { StartActivityForResult(x, 0); })
                  .AddTo(ViewCleanable);
            Drawer.CalendarItemCreationRequested
                  .SubscribeAsViewAction(fragment, x =>
                  {
                      x.ShowAsyncIfAttached(fragment, Context).Forget();
                  })
                  .AddTo(ViewCleanable);
        }

        protected void SetCalendarFilter([IdRes] int filterViewId, float offset)
        {
            if (!this.IsAttached()) return;
            var view = View?.FindViewById(filterViewId);
            if (view == null) return;

            // The alpha scales with the offset: a filter color alpha of 200 and an offset of 0.5
            // give 200 / 255 × 0.5 ≈ 0.39 to SetAlpha.
            if (offset > 0F)
            {
                view.Visibility = ViewStates.Visible;
                var color = new Color(Context.GetColorOrTransparent(Resource.Color.filter_color));
                color = color.SetAlpha(color.A / 255f * offset);
                view.SetBackgroundColor(color);
                RequireMainTabActivity().SetToolbarOverlay(new ColorDrawable(color));
            }
            else
            {
                // An offset of zero or less hides the filter and removes the toolbar overlay.
                view.Visibility = ViewStates.Gone;
                RequireMainTabActivity().SetToolbarOverlay(null);
            }
        }
    }
}
