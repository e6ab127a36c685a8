/*
 * Supplies the shared behaviour of the pages shown inside main tabs: a process-wide switch that
 * turns fragment transition animations off, and a base fragment that applies the page's toolbar
 * and theme appearance to the hosting main-tab activity. On resume, appearance is applied only
 * when the page is the activity's current content or holds a one-shot reservation. It is applied
 * again whenever an existing tab is re-selected, which may also reload the view model. Navigation
 * goes through the parent MainTabNavigationFragment, window insets are forwarded through an Rx
 * subject, and slide-right transitions briefly lift the view's elevation so it draws above the
 * page it covers.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using AndroidX.Annotations;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.View;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using Google.Android.Material.Snackbar;
using Google.Android.Material.Tabs;
using Garvivik.Client.Diagnostics;
using static Garvivik.Client.Droid.BroadcastReceivers.OutsiderTransitToMainTab;
using Garvivik.Client.Droid.Diagnostics;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Notifications;

namespace Garvivik.Client.Droid.Views
{
    public static class MainTabContentFragment
    {
        /// <summary>
        /// Starts false, so every transition is suppressed until MainTabNavigationFragment first
        /// resumes and calls EnableAnimations; its pause turns them off again.
        /// </summary>
        public static bool AnimationsEnabled { get; private set; } = false;

        public static void DisableAnimations()
            => AnimationsEnabled = false;

        public static void EnableAnimations()
            => AnimationsEnabled = true;
    }

    public abstract class MainTabContentFragment<TFragmentArgs, TViewModel> : ViewModelFragmentBase<TFragmentArgs, TViewModel>, IMainTabContentFragment
        where TFragmentArgs : FragmentArgs
        where TViewModel : IViewModel
    {
        /// <summary>
        /// Empty Animation subclass used with zero duration, so a transition finishes at once
        /// without moving the view.
        /// </summary>
        private class NullAnimation : Animation
        {
        }

        private readonly Subject<WindowInsetsCompat> _onApplyWindowInsets = new Subject<WindowInsetsCompat>();

        /// <summary>
        /// One-shot flag set by ReserveApplyAppearanceToMainTab and cleared by the next resume that
        /// consumes it.
        /// </summary>
        private bool _isApplyAppearanceToMainTabReserved = false;

        public abstract void OnMainTabReselected();

        public abstract void OnMainAction();

        protected sealed override bool RequireReloadOnResumed
        {
            get
            {
                // Reload on resume needs both the subclass opt-in and a visible parent fragment;
                // with no parent fragment the result is false.
                if (RequireReloadOnResumedCore)
                {
                    return ParentFragment?.IsVisible ?? false;
                }
                else
                {
                    return false;
                }
            }
        }

        protected virtual bool RequireReloadOnResumedCore => true;

        /// <summary>
        /// Cast of the raw Activity: null while detached, and an InvalidCastException if the host
        /// activity does not implement IMainTabActivity.
        /// </summary>
        protected IMainTabActivity MainTabActivity => (IMainTabActivity)Activity;

        public virtual GarvivikActivityBase.IStatusBarSettings StatusBarSettings => GarvivikActivityBase.KnownStatusBarSettings.Default;

        protected IMainTabActivity RequireMainTabActivity()
            => (MainTabActivity) ?? throw new InvalidOperationException(GetType().FullName + " not attached to a context.");

        public FragmentNavigationService NavigationService
            => ((MainTabNavigationFragment)ParentFragment).NavigationService;

        protected IObservable<WindowInsetsCompat> OnApplyWindowInsets => _onApplyWindowInsets;

        public virtual string Title => "";

        public virtual bool UseTabLayout => false;

        public virtual bool UseActionBar => true;

        public virtual bool UseActionBarElevation => true;

        public virtual bool DisplayHomeAsUp => false;

        protected override void OnViewCreatedCore(FragmentOnViewCreatedArgs args)
        {
            base.OnViewCreatedCore(args);

            if (!this.IsAttached()) return;

            // The activity title is blanked when the view is created; a page shows its own Title
            // only after it calls NotifyTitleUpdated.
            RequireActivity().Title = "";

            // White is only a default: a background given by the layout is kept.
            if (args.View.Background == null)
            {
                args.View.SetBackgroundColor(Color.White);
            }
        }

        protected override void OnResumeCore(FragmentOnResumeArgs args)
        {
            using (var profilerChildSession = ProfilerSession?.CreateChildSession(nameof(MainTabContentFragment) + "." + nameof(OnResumeCore), PlatformProfilerCategory.CustomViewLifecycle))
            {
                base.OnResumeCore(args);

                using (profilerChildSession?.Profile(nameof(ApplyAppearanceToMainTab), ProfilerCategory.Logics))
                {
                    // Returning here still leaves both using blocks, so the profiler sessions are
                    // disposed either way.
                    if (!RequireApplyAppearanceToMainTab())
                        return;

                    ApplyAppearanceToMainTab();

                    bool RequireApplyAppearanceToMainTab()
                    {
                        // A reservation wins once and is then cleared, so a page placed before the
                        // activity reports it as current still gets its appearance on its first
                        // resume; later resumes fall back to the CurrentContent check.
                        if (_isApplyAppearanceToMainTabReserved)
                        {
                            _isApplyAppearanceToMainTabReserved = false;
                            return true;
                        }

                        return MainTabActivity?.CurrentContent == this;
                    }
                }
            }
        }

        /// <summary>
        /// インアプリ通知を、<see cref="MainTabActivity"/> へ表示させるように要求された時に、
        /// 表示に使用する <see cref="Snackbar"/> を作成して返します。
        /// </summary>
        /// <param name="snackbar">既定の <see cref="Snackbar"/>。</param>
        /// <param name="payload">通知内容。</param>
        /// <returns>既定値、または新調した <see cref="Snackbar"/>。</returns>
        public virtual Snackbar OnCreateSnackbarForNotification(Snackbar snackbar, InAppNotificationPayload payload)
            => snackbar;

        public void ReserveApplyAppearanceToMainTab()
        {
            _isApplyAppearanceToMainTabReserved = true;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);

            MainTabActivity?.Appearance?.ApplyToMenu(menu);
        }

        /// <summary>
        /// <see cref="MainTabsActivity"/> のタブバーの初期化時に呼び出されます。
        /// 派生クラスで、独自のタブアイコンを取得または設定します。
        /// </summary>
        public virtual void OnCreateTabLayout(TabLayout tabLayout)
        {
        }

        /// <summary>
        /// 現在表示中のメインタブコンテンツが <see cref="MainTabContentFragment"/> の場合に、
        /// <see cref="MainTabsActivity"/> の <see cref="ViewPager"/> で「現在のページ」が変更された時に、
        /// メインタブコンテンツ（オーバーレイである <see cref="IMainTabContentFragment"/> も含む）が
        /// その変更に対応する為に呼び出されます。
        /// </summary>
        /// <param name="existing">ページがタブによる選択なら <c>true</c>、新規なら <c>false</c>。</param>
        public void OnMainTabSelected(bool existing)
        {
            // existing is true when the user returns to a page that was already created; only then
            // is appearance reapplied here and a reload considered.
            if (existing)
            {
                ApplyAppearanceToMainTab();

                if (RequireReloadOnResumedCore)
                {
                    // Reload is skipped until the view model reports Prepared, so a tab switch
                    // during initial loading starts no extra load; the task is not awaited.
                    if (ViewModel.Prepared.Value)
                    {
                        // タブによって未読情報を再取得しましょう。
                        ViewModel.ReloadAsync().Forget();
                    }
                }
            }

            // The subclass hook runs for both new and existing selections, after any reload has
            // been started.
            OnMainTabSelectedCore(existing);
        }

        protected virtual void OnMainTabSelectedCore(bool existing)
        {
        }

        /// <summary>
        /// 現在表示中のメインタブコンテンツが <see cref="MainTabContentFragment"/> の場合に、
        /// <see cref="MainTabsActivity"/> の <see cref="ViewPager"/> で「現在のページ」が変更された時に、
        /// 以前の「現在のページ」であるメインタブコンテンツ（オーバーレイである <see cref="IMainTabContentFragment"/> も含む）が
        /// その変更に対応する為に呼び出されます。
        /// </summary>
        public virtual void OnMainTabDeselected()
        {
        }

        public virtual void OnOutsiderTransition(TransitionOptions options)
        {
        }

        /// <summary>
        /// ボトムシートメニューでの選択結果が返された時に呼び出されます。
        /// </summary>
        public virtual void OnBottomSheetResult(IMainTabBottomSheetResult result)
        {
        }

        /// <summary>
        /// 「ツールバー上部の mc_base_g1_375dp も含めたトップマージン」の値を <c>dp</c> 単位で取得します。
        /// </summary>
        /// <returns>
        /// 「ツールバー上部の mc_base_g1_375dp も含めたトップマージン」の値を <c>dp</c> 単位。
        /// </returns>
        public int GetTabTopMargin()
            => MainTabActivity?.GetTabTopMargin() ?? 0;

        public void DispatchApplyWindowInsets(WindowInsetsCompat insets)
        {
            // Subject does not replay, so subscribers to OnApplyWindowInsets only see insets
            // dispatched after they subscribed.
            _onApplyWindowInsets.OnNext(insets);
        }

        public override Android.Views.Animations.Animation OnCreateAnimation(int transit, bool enter, [AnimRes] int nextAnim)
        {
            if (!MainTabContentFragment.AnimationsEnabled)
            {
                // With animations disabled, every transition, whatever nextAnim is, becomes an
                // instant no-op animation.
                return new NullAnimation() { Duration = 0 };
            }
            else if (nextAnim == Resource.Animation.frag_slide_right_enter || nextAnim == Resource.Animation.frag_slide_right_exit)
            {
                // Without a view there is nothing to raise, so this case falls through to the base
                // animation.
                if (View != null)
                {
                    var animation = AnimationUtils.LoadAnimation(Context, nextAnim);
                    var startZ = ViewCompat.GetTranslationZ(View);

                    // Raising Z by one during the slide keeps this page drawn above the page it
                    // slides over or off.
                    ViewCompat.SetTranslationZ(View, startZ + 1);

                    animation.AnimationEnd += (sender, e) =>
                    {
                        // The restore is posted 10 ms after the animation ends and rechecks View
                        // because the view may be gone by then; startZ was captured before the
                        // raise, so a Z of 0 goes to 1 during the slide and back to 0.
                        UIDispatcher.DispatchAndForget(() =>
                        {
                            if (View != null)
                            {
                                ViewCompat.SetTranslationZ(View, startZ);
                            }
                        }, TimeSpan.FromMilliseconds(10));
                    };

                    return animation;
                }
            }

            return base.OnCreateAnimation(transit, enter, nextAnim);
        }

        protected void NotifyTitleUpdated()
        {
            if (!this.IsAttached()) return;

            RequireActivity().Title = Title;
        }

        protected virtual void ApplyAppearanceToMainTab()
        {
            // Does nothing while detached; RequireMainTabActivity then throws only if Activity is
            // null.
            if (!this.IsAttached()) return;

            var activity = RequireMainTabActivity();

            // Order: the up-button state, then this page's appearance, then OnContentResume to
            // report this page to the activity.
            activity.SupportActionBar.SetDisplayHomeAsUpEnabled(DisplayHomeAsUp);
            activity.Appearance?.Apply(this);
            activity.OnContentResume(this);
        }
    }
}
