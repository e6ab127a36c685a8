/*
 * Shows details about an expired plan in one of two layouts, chosen by `Args.IsBasic`. Each button
 * tap is published as a `SelectedActionKind` through `Selected`, and the host decides what to do
 * with it. The view model is loaded from `PreviousPlanId` without waiting. The view-created
 * handler stores the full layout's text and button fields. `SetupView` then dereferences those
 * fields with `!`, so in the full layout it relies on the handler having run first. In the basic
 * layout those fields stay null, and `SetupView` returns before touching them.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using AndroidX.Annotations;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using MessagePack;
using Nito.AsyncEx;

namespace Garvivik.Client.Droid.Views
{
  public class PlanExpiredDetailFragment : ViewModelFragmentBase<PlanExpiredDetailFragment.Args,
    PlanExpiredDetailViewModel>
  {
    public enum SelectedActionKind
    {
      /// <summary>
      /// 続行
      /// </summary>
      Confirm,

      /// <summary>
      /// 会員登録
      /// </summary>
      Start,

      /// <summary>
      /// お試し体験
      /// </summary>
      Inquiry,

      /// <summary>
      /// 今すぐ継続
      /// </summary>
      Continue,

      /// <summary>
      /// プラン変更
      /// </summary>
      Change,

      /// <summary>
      /// FAQ
      /// </summary>
      Faq,

      /// <summary>
      /// SmartPass認証
      /// </summary>
      SmartPass,
    }

    /// <summary>
    /// Callers get a read-only view of the subject, so only this fragment can emit. Nothing is
    /// replayed, so subscribers see only taps made after they subscribe.
    /// </summary>
    public IObservable<SelectedActionKind> Selected => _selected.AsObservable();
    private readonly Subject<SelectedActionKind> _selected = new Subject<SelectedActionKind>();

    protected override bool RequireReloadOnResumed => false;
    /// <summary>
    /// The layout is chosen from the arguments at inflation time, and that same flag decides which
    /// buttons are wired later.
    /// </summary>
    protected override int LayoutResource => TypedArguments.IsBasic ? Resource.Layout.Fragment_PlanExpiredDetail_Basic : Resource.Layout.Fragment_PlanExpiredDetail;
    protected override bool RequireApplicationStarted => true;

    [StringRes] public int TitleResourceId => Resource.String.lbl_plan_expiry_title;

    /// <summary>
    /// These are assigned only in the full-layout branch of the view-created handler and stay null
    /// for the basic layout.
    /// </summary>
    private TextView? _textViewExpiryContinue;
    private TextView? _textViewExpiryChange;
    private Button? _buttonExpiryContinue;

    public PlanExpiredDetailFragment()
    {
      // The subscription is weak and logs errors, and disposing `LifetimeCleanable` ends it
      // together with the fragment.
      OnViewCreatedAsObservable
        .SubscribeWeakWithLogging(x =>
        {
          if (TypedArguments.IsBasic)
          { 
            // お試し継続
            x.View.FindById<Button>(Resource.Id.button_confirm)
              .ClickAsViewAction(this, () => _selected.OnNext(SelectedActionKind.Confirm));
            // 有料プランを開始する
            x.View.FindById<Button>(Resource.Id.button_start)
              .ClickAsViewAction(this, () => _selected.OnNext(SelectedActionKind.Start));
            // 体験試用の仕組み
            x.View.FindById<Button>(Resource.Id.button_inquiry)
              .ClickAsViewAction(this, () => _selected.OnNext(SelectedActionKind.Inquiry));
          }
          else
          {
            _buttonExpiryContinue = x.View.FindById<Button>(Resource.Id.button_expiry_continue);
            _textViewExpiryContinue = x.View.FindById<TextView>(Resource.Id.textView_Expiry_description_continue);
            _textViewExpiryChange = x.View.FindById<TextView>(Resource.Id.textView_expiry_description_change);
            // FAQ
            x.View.FindById<Button>(Resource.Id.button_faq)
              .ClickAsViewAction(this, () => _selected.OnNext(SelectedActionKind.Faq));

            x.View.FindById<Button>(Resource.Id.button_change)
              .ClickAsViewAction(this, () => _selected.OnNext(SelectedActionKind.Change));

            x.View.FindById<Button>(Resource.Id.button_expiry_continue)
              .ClickAsViewAction(this, () => _selected.OnNext(SelectedActionKind.Continue));
          }

          // The skip button is looked up in both layouts, so each layout must contain it. It is
          // shown only for SmartPass expiration.
          var buttonSkip = x.View.FindById<Button>(Resource.Id.button_skipSmartPass);
          buttonSkip.SetAllCaps(false);
          buttonSkip.Visibility = TypedArguments.IsSmartPassExpiration.ToViewState();
          buttonSkip.ClickAsViewAction(this, () => _selected.OnNext(SelectedActionKind.SmartPass));
        })
        .AddTo(LifetimeCleanable);
    }

    protected override PlanExpiredDetailViewModel CreateViewModel(IViewStateLifecycle lifecycle)
      => new PlanExpiredDetailViewModel(lifecycle);

    protected override void InitializeViewModel(PlanExpiredDetailViewModel viewModel, Args args)
      => viewModel.InitializeAsync(args.PreviousPlanId).Forget();

    protected override void SetupView(PlanExpiredDetailViewModel viewModel, View view)
    {
      if (TypedArguments.IsBasic)
      {
        // The basic layout has no expiry texts or continue button, and returning here avoids
        // dereferencing the null fields.
        return; 
      }
      
      // メッセージ
      if (TypedArguments.IsSmartPassExpiration)
      {
        _textViewExpiryContinue!.Text = GetString(Resource.String.lbl_passConfirmationContinue);
      }
      else
      {
        _textViewExpiryContinue!.Text =
          string.Format(GetString(Resource.String.lbl_plan_expiry_description_continue),
            viewModel.PreviousPlan.DisplayName);
      }
      // Free-grade plans get the sub3 wording and every other grade gets sub2; the chosen string
      // is inserted into the change description format.
      _textViewExpiryChange!.Text = string.Format(GetString(Resource.String.lbl_plan_expiry_description_change),
        GetString(viewModel.PreviousPlan.Grade == Shared.PlanGrade.Free
          ? Resource.String.lbl_plan_expiry_description_change_sub3
          : Resource.String.lbl_plan_expiry_description_change_sub2));

      var displayName = viewModel.ContinuousCommodity?.DisplayName;
      // With no continuous commodity, the generic expiry label is used even for SmartPass. The
      // SmartPass format wraps only a real commodity name.
      if (displayName == null)
      {
        displayName = GetString(Resource.String.lbl_plan_expiry);
      }
      else if (TypedArguments.IsSmartPassExpiration)
      {
        displayName = string.Format(GetString(Resource.String.lbl_passConfirmationContinueButton), displayName);
      }

      // A missing price is replaced by the "not an option" label, so the button always has a
      // second line.
      var displayPrice = viewModel.ContinuousCommodity?.Price ?? GetString(Resource.String.lbl_plan_expiry_not_option);

      var buttonText = new SpannableStringBuilder();
      var priceStyle = new RelativeSizeSpan(0.9f);
      buttonText.Append(displayName);
      buttonText.Append("\n");
      // The price span starts right after the newline. For a name "Gold" plus "\n", start is 5;
      // for a price "500", end is 8, and the span covers indices 5–7.
      var start = buttonText.Length();
      buttonText.Append(displayPrice);
      var end = buttonText.Length();
      // Text inserted later at either edge of the span is not shrunk, because of
      // ExclusiveExclusive; only the price is drawn at 90% size.
      buttonText.SetSpan(priceStyle, start, end, SpanTypes.ExclusiveExclusive);
      _buttonExpiryContinue!.SetText(SpannedString.ValueOf(buttonText), TextView.BufferType.Spannable);
    }

    [MessagePackObject]
    public class Args : FragmentArgs<PlanExpiredDetailFragment>
    {
      /// <summary>
      /// MessagePack keys 0–2 identify the fields when the arguments are serialized, so keep them
      /// stable when changing this class.
      /// </summary>
      [Key(0)] public Shared.PlanId PreviousPlanId { get; set; }
      [Key(1)] public bool IsBasic { get; set; }
      [Key(2)] public bool IsSmartPassExpiration { get; set; }

      public Args(Shared.PlanId previousPlanId, bool isBasic, bool isSmartPassExpiration)
      {
        PreviousPlanId = previousPlanId;
        IsBasic = isBasic;
        IsSmartPassExpiration = isSmartPassExpiration;
      }
    }
  }
}
