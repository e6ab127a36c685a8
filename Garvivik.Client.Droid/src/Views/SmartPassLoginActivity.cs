/*
 * Runs the SmartPass login screen, whose only state is a shared empty view model. A button click
 * builds the login web contents and opens them in WebContentsActivity, or shows an error dialog
 * when none can be built. The web page reports back through registered view results. Enabling
 * SmartPass closes this screen with a reload flag, an authentication error shows the error dialog,
 * and a non-member result offers an appeal dialog. Confirming that dialog opens the appeal page in
 * another WebContentsActivity.
 */
using System;
using System.Reactive;
using MessagePack;
using Android.Content.PM;
using Android.Views;
using Java.Util.Concurrent;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Droid.ViewModels;

namespace Garvivik.Client.Droid.Views
{
    [Android.App.Activity(
        Label = "@string/view_miscellaneous_account_smartpass_login",
        WindowSoftInputMode = SoftInput.AdjustResize,
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class SmartPassLoginActivity : ViewModelActivityBase<SmartPassLoginActivity.Args, EmptyViewModel>
    {
        /// <summary>
        /// Carries no data, so the screen opens without parameters.
        /// </summary>
        public class Args : ActivityArgs<SmartPassLoginActivity>
        {
            
        }

        /// <summary>
        /// Returned to the caller through FinishWithResult and serialized with MessagePack, so the
        /// Key(0) index must stay fixed for the stored layout to read back.
        /// </summary>
        [MessagePackObject]
        public class Result : ViewResult
        {
            [Key(0)]
            public bool IsNeedReload { get; set; }
        }

        protected override int LayoutResource => Resource.Layout.activity_smartpass_login;

        protected override ToolbarType ToolbarType => ToolbarType.Back;

        protected override bool RequireApplicationStarted => true;

        protected override bool RequireReloadOnResumed => false;

        /// <summary>
        /// Hands out the shared EmptyViewModel instance, so no per-screen state is created here and
        /// InitializeViewModel has nothing to set.
        /// </summary>
        protected override EmptyViewModel CreateViewModel(IViewStateLifecycle lifecycle)
        {
            return EmptyViewModel.Instance;
        }

        protected override void InitializeViewModel(EmptyViewModel viewModel, Args args)
        {
            
        }

        protected override void OnViewCreated()
        {
            var smartPassLoginButton = FindViewById<Android.Widget.Button>(Resource.Id.smartpass_login);
            // Each click builds fresh login contents. ExecutingViewState.KeepCurrent is passed to
            // the click helper while the handler runs.
            smartPassLoginButton.ClickAsViewAction(this, async () =>
            {
                var contents = await WebContentsViewModel.SmartPassLoginContents.CreateAsync();
                // A null result means no login page could be prepared, so the user sees the error
                // dialog and stays on this screen.
                if (contents == null)
                {
                    await SmartPassErrorResultDialog.Create(this).ShowOnRunningAsync(this, SetupViewCleanable);
                    return;
                }
                
                // The outcome of the web page comes back as one of the view results registered
                // below, not as a return value here.
                StartActivityForResult<WebContentsActivity>(new WebContentsActivity.Args(contents));
            }, ExecutingViewState.KeepCurrent);

            // This is the only handler that finishes the screen, and IsNeedReload is true whenever
            // it does.
            this.RegisterOnViewResult<WebContentsActionHandler.EnableSmartPassResult>(_ =>
            {
                FinishWithResult(new Result { IsNeedReload = true });
            });

            this.RegisterOnViewResult<WebContentsActionHandler.SmartPassNotMemberResult>(_ =>
            {
                // Not awaited. The user's answer arrives later through the
                // SmartPassAppealDialog.Result handler.
                SmartPassAppealDialog.Create(this).ShowOnRunningAsync(this, SetupViewCleanable).Forget();
            });

            this.RegisterOnViewResult<WebContentsActionHandler.SmartPassAuthErrorResult>(_ =>
            {
                SmartPassErrorResultDialog.Create(this).ShowOnRunningAsync(this, SetupViewCleanable).Forget();
            });

            this.RegisterOnViewResult<SmartPassAppealDialog.Result>(x =>
            {
                // Cancelling leaves the user on the login screen with nothing opened.
                if (x.IsCanceled) return;

                StartActivityForResult<WebContentsActivity>(
                    new WebContentsActivity.Args(new WebContentsViewModel.SmartPassAppealContents()));
            });
        }

        protected override void SetupView(EmptyViewModel viewModel)
        {

        }

        /// <summary>
        /// An OK-only, cancelable error dialog. This screen registers no handler for its result.
        /// </summary>
        public class SmartPassErrorResultDialog : OkOnlyDialog
        {
            public static SmartPassErrorResultDialog Create(
                Android.Content.Context context)
            {
                return OkOnlyDialog.Create<SmartPassErrorResultDialog, Result>(
                        title: context.GetString(Resource.String.view_smartpass_login_error_header),
                        message: context.GetString(Resource.String.view_smartpass_login_error_message),
                        positiveButtonTitle: context.GetString(Resource.String.view_common_ok),
                        cancelable: true);
            }

            public class Result : OkOnlyDialog<Unit>.AnonymousResult
            {

            }
        }

        /// <summary>
        /// An OK/Cancel dialog whose positive button opens the appeal page through the handler
        /// registered in OnViewCreated.
        /// </summary>
        public class SmartPassAppealDialog : OkCancelDialog
        {
            public static SmartPassAppealDialog Create(
                Android.Content.Context context)
            {
                return OkCancelDialog.Create<SmartPassAppealDialog, Result>(
                    title: context.GetString(Resource.String.view_smartpass_login_error_not_member_header),
                    message: context.GetString(Resource.String.view_smartpass_login_error_not_member_message),
                    positiveButtonTitle: context.GetString(Resource.String.view_smartpass_login_error_not_member_appeal),
                    negativeButtonTitle: context.GetString(Resource.String.view_common_cancel));
            }

            public class Result : OkCancelDialog<Unit>.AnonymousResult
            {

            }
        }
    }
}
