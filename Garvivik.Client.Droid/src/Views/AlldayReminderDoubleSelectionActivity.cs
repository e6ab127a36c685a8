/*
 * Lets the user edit two lists of all-day reminders, one for the start day and one for the end
 * day, on two swipeable tabs. Each tab hosts an AlldayReminderSelectionFragment seeded from the
 * matching list in Args. The nested Adapter caches the fragment for each position and listens to
 * its Updated stream, so every change refreshes the tab titles and their count badges. Leaving by
 * back or the toolbar's up button reads the current selections from both tabs and finishes with an
 * OK Result that carries them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using Google.Android.Material.Tabs;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics;
using MessagePack;
using Garvivik.Client.Reactive;
using Object = Java.Lang.Object;
using AColor = Android.Graphics.Color;

namespace Garvivik.Client.Droid.Views
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, Label = "@string/view_common_reminder")]
    public class AlldayReminderDoubleSelectionActivity : ViewModelActivityBase<AlldayReminderDoubleSelectionActivity.Args, EmptyViewModel>
    {
        /// <summary>
        /// Input lists: the start list seeds tab 0 and the end list seeds tab 1, and both are also
        /// the fallback result in OnBackPressed when no adapter exists yet.
        /// </summary>
        public class Args : ActivityArgs<AlldayReminderDoubleSelectionActivity>
        {
            [Key(0)]
            public IReadOnlyList<ReminderSelection> StartReminderSelections { get; set; }

            [Key(1)]
            public IReadOnlyList<ReminderSelection> EndReminderSelections { get; set; }
        }

        /// <summary>
        /// MessagePackObject(false) keys members by the integer Key attributes rather than by
        /// property names.
        /// </summary>
        [MessagePackObject(false)]
        public class Result : ViewResult
        {
            [Key(0)]
            public IReadOnlyList<ReminderSelection> StartReminderSelections { get; set; }

            [Key(1)]
            public IReadOnlyList<ReminderSelection> EndReminderSelections { get; set; }
        }

        /// <summary>
        /// Pager adapter with exactly two pages, start at index 0 and end at index 1.
        /// </summary>
        private class Adapter : FragmentPagerAdapter
        {
            const int _indexOfStart = 0;
            const int _indexOfEnd = 1;

            private readonly ViewPager _viewPager;
            private readonly Args _activityArgs;
            /// <summary>
            /// Holds the fragment most recently returned by InstantiateItem for each position, so
            /// the title and tab getters reuse it instead of building another.
            /// </summary>
            private readonly Dictionary<int, AlldayReminderSelectionFragment> _fragments = new Dictionary<int, AlldayReminderSelectionFragment>();
            /// <summary>
            /// One SerialDisposable per tab: assigning a new Updated subscription disposes the
            /// previous one, so a tab never has two live subscriptions.
            /// </summary>
            private readonly Dictionary<int, System.Reactive.Disposables.SerialDisposable> _fragmentDisposables =
                new Dictionary<int, System.Reactive.Disposables.SerialDisposable>
                {
                    [_indexOfStart] = new System.Reactive.Disposables.SerialDisposable(),
                    [_indexOfEnd] = new System.Reactive.Disposables.SerialDisposable()
                };

            /// <summary>
            /// With this behavior only the page currently shown is resumed; the other stays at the
            /// started state.
            /// </summary>
            public Adapter(FragmentManager fm, ViewPager viewPager, Args activityArgs) : base(fm, BehaviorResumeOnlyCurrentFragment)
            {
                _viewPager = viewPager;
                _activityArgs = activityArgs;
            }

            public override int Count => 2;

            /// <summary>
            /// Setting error to true makes any call from C# a compile error. The pager reaches this
            /// method through InstantiateItem, which only asks for a new fragment when the
            /// FragmentManager holds none for that position.
            /// </summary>
            [Obsolete("プラットフォーム以外から呼びだすと無限にインスタンス作られるから触らないで！", true)]
            [SuppressMessage("ReSharper", "PossiblyMistakenUseOfParamsMethod")]
            public override Fragment GetItem(int position)
            {
                switch (position)
                {
                    case _indexOfStart:
                        return new AlldayReminderSelectionFragment.Args { ReminderSelections = _activityArgs.StartReminderSelections }.CreateFragment();

                    case _indexOfEnd:
                        return new AlldayReminderSelectionFragment.Args { ReminderSelections = _activityArgs.EndReminderSelections }.CreateFragment();

                    default:
                        throw new ArgumentOutOfRangeException(nameof(position));
                }
            }

            /// <summary>
            /// Tab title is the day label, followed by the enabled reminder count drawn as a badge
            /// when that count is above zero.
            /// </summary>
            public override Java.Lang.ICharSequence? GetPageTitleFormatted(int position)
            {
                var title = position switch
                {
                    _indexOfStart => Android.App.Application.Context.GetString(Resource.String.common_startday),
                    _indexOfEnd => Android.App.Application.Context.GetString(Resource.String.common_endday),
                    _ => throw new ArgumentOutOfRangeException(nameof(position))
                };

                var builder = new SpannableStringBuilder(title);
                // Can create the fragment on demand, so a title is available even for a tab that
                // has not been shown yet.
                var reminderCount = GetOrInstantiateItemAsChild(position).ViewModel.EnabledReminderCount;
                if (reminderCount > 0)
                {
                    var theme = _viewPager.Context.GetGarvivikTheme();
                    // The badge uses the control background when it equals the navigation bar
                    // background, and the control foreground otherwise.
                    var color = theme.ControlColor.Background == theme.NavigationBar.Background
                        ? theme.ControlColor.Background.ToAndroidColor()
                        : theme.ControlColor.Foreground.ToAndroidColor();
                    builder.Append(
                        reminderCount.ToString(), 
                        new NumericBadgeSpan(7f.DipToPixels(), (int) 10f.SpToPixels(), color), 
                        SpanTypes.ExclusiveExclusive);
                }
                return SpannableString.ValueOf(builder);
            }

            public AlldayReminderSelectionFragment GetStartTab() =>
                GetOrInstantiateItemAsChild(_indexOfStart);

            public AlldayReminderSelectionFragment GetEndTab() =>
                GetOrInstantiateItemAsChild(_indexOfEnd);

            public override Object InstantiateItem(ViewGroup container, int position)
            {
                var fragment = (AlldayReminderSelectionFragment) base.InstantiateItem(container, position);
                // NotifyDataSetChanged makes the linked TabLayout re-read page titles, which is
                // how the badge count follows edits in a tab.
                _fragmentDisposables[position].Disposable = fragment.Updated.SubscribeWeakWithLogging(x => NotifyDataSetChanged());
                _fragments[position] = fragment;
                return fragment;
            }

            private AlldayReminderSelectionFragment GetOrInstantiateItemAsChild(int position)
            {
                var item = _fragments.GetValueOrDefault(position);
                // Falls back to InstantiateItem with the pager as container, which also caches the
                // fragment and subscribes to it.
                return item ?? (AlldayReminderSelectionFragment) InstantiateItem(_viewPager, position);
            }
        }

        protected override bool RequireApplicationStarted => true;
        protected override ToolbarType ToolbarType => ToolbarType.Back;
        protected override bool RequireReloadOnResumed => false;
        protected override int LayoutResource => Resource.Layout.activity_alldayreminder_double_selection;
        private Adapter _adapter;

        /// <summary>
        /// The subscription is bound to LifetimeCleanable, so it lasts as long as the activity
        /// instance.
        /// </summary>
        public AlldayReminderDoubleSelectionActivity() =>
            OnResumeAsObservable
                .SubscribeWeakWithLogging(_ =>
                {
                    // Links the tabs to the pager again on each resume; tab labels come from the
                    // adapter's GetPageTitleFormatted.
                    FindViewById<TabLayout>(Resource.Id.Tab).SetupWithViewPager(FindViewById<ViewPager>(Resource.Id.vp));
                })
                .AddTo(LifetimeCleanable);

        public override bool OnSupportNavigateUp()
        {
            OnBackPressed();
            return true;
        }

        protected override EmptyViewModel CreateViewModel(IViewStateLifecycle lifecycle) =>
            EmptyViewModel.Instance;

        protected override void InitializeViewModel(EmptyViewModel viewModel, Args args)
        {
        }

        protected override void OnViewCreated()
        {
        }

        protected override void SetupView(EmptyViewModel viewModel)
        {
            var viewPager = FindViewById<ViewPager>(Resource.Id.vp);
            // Kept if it already exists, so running SetupView again keeps the same cached
            // fragments and subscriptions.
            _adapter ??= new Adapter(SupportFragmentManager, viewPager, Arguments);
            viewPager.Adapter = _adapter;
        }

        public override void OnBackPressed()
        {
            // With no adapter the input lists are returned unchanged; if either list ends up null,
            // back press returns without finishing.
            var startReminders = _adapter?.GetStartTab().ViewModel.GetReminderSelections() ?? Arguments?.StartReminderSelections;
            var endReminders = _adapter?.GetEndTab().ViewModel.GetReminderSelections() ?? Arguments?.EndReminderSelections;
            if (startReminders == null) return;
            if (endReminders == null) return;

            FinishWithResult(new Result
            {
                Result = Android.App.Result.Ok,
                StartReminderSelections = startReminders,
                EndReminderSelections = endReminders
            });
        }
    }
}
