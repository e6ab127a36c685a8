/*
 * Runs the login screen. It enables the login button only while both the username and password
 * fields have text, sends them to the view model's LoginAsync behind a progress dialog, and
 * finishes with an Ok LoginViewResult when the attempt succeeds. The constructor sets a canceled
 * result up front so that leaving the screen any other way reports cancellation. The username
 * comes in through Args and is written back into the view model before instance state is saved, so
 * SetupView can restore it.
 */
using System;
using AndroidX.AppCompat.App;
using Google.Android.Material.Button;
using Google.Android.Material.TextField;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics;
using MessagePack;

namespace Garvivik.Client.Droid.Views
{
    [Android.App.Activity(Label = "@string/view_miscellaneous_introduction_login", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, WindowSoftInputMode = Android.Views.SoftInput.AdjustResize)]
    public class LoginActivity : ViewModelActivityBase<LoginActivity.Args, LoginViewModel>
    {
        protected override bool RequireApplicationStarted => false;

        protected override int LayoutResource => Resource.Layout.login;

        protected override ToolbarType ToolbarType => ToolbarType.Back;

        public LoginActivity()
        {
            // Any message returned by the password reset screen is shown as an info notification;
            // an empty or null message shows nothing.
            RegisterOnViewResult<PasswordResetActivity.Result>(x =>
            {
                if (string.IsNullOrEmpty(x.Message))
                    return;
                GarvivikApplication.Current.GarvivikNotification.PushInfo(x.Message);
            });
            // This default result stays in place when the user backs out without logging in. Only
            // a successful login replaces it, through FinishWithResult.
            var __result = new LoginViewResult() {Result = Android.App.Result.Canceled, IsCanceled = true};
            SetResult(__result.Result, __result.ToIntent());
        }

        protected override LoginViewModel CreateViewModel( Garvivik.Client.Droid.Infrastructures.IViewStateLifecycle lifecycle) => new LoginViewModel(lifecycle);

        protected override void InitializeViewModel(LoginViewModel viewModel, Args args)
            => viewModel.InitializeAsync(args?.ScreenNameOrEmailAddress).Forget();

        protected override void OnViewCreated()
        {
            var usernameInput = FindViewById<TextInputEditText>(Resource.Id.usernameInput);
            var passwordInput = FindViewById<TextInputEditText>(Resource.Id.passwordInput);
            var loginButton = FindViewById<MaterialButton>(Resource.Id.loginButton);
            // The Done key submits only while the button is enabled, so the keyboard cannot get
            // past the empty-field check in OnTextChanged.
            passwordInput.EditorAction += (sender, e) =>
            {
                if (loginButton.Enabled && e.ActionId == Android.Views.InputMethods.ImeAction.Done)
                    loginButton.PerformClick();
            };
            // Both handlers pass the current text of both fields, so either edit recomputes the
            // button state from the full pair.
            passwordInput.TextChanged += (sender, e) => OnTextChanged(usernameInput.Text, passwordInput.Text);
            usernameInput.TextChanged += (sender, e) => OnTextChanged(usernameInput.Text, passwordInput.Text);
            loginButton.ClickAsViewAction(this, async () =>
            {
                using (var progress = await ProgressIndicatorDialog.Create(ProgressIndicatorDialog.ProgressKind.Login).ShowAsync(this))
                {
                    // Disabling the button blocks a second login while this one runs. The finally
                    // block turns it back on, whether the attempt succeeded or failed.
                    loginButton.Enabled = false;
                    try
                    {
                        var result = await ViewModel.LoginAsync(usernameInput.Text ?? "", passwordInput.Text ?? "");
                        // Returns to the main thread after the awaited call, before any UI is
                        // touched.
                        await UIDispatcher.OnMainThread();
                        result.DisplayMessageIfNeeded(this);
                        // A failure thrown here skips FinishWithResult and goes to the catch. The
                        // error is logged and the screen stays open for another try.
                        result.ThrowIfNotSucceeded();
                        FinishWithResult(new LoginViewResult() {Result = Android.App.Result.Ok});
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                    }
                    finally
                    {
                        await UIDispatcher.OnMainThread();
                        loginButton.Enabled = true;
                    }
                }
            }, ExecutingViewState.KeepCurrent);
            FindViewById<MaterialButton>(Resource.Id.passwordResetButton).ClickAsViewAction(this, () =>
            {
                StartActivityForResult<PasswordResetActivity>(new PasswordResetActivity.Args());
            }, ExecutingViewState.KeepCurrent);
        }

        void OnTextChanged(string username, string password)
        {
            var loginButton = FindViewById<MaterialButton>(Resource.Id.loginButton);
            loginButton.Enabled = !string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password);
        }

        protected override void SetupView(LoginViewModel viewModel)
        {
            var usernameInput = FindViewById<TextInputEditText>(Resource.Id.usernameInput);
            usernameInput.Text = viewModel.ScreenNameOrEmailAddress;
        }

        protected override void PrepareSaveInstanceState()
        {
            // The view may not be inflated yet. In that case the method returns early and also
            // skips the base call.
            var usernameInput = FindViewByIdOrNull<TextInputEditText>(Resource.Id.usernameInput);
            if (usernameInput == null)
                return;
            // A null field text is saved as an empty string.
            ViewModel.ScreenNameOrEmailAddress = usernameInput.Text ?? "";
            base.PrepareSaveInstanceState();
        }

        public new class Args : ActivityArgs<LoginActivity>
        {
            [Key(0)]
            public string ScreenNameOrEmailAddress { get; set; }
        }
    }
}
