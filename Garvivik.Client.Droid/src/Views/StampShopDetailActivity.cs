/*
 * Hosts a stamp shop detail screen as an Android activity whose own view model is empty, while the
 * content lives in a fragment. The MessagePack-serializable Args carry a parameters object, built
 * from either a commodity id or an SKU id plus its commodity id, and a modal flag. The flag picks
 * a close or back toolbar. On view creation the parameters are handed to a new fragment placed
 * through the navigation service.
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
    [Activity(Label = "@string/view_miscellaneous_stamp_shop_detail", ScreenOrientation = ScreenOrientation.Portrait)]
    [UsedImplicitly]
    public sealed class StampShopDetailActivity :
        ViewModelActivityBase<StampShopDetailActivity.Args, EmptyViewModel>
    {
        [MessagePackObject]
        public class Args : ActivityArgs<StampShopDetailActivity>, IOutsider
        {
            /// <summary>
            /// The integer keys fix the MessagePack layout of Args, so renumbering them would stop
            /// already serialized arguments from reading back into the same properties.
            /// </summary>
            [Key(0)]
            public StampShopDetailViewModel.IParameters Parameters { get; set; } = null!;

            [Key(1)]
            public bool IsModal { get; set; }

            /// <summary>
            /// Marked obsolete as an error so that code cannot call it; it exists only for the
            /// serializer.
            /// </summary>
            [Obsolete("シリアライザー専用です。", true)]
            public Args() { }

            public Args(StampSetCommodityId commodityId, bool isModal = false) : this(new StampShopDetailViewModel.ByCommodityId(commodityId), isModal) { }

            public Args(StampSetCommoditySKUId skuId, StampSetCommodityId commodityId, bool isModal = false) :
                this(new StampShopDetailViewModel.BySKUId(skuId, commodityId), isModal) { }

            /// <inheritdoc cref="StampShopDetailViewModel.IParameters"/>
            public Args(StampShopDetailViewModel.IParameters parameters, bool isModal) =>
                (Parameters, IsModal) = (parameters, isModal);

            #region IOutsider

            [IgnoreMember]
            OutsiderType IOutsider.OutsiderType => OutsiderType.StampShopDetail;

            public override OutsiderTransitionPermission CanTransitToOutsider(OutsiderTransitionArgs args) =>
                OutsiderTransitionPermission.Ignore;

            #endregion
        }

        protected override bool RequireApplicationStarted => true;

        protected override int LayoutResource => 2131492955;

        /// <summary>
        /// When Arguments is null the comparison is false, so the back toolbar is used.
        /// </summary>
        protected override ToolbarType ToolbarType =>
            Arguments?.IsModal == true ? ToolbarType.Close : ToolbarType.Back;

        public override IThemeProvider GarvivikTheme => PlatformGarvivikApplication.Current.ThemeProvider.ForceSystem;

        public FragmentNavigationService NavigationService { get; }

        public StampShopDetailActivity()
        {
            NavigationService = new FragmentNavigationService(2131296662, this.SupportFragmentManager);
        }

        protected override EmptyViewModel CreateViewModel(IViewStateLifecycle lifecycle) => EmptyViewModel.Instance;

        protected override void InitializeViewModel(EmptyViewModel viewModel, Args args) { }

        protected override void OnViewCreated()
        {
            // Creates the fragment only when none is current, so an existing one is kept instead
            // of being replaced by a new one.
            if (NavigationService.Current == null)
            {
                if (Arguments == null)
                    throw new InvalidOperationException("引数が指定されていません。");

                // Only the parameters are passed on to the fragment; IsModal stays with the
                // activity and only affects its toolbar.
                NavigationService.SetFragment(new StampShopDetailFragment.Args { Parameters = Arguments.Parameters }.CreateFragment());
            }
        }

        protected override void SetupView(EmptyViewModel viewModel) { }
    }
}
