/*
 * Hosts a theme shop detail screen as a single fragment inside a portrait activity whose view
 * model does nothing. The activity's MessagePack-serialized Args carry the detail parameters plus
 * modal and free-campaign flags. When the view is created, Parameters and IsFreeCampaign are
 * copied into the fragment's own Args, and the navigation service places that fragment in the root
 * layout. A result of Ok with IsApplied false is set during construction, so that is what the
 * caller receives if no later SetResult replaces it.
 */
using System;
using Android.App;
using Android.Content.PM;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Shared;
using MessagePack;

namespace Garvivik.Client.Droid.Views
{
    [Activity(Label = "@string/view_miscellaneous_theme_shop_detail",
              ScreenOrientation = ScreenOrientation.Portrait)]
    [UsedImplicitly]
    public sealed class ThemeShopDetailActivity : ViewModelActivityBase<ThemeShopDetailActivity.Args, EmptyViewModel>
    {
        protected override Boolean RequireApplicationStarted => true;

        protected override Int32 LayoutResource => Resource.Layout.activity_core_fragment_container;

        /// <summary>
        /// Comparing with true sends null Arguments, as well as non-modal launches, to the back
        /// button; only IsModal set to true gives a close button.
        /// </summary>
        protected override ToolbarType ToolbarType =>
            Arguments?.IsModal == true
                ? ToolbarType.Close
                : ToolbarType.Back;

        public override IThemeProvider GarvivikTheme => PlatformGarvivikApplication.Current.ThemeProvider.ForceSystem;

        public FragmentNavigationService NavigationService { get; }

        public ThemeShopDetailActivity()
        {
            NavigationService = new FragmentNavigationService(Resource.Id.rootLayout, SupportFragmentManager);
            // Setting this before any view work means the activity finishes with Ok and IsApplied
            // false unless another SetResult call follows.
            SetResult(Result.Ok, new ThemeShopDetailResult { Result = Result.Ok, IsApplied = false }.ToIntent());
        }

        protected override EmptyViewModel CreateViewModel(IViewStateLifecycle lifecycle)
        {
            return EmptyViewModel.Instance;
        }

        protected override void InitializeViewModel(EmptyViewModel viewModel, Args args)
        {
        }

        protected override void OnViewCreated()
        {
            // When a fragment is already current, it is left alone instead of being replaced by a
            // fresh one.
            if (NavigationService.Current == null)
            {
                // ビューが再作成された場合は再作成しない
                if (Arguments == null)
                    throw new InvalidOperationException("引数が指定されていません。");

                // IsModal is not forwarded; it only picks the toolbar type here.
                NavigationService.SetFragment(new ThemeShopDetailFragment.Args
                    {
                        Parameters = Arguments.Parameters,
                        IsFreeCampaign = Arguments.IsFreeCampaign
                    }
                    .CreateFragment()
                );
            }
        }

        protected override void SetupView(EmptyViewModel viewModel)
        {
        }

        [MessagePackObject]
        [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
        public class Args : ActivityArgs<ThemeShopDetailActivity>, IOutsider
        {
            /// <summary>
            /// The Key indices define the serialized layout, so renumbering them stops earlier
            /// serialized Args from reading back correctly.
            /// </summary>
            [Key(0)]
            public ThemeShopDetailViewModel.IParameters Parameters { get; set; }

            [Key(1)]
            public Boolean IsModal { get; set; }

            [Key(2)]
            public Boolean IsFreeCampaign { get; set; }

            [Obsolete("シリアライザー専用です。", error: true)]
            [UsedImplicitly]
            public Args()
            {
            }

            /// <summary>
            /// None of the constructors set IsFreeCampaign, so it stays false unless the property
            /// is assigned afterwards.
            /// </summary>
            public Args(ThemeCommodityId commodityId, Boolean isModal = false)
            {
                Parameters = new ThemeShopDetailViewModel.ByCommodityId(commodityId);
                IsModal = isModal;
            }

            public Args(ThemeCommoditySKUId skuId, ThemeCommodityId commodityId, Boolean isModal = false)
            {
                Parameters = new ThemeShopDetailViewModel.BySKUId(skuId, commodityId);
                IsModal = isModal;
            }

            public Args(ThemeShopDetailViewModel.IParameters parameters, Boolean isModal)
            {
                Parameters = parameters;
                IsModal = isModal;
            }

            [IgnoreMember]
            OutsiderType IOutsider.OutsiderType => OutsiderType.ThemeShopDetail;

            /// <summary>
            /// Returns Ignore for every outsider transition, whatever the args.
            /// </summary>
            public override OutsiderTransitionPermission CanTransitToOutsider(OutsiderTransitionArgs args)
            {
                return OutsiderTransitionPermission.Ignore;
            }
        }
    }

    public class ThemeShopDetailResult : ViewResult
    {
        [Key(0)]
        public Boolean IsApplied { get; set; }
    }
}
