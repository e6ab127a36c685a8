/*
 * Drives the screen that runs a data migration chosen by the migrator provider in the launch
 * arguments. It turns the view model's progress and status streams into the progress bar, status
 * text, action button and guide web page. The overridden base hooks hand the provider to the view
 * model, wire the description links and web view, and subscribe to the streams. Each status
 * switches the single action button between a disabled busy look and an enabled action, whose
 * click wiring is kept in one serial disposable. How the screen is left depends on the provider:
 * for FromV1 the task is replaced by the main or first-run window and Back goes to the home
 * screen, otherwise the activity just finishes.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.Annotations;
using AndroidX.AppCompat.App;
using AndroidX.Lifecycle;
using AndroidX.WebKit;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Migration.FromV1;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Shared.Media;
using MessagePack;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Android.Text.Util;
using Java.Util.Regex;
using static Garvivik.Client.Droid.Views.Helpers.EventHandlerHelper;
using Resource = Garvivik.Client.Droid.Resource;

namespace Garvivik.Client.Droid.Views
{
    [Activity(Label = "@string/view_datamigration_fromv1_failure", ScreenOrientation = ScreenOrientation.Portrait)]
    public class DataMigrationActivity : ViewModelActivityBase<DataMigrationActivity.Args, DataMigrationViewModel>
    {
        /// <summary>
        /// Launch arguments. The provider is serialized with MessagePack under key 0 and decides
        /// both which migration runs and how the screen is left.
        /// </summary>
        public class Args : ActivityArgs<DataMigrationActivity>
        {
            [Key(0)]
            public DataMigrationViewModel.IMigratorProvider? MigratorProvider { get; set; }
        }

        public class AlertDialog : OkOnlyDialog
        {
            /// <summary>
            /// Resolves the title, the message and the common OK label through the given resolver;
            /// ShowAlert passes the activity itself as the resolver.
            /// </summary>
            public static OkOnlyDialog Create(IStringResourceResolver resolver, [StringRes] int title, [StringRes] int message)
            {
                return Create<AlertDialog>(resolver.Resolve(title), resolver.Resolve(message), resolver.Resolve(Resource.String.common_ok), true);
            }
        }
        
        protected override bool RequireApplicationStarted => false;
        protected override bool RequireReloadOnResumed => false;

        protected override int LayoutResource => Resource.Layout.activity_datamigration_fromv1;
        protected override ToolbarType ToolbarType => ToolbarType.Undefined;

        public DataMigrationActivity()
        {
            // Handles the result of DataMigrationFailureActivity, which TransitionToFailureWindow
            // starts. A canceled result leaves this screen as it is, with the inquiry button still
            // wired; any other result calls Cleanup on the view model and moves on to the main
            // window.
            RegisterOnViewResult<DataMigrationFailureResult>(result =>
            {
                if (result.IsCanceled) return;
                
                ViewModel.Cleanup();
                TransitionToMainWindow();
            });
        }

        public override void OnBackPressed()
        {
            // Back behaves normally only when the provider is not FromV1, which includes null
            // arguments or a null provider. For FromV1 the activity is not finished; the user is
            // sent to the launcher instead.
            if (Arguments?.MigratorProvider is not DataMigrationViewModel.IMigratorProvider.FromV1 _)
            {
                base.OnBackPressed();
                return;
            }
            
            // We don't allow on migration from V1.
            // Go back to home screen.
            var intent = new Intent(Intent.ActionMain);
            intent.AddCategory(Intent.CategoryHome);
            intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ResetTaskIfNeeded);
            StartActivity(intent);
        }

        protected override DataMigrationViewModel CreateViewModel(IViewStateLifecycle lifecycle)
        {
            return new DataMigrationViewModel(lifecycle);
        }

        protected override void InitializeViewModel(DataMigrationViewModel viewModel, Args args)
        {
            // Null args or a null provider throw ArgumentNullException here. The returned task is
            // not awaited, and the view model reports its state through the streams that SetupView
            // subscribes to.
            viewModel.InitializeAsync(args?.MigratorProvider ?? throw new ArgumentNullException(nameof(args.MigratorProvider)))
                     .Forget();
        }

        protected override void OnViewCreated()
        {
            var termsView = FindViewById<TextView>(Resource.Id.view_datamigration_fromv1_description)!;
            // Each Linkify call compiles a string resource into a pattern and turns the matching
            // text in the description into a link. The filter replaces the matched text with a
            // fixed terms or privacy-policy URL, so the link target never depends on the visible
            // wording.
            Linkify.AddLinks(termsView, Pattern.Compile(GetString(Resource.String.view_agree_on_terms_key_content_terms)), null, null,
                             new TransformToStaticUrlFilter(GarvivikResources.TermsUrl));
            Linkify.AddLinks(termsView, Pattern.Compile(GetString(Resource.String.view_agree_on_terms_key_privacy_policy)), null, null,
                             new TransformToStaticUrlFilter(GarvivikResources.PrivacyPolicyUrl));
            
            var guideWebView = FindViewById<WebView>(Resource.Id.view_datamigration_fromv1_guide)!;
            // Setting a WebViewClient keeps navigation inside this WebView instead of handing
            // links to a browser. JavaScript is enabled for the guide pages that ShowGuidePage
            // loads later.
            guideWebView.SetWebViewClient(new WebViewClientCompat());
            guideWebView.Settings.JavaScriptEnabled = true;
        }

        protected override void SetupView(DataMigrationViewModel viewModel)
        {
            if (viewModel.IsDetectMultipleMigration)
            {
                Finish();
            }

            // Holds the button's click subscription. Assigning a new disposable disposes the
            // previous one, and the holder itself is disposed with SetupViewCleanable.
            var buttonAction = new SerialDisposable().AddTo(SetupViewCleanable);
            viewModel.Progress.SubscribeWeakWithLogging(x =>
            {
                var progressBar = FindViewById<ProgressBar>(Resource.Id.view_datamigration_fromv1_progress)!;
                progressBar.Max = 100;
                // Progress values are scaled to the 0..100 bar and truncated by the int cast; for
                // example, 0.456 becomes 45.
                progressBar.SetProgress((int)(x.Value * 100), true);
            }).AddTo(SetupViewCleanable);
            viewModel.Status.SubscribeWeakWithLogging(state =>
            {
                // Each status either shows the disabled busy look through UpdateInProgress or
                // enables the button with an action through UpdateWithAction. Initial and Started
                // pass 0 as the notice, which hides the caution text.
                switch (state)
                {
                    case MigrationStatus.Initial _:
                        UpdateInProgress(Resource.String.view_datamigration_fromv1_initial, 0, KnownColors.DarkGray);
                        break;
                    case MigrationStatus.Started started:
                        ShowGuidePage(started.GuidePageUrl);
                        UpdateInProgress(Resource.String.view_datamigration_fromv1_title_started, 0, KnownColors.LightBlack);
                        break;
                    case MigrationStatus.Running _:
                        UpdateInProgress(Resource.String.view_datamigration_fromv1_in_progress, Resource.String.view_datamigration_fromv1_caution, KnownColors.LightBlack);
                        break;
                    case MigrationStatus.Finishing _:
                        UpdateInProgress(Resource.String.view_datamigration_fromv1_title_finishing, Resource.String.view_datamigration_fromv1_please_wait_finishing, KnownColors.LightBlack);
                        break;
                    case MigrationStatus.Completed completed:
                        // Only a logged-in completion is recorded in onboarding and leads to the
                        // main window; otherwise the button leads to the introduction window.
                        if (completed.LoggedIn)
                        {
                            GarvivikApplication.Current.CreateOnboarding().MigrationCompleted();
                        }
                        Action onTransition = completed.LoggedIn ? TransitionToMainWindow : TransitionToIntroductionWindow;
                        // The returned disposable is kept in the serial holder, so any earlier
                        // action is unwired and only the completed action stays wired.
                        buttonAction.Disposable = UpdateWithAction(Resource.String.view_datamigration_fromv1_completed, KnownColors.Blue, onTransition);
                        break;
                    case MigrationStatus.Error error:
                        // Each retry case enables the button to rerun the migration and shows an
                        // alert describing what to fix first. Only the button label and the alert
                        // texts differ between cases.
                        switch (error.UserAction)
                        {
                            case MigrationUserAction.RetryAfterNetworkSetup:
                                buttonAction.Disposable = UpdateWithAction(Resource.String.view_datamigration_fromv1_retry, KnownColors.Black, ViewModel.RunMigration);
                                ShowAlert(Resource.String.view_datamigration_fromv1_alert_network_title, Resource.String.view_datamigration_fromv1_alert_network_message);
                                break;
                            case MigrationUserAction.RetryAfterStorageSetup:
                                buttonAction.Disposable = UpdateWithAction(Resource.String.view_datamigration_fromv1_retry_ealy, KnownColors.Black, ViewModel.RunMigration);
                                ShowAlert(Resource.String.view_datamigration_fromv1_alert_storage_title, Resource.String.view_datamigration_fromv1_alert_storage_message);
                                break;
                            case MigrationUserAction.RetryAfterSynchronization:
                                buttonAction.Disposable = UpdateWithAction(Resource.String.view_datamigration_fromv1_wait_server, KnownColors.Black, ViewModel.RunMigration);
                                ShowAlert(Resource.String.view_datamigration_fromv1_alert_synchronization_title, Resource.String.view_datamigration_fromv1_alert_synchronization_message);
                                break;
                            case MigrationUserAction.RetryAfterServerRecovery:
                                buttonAction.Disposable = UpdateWithAction(Resource.String.view_datamigration_fromv1_wait_recovery, KnownColors.Black, ViewModel.RunMigration);
                                ShowAlert(Resource.String.view_datamigration_fromv1_alert_recovery_title, Resource.String.view_datamigration_fromv1_alert_recovery_message);
                                break;
                            // Inquiry and any unlisted action open the failure window at once. The
                            // button can still reopen it, for example after that window returns
                            // canceled.
                            case MigrationUserAction.Inquiry:
                            default:
                                buttonAction.Disposable = UpdateWithAction(Resource.String.view_datamigration_fromv1_inquiry, KnownColors.Black, () => TransitionToFailureWindow(error));
                                TransitionToFailureWindow(error);
                                break;
                        }
                        break;
                }
            }).AddTo(SetupViewCleanable);
        }

        private void ShowGuidePage(string url)
        {
            var guideWebView = FindViewById<WebView>(Resource.Id.view_datamigration_fromv1_guide);
            // Loads only when the URL differs from the one shown, so a repeated Started status
            // does not reload the guide.
            if (guideWebView!.Url != url)
            {
                guideWebView.LoadUrl(url);
            }
        }

        private void ShowAlert([StringRes]int title, [StringRes] int message)
        {
            // Waits for the first true value of IsRunning and then shows the dialog once. If the
            // sequence ends with no true value, FirstOrDefault yields false, which Where drops, so
            // no dialog appears. The subscription lives until LifetimeCleanable is disposed.
            IsRunning.FirstOrDefaultAsync(x => x)
                     .Where(x => x)
                     .SubscribeWeakWithLogging(_ =>
                     {
                         AlertDialog.Create(this, title, message).ShowAsync(this).Forget();
                     }).AddTo(LifetimeCleanable);
        }

        private void TransitionToMainWindow()
        {
            // For providers other than FromV1 the activity just finishes and returns to whatever
            // started it. For FromV1 the normal run replaces the whole task, because NewTask with
            // ClearTask removes this screen from the back stack.
            if (Arguments?.MigratorProvider is not DataMigrationViewModel.IMigratorProvider.FromV1 _)
            {
                Finish();
                return;
            }
            
            PlatformGarvivikApplication.Current.ShowNormalRun(this, true, ActivityFlags.NewTask | ActivityFlags.ClearTask, true).Forget();
        }

        private void TransitionToIntroductionWindow()
        {
            // Same split as TransitionToMainWindow, but a FromV1 migration leads to the first-run
            // window.
            if (Arguments?.MigratorProvider is not DataMigrationViewModel.IMigratorProvider.FromV1 _)
            {
                Finish();
                return;
            }
            
            PlatformGarvivikApplication.Current.ShowFirstRun(this, ActivityFlags.NewTask | ActivityFlags.ClearTask);
        }

        private void TransitionToFailureWindow(MigrationStatus.Error error)
        {
            // The error travels in the launch arguments; the callback registered in the
            // constructor handles the result.
            StartActivityForResult<DataMigrationFailureActivity>(new DataMigrationFailureActivity.Args{ Error = error });
        }

        /// <summary>
        /// Shows the busy look: the button is disabled, emptied and colored, and the progress
        /// indicator is visible. A notice of 0 hides the caution text; any other resource id is set
        /// and shown.
        /// </summary>
        private void UpdateInProgress([StringRes] int label, [StringRes] int notice, Color color)
        {
            var buttonView = FindViewById<Button>(Resource.Id.view_datamigration_fromv1_action)!;
            var progressIndicatorView = FindViewById<View>(Resource.Id.view_datamigration_fromv1_action_progress)!;
            var labelView = FindViewById<TextView>(Resource.Id.view_datamigration_fromv1_status)!;
            var noticeView = FindViewById<TextView>(Resource.Id.view_datamigration_fromv1_caution)!;
            
            buttonView.Enabled = false;
            buttonView.Text = null;
            buttonView.SetBackgroundColor(color.ToAndroidColor());
            progressIndicatorView.Visibility = ViewStates.Visible;
            labelView.SetText(label);
            if (notice == 0)
            {
                noticeView.Visibility = ViewStates.Gone;
            }
            else
            {
                noticeView.SetText(notice);
                noticeView.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Shows the actionable look and wires the click to the action. The returned disposable
        /// unwires the click, so callers store it in the serial holder to keep only one handler at
        /// a time.
        /// </summary>
        private IDisposable UpdateWithAction([StringRes]int label, Color color, Action action)
        {
            var buttonView = FindViewById<Button>(Resource.Id.view_datamigration_fromv1_action)!;
            var progressIndicatorView = FindViewById<View>(Resource.Id.view_datamigration_fromv1_action_progress)!;
            
            buttonView.SetText(label);
            buttonView.SetBackgroundColor(color.ToAndroidColor());
            progressIndicatorView.Visibility = ViewStates.Gone;
            buttonView.Enabled = true;
            return Helpers.EventHandlerHelper.ClickAsViewAction(buttonView, this, action, ExecutingViewState.KeepCurrent);
        }
    }
}
