/*
 * Hosts one main tab: it owns a child FragmentNavigationService inside fragment_container and
 * fills it with the tab's initial page, chosen by the type of the initial-content arguments. A
 * caller may start building that page early on a thread-pool thread with BeginPrefetch. When the
 * view is created, the prefetched page is used if there is one; otherwise a page is built from the
 * saved arguments unless the container already holds one. Resume and pause switch the shared
 * MainTabContentFragment animation flag on and off.
 */
using System;
using System.Threading.Tasks;
using Android.Views;
using AndroidX.Fragment.App;
using Android.OS;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Views.Infrastructures;
using MessagePack;

namespace Garvivik.Client.Droid.Views
{
    public class MainTabNavigationFragment : GarvivikFragmentBase<MainTabNavigationFragment.Args>
    {
        public class Args : FragmentArgs<MainTabNavigationFragment>
        {
            [Key(0)]
            public IInitialContentFragmentArgs InitialContentArgs { get; set; }
        }

        protected override bool RequireApplicationStarted => true;

        public FragmentNavigationService NavigationService { get; private set; }

        public IMainTabContentFragment CurrentContent => NavigationService?.Current as IMainTabContentFragment;

        public MainTabContentKind ContentKind => TypedArguments.InitialContentArgs.ContentKind;

        private Task<Fragment> _prefetchTask;

        public static MainTabNavigationFragment CreateInstance(IInitialContentFragmentArgs args)
            => new Args { InitialContentArgs = args }.CreateFragment();

        public MainTabNavigationFragment()
        {
            // The profiling session is discarded, disposed and set to null at construction, so
            // this fragment's lifecycle calls are not profiled.
            ProfilerSession?.Discard();
            ProfilerSession?.Dispose();
            ProfilerSession = null;
        }

        public void BeginPrefetch(IInitialContentFragmentArgs args)
        {
            // The page is built off the UI thread; the task's result is consumed once, by the next
            // view creation.
            _prefetchTask = Task.Run(() => CreateInitialContentFragment(args));
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.fragment_main_tab_navigation, container, false);
        }

        private static Fragment CreateInitialContentFragment(IInitialContentFragmentArgs args)
        {
            // Args of any other type, including null, fall to the discard arm and throw
            // ArgumentException.
            return args switch
            {
                CalendarFragment.Args a => CalendarFragment.CreateInstance(a),
                ProjectListFragment.Args a => ProjectListFragment.CreateInstance(a),
                DiaryNoteFragment.Args a => DiaryNoteFragment.CreateInstance(a),
                MiscellaneousFragment.Args a => MiscellaneousFragment.CreateInstance(a),
                _ => throw new ArgumentException()
            };
        }

        protected override void OnViewCreatedCore(FragmentOnViewCreatedArgs args)
        {
            base.OnViewCreatedCore(args);

            NavigationService = new FragmentNavigationService(Resource.Id.fragment_container, ChildFragmentManager);

            LoadContent().Forget();

            async Task LoadContent()
            {
                var navigationService = NavigationService;
                // The task is taken and cleared before awaiting, so a later view recreation does
                // not reuse the same fragment instance.
                var prefetchTask = _prefetchTask;
                _prefetchTask = null;
                // With no prefetch and a page already in the container, such as one kept by the
                // child fragment manager, nothing is loaded.
                if (prefetchTask != null || navigationService.Current == null)
                {
                    Fragment fragment = prefetchTask switch
                    {
                        null => CreateInitialContentFragment(TypedArguments.InitialContentArgs),
                        _ => await prefetchTask,
                    };
                    // If the view was destroyed or recreated during the await, NavigationService
                    // has been replaced or nulled, so the page is dropped rather than placed in a
                    // stale service.
                    if (NavigationService != navigationService)
                    {
                        return;
                    }
                    // After placing the page, its appearance is reserved so that its first resume
                    // applies it even before the activity reports it as current.
                    navigationService.SetFragment(fragment);

                    (fragment as IMainTabContentFragment)?.ReserveApplyAppearanceToMainTab();
                }
            }
        }

        protected override void OnResumeCore(FragmentOnResumeArgs args)
        {
            base.OnResumeCore(args);

            MainTabContentFragment.EnableAnimations();
        }

        protected override void OnPauseCore(FragmentOnPauseArgs args)
        {
            base.OnPauseCore(args);

            MainTabContentFragment.DisableAnimations();
        }

        protected override void OnDestroyViewCore(FragmentOnDestroyViewArgs args)
        {
            base.OnDestroyViewCore(args);

            // Cleared so that a LoadContent still waiting on a prefetch notices the change and
            // stops.
            NavigationService = null;
        }
    }
}
