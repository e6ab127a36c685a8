/*
 * Shows a notice after a paid plan has lapsed and turns each of four button clicks into a tuple of
 * action kind, detail kind and expired-user choice, which it pushes to subscribers of Selected.
 * The constructor hooks up the buttons once the view exists. The view model is started with the
 * previous plan id from Args. SetupView then picks plan images by the previous plan's grade and
 * puts the commodity name and price on the start-plan button. The guidance button reads both the
 * previous and current plans at click time through IntentFrom.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using AndroidX.Annotations;
using MessagePack;
using static Garvivik.Client.Droid.Reactive.ObservableExtensions;
using Android.Text;
using Android.Text.Style;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Shared;
using Garvivik.Client.Droid.Infrastructures;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// プランの有効期限切れお知らせダイアログを表示用Fragment
    /// </summary>
    public class PlanChangingNoticeFragment: ViewModelFragmentBase<PlanChangingNoticeFragment.Args, PlanChangingNoticeViewModel>
    {
        public enum SelectedActionKind
        {
            PlanGuidance, //プランガイダンスでプランを選択
            SelectPlan,   //プランを選択
            MoveDetail    //プランを詳細へ
        }
        public enum ExpiredUserAction
        {
            ContinueCurrentPlan,     //現プラン継続
            ChangeToFreePlan,        //無料プラン変更
        }


        /// <summary>
        /// Only this fragment's click handlers emit into the subject; Selected wraps it with
        /// AsObservable so subscribers can observe but cannot call OnNext themselves.
        /// </summary>
        private readonly Subject<(SelectedActionKind actionKind, PlanChangingDetailFragment.DetailKind detailKind, ExpiredUserAction expiredUserAction)> _selected = new Subject<(SelectedActionKind actionKind, PlanChangingDetailFragment.DetailKind detailKind, ExpiredUserAction expiredUserAction)>();
        public IObservable<(SelectedActionKind actionKind, PlanChangingDetailFragment.DetailKind detailKind, ExpiredUserAction expiredUserAction)> Selected => _selected.AsObservable();

        /// <summary>
        /// The handlers are registered here but run only when the view-created event fires, because
        /// FindById needs the inflated layout; the subscription is disposed with LifetimeCleanable.
        /// </summary>
        public PlanChangingNoticeFragment()
        {
            //更新ボタン、プランを見る、無料プラン変更、ベーシックプランを試す

            OnViewCreatedAsObservable
                .SubscribeWeakWithLogging(x =>
                {
                    //プランガイダンスへ
                    x.View.FindById<Button>(Resource.Id.PlanChangingNotice_guidanceButton)
                        .ClickAsViewAction(this, () => _selected.OnNext((SelectedActionKind.MoveDetail, IntentFrom(), ExpiredUserAction.ContinueCurrentPlan)));
                    //プランを見る
                    x.View.FindById<Button>(Resource.Id.PlanChangingNotice_viewPlanButton)
                        .ClickAsViewAction(this, () => _selected.OnNext((SelectedActionKind.PlanGuidance, PlanChangingDetailFragment.DetailKind.BasicToFree, ExpiredUserAction.ContinueCurrentPlan)));
                    //無料プラン変更
                    x.View.FindById<Button>(Resource.Id.PlanChangingNotice_toFreePlanButton)
                        .ClickAsViewAction(this, () => _selected.OnNext((SelectedActionKind.SelectPlan, PlanChangingDetailFragment.DetailKind.BasicToFree, ExpiredUserAction.ChangeToFreePlan)));
                    // Start-plan differs from the free-plan button only in the third element,
                    // ContinueCurrentPlan instead of ChangeToFreePlan; its label is replaced with
                    // name and price in SetupView.
                    x.View.FindById<Button>(Resource.Id.PlanChangingNotice_startPlanButton)
                        .ClickAsViewAction(this, () => _selected.OnNext((SelectedActionKind.SelectPlan, PlanChangingDetailFragment.DetailKind.BasicToFree, ExpiredUserAction.ContinueCurrentPlan)));

                })
                .AddTo(LifetimeCleanable);
        }

        protected override bool RequireReloadOnResumed => false;

        protected override int LayoutResource => Resource.Layout.planChangingNoticeFragment;

        protected override bool RequireApplicationStarted => true;

        [StringRes]
        public int TitleResourceId => Resource.String.planChangingNotice_title;

        protected override PlanChangingNoticeViewModel CreateViewModel(IViewStateLifecycle lifecycle) =>
        new PlanChangingNoticeViewModel(lifecycle);

        /// <summary>
        /// InitializeAsync is started and not awaited, so this method returns before the previous
        /// plan id has been processed.
        /// </summary>
        protected override void InitializeViewModel(PlanChangingNoticeViewModel viewModel, Args args) => viewModel.InitializeAsync(args.PreviousPlanId).Forget();

        protected override void SetupView(PlanChangingNoticeViewModel viewModel, View view)
        {

            // One provider instance serves all six image views; it keeps no state and reads each
            // view's own size when asked for an outline.
            var provider = new OutLineProvider();
            // Basic uses the highlighted standard image with default premium and max images, while
            // Premium uses the default standard image with highlighted premium and max images; any
            // other grade, Free included, throws NotSupportedException.
            switch (viewModel.PreviousPlan.Grade)
            {
                case PlanGrade.Basic:
                    this.SetImageView(Resource.Id.PlanChanginNotice_standardImageView, Resource.Drawable.PlanChanginNoticeStandard, provider);
                    this.SetImageView(Resource.Id.PlanChanginNotice_premiumImageView, Resource.Drawable.PlanChanginNoticePremiumDefault, provider);
                    this.SetImageView(Resource.Id.PlanChanginNotice_maxImageView, Resource.Drawable.PlanChanginNoticeMaxDefault, provider);
                    break;
                case PlanGrade.Premium:
                    this.SetImageView(Resource.Id.PlanChanginNotice_standardImageView, Resource.Drawable.PlanChanginNoticeStandardDefault, provider);
                    this.SetImageView(Resource.Id.PlanChanginNotice_premiumImageView, Resource.Drawable.PlanChanginNoticePremium, provider);
                    this.SetImageView(Resource.Id.PlanChanginNotice_maxImageView, Resource.Drawable.PlanChanginNoticeMax, provider);
                    break;
                default:
                    throw new NotSupportedException();
            }
            // These two images are the same whatever the previous grade.
            this.SetImageView(Resource.Id.PlanChanginNotice_freeImageView, Resource.Drawable.PlanChanginNoticeFreeDefault, provider);
            this.SetImageView(Resource.Id.PlanChanginNotice_standardPreiumImageView, Resource.Drawable.PlanChanginNoticeStandardPremium, provider);

            void SetPurchaseText()
            {

                // If ContinuousCommodity is null, or its name or price is null, the default string
                // resources fill in.
                var commodity = viewModel.ContinuousCommodity ?.DisplayName ?? GetString(Resource.String.common_defaultCommodityTitle);
                var price = viewModel.ContinuousCommodity ?.Price ?? GetString(Resource.String.common_defaultPrice);

                var commodityNameAndPrice = new SpannableStringBuilder();
                var relativeSizeSpan = new RelativeSizeSpan(0.9f);
                commodityNameAndPrice.Append($"{commodity}");
                commodityNameAndPrice.Append($"\n");
                // The length here marks where the price starts. For example, "Basic" plus the
                // newline gives 6, then "¥500" brings the length to 10, so the span covers 6 to 10
                // and only the price is shrunk to 90%.
                var newLineIndex = commodityNameAndPrice.Length();
                commodityNameAndPrice.Append($"{price}");
                var priceLength = commodityNameAndPrice.Length();
                // ExclusiveExclusive keeps text inserted later at either edge of the price out of
                // the smaller size.
                commodityNameAndPrice.SetSpan(relativeSizeSpan, newLineIndex, priceLength, SpanTypes.ExclusiveExclusive);
                var buttonText = SpannedString.ValueOf(commodityNameAndPrice);


                var startPlanButton = View.FindById<Button>(Resource.Id.PlanChangingNotice_startPlanButton);
                startPlanButton.SetText(buttonText, TextView.BufferType.Spannable);
            }
            SetPurchaseText();
        }

        /// <summary>
        /// Sets the rounded, bordered background and the drawable, then clips to the provider's
        /// outline; without ClipToOutline the image would draw past the rounded corners.
        /// </summary>
        private void SetImageView([IdRes] int viewId, [DrawableRes] int drawableId, ViewOutlineProvider outlineProvider)
        {
            var imageView = View.FindById<ImageView>(viewId);
            imageView.SetBackgroundResource(Resource.Drawable.RoundedCornerWithBorder);
            imageView.SetImageResource(drawableId);
            imageView.OutlineProvider = outlineProvider;
            imageView.ClipToOutline = true;
        }
        private PlanChangingDetailFragment.DetailKind IntentFrom()
        {
            // Maps the (previous, current) grade pair to a detail kind; only three transitions are
            // accepted. For example, Premium to Basic gives PremiumToBasic, while Basic to Basic
            // throws with both plan ids and grades in the message, raised from inside the guidance
            // button's click handler.
            return (ViewModel.PreviousPlan.Grade, ViewModel.CurrentPlan.Grade) switch
            {
                (PlanGrade.Premium, PlanGrade.Free) => PlanChangingDetailFragment.DetailKind.PremiumToFree,
                (PlanGrade.Premium, PlanGrade.Basic) => PlanChangingDetailFragment.DetailKind.PremiumToBasic,
                (PlanGrade.Basic, PlanGrade.Free) => PlanChangingDetailFragment.DetailKind.BasicToFree,
                _ => throw new NotImplementedException($"{ViewModel.PreviousPlan.PlanId}[{ViewModel.PreviousPlan.Grade}] -> {ViewModel.CurrentPlan.PlanId}[{ViewModel.CurrentPlan.Grade}] is invalid."),
            };

        }

        private class OutLineProvider : ViewOutlineProvider
        {
            public override void GetOutline(View view, Outline outline)
            {
                if (view is null)
                {
                    return;
                }
                // The rounded rectangle has a 4-pixel radius and matches the view's current width
                // and height; if outline is null, nothing is set.
                outline?.SetRoundRect(0, 0, view.Width, view.Height, 4f);


            }
        }

        /// <summary>
        /// Args is serialized with MessagePack, and Key(0) stores PreviousPlanId at index 0, so
        /// changing that key breaks reading args that were already serialized.
        /// </summary>
        [MessagePackObject]
        public class Args : FragmentArgs<PlanChangingNoticeFragment>
        {
            /// <summary>
            /// ユーザーの前回課金プラン
            /// </summary>
            [Key(0)]
            public PlanId PreviousPlanId { get; set; }

            public Args(PlanId id)
            {
                PreviousPlanId = id;
            }
        }
    }
}
