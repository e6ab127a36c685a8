/*
 * Shows a crash overlay whose title, message and single button text come from its Args, using the
 * system theme and without needing the application to be started. The button either shuts down and
 * restarts the app with an intent that opens LinkUri, or shuts down outright when no link is
 * given. Back and up navigation both shut the application down.
 */
using System;
using Android.App;
using Android.Content;
using Android.Net;
using Android.Views;
using Android.Widget;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using MessagePack;
using Nito.AsyncEx;

namespace Garvivik.Client.Droid.Views
{
    [Activity]
    [UsedImplicitly]
    public class CrashActivity : OverlayActivityBase<CrashActivity.Args, CrashViewModel>
    {
        protected override bool RequireApplicationStarted => false;
        public override IThemeProvider GarvivikTheme => PlatformGarvivikApplication.Current.ThemeProvider.ForceSystem;

        protected override int LayoutResource => Resource.Layout.view_crash;
        protected override ToolbarType ToolbarType => ToolbarType.Close;

        protected override CrashViewModel CreateViewModel(IViewStateLifecycle lifecycle)
            => new CrashViewModel(lifecycle);

        protected override void InitializeViewModel(CrashViewModel viewModel, Args args)
            => viewModel.InitializeAsync().Forget();

        protected override void OnViewCreated()
        {
            // Missing arguments or fields become empty strings, so the views are never given null.
            Title = Arguments?.Title ?? "";

            FindViewById<TextView>(Resource.Id.Message).Text = Arguments?.Message ?? "";

            var positiveButton = FindViewById<Button>(Resource.Id.PositiveButton);
            positiveButton.Text = Arguments?.PositiveButtonTitle ?? "";
            positiveButton.ClickAsViewAction(this, () =>
            {
                // Only a non-null LinkUri leads to a restart; Arguments is known to be non-null
                // inside this branch.
                if (Arguments?.LinkUri != null)
                {
                    var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(Arguments.LinkUri));
                    // NewTask and ClearTop are set on the view intent that is handed to
                    // ShutdownAndRestart.
                    intent.SetFlags(ActivityFlags.NewTask |
                                    ActivityFlags.ClearTop);
                    PlatformGarvivikApplication.Current.ShutdownAndRestart(intent);
                }
                else
                {
                    GarvivikApplication.Current.Shutdown();
                }
            });
        }

        protected override void SetupView(CrashViewModel viewModel)
        {
        }

        public override bool OnSupportNavigateUp()
        {
            OnBackPressed();
            // OnBackPressed has already begun the shutdown, so returning false skips the default
            // up navigation.
            return false;
        }

        public override void OnBackPressed()
        {
            // The base is not called: leaving this screen always ends the application rather than
            // returning to an earlier one.
            GarvivikApplication.Current.Shutdown();
        }

        /// <summary>
        /// クラッシュ画面起動時の引数。
        /// </summary>
        public class Args : OverlayActivityArgs<CrashActivity>
        {
            /// <summary>
            /// These four MessagePack keys carry the text and link read in OnViewCreated.
            /// </summary>
            [Key(1)]
            public string Title { get; set; }
            
            [Key(2)]
            public string Message { get; set; }
            
            [Key(3)]
            public string PositiveButtonTitle { get; set; }
            
            [Key(4)]
            public string LinkUri { get; set; }
            
            [IgnoreMember]
            public override OverlayPriority Priority => OverlayPriority.Crash;
        }
    }
}
