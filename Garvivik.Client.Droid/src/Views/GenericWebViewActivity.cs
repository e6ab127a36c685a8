/*
 * Shows web content in a WebView inside an overlay activity, using the forced system theme. The
 * content object passed in Args goes to the view model during initialization. OnViewCreated then
 * finds the WebView and attaches a compat client. SetupView sets the title from the content and
 * loads its request URL, finishing at once if there is none. The back key walks the WebView's
 * history before it closes the overlay. Both SetupView and OnBackPressed rely on OnViewCreated
 * having assigned _webView first.
 */
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.Views;
using Android.Webkit;
using AndroidX.WebKit;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using MessagePack;

namespace Garvivik.Client.Droid.Views
{
    [Activity(
        Label             = "",
        ScreenOrientation = ScreenOrientation.Portrait
    )]
    public class GenericWebViewActivity : OverlayActivityBase<GenericWebViewActivity.Args, WebContentsViewModel>
    {
        /// <summary>
        /// Set in OnViewCreated; the null-forgiving uses below assume that has already happened.
        /// </summary>
        private WebView? _webView;

        /// <inheritdoc />
        protected override bool RequireApplicationStarted { get; } = false;
        /// <inheritdoc />
        protected override ToolbarType ToolbarType { get; } = ToolbarType.Close;
        /// <inheritdoc />
        protected override bool RequireReloadOnResumed { get; } = false;

        /// <inheritdoc />
        protected override int LayoutResource => Resource.Layout.misc_generic_webview;

        /// <inheritdoc />
        public override Infrastructures.IThemeProvider GarvivikTheme
        {
            get => PlatformGarvivikApplication.Current.ThemeProvider.ForceSystem;
        }

        /// <inheritdoc />
        protected override WebContentsViewModel CreateViewModel(IViewStateLifecycle lifecycle)
        {
            return new WebContentsViewModel(lifecycle);
        }
        /// <inheritdoc />
        protected override void InitializeViewModel(WebContentsViewModel viewModel, Args args)
        {
            viewModel.InitializeAsync(args.WebContents).Forget();
        }
        /// <inheritdoc />
        protected override void OnViewCreated()
        {
            _webView = this.FindViewById<WebView>(Resource.Id.generic_webview);
            // With a WebViewClient set, Android keeps link navigation inside this WebView instead
            // of handing the URL to another app.
            _webView.SetWebViewClient(new WebViewClientCompat());
        }
        /// <inheritdoc />
        protected override void SetupView(WebContentsViewModel viewModel)
        {
            /* タイトル */
            {
                // The title comes from the content object, so one activity serves every kind of
                // web content.
                Title = viewModel.Content.GetModalTitle();
            }
            /* WebView コントロール */
            {
                _webView!.Settings.JavaScriptEnabled = true;

                var url = viewModel.Content.GetRequestUrl();
                // A null or empty URL is logged with the content's type name, and the overlay
                // closes without loading anything.
                if (string.IsNullOrEmpty(url))
                {
                    Logger.Warn(viewModel.Content.GetType().Name + " 型のリクエスト URL を取得出来ませんでした。");
                    Finish();
                    return;
                }

                _webView.LoadUrl(url);
            }
        }
        /// <inheritdoc />
        public override void OnBackPressed()
        {
            // Back first steps back through the pages opened inside the WebView; the overlay
            // closes only when there is no history left.
            if (_webView!.CanGoBack())
            {
                _webView!.GoBack();
                return;
            }

            base.OnBackPressed();
        }

        public class Args : OverlayActivityArgs<GenericWebViewActivity>, IOutsider
        {
            /// <inheritdoc />
            [IgnoreMember]
            public override OverlayPriority Priority => OverlayPriority.GenericWebView;

            /// <summary>
            /// The content is serialized under MessagePack key 1 so the args can be rebuilt; the
            /// parameterless constructor exists for that deserialization.
            /// </summary>
            [Key(1)] public WebContentsViewModel.IWebContents WebContents { get; set; }

            [UsedImplicitly]
            public Args() { }
            public Args(WebContentsViewModel.IWebContents webContents)
            {
                WebContents = webContents;
            }

            /// <inheritdoc />
            [IgnoreMember] OutsiderType IOutsider.OutsiderType => OutsiderType.GenericWebView;
            /// <inheritdoc />
            public override OutsiderTransitionPermission CanTransitToOutsider(OutsiderTransitionArgs args)
            {
                // Always returns Ignore, whatever the target outsider is.
                return OutsiderTransitionPermission.Ignore;
            }
        }
    }
}
