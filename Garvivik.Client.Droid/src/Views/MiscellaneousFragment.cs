/*
 * Runs the miscellaneous main tab: a themed header with account, plan and settings buttons, rows
 * that open information, the stamp and theme shops, how-to-use and the FAQ, an ad-removal row, and
 * a plan appeal banner. The constructor sets up lifetime subscriptions: view creation binds
 * insets, theme colors and clicks; resume pads the bottom row; registered view results handle
 * calendar item creation and the ad-removal purchase. SetupView subscribes to view model streams
 * that toggle the ad row, the new badges and the banner. Ad removal takes two steps: RemoveAd
 * fetches commodity info and shows RemoveAdDialog, and the RemoveAdDialog.Result handler then
 * performs the purchase.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.View;
using AndroidX.Fragment.App;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Infrastructures.Tracking;
using Garvivik.Client.Logics.Domains;
using Garvivik.Client.Logics.Procedures.Miscellaneous;
using Garvivik.Client.Themes;
using Garvivik.Shared;
using MessagePack;

namespace Garvivik.Client.Droid.Views
{
	public class MiscellaneousFragment : MainTabContentFragment<MiscellaneousFragment.Args,
		MiscellaneousViewModel>, ICalendarItemCreationViewCaller
	{
		public class Args :
			FragmentArgs<MiscellaneousFragment>,
			IInitialContentFragmentArgs
		{
			/// <summary>
			/// IgnoreMember keeps MessagePack from serializing this computed property; it always
			/// reports Miscellaneous.
			/// </summary>
			[IgnoreMember]
			public MainTabContentKind ContentKind =>
				MainTabContentKind.Miscellaneous;
		}

		public override GarvivikActivityBase.IStatusBarSettings StatusBarSettings =>
			GarvivikActivityBase.KnownStatusBarSettings.ByMainColor;

		public override bool UseActionBar => false;

		protected override int LayoutResource =>
			Resource.Layout.fragment_main_miscellaneous;

		protected override bool RequireApplicationStarted => true;

		public static MiscellaneousFragment CreateInstance(Args args) =>
			args.CreateFragment();

		protected override MiscellaneousViewModel CreateViewModel(
			IViewStateLifecycle lifecycle) =>
			new(lifecycle);
		
		public MiscellaneousFragment()
		{
			// Only a Saved result whose Message is non-null and non-empty pushes a notification;
			// it first waits until the fragment is running and drops the message if that wait
			// returns false.
			RegisterOnViewResult<CalendarItemCreationResult>(async x =>
			{
				if (x.Value is CalendarItemCreationResult.Saved { Message: { } message and
					    not "" })
				{
					var wait = await WaitForRunning();
					if (!wait) {return;}
					
					GarvivikApplication.Current.GarvivikNotification.PushInfo(message);
				}
			});

			OnViewCreatedAsObservable
				.SubscribeWeakWithLogging(x =>
				{
					// Everything in this handler runs once per created view. The inner
					// subscriptions go to ViewCleanable, while this outer subscription lives with
					// LifetimeCleanable, so each recreated view gets fresh bindings.
					var header = x.View.FindById<View>(Resource.Id.header);
					
					// Pads the header by the top system inset so its content sits below the status
					// bar. This subscription is tied to the view, so it ends when the view is destroyed.
					OnApplyWindowInsets
						.SubscribeWeakWithLogging(insets =>
						{
							header.SetPadding(0, insets.SystemWindowInsetTop,
								0, 0);
						})
						.AddTo(ViewCleanable);

					var account = x.View.FindById<AppCompatButton>(
						Resource.Id.miscAccount);
					var plan = x.View.FindById<AppCompatButton>(
						Resource.Id.miscPlan);
					var settings = x.View.FindById<AppCompatButton>(
						Resource.Id.miscSettings);
					var information = x.View.FindById<View>(
						Resource.Id.miscInformation);
					var stampShop = x.View.FindById<View>(
						Resource.Id.miscStampShop);
					var themeShop = x.View.FindById<View>(
						Resource.Id.miscThemeShop);
					var howToUse = x.View.FindById<View>(
						Resource.Id.miscHowToUse);
					var faq = x.View.FindById<View>(
						Resource.Id.miscFaq);
					var removeAd = x.View.FindById<View>(
						Resource.Id.miscRemoveAd);
					var miscAppealBanner = x.View.FindById<ImageView>(
						Resource.Id.miscAppealBanner);

					// Fires on every theme change. It recolors the header background and the text
					// of the three header buttons, and the chained assignment gives all three
					// buttons one shared ColorStateList tint for their compound drawables.
					CurrentTheme.Current
						.SubscribeWeakWithLogging(theme =>
						{
							header.SetBackgroundColor(
								theme.MainColor.ToAndroidColor());
							
							var controlForegroundColor = 
								theme.ControlColor.Foreground
									.ToAndroidColor();
							
							account.SetTextColor(controlForegroundColor);
							plan.SetTextColor(controlForegroundColor);
							settings.SetTextColor(controlForegroundColor);

							account.CompoundDrawableTintList = plan.CompoundDrawableTintList = settings.CompoundDrawableTintList =
								theme.ControlColor.Foreground.ToColorStateList();
						})
						.AddTo(ViewCleanable);

					// RemoveAd is an async Task method, while the other handlers are void methods.
					account.ClickAsViewAction(this, ShowAccount);
					plan.ClickAsViewAction(this, ShowPlan);
					settings.ClickAsViewAction(this, ShowSettings);
					information.ClickAsViewAction(this, ShowInformation);
					stampShop.ClickAsViewAction(this, ShowStampShop);
					themeShop.ClickAsViewAction(this, ShowThemeShop);
					howToUse.ClickAsViewAction(this, ShowHowToUse);
					faq.ClickAsViewAction(this, ShowFaq);
					removeAd.ClickAsViewAction(this, RemoveAd);
					miscAppealBanner.ClickAsViewAction(this, ShowAppealTarget);
				})
				.AddTo(LifetimeCleanable);

			OnResumeAsObservable
				.SubscribeWeakWithLogging(x =>
				{
					// On each resume, the empty row gets a bottom padding equal to the tab top
					// margin, or 0 when MainTabActivity is null.
					var emptyRowView = View.FindById<View>(
						Resource.Id.miscEmptyRow
					);
					
					emptyRowView.SetPadding(0, 0, 0, MainTabActivity?.GetTabTopMargin() ?? 0);
					
				})
				.AddTo(LifetimeCleanable);

			// RemoveAdDialog.Result handler: a cancel does nothing, success returns silently, and
			// any failure shows CommunicationErrorDialog with the operation's error message.
			RegisterOnViewResult<RemoveAdDialog.Result>(async result =>
			{
				if (result.IsCanceled) { return; }
				
				OperationResult operation;
				
				using (await ProgressIndicatorDialog
					       .Create(ProgressIndicatorDialog.ProgressKind
						       .Purchase)
					       .ShowAsync(this))
				{
					operation = await ViewModel.PurchaseAdRemovalAsync(
						new(result.AdRemovalCommodityId,
							result.BillingProductId,
							result.Price));
					
					// Resumes on the main thread before the using block disposes the progress
					// dialog, so the dismissal and any later error dialog run on the UI thread.
					await UIDispatcher.OnMainThread();
				}
				
				if (operation.IsSucceeded) { return; }

				await CommunicationErrorDialog.Create(operation.ErrorMessage)
					.ShowAsync(this);
			});
		}

		/// <summary>
		/// InitializeAsync is started without being awaited, so the view model streams used in
		/// SetupView may get their values after the view is set up.
		/// </summary>
		protected override void InitializeViewModel(
			MiscellaneousViewModel viewModel, Args args) =>
			viewModel.InitializeAsync().Forget();

		protected override void SetupView(MiscellaneousViewModel viewModel,
			View view)
		{
			// Chooses the banner before AppealBannerType is subscribed to below.
			viewModel.SelectAppealBanner();

			viewModel.IsAdHidden.SubscribeWeakWithLogging(x =>
			{
				var adRemovalRowView = view.FindById<View>(
					Resource.Id.miscRemoveAd
				);
				
				// The row is hidden while IsAdHidden is true and shown while it is false.
				adRemovalRowView.Visibility = (!x).ToViewState();
			})
				.AddTo(SetupViewCleanable);

			// Each of the four buttons shows the new badge exactly when its category is in the
			// emitted collection; FAQ never gets one.
			viewModel.Updates.SubscribeWeakWithLogging(xs =>
			{
				var informationButton = view.FindById<AppCompatButton>(
					Resource.Id.miscInformation
				);
				var stampShopButton = view.FindById<AppCompatButton>(
					Resource.Id.miscStampShop
				);
				var themeShopButton = view.FindById<AppCompatButton>(
					Resource.Id.miscThemeShop
				);
				var HowToUseButton = view.FindById<AppCompatButton>(
					Resource.Id.miscHowToUse
				);
				
				SetNewIcon(informationButton,
					xs.Contains(MasterNotificationFeedCategory
						.Information));
				SetNewIcon(HowToUseButton,
					xs.Contains(MasterNotificationFeedCategory
						.HowToUse));
				SetNewIcon(stampShopButton,
					xs.Contains(MasterNotificationFeedCategory
						.StampShop));
				SetNewIcon(themeShopButton,
					xs.Contains(MasterNotificationFeedCategory
						.ThemeShop));
			})
				.AddTo(SetupViewCleanable);
			
			viewModel.ShouldPromoteSettings.SubscribeWeakWithLogging(x =>
			{
				var settingsButton = view.FindById<AppCompatButton>(
					Resource.Id.miscSettings
				);
				SetNewIcon(settingsButton, x);
			})
				.AddTo(SetupViewCleanable);

			// CombineLatest emits only once both streams have a value, then again whenever either
			// one changes. The banner is visible only on the Free grade. Any type not listed falls
			// back to the appeal E image, the same image MiscPlanAppealE uses.
			viewModel.CurrentPlan.CombineLatest(
				viewModel.AppealBannerType,
				(x, y) => (x, y))
				.SubscribeWeakWithLogging(x =>
				{
					var (plan, appealBannerType) = x;
					
					var miscAppealBanner = view.FindById<ImageView>(
						Resource.Id.miscAppealBanner);

					miscAppealBanner.Visibility = (plan.Grade == PlanGrade.Free)
						.ToViewState();

					miscAppealBanner.SetImageResource(appealBannerType switch
					{
						MiscellaneousViewModel.AppealBannerTypeName
							.MiscPlanAppealB =>
							Resource.Drawable.ic_banner_miscplan_appeal_b,
						MiscellaneousViewModel.AppealBannerTypeName
							.MiscPlanAppealC =>
							Resource.Drawable.ic_banner_miscplan_appeal_c,
						MiscellaneousViewModel.AppealBannerTypeName
							.MiscPlanAppealE =>
							Resource.Drawable.ic_banner_miscplan_appeal_e,
						MiscellaneousViewModel.AppealBannerTypeName
							.MiscPlanAppealF =>
							Resource.Drawable.ic_banner_miscplan_appeal_f,
						MiscellaneousViewModel.AppealBannerTypeName
							.MiscStampAppealA =>
							Resource.Drawable.ic_banner_miscstamp_appeal_a,
						_ =>
							Resource.Drawable.ic_banner_miscplan_appeal_e,
					});
				})
				.AddTo(SetupViewCleanable);
		}

		/// <summary>
		/// Index 1 of GetCompoundDrawables is the top drawable. The badge is pushed right by its
		/// own width plus the icon's width minus the margin; for example, badge 24, icon 48 and
		/// margin 8 give a left inset of 64. The top inset is the top padding, the right inset is
		/// the margin, and the bottom inset is 0. Passing false clears the button's whole
		/// foreground.
		/// </summary>
		private void SetNewIcon(AppCompatButton button, bool isVisible)
		{
			if (isVisible)
			{
				var badge = Context.GetDrawableOrTransparent(Resource.Drawable.ic_new);
				var drawable = button.GetCompoundDrawables()[1];
				var inSet = new InsetDrawable(
					badge,
					badge.IntrinsicWidth + drawable.IntrinsicWidth -
					Resources.GetDimensionPixelOffsetOrDefault(
						Resource.Dimension.misc_margin_new_top_padding),
					Resources.GetDimensionPixelOffsetOrDefault(
						Resource.Dimension.misc_padding_new_top),
					Resources.GetDimensionPixelOffsetOrDefault(
						Resource.Dimension.misc_margin_new_top_padding),
					0
				);
				button.Foreground = inSet;
			}
			else
			{
				button.Foreground = null;
			}
		}

		/// <summary>
		/// Reselecting this tab does nothing.
		/// </summary>
		public override void OnMainTabReselected() { }

		/// <summary>
		/// Opens calendar item creation with default values; the result comes back to the
		/// CalendarItemCreationResult handler registered in the constructor.
		/// </summary>
		public override void OnMainAction()
		{
			CalendarItemCreation.Default()
				.ToCreationParameter()
				.ShowAsyncIfAttached(this, Context)
				.Forget();
		}

		/// <summary>
		/// Account and Settings clear CalendarItemFocus before navigating; ShowPlan does not.
		/// </summary>
		private void ShowAccount()
		{
			GarvivikApplication.Current.CalendarItemFocus.Clear();
			this.StartActivityIfAttached<AccountDetailActivity>(new AccountDetailActivity.Args());
		}

		private void ShowPlan()
		{
			this.StartActivityIfAttached<PlanGuidanceActivity>(new PlanGuidanceActivity.Args());
		}

		/// <summary>
		/// Logs HouseAdClicked with the banner type's name before navigating. MiscStampAppealA goes
		/// to the stamp shop, and every other type goes to plan guidance.
		/// </summary>
		private void ShowAppealTarget()
		{
			var type = ViewModel.AppealBannerType.Value;
			
			GarvivikApplication.Current.AnalyticsTracker.TrackEvent(
				new HouseAdClicked(type.ToString())
			);

			if (type.Equals(MiscellaneousViewModel
				    .AppealBannerTypeName.MiscStampAppealA))
			{
				ShowStampShop();
			}
			else
			{ 
				ShowPlan();
			}
		}
		
		private void ShowSettings()
		{
			GarvivikApplication.Current.CalendarItemFocus.Clear();
			this.StartActivityIfAttached<MiscellaneousSettingsActivity>(new MiscellaneousSettingsActivity.Args());
		}

		/// <summary>
		/// Marks Information as visited before the activity is started, whether or not the fragment
		/// is attached.
		/// </summary>
		private void ShowInformation()
		{
			GarvivikApplication
				.Current
				.UpdateNotification
				.MarkVisited(MasterNotificationFeedCategory
					.Information);
			
			this.StartActivityIfAttached<WebContentsActivity>(new WebContentsActivity.Args(
				new WebContentsViewModel.InformationContents()));
		}

		private void ShowStampShop()
		{
			GarvivikApplication
				.Current
				.UpdateNotification
				.MarkVisited(MasterNotificationFeedCategory
					.StampShop);
			
			this.StartActivityIfAttached<StampShopActivity>(new StampShopActivity.Args());
		}

		/// <summary>
		/// Starts the async flow without awaiting it, because the click binding expects a
		/// synchronous action here.
		/// </summary>
		private void ShowThemeShop() => ShowThemeShopAsync().Forget();

		private async Task ShowThemeShopAsync()
		{
			var showed = await ThemeShopActivity.Args
			   .StartFreeThemeCampaignOrThemeShopActivityAsync(this);

			// Unlike the other shop and content rows, ThemeShop is marked visited only when the
			// helper reports that a screen was actually shown.
			if (showed)
			{
				GarvivikApplication.Current.UpdateNotification.MarkVisited(
					MasterNotificationFeedCategory.ThemeShop);
			}
		}

		private void ShowHowToUse()
		{
			GarvivikApplication
				.Current
				.UpdateNotification
				.MarkVisited(MasterNotificationFeedCategory
					.HowToUse);
			
			this.StartActivityIfAttached<WebContentsActivity>(new WebContentsActivity.Args(
				new WebContentsViewModel.HowToUseContents()));
		}
		
		private void ShowFaq()
		{
			this.StartActivityIfAttached<WebContentsActivity>(new WebContentsActivity.Args(
				new WebContentsViewModel.FaqContents()));
		}

		/// <summary>
		/// First step of ad removal. A Communicating progress dialog covers the commodity lookup.
		/// On failure it shows an error and stops; on success the dialog's result is handled by the
		/// registered RemoveAdDialog.Result handler.
		/// </summary>
		private async Task RemoveAd()
		{
			OperationResult<AdRemoval.CommodityInfo> result;
			
			using (await ProgressIndicatorDialog
				       .Create(ProgressIndicatorDialog.ProgressKind
					       .Communicating)
				       .ShowAsync(this))
			{
				result = await ViewModel.GetAdRemovalCommodityInfoAsync();
				
				await UIDispatcher.OnMainThread();
			}

			if (!result.IsSucceeded)
			{
				await CommunicationErrorDialog.Create(result.ErrorMessage)
					.ShowAsync(this);
				return;
			}

			await RemoveAdDialog.Create(result.Value).ShowAsync(this);
		}

		/// <summary>
		/// Stamp placement during creation is not offered from this tab, so this explicit interface
		/// member always throws.
		/// </summary>
		Task<bool> ICalendarItemCreationViewCaller.ShowStampPlacement(
			StampPlacementViewModel.CreationState creationState) =>
			throw new NotSupportedException();

		/// <summary>
		/// OK-only dialog with a null title, the given message, a localized OK label and a true
		/// flag, used for both the lookup and the purchase failures.
		/// </summary>
		public class CommunicationErrorDialog : OkOnlyDialog
		{
			public static CommunicationErrorDialog Create(string message) =>
				Create<CommunicationErrorDialog>(null!, message,
					Application.Context.GetString(Resource.String.global_ok),
					true);
		}
	}
}
