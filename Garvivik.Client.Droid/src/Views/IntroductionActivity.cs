/*
 * Shows the first-run introduction screen with two ways in: creating a new user on the spot, or
 * signing in through LoginActivity and handling its result. On success both paths disable the
 * sticky notification bar service, start the normal run through the platform application, and
 * finish this activity so it does not stay in the back stack. The screen forces the system theme
 * and a light status bar and does not require the application to be started. An analytics event is
 * sent once, on the first create.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Garvivik.Client.Droid.Notifications;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Infrastructures.Tracking;
using Com.Airbnb.Lottie;

namespace Garvivik.Client.Droid.Views
{
    [Activity(LaunchMode = LaunchMode.SingleTop, ScreenOrientation = ScreenOrientation.Portrait)]
    public class IntroductionActivity : ViewModelActivityBase<IntroductionActivity.Args, EmptyViewModel>
    {
        protected override bool RequireApplicationStarted => false;

        protected override int LayoutResource => Resource.Layout.v_intro;

        protected override ToolbarType ToolbarType => ToolbarType.Undefined;

        public override IThemeProvider GarvivikTheme => PlatformGarvivikApplication.Current.ThemeProvider.ForceSystem;

        public override IStatusBarSettings StatusBarSettings => KnownStatusBarSettings.Light;

        public IntroductionActivity()
        {
            // Only the first OnCreate is tracked, so later create calls do not send the event
            // again.
            OnCreateAsObservable
                .Where(x => x.IsFirstCall)
                .SubscribeWeakWithLogging(_ => GarvivikApplication.Current.AnalyticsTracker.TrackEvent(new Introduction()))
                .AddTo(LifetimeCleanable);

            this.RegisterOnViewResult<LoginViewResult>(async result =>
            {
                // A cancelled login leaves the introduction on screen so the user can choose
                // again.
                if (result.IsCanceled)
                {
                    return;
                }

                StickyNotificationBar.SetServiceEnabled(false);
                // The last argument is true here and false on the new-user path; that is the only
                // difference between the two calls.
                await PlatformGarvivikApplication.Current.ShowNormalRun(this, startStickyNotificationBar: false, 0, true);
                Finish();
            });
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
            var playgroundAnimationView = FindViewById<LottieAnimationView>(Resource.Id.playground_animation)!;
            playgroundAnimationView.ImageAssetsFolder = "Introduction";

            var beginNewButton = FindViewById<Button>(Resource.Id.begin_new_button)!;
            beginNewButton.ClickAsViewAction(this, async () =>
            {
                // The using declaration disposes the progress dialog when the handler leaves,
                // including when an exception escapes.
                using var _ = await ProgressIndicatorDialog.Create(ProgressIndicatorDialog.ProgressKind.FirstRun).ShowAsync(this);

                beginNewButton.Enabled = false; // 2度押し対策
                try
                {
                    // User creation runs on a thread pool thread, so the code returns to the main
                    // thread before showing the result's message or touching views.
                    var result = await Task.Run(() => GarvivikApplication.Current.CreateUserCreation().CreateNewUserAsync());
                    await UIDispatcher.OnMainThread();

                    result.DisplayMessageIfNeeded(this);
                    if (result.IsSucceeded)
                    {
                        StickyNotificationBar.SetServiceEnabled(false);
                        await PlatformGarvivikApplication.Current.ShowNormalRun(this, startStickyNotificationBar: false, 0, false);
                        Finish();
                    }
                }
                finally
                {
                    // The finally block also switches back to the main thread, so the button is
                    // re-enabled on the UI thread whether creation succeeded, failed or threw.
                    await UIDispatcher.OnMainThread();
                    beginNewButton.Enabled = true;
                }
            }, ExecutingViewState.KeepCurrent);

            var loginButton = FindViewById<Button>(Resource.Id.login_button)!;
            loginButton.ClickAsViewAction(this, () =>
            {
                // The login result comes back through the handler registered in the constructor.
                StartActivityForResult<LoginActivity>(new LoginActivity.Args());
            }, ExecutingViewState.KeepCurrent);

            var tcTextView = FindViewById<TextView>(Resource.Id.tc_text_view)!;

            // Links the terms of service wording in the text view to the fixed terms URL; the next
            // call does the same for the privacy policy.
            Android.Text.Util.Linkify.AddLinks(tcTextView, Java.Util.Regex.Pattern.Compile(GetString(Resource.String.google_terms_of_service_text)), null, null, new Helpers.TransformToStaticUrlFilter(GarvivikResources.TermsUrl));
            Android.Text.Util.Linkify.AddLinks(tcTextView, Java.Util.Regex.Pattern.Compile(GetString(Resource.String.google_privacy_policy_text)), null, null, new Helpers.TransformToStaticUrlFilter(GarvivikResources.PrivacyPolicyUrl));
        }

        protected override void SetupView(EmptyViewModel viewModel)
        {
        }

        public class Args : ActivityArgs<IntroductionActivity>
        {
        }
    }
}
