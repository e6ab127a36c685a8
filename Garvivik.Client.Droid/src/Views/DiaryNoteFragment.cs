/*
 * Hosts a notes tab and a diary tab in a ViewPager inside the main tab screen, and forwards
 * toolbar actions to whichever child page is current. Setup runs in the constructor as
 * subscriptions to the create and view-created lifecycle streams, held by LifetimeCleanable. On
 * view creation the pager gets its adapter and a starting page, taken from the arguments or else
 * from the saved preference, and every page change invalidates the options menu and saves the
 * choice. Search, create-item and tab-reselect go through the IChildFragment interface that each
 * page fragment must implement.
 */
using System;
using Android.Content;
using Android.Views;
using static Garvivik.Client.Droid.BroadcastReceivers.OutsiderTransitToMainTab;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using static Garvivik.Client.Infrastructures.PreferencesStorage;
using Garvivik.Client.Infrastructures.Tracking;
using Garvivik.Client.Infrastructures.Tracking.View;
using MessagePack;
using AndroidX.Annotations;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using Java.Lang;
using JetBrains.Annotations;
using Garvivik.Shared;
using String = Java.Lang.String;

namespace Garvivik.Client.Droid.Views
{
    public class DiaryNoteFragment : MainTabContentFragment<DiaryNoteFragment.Args, EmptyViewModel>
    {
        /// <summary>
        /// Serialized with MessagePack; only InitialSelection is stored, at key 0, while
        /// ContentKind is computed and excluded.
        /// </summary>
        [MessagePackObject]
        public class Args : FragmentArgs<DiaryNoteFragment>, IInitialContentFragmentArgs
        {
            [IgnoreMember]
            public MainTabContentKind ContentKind => MainTabContentKind.DiaryNote;

            [Key(0)]
            public DiaryNoteTabType? InitialSelection { get; set; }
        }

        /// <summary>
        /// These indices must match the positions in DiaryNoteFragmentPageAdapter.GetItem: 0 is the
        /// notebook list and 1 is the diary list.
        /// </summary>
        private const int _noteTabIndex = 0;
        private const int _diaryTabIndex = 1;

        private DiaryNoteFragmentPageAdapter _adapter;
        private ViewPager _viewPager;

        protected override bool RequireApplicationStarted => true;

        /// <summary>
        /// Reads the position from the main tab activity's toolbar tab, not from _viewPager, and
        /// returns null when the fragment is not attached.
        /// </summary>
        public IChildFragment CurrentChild
        {
            get
            {
                if (!this.IsAttached("Fragment がアタッチされていません")) return null;
                return _adapter.GetItemAsChild(RequireMainTabActivity().ToolbarTabSelectedPosition);
            }
        }

        /// <summary>
        /// Same as CurrentChild but throws instead of returning null.
        /// </summary>
        public IChildFragment RequireCurrentChild() =>
            CurrentChild ?? throw new InvalidOperationException(GetType().FullName + " not attached to a context.");

        public static DiaryNoteFragment CreateInstance(Args args) => args.CreateFragment();

        protected override int LayoutResource => Resource.Layout.fragment_diaryNote;

        public override bool UseTabLayout => true;

        public override string Title => "";

        public DiaryNoteFragment()
        {
            OnCreateAsObservable.SubscribeWeakWithLogging(_ =>
            {
                // Turned on at creation so that OnCreateOptionsMenu is called for this fragment.
                HasOptionsMenu = true;
            }).AddTo(LifetimeCleanable);

            OnViewCreatedAsObservable.SubscribeWeakWithLogging(x =>
            {
                if (!this.IsAttached("Fragment がアタッチされていません")) return; // ここから先は View があるはずなので return

                _viewPager = x.View.FindById<ViewPager>(Resource.Id.viewPager);
                // The adapter uses ChildFragmentManager, so the page fragments are children of
                // this fragment.
                _viewPager.Adapter = _adapter = new DiaryNoteFragmentPageAdapter(RequireContext(), ChildFragmentManager, _viewPager);
                // An explicit InitialSelection wins over the saved tab. For example, null
                // arguments with Diary saved give index 1, and any other value falls back to the
                // notes tab.
                _viewPager.CurrentItem = (TypedArguments.InitialSelection ?? LoadLastTabSelection()) switch
                {
                    DiaryNoteTabType.Note => _noteTabIndex,
                    DiaryNoteTabType.Diary => _diaryTabIndex,
                    _ => _noteTabIndex,
                };
                // Invalidating the menu makes OnCreateOptionsMenu rerun, so the search hint
                // follows the new page.
                _viewPager.PageSelected += (_, _) =>
                {
                    if (!this.IsAttached("Fragment がアタッチされていません")) return; // ここから先は View があるはずなので return

                    RequireActivity().InvalidateOptionsMenu();
                    SaveLastTabSelection();
                };
            }).AddTo(LifetimeCleanable);

            RegisterMenuAction(Resource.Id.searchMenuItem, _ =>
            {
                if (!this.IsAttached("Fragment がアタッチされていません")) return; // ここから先は View があるはずなので return

                // The search screen comes from the current child's arguments, and the fade
                // animations replace the default activity transition.
                var args = RequireCurrentChild().GetSearchArgs();
                RequireActivity().StartActivity(args.ToIntent(RequireContext()));  // transition animation が慣例と異なるので、トランジションアニメーションを指定している。
                ((Android.App.Activity)RequireActivity()).OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.fade_out);
            });
        }

        /// <summary>
        /// Holds no view model state; the shared EmptyViewModel instance is used and the hooks
        /// below do nothing.
        /// </summary>
        protected override EmptyViewModel CreateViewModel(IViewStateLifecycle lifecycle) => EmptyViewModel.Instance;

        protected override void InitializeViewModel(EmptyViewModel viewModel, Args args) {}

        protected override void SetupView(EmptyViewModel viewModel, View view) {}

        protected override void ApplyAppearanceToMainTab()
        {
            base.ApplyAppearanceToMainTab();
            (Activity as Android.App.Activity)?.InvalidateOptionsMenu();
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            if (!this.IsAttached("Fragment がアタッチされていません")) return; // ここから先は View があるはずなので return

            inflater.Inflate(Resource.Menu.menu_diaryNote, menu);

            menu.SetActionViewItemSelected(this);

            if (menu.FindItem(Resource.Id.searchMenuItem)?.ActionView is SearchBox searchBox
                && RequireMainTabActivity().ToolbarTabSelectedPosition is >= 0 and <= 1)
            {
                searchBox.Hint = GetString(RequireCurrentChild().SearchHint);
            }

            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override void OnCreateTabLayout(Google.Android.Material.Tabs.TabLayout tabLayout)
        {
            // Depends on _viewPager having been assigned in the view-created handler.
            tabLayout.SetupWithViewPager(_viewPager);
        }

        public override void OnMainAction()
        {
            if (!this.IsAttached("Fragment がアタッチされていません")) return; // ここから先は View があるはずなので return

            // The create action opens the current child's creation screen.
            var args = RequireCurrentChild().GetCreateItemArgs();
            RequireActivity().StartActivity(args.ToIntent(RequireContext()));
        }

        public override void OnOutsiderTransition(TransitionOptions options)
        {
            // Transition options of any other kind are ignored; a tab type not listed falls back
            // to the notes tab.
            if (options is not TransitionOptions.DiaryNoteTransitionOptions diaryNoteOptions) return;

            _viewPager.CurrentItem = diaryNoteOptions.TabType switch
            {
                DiaryNoteTabType.Note => _noteTabIndex,
                DiaryNoteTabType.Diary => _diaryTabIndex,
                _ => _noteTabIndex
            };
        }

        public override void OnMainTabReselected()
        {
            CurrentChild?.OnMainTabReselected();
        }

        private DiaryNoteTabType LoadLastTabSelection()
        {
            // GetInt32 yields a nullable value. A stored int is cast straight to the enum, and a
            // missing one gives the enum's default.
            return GarvivikApplication.Current.PreferencesStorage.GetInt32(Key.LastDiaryNoteTab) switch
            {
                {} intValue => (DiaryNoteTabType)intValue,
                _ => default,
            };
        }

        private void SaveLastTabSelection()
        {
            var preferences = GarvivikApplication.Current.PreferencesStorage;
            // Converts the current index back to a tab type and stores it as an int, the form
            // LoadLastTabSelection reads.
            var tabType = _viewPager.CurrentItem switch
            {
                _noteTabIndex => DiaryNoteTabType.Note,
                _diaryTabIndex => DiaryNoteTabType.Diary,
                _ => DiaryNoteTabType.Note,
            };
            preferences.Set(Key.LastDiaryNoteTab, (int)tabType);
        }

        #region DiaryNoteFragmentPageAdapter

        /// <summary>
        /// Always exposes two pages, created by GetItem on demand.
        /// </summary>
        private class DiaryNoteFragmentPageAdapter : FragmentReducedStatePagerAdapter
        {
            private readonly Context _context;
            private readonly ViewPager _viewPager;

            public DiaryNoteFragmentPageAdapter(Context context, FragmentManager fm, ViewPager viewPager) : base(fm)
            {
                _context = context;
                _viewPager = viewPager;
            }

            public override int ItemCount => 2;

            protected override Fragment GetItem(int position)
            {
                return position switch
                {
                    0 => NotebookListFragment.CreateInstance(),
                    1 => DiaryListFragment.CreateInstance(),
                    _ => throw new ArgumentOutOfRangeException(nameof(position))
                };
            }

            public override ICharSequence GetPageTitleFormatted(int position)
            {
                // The tab title comes from the child's Title string resource, which may
                // instantiate the page fragment.
                return new String(_context.Resources.GetString(GetItemAsChild(position).Title));
            }

            public IChildFragment GetItemAsChild(int position)
            {
                // Cast to IChildFragment, so both page fragments must implement it or this throws.
                return (IChildFragment)InstantiateItem(_viewPager, position);
            }

            protected override void SetPrimaryItemCore(ViewGroup container, int position, Java.Lang.Object oldItem, Java.Lang.Object newItem)
            {
                base.SetPrimaryItemCore(container, position, oldItem, newItem);

                // After the base call, an analytics event is tracked for page 0 (notes) or page 1
                // (diary).
                switch (position)
                {
                    case 0:
                        GarvivikApplication.Current.AnalyticsTracker.TrackEvent(new NoteTop());
                        break;
                    case 1:
                        GarvivikApplication.Current.AnalyticsTracker.TrackEvent(new DiaryTop());
                        break;
                }
            }
        }

        #endregion

        #region IChildFragment

        /// <summary>
        /// Title and SearchHint are string resource ids, and the two Args methods supply the
        /// activities for search and creation.
        /// </summary>
        public interface IChildFragment
        {
            [StringRes]
            int Title { get; }

            [StringRes]
            int SearchHint { get; }

            ActivityArgs GetSearchArgs();

            ActivityArgs GetCreateItemArgs();

            void OnMainTabReselected();
        }

        #endregion
    }
}
