/*
 * Shows the screen that follows a migration error and offers two ways on: logging in, or sending
 * an inquiry that carries the same error. Login is started for a result, and a login that is not
 * canceled closes this screen with an Ok result. The migration screen treats that result as the
 * end of the flow, so it cleans up and moves on. Leaving any other way returns the canceled result
 * that the constructor stores.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Migration.FromV1;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using MessagePack;

using static Garvivik.Client.Droid.Views.Helpers.EventHandlerHelper;
using Resource = Garvivik.Client.Droid.Resource;

namespace Garvivik.Client.Droid.Views
{
    [Activity(Label = "@string/view_datamigration_fromv1_failure", ScreenOrientation = ScreenOrientation.Portrait)]
    public class DataMigrationFailureActivity : ViewModelActivityBase<DataMigrationFailureActivity.Args, EmptyViewModel>
    {
        public class Args : ActivityArgs<DataMigrationFailureActivity>
        {
            /// <summary>
            /// Holds the error handed over by the migration screen; it is passed on to the inquiry
            /// screen, and its address or screen name prefills the login field.
            /// </summary>
            [Key(0)]
            public MigrationStatus.Error? Error { get; set; }
        }
        
        protected override bool RequireApplicationStarted => false;
        
        protected override int LayoutResource => Resource.Layout.activity_datamigration_fromv1_failure;
        protected override ToolbarType ToolbarType => ToolbarType.Close;
        
        /// <summary>
        /// The default canceled result is set at construction, so closing this screen without
        /// logging in reports a cancel.
        /// </summary>
        public DataMigrationFailureActivity()
        {
            // A successful login is the only path that reports Ok back to the migration screen.
            RegisterOnViewResult<LoginViewResult>(result =>
            {
                // A canceled login leaves this screen open, so the user can still log in again or
                // send an inquiry.
                if (result.IsCanceled) return;
                // IsCanceled must be false here, because the migration screen's handler checks
                // that flag, not Result, before it cleans up and leaves.
                FinishWithResult(new DataMigrationFailureResult
                {
                    Result = Result.Ok,
                    IsCanceled = false,
                });
            });
            
            var defaultResult = new DataMigrationFailureResult
            {
                Result = Result.Canceled,
                IsCanceled = true,
            };
            // Stored at construction, so this result is in place even if the screen is closed
            // before the user does anything.
            SetResult(defaultResult.Result, defaultResult.ToIntent());
        }

        protected override EmptyViewModel CreateViewModel(IViewStateLifecycle lifecycle)
        {
            // The screen keeps no state of its own, so it uses the shared empty view model.
            return EmptyViewModel.Instance;
        }

        protected override void InitializeViewModel(EmptyViewModel viewModel, Args args) { }

        protected override void OnViewCreated()
        {
            Helpers.EventHandlerHelper.ClickAsViewAction(FindViewById<Button>(Resource.Id.view_datamigration_fromv1_failure_login)!, this, () =>
            {
                var args = new LoginActivity.Args();
                // The login field is prefilled with the email address when one is known, falling
                // back to the screen name.
                args.ScreenNameOrEmailAddress = Arguments?.Error?.EmailAddress ?? Arguments?.Error?.ScreenName;
                StartActivityForResult<LoginActivity>(args);
            }, ExecutingViewState.KeepCurrent);
            Helpers.EventHandlerHelper.ClickAsViewAction(FindViewById<Button>(Resource.Id.view_datamigration_fromv1_failure_inquiry)!, this,
                              () =>
                              {
                                  // The inquiry opens without expecting a result; this screen
                                  // stays underneath.
                                  var args = new DataMigrationInquiryActivity.Args { Error = Arguments!.Error };
                                  StartActivity(args.ToIntent(this));
                              }, ExecutingViewState.KeepCurrent);
        }

        protected override void SetupView(EmptyViewModel viewModel) { }
    }

    public class DataMigrationFailureResult : ViewResult
    {
        /// <summary>
        /// The migration screen reads this flag; true keeps the user there so a retry is still
        /// possible.
        /// </summary>
        [Key(0)] public bool IsCanceled { get; set; }
    }
}
