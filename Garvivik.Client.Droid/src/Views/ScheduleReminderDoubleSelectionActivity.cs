/*
 * Shows the start and end reminder lists of a schedule as two tabs of a ViewPager and returns both
 * edited lists when the user backs out. The activity's view model is a shared empty placeholder;
 * the editable state lives in the two ScheduleReminderSelectionFragment tabs. The nested Adapter
 * creates those fragments from the matching Args lists and caches each instance the pager hands
 * out. It also subscribes to each fragment's Updated stream and calls NotifyDataSetChanged on
 * every change, so the tab titles are rebuilt with a badge counting enabled reminders. On each
 * resume, the TabLayout is bound to the pager.
 */
namespace Garvivik.Client.Droid.Views
{
    using System;
    using System.Collections.Generic;
    using Android.Text;
    using AndroidX.Fragment.App;
    using AndroidX.ViewPager.Widget;
    using Client.Logics;
    using Components;
    using Google.Android.Material.Tabs;
    using Helpers;
    using JetBrains.Annotations;
    using MessagePack;
    using Reactive;
    using ViewModels;
    using static ScheduleReminderDoubleSelectionActivity;

    [Android.App.Activity(
        Label = "@string/view_common_reminder",
        ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class ScheduleReminderDoubleSelectionActivity : Infrastructures.ViewModelActivityBase<Args, EmptyViewModel>
    {
        public class Args : Infrastructures.ActivityArgs<ScheduleReminderDoubleSelectionActivity>
        {
            [Key(0)]
            [CanBeNull]
            public IReadOnlyList<ReminderSelection> StartReminderSelections { get; set; }

            [Key(1)]
            [CanBeNull]
            public IReadOnlyList<ReminderSelection> EndReminderSelections { get; set; }
        }
        
        [MessagePackObject]
        public class Result : Infrastructures.ViewResult
        {
            [Key(0)]
            [CanBeNull]
            public IReadOnlyList<ReminderSelection> StartReminderSelections { get; set; }
            
            [Key(1)]
            [CanBeNull]
            public IReadOnlyList<ReminderSelection> EndReminderSelections { get; set; }
        }

        /// <summary>
        /// Created once in SetupView and reused afterwards, so the tab fragments and their
        /// subscriptions are not rebuilt. It stays null until SetupView runs; OnBackPressed then
        /// falls back to Arguments.
        /// </summary>
        private Adapter _adapter;

        public ScheduleReminderDoubleSelectionActivity()
        {
            // Subscribed in the constructor and kept for the activity lifetime. On every resume,
            // SetupWithViewPager makes the tabs take their labels from GetPageTitleFormatted.
            OnResumeAsObservable.SubscribeWeakWithLogging(_ =>
            {
                FindViewById<TabLayout>(Resource.Id.Layout).SetupWithViewPager(FindViewById<ViewPager>(Resource.Id.Pager));
            }).AddTo(LifetimeCleanable);
        }
        
        protected override bool RequireApplicationStarted => true;

        protected override bool RequireReloadOnResumed => false;

        protected override int LayoutResource => Resource.Layout.activity_schedule_reminder_double_selection;

        protected override Infrastructures.ToolbarType ToolbarType => Infrastructures.ToolbarType.Back;

        public override bool OnSupportNavigateUp()
        {
            OnBackPressed();
            return true;
        }

        protected override EmptyViewModel CreateViewModel(Droid.Infrastructures.IViewStateLifecycle lifecycle)
        {
            return EmptyViewModel.Instance;
        }

        /// <summary>
        /// There is nothing to initialize here; the Args go to the Adapter in SetupView instead.
        /// </summary>
        protected override void InitializeViewModel(EmptyViewModel viewModel, Args args)
        {
        }

        protected override void OnViewCreated()
        {
        }

        protected override void SetupView(EmptyViewModel viewModel)
        {
            var pager = FindViewById<ViewPager>(Resource.Id.Pager);
            // Reusing the existing adapter keeps the cached fragments and the Updated
            // subscriptions intact when SetupView runs again.
            if (_adapter == null)
                _adapter = new Adapter(SupportFragmentManager, pager, Arguments);
            pager.Adapter = _adapter;
        }

        public override void OnBackPressed()
        {
            // GetStartTab and GetEndTab instantiate a tab if the pager has not created it yet.
            // Their current selections are preferred over the original Args lists.
            var startReminderSelections = _adapter?.GetStartTab().ViewModel.GetReminderSelections() ?? Arguments?.StartReminderSelections;
            var endReminderSelections = _adapter?.GetEndTab().ViewModel.GetReminderSelections() ?? Arguments?.EndReminderSelections;
            // If either list is still null, the method returns without finishing, so the press has
            // no effect.
            if (startReminderSelections == null) return;
            if (endReminderSelections == null) return;
            FinishWithResult(new Result
            {
                Result = Android.App.Result.Ok,
                StartReminderSelections = startReminderSelections,
                EndReminderSelections = endReminderSelections,
            });
        }
        
        private class Adapter : FragmentPagerAdapter
        {
            private const int _indexOfStart = 0;
            private const int _indexOfEnd = 1;
            
            private readonly ViewPager _viewPager;
            private readonly Args _activityArgs;

            /// <summary>
            /// InstantiateItem fills this map, keyed by tab position. GetOrInstantiateItemAsChild
            /// reads from it.
            /// </summary>
            private readonly Dictionary<int, ScheduleReminderSelectionFragment> _fragments =
                new Dictionary<int, ScheduleReminderSelectionFragment>();
            /// <summary>
            /// There is one SerialDisposable per tab. Assigning a new Disposable disposes the
            /// previous Updated subscription, so a re-instantiated page keeps exactly one
            /// subscription.
            /// </summary>
            private readonly Dictionary<int, System.Reactive.Disposables.SerialDisposable> _fragmentDisposables =
                new Dictionary<int, System.Reactive.Disposables.SerialDisposable>
                {
                    [_indexOfStart] = new System.Reactive.Disposables.SerialDisposable(),
                    [_indexOfEnd] = new System.Reactive.Disposables.SerialDisposable(),
                };

            /// <summary>
            /// With BehaviorResumeOnlyCurrentFragment, only the fragment of the visible tab reaches
            /// the resumed state.
            /// </summary>
            public Adapter(FragmentManager fm, ViewPager viewPager, Args activityArgs) : base(fm, BehaviorResumeOnlyCurrentFragment)
            {
                _viewPager = viewPager;
                _activityArgs = activityArgs;
            }

            /// <summary>
            /// The fixed count of 2 matches the two index constants.
            /// </summary>
            public override int Count => 2;
            
            /// <summary>
            /// Each call builds a new fragment. An error-level Obsolete makes any direct call a
            /// compile error, so only the platform reaches it, through base.InstantiateItem.
            /// </summary>
            [Obsolete("プラットフォーム以外から呼びだすと無限にインスタンス作られるから触らないで！", true)]
            public override AndroidX.Fragment.App.Fragment GetItem(int position)
            {
                // Position 0 gets StartReminderSelections and position 1 gets
                // EndReminderSelections; any other position throws.
                return position switch
                {
                    _indexOfStart => new ScheduleReminderSelectionFragment.Args
                    {
                        ReminderSelections = _activityArgs.StartReminderSelections
                    }.CreateFragment(),
                    _indexOfEnd => new ScheduleReminderSelectionFragment.Args
                    {
                        ReminderSelections = _activityArgs.EndReminderSelections
                    }.CreateFragment(),
                    _ =>
                        throw new ArgumentOutOfRangeException(nameof(position)),
                };
            }

            /// <summary>
            /// Builds the tab label from a string resource and appends an enabled-count badge when
            /// the count is positive.
            /// </summary>
            public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
            {
                var titleStr = Android.App.Application.Context.GetString(position switch
                {
                    _indexOfStart => Resource.String.schedule_reminder_double_selection_start_title,
                    _indexOfEnd => Resource.String.schedule_reminder_double_selection_end_title,
                    _ => throw new ArgumentOutOfRangeException(nameof(position)),
                });
                var spannable = new SpannableStringBuilder(titleStr);
                
                // Reading the count may instantiate the tab's fragment. For example, with 3
                // enabled reminders the text "3" is appended after the title and drawn by
                // NumericBadgeSpan; with 0, the plain title is returned.
                var enabledCount = GetOrInstantiateItemAsChild(position).ViewModel.EnabledReminderCount;
                if (enabledCount > 0)
                {
                    var theme = _viewPager.Context.GetGarvivikTheme();
                    // When the control background equals the navigation bar background, the badge
                    // uses the control background color; otherwise it uses the control foreground
                    // color.
                    var badgeColor = theme.ControlColor.Background == theme.NavigationBar.Background
                        ? theme.ControlColor.Background.ToAndroidColor()
                        : theme.ControlColor.Foreground.ToAndroidColor();
                    // ExclusiveExclusive limits the span to exactly the appended digits.
                    spannable
                        .Append(enabledCount.ToString(), new NumericBadgeSpan(
                            ViewHelper.DipToPixels(7),
                            (int)ViewHelper.SpToPixels(10),
                            badgeColor),
                            SpanTypes.ExclusiveExclusive);
                }

                return Android.Text.SpannableString.ValueOf(spannable);
            }

            public ScheduleReminderSelectionFragment GetStartTab()
            {
                return GetOrInstantiateItemAsChild(_indexOfStart);
            }
            
            public ScheduleReminderSelectionFragment GetEndTab()
            {
                return GetOrInstantiateItemAsChild(_indexOfEnd);
            }
            
            [NotNull]
            public override Java.Lang.Object InstantiateItem(Android.Views.ViewGroup container, int position)
            {
                // The base call returns the fragment already attached for this position, or
                // creates one through GetItem.
                var fragment = (ScheduleReminderSelectionFragment)base.InstantiateItem(container, position);
                _fragmentDisposables[position].Disposable = fragment.Updated.SubscribeWeakWithLogging(_ =>
                {
                    // NotifyDataSetChanged makes the TabLayout bound in the constructor fetch the
                    // titles again, so the badge count follows each toggle.
                    NotifyDataSetChanged();
                });

                _fragments[position] = fragment;
                return fragment;
            }

            [NotNull]
            private ScheduleReminderSelectionFragment GetOrInstantiateItemAsChild(int position)
            {
                // The cached fragment is used first. Otherwise the item is instantiated into the
                // pager, which also caches it and subscribes to it.
                return _fragments.GetValueOrDefault(position) ??
                       (ScheduleReminderSelectionFragment)InstantiateItem(_viewPager, position);
            }
        }
    }
}
