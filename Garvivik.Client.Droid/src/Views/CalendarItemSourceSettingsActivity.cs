/*
 * Hosts a two-tab pager for calendar source settings, with a source list tab and a visibility
 * selection tab. SetupView attaches a stateless adapter to a LockableViewPager locked with
 * PreventTouch. Each time the list tab's view model signals Prepared, paging is allowed only while
 * that list is in its Normal state, and the visibility tab is reloaded. Any page change sends the
 * list tab back to its normal state. The tab strip is bound to the pager on every resume, and
 * Finish always sets an empty Result before finishing.
 */
using System;
using System.Reactive.Linq;
using Android.App;
using Android.Content.PM;
using AndroidX.ViewPager.Widget;
using Google.Android.Material.Tabs;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Droid.ViewModels;

namespace Garvivik.Client.Droid.Views
{
    [Activity(Label = "@string/view_miscellaneous_calendar_settings"
        ,ScreenOrientation = ScreenOrientation.Portrait)]
    public class CalendarItemSourceSettingsActivity : ViewModelActivityBase<CalendarItemSourceSettingsActivity.Args, EmptyViewModel>
    {
        public class Args : ActivityArgs<CalendarItemSourceSettingsActivity> {}
        public class Result : ViewResult {}

        /// <summary>
        /// Fixed two-page adapter, where the index constants are shared by GetItem, the titles and
        /// the typed tab getters, so all three must stay in the same order.
        /// </summary>
        class Adapter : FragmentStatelessPagerAdapter
        {
            const int _indexOfList = 0;
            const int _indexOfVisibilitySelection = 1;

            readonly ViewPager _viewPager;

            public Adapter(AndroidX.Fragment.App.FragmentManager fm, ViewPager viewPager) : base(fm)
            {
                _viewPager = viewPager;
            }

            /// <summary>
            /// Must equal the number of cases in GetItem and GetPageTitleFormatted, or an
            /// out-of-range position reaches the throwing default.
            /// </summary>
            public override int ItemCount => 2;

            protected override AndroidX.Fragment.App.Fragment GetItem(int position)
            {
                switch (position)
                {
                    case _indexOfList:
                        return new CalendarItemSourceListFragment.Args().CreateFragment();

                    case _indexOfVisibilitySelection:
                        return new CalendarItemSourceVisibilitySelectionFragment.Args().CreateFragment();

                    default:
                        throw new ArgumentOutOfRangeException(nameof(position));
                }
            }

            public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
            {
                // Titles are resolved through the application context, so they do not depend on
                // this activity instance.
                var context = Android.App.Application.Context;
                var resId = position switch
                {
                    _indexOfList => Resource.String.view_miscellaneous_calendar_source_list,
                    _indexOfVisibilitySelection => Resource.String.view_miscellaneous_calendar_visibility_selection,
                    _ => throw new ArgumentOutOfRangeException(nameof(position))
                };

                return new Java.Lang.String(context.GetString(resId));
            }

            public CalendarItemSourceListFragment GetListTab()
            {
                // The result is cast to the concrete fragment type, so the cast fails if the
                // fragment GetItem returns for index 0 changes.
                return (CalendarItemSourceListFragment) InstantiateItem(_viewPager, _indexOfList);
            }

            public CalendarItemSourceVisibilitySelectionFragment GetVisibilitySelectionTab()
            {
                return (CalendarItemSourceVisibilitySelectionFragment)InstantiateItem(_viewPager, _indexOfVisibilitySelection);
            }
        }

        Adapter _adapter;

        protected override bool RequireApplicationStarted => true;
        protected override ToolbarType ToolbarType => ToolbarType.Back;
        protected override bool RequireReloadOnResumed => false;
        protected override int LayoutResource => Resource.Layout.CalendarItemSourceSettingsActivity;

        /// <summary>
        /// Looked up on every access rather than cached, so it always reflects the current layout.
        /// </summary>
        LockableViewPager Pager => FindViewById<LockableViewPager>(Resource.Id.activity_calendar_item_source_settings_pager);

        public CalendarItemSourceSettingsActivity()
        {
            // Subscribed once in the constructor and kept for the activity's lifetime, so the tabs
            // are bound to the pager again on every resume.
            OnResumeAsObservable.SubscribeWeakWithLogging(_ =>
            {
                var tab = FindViewById<TabLayout>(Resource.Id.view_miscellaneous_tabs);
                tab.SetupWithViewPager(Pager);
            }).AddTo(LifetimeCleanable);
        }

        public override bool OnSupportNavigateUp()
        {
            // The Up arrow uses the same path as the back button, which ends in Finish and sets
            // the result there.
            OnBackPressed();
            return true;
        }

        protected override EmptyViewModel CreateViewModel(IViewStateLifecycle lifecycle)
        {
            // Uses a shared empty view model, so InitializeViewModel has nothing to set up.
            return EmptyViewModel.Instance;
        }

        protected override void InitializeViewModel(EmptyViewModel viewModel, Args args)
        {
        }

        protected override void OnViewCreated() { }

        protected override void SetupView(EmptyViewModel viewModel)
        {
            var viewPager = Pager;
            // The ??= keeps a single adapter across repeated SetupView calls, so each call does
            // not create new fragments.
            _adapter ??= new Adapter(SupportFragmentManager, viewPager);

            viewPager.Adapter = _adapter;
            viewPager.LockType = LockableViewPager.ViewPagerLockType.PreventTouch;

            // Wraps the list tab's view model in a one-value sequence and maps each of its
            // Prepared emissions back to that view model, so the handler runs once per Prepared
            // signal.
            Observable.Return(_adapter.GetListTab().ViewModel)
                .SelectMany(x => x.Prepared.Select(_ => x))
                .SubscribeWeakWithLogging(x =>
                {
                    // Swiping between tabs is allowed only in the Normal state; in any other list
                    // state paging is switched off.
                    Pager.PagingEnabled = x.CurrentState.Value == CalendarItemSourceListViewModel.State.Normal;

                    // Reloads the visibility tab so that it reflects the list as it stands after
                    // preparation.
                    _adapter.GetVisibilitySelectionTab().Reload();
                })
                .AddTo(SetupViewCleanable);

            // ViewPagerのタブが切り替わった時EscapeToNormalStateを呼ぶ
            Observable.FromEventPattern<ViewPager.PageSelectedEventArgs>(
                    h => viewPager.PageSelected += h,
                    h => viewPager.PageSelected -= h)
                .SubscribeWeakWithLogging(_ =>
                {
                    _adapter.GetListTab().EscapeToNormalState();
                })
                .AddTo(SetupViewCleanable);
        }

        public override void Finish()
        {
            // FinishWithResult calls Finish again, so the result is set here and the base finishes.
            var result = new Result();
            SetResult(result.Result, result.ToIntent());
            base.Finish();
        }
    }
}
