/*
 * Decides whether a monthly SmartPass re-authentication is needed and, if so, runs it as an
 * overlay activity with no layout of its own. SetupView shows SmartPassMonthlyAuthDialog. Its
 * positive path opens WebContentsActivity to log in, and its negative path asks for confirmation;
 * each path closes the dialog with an AuthResult. The activity's constructor handler turns that
 * AuthResult into a ResultDialog, and for the disable choice it first awaits
 * DisableSmartPassAsync. Any ResultDialog result finishes the activity, and all handlers are
 * registered in constructors, before SetupView shows the first dialog.
 */
using System;
using System.Reactive;
using System.Text;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Annotations;
using AndroidX.AppCompat.App;
using MessagePack;

using JetBrains.Annotations;

using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Interop.Platform;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Shared;
using Garvivik.Shared.Responses;

namespace Garvivik.Client.Droid.Views
{
	[Activity(Theme = "@style/AppTheme.NoActionBar.NoVisual", Label = "", ScreenOrientation = Android.Content.PM.ScreenOrientation.SensorPortrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
	[UsedImplicitly]
	public class SmartPassMonthlyAuthActivity : OverlayActivityBase<SmartPassMonthlyAuthActivity.Args, EmptyViewModel>
	{
		/// <summary>
		/// Returns true only when the app is in SmartPass mode and the server reports a valid
		/// member. Any exception from the status request yields false instead of propagating.
		/// </summary>
		public static async Task<bool> IsAuthenticationRequired()
		{
			if (!PlatformGarvivikApplication.Current.IsSmartPass())
				return false;

			GetSmartPassCurrentStatusResponse? currentStatus;
			try
			{
				// ConfigureAwait(false) lets the continuation run off the UI thread, which is
				// acceptable because nothing after it touches views.
				currentStatus = await new GarvivikApiClient(GarvivikApplication.Current.UserContext, null).SmartPass.GetCurrentStatusAsync(new()).ConfigureAwait(false);

				//  アプリの認証からスマートパスの利用が不可になっている場合は再認証を不要とする
				if (currentStatus.CurrentStatus != SmartPassCurrentStatus.ValidMember) return false;
			}
			catch
			{
				return false;
			}

			return true;
		}

		protected override bool RequireApplicationStarted => true;

		protected override bool RequireReloadOnResumed => false;

		protected override int LayoutResource => 0;

		protected override ToolbarType ToolbarType => ToolbarType.Undefined;

		public SmartPassMonthlyAuthActivity()
		{
			// Each branch shows a ResultDialog without awaiting it, and that dialog's own result
			// ends the activity through the handler registered below.
			RegisterOnViewResult<SmartPassMonthlyAuthDialog.Result>(async result =>
			{
				switch (result.AuthResult)
				{
					case SmartPassMonthlyAuthDialog.AuthResult.EnableSmartPass:
						ResultDialog.Create(2131755184, 2131755183).ShowOnRunningAsync(this, LifetimeCleanable).Forget();
						break;
					case SmartPassMonthlyAuthDialog.AuthResult.NotMember:
						ResultDialog.Create(Resource.String.label_smart_pass_not_member_title, Resource.String.label_smart_pass_not_member_message).ShowOnRunningAsync(this, LifetimeCleanable).Forget();
						break;
					case SmartPassMonthlyAuthDialog.AuthResult.DisableSmartPass:
						// The disable call is awaited before any dialog is shown, so the message
						// reflects its actual outcome; a failed result shows the same error dialog
						// as AuthResult.Error.
						var logicResult = await new SmartPassAuthenticator().DisableSmartPassAsync();
						if (logicResult.IsSucceeded)
						{
							ResultDialog.Create(2131755182, 2131755181).ShowOnRunningAsync(this, LifetimeCleanable).Forget();
						}
						else
						{
							ShowErrorDialog();
						}
						break;
					case SmartPassMonthlyAuthDialog.AuthResult.Error:
						ShowErrorDialog();
						break;
				}
			});

			// Every ResultDialog closure finishes the overlay, whether it showed success,
			// not-member or error.
			RegisterOnViewResult<ResultDialog.Result>(_ => Finish());
		}

		private void ShowErrorDialog() => ResultDialog.Create(2131755186, 2131755185).ShowOnRunningAsync(this, LifetimeCleanable).Forget();

		protected override EmptyViewModel CreateViewModel(IViewStateLifecycle lifecycle) => EmptyViewModel.Instance;

		protected override void InitializeViewModel(EmptyViewModel viewModel, Args args)
		{
		}

		protected override void OnViewCreated()
		{
		}

		protected override void SetupView(EmptyViewModel viewModel)
		{
			// The auth dialog is scoped to SetupViewCleanable, whereas the result dialogs above
			// use LifetimeCleanable.
			SmartPassMonthlyAuthDialog.Create().ShowOnRunningAsync(this, SetupViewCleanable).Forget();
		}

		public class Args : OverlayActivityArgs<SmartPassMonthlyAuthActivity>
		{
			/// <summary>
			/// Priority is computed, so IgnoreMember keeps it out of MessagePack serialization.
			/// </summary>
			[IgnoreMember]
			public override OverlayPriority Priority => OverlayPriority.SmartPassMonthlyAuth;
		}

		public class SmartPassMonthlyAuthDialog : FeatureAppealDialog
		{
			/// <summary>
			/// No tracking event type is given to the base dialog.
			/// </summary>
			protected override string? TrackingEventType => null;

			public SmartPassMonthlyAuthDialog()
			{
				RegisterOnViewResult<ConfirmationDialog.Result>(confirmResult =>
				{
					// A canceled confirmation returns without dismissing with a result, so nothing
					// reaches the activity's handler.
					if (confirmResult.IsCanceled) return;

					DismissWithResult(AuthResult.DisableSmartPass);
				});

				// These three results come back from the login web content and map one to one onto
				// AuthResult values.
				RegisterOnViewResult<WebContentsActionHandler.EnableSmartPassResult>(_ => DismissWithResult(AuthResult.EnableSmartPass));
				RegisterOnViewResult<WebContentsActionHandler.SmartPassNotMemberResult>(_ => DismissWithResult(AuthResult.NotMember));
				RegisterOnViewResult<WebContentsActionHandler.SmartPassAuthErrorResult>(_ => DismissWithResult(AuthResult.Error));
			}

			protected override void OnDialogResult(bool isCanceled)
			{
				// When isCanceled is true, a confirmation is shown instead of closing. Otherwise
				// the login content is built and opened.
				async Task HandleDialogResultAsync()
				{
					if (isCanceled)
					{
						// Showing dialogs and starting activities must happen on the main thread,
						// so it is awaited before each piece of UI work.
						await UIDispatcher.OnMainThread();

						ConfirmationDialog.Create().ShowAsync(this).Forget();
						return;
					}

					var webViewContent = await WebContentsViewModel.SmartPassLoginContents.CreateAsync();
					// If the login content cannot be created, the dialog closes with Error and no
					// web view is opened.
					if (webViewContent == null)
					{
						DismissWithResult(AuthResult.Error);
					}
					else
					{
						await UIDispatcher.OnMainThread();

						// The web screen's outcome is expected back as one of the
						// WebContentsActionHandler result types registered in the constructor.
						StartActivityForResult(new WebContentsActivity.Args(webViewContent).ToIntent(RequireContext()), 0);
					}
				}

				HandleDialogResultAsync().Forget();
			}

			private void DismissWithResult(AuthResult authResult)
			{
				// Callers may be on background threads, so the result is set and the dialog
				// dismissed on the UI dispatcher. The host's switch reads only AuthResult, not
				// IsCanceled.
				UIDispatcher.DispatchAndForget(() =>
				{
					var result = new Result
					{
						IsCanceled = true,
						Parameter = Unit.Default,
						AuthResult = authResult,
					};
					// SetResult runs before Dismiss so the result is already attached when the
					// dialog closes.
					SetResult(result);
					Dismiss();
				}, true);
			}

			public static SmartPassMonthlyAuthDialog Create()
				=> Create<SmartPassMonthlyAuthDialog, Result>(
					2131230935,
					Application.Context.GetString(Resource.String.label_smart_pass_monthly_auth_title),
					Application.Context.GetString(Resource.String.label_smart_pass_monthly_auth_message),
					Application.Context.GetString(Resource.String.label_smart_pass_monthly_auth_positive),
					Application.Context.GetString(Resource.String.label_smart_pass_monthly_auth_negative));

			[MessagePackObject]
			public class Result : AnonymousResult
			{
				/// <summary>
				/// This is the MessagePack key for AuthResult; it must not collide with keys
				/// declared by AnonymousResult.
				/// </summary>
				[Key(2)]
				public AuthResult AuthResult { get; set; }
			}

			/// <summary>
			/// MessagePack writes enums as their underlying numbers, so reordering these members
			/// changes what serialized results mean.
			/// </summary>
			public enum AuthResult
			{
				EnableSmartPass,
				DisableSmartPass,
				NotMember,
				Error,
			}
		}

		public class ConfirmationDialog : OkCancelDialog
		{
			public static ConfirmationDialog Create()
				=> Create<ConfirmationDialog, Result>(
					Application.Context.GetString(2131755180),
					Application.Context.GetString(2131755178),
					Application.Context.GetString(2131755179),
					null);

			public class Result : AnonymousResult
			{
			}
		}

		public class ResultDialog : OkOnlyDialog
		{
			/// <summary>
			/// Both ids must be string resources; the button text always comes from one fixed
			/// resource.
			/// </summary>
			public static ResultDialog Create([StringRes] int titleResourceId, [StringRes] int messageResourceId)
				=> Create<ResultDialog, Result>(
					Application.Context.GetString(titleResourceId),
					Application.Context.GetString(messageResourceId),
					Application.Context.GetString(2131755297),
					true);

			public class Result : AnonymousResult
			{

			}
		}
	}
}
