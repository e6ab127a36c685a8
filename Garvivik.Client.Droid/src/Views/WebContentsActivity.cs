/*
 * Shows the in-app web content described by a WebContentsViewModel.IWebContents passed through
 * Args. The view model is initialized from Args, and OnViewCreated finds the WebView, ad frame and
 * toolbar. SetupView then applies the content's title, close option, start URL and ad visibility.
 * InAppWebViewClient passes "garvivik-inner" links to WebContentsActionHandler, and for content
 * that cannot be closed manually it closes the screen on load, HTTP or SSL errors. The class's own
 * close paths call CloseWebView, which finishes with a Dissmiss result.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.Net.Http;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.WebKit;
using MessagePack;

using JetBrains.Annotations;

using Garvivik.Client.Droid.Advertisement;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics;

using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace Garvivik.Client.Droid.Views
{
	[Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait)]
	public class WebContentsActivity : ViewModelActivityBase<WebContentsActivity.Args, WebContentsViewModel>, IAdvertisementActivity
	{
		/// <summary>
		/// Created once per activity; it receives the actions parsed from inner-scheme URLs.
		/// </summary>
		private readonly WebContentsActionHandler _handler;

		/// <summary>
		/// Assigned in OnViewCreated; later methods dereference it with ! and rely on that having
		/// run.
		/// </summary>
		private WebView? _webView;
		private AdvertisementFrameLayout? _adFrame;

		protected override bool RequireApplicationStarted => true;

		protected override ToolbarType ToolbarType => ToolbarType.Undefined;

		protected override bool RequireReloadOnResumed => false;

		protected override int LayoutResource => 2131493089;

		public override IThemeProvider? GarvivikTheme
			=> PlatformGarvivikApplication.Current.ThemeProvider.ForceSystem;

		public WebContentsActivity()
		{
			_handler = new WebContentsActionHandler(this);
		}

		protected override WebContentsViewModel CreateViewModel(IViewStateLifecycle lifecycle)
			=> new WebContentsViewModel(lifecycle);

		protected override void InitializeViewModel(WebContentsViewModel viewModel, Args args)
		{
			viewModel.InitializeAsync(args.WebContents).Forget();
		}

		protected override void OnViewCreated()
		{
			_webView = FindViewById<WebView>(2131297221);
			// The client is attached before SetupView loads the URL, so link interception and
			// error handling cover the very first request.
			_webView.SetWebViewClient(new InAppWebViewClient(this));

			_adFrame = FindViewById<AdvertisementFrameLayout>(2131297219);
			ViewLifecycleOwner.Register(_adFrame);

			var toolbar = FindViewById<Toolbar>(2131296776);
			SetSupportActionBar(toolbar);

			SupportActionBar!.SetHomeAsUpIndicator(2131231037);
		}

		protected override void SetupView(WebContentsViewModel viewModel)
		{
			// The Up arrow is shown only when the content allows manual closing, matching the
			// check in OnSupportNavigateUp.
			SupportActionBar!.SetDisplayHomeAsUpEnabled(viewModel.Content.CanCloseManually);

			var windowTitle = viewModel.Content.GetModalTitle();
			Title = windowTitle;

			_webView!.Settings.JavaScriptEnabled = true;

			var startUrl = viewModel.Content.GetRequestUrl();
			// A null or empty URL is logged and the screen closes at once with Dissmiss instead of
			// showing a blank page.
			if (string.IsNullOrEmpty(startUrl))
			{
				Logger.Warn($"{viewModel.Content.GetType().Name} 型のリクエスト URL を取得出来ませんでした。");

				CloseWebView();
				return;
			}
			// The dictionary is empty, so no extra request headers are sent.
			_webView.LoadUrl(startUrl, new Dictionary<string, string> { });

			// The frame flag and the service setup both follow IsAdHidden; the service is set up
			// only when ads are shown.
			_adFrame!.EnableAdvertisement = !viewModel.Content.IsAdHidden;
			if (!viewModel.Content.IsAdHidden)
			{
				AdvertisementService.Setup(this);
			}
		}

		public override void OnBackPressed()
		{
			// Checks run in order. Home-return content sends the task to the launcher without
			// finishing this activity. Otherwise Back walks web history, and then closes only if
			// allowed. If none of these apply, Back does nothing.
			if (ViewModel.Content.IsBackToHome)
			{
				var intent = new Intent(Intent.ActionMain);
				intent.AddCategory(Intent.CategoryHome);
				intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ResetTaskIfNeeded);
				StartActivity(intent);
				return;
			}

			if (_webView!.CanGoBack())
			{
				_webView.GoBack();
				return;
			}

			if (ViewModel.Content.CanCloseManually)
			{
				CloseWebView();
			}
		}

		public override bool OnSupportNavigateUp()
		{
			if (ViewModel.Content.CanCloseManually)
			{
				CloseWebView();
			}
			// The base navigate-up handling still runs after the optional close.
			return base.OnSupportNavigateUp();
		}

		private void CloseWebView()
		{
			FinishWithResult(new WebContentsActionHandler.Dissmiss());
		}

		#region WebViewClient
		private class InAppWebViewClient : WebViewClientCompat
		{
			private readonly WebContentsActivity _activity;

			public InAppWebViewClient(WebContentsActivity activity)
			{
				_activity = activity;
			}

			public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
			{
				// A null request or URL falls through to the default handling.
				if (request?.Url?.Scheme == "garvivik-inner")
				{
					// The Android Uri is converted to System.Uri through its string form. The
					// handler runs without being awaited, and returning true stops the WebView
					// from loading the link.
					var action = WebContentsAction.FromUri(new System.Uri(request.Url.ToString()));
					_activity._handler.InvokeAsync(action).Forget();

					return true;
				}

				return base.ShouldOverrideUrlLoading(view, request);
			}

			public override void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceErrorCompat error)
			{
				var content = _activity.ViewModel.Content;
				// All three error callbacks follow one rule: manually closable content keeps the
				// default WebView behavior, and other content is logged and closed because it
				// offers no close control of its own.
				if (content.CanCloseManually)
				{
					base.OnReceivedError(view, request, error);
					return;
				}

				Logger.Warn($"{content.GetModalTitle()} というタイトルで {content.GetRequestUrl()} を起点とした処理でページ遷移エラーが発生したので画面を閉じます。");
				_activity.CloseWebView();
				return;
			}

			public override void OnReceivedHttpError(WebView view, IWebResourceRequest request, WebResourceResponse? errorResponse)
			{
				var content = _activity.ViewModel.Content;
				if (content.CanCloseManually)
				{
					base.OnReceivedHttpError(view, request, errorResponse);
					return;
				}

				// When errorResponse is null, the status code appears empty in the log.
				Logger.Warn($"{content.GetModalTitle()} というタイトルで {content.GetRequestUrl()} を起点とした処理でステータスコード {errorResponse?.StatusCode} を受信したので画面を閉じます。");
				_activity.CloseWebView();
				return;
			}

			public override void OnReceivedSslError(WebView view, SslErrorHandler handler, SslError error)
			{
				var content = _activity.ViewModel.Content;
				if (content.CanCloseManually)
				{
					// The base SSL handling by default cancels the load.
					base.OnReceivedSslError(view, handler, error);
					return;
				}

				Logger.Warn($"{content.GetModalTitle()} というタイトルで {content.GetRequestUrl()} を起点とした処理で SSL エラー {error?.PrimaryError} が発生したので画面を閉じます。");
				_activity.CloseWebView();
				return;
			}
		}
		#endregion

		public class Args : ActivityArgs<WebContentsActivity>, IOutsider
		{
			/// <summary>
			/// This is the MessagePack key carrying the content description between activities.
			/// </summary>
			[Key(1)]
			public WebContentsViewModel.IWebContents WebContents { get; set; } = null!;

			/// <summary>
			/// The parameterless constructor leaves WebContents unset until deserialization fills
			/// it.
			/// </summary>
			[UsedImplicitly]
			public Args()
			{
			}

			public Args(WebContentsViewModel.IWebContents webContents)
			{
				WebContents = webContents;
			}

			/// <summary>
			/// The outsider type is computed, so it is excluded from serialization.
			/// </summary>
			[IgnoreMember]
			OutsiderType IOutsider.OutsiderType => OutsiderType.InAppWebContents;
		}

		#region 広告のための能力値
		/// <summary>
		/// Assigned by the advertisement code; it is null until then.
		/// </summary>
		AdvertisementService IAdvertisementActivity.AdvertisementService { get; set; } = null!;

		FrameLayout IAdvertisementActivity.GetAdView() => _adFrame!;

		/// <summary>
		/// Advertisement disposables are bound to the activity's lifetime and are cleaned up with
		/// it.
		/// </summary>
		void IAdvertisementActivity.AddToLifetimeCleanable(IDisposable disposable) => disposable.AddTo(LifetimeCleanable);
		#endregion 広告のための能力値
	}
}
