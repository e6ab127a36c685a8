/*
 * Blocks the app behind a password prompt overlay until the user re-enters the password. The back
 * key sends the user to the home screen instead of closing the prompt. The login button is enabled
 * only while the field has text, and the keyboard's Go action clicks it. A click checks the
 * password behind a progress indicator and shows any message from the check. On success it
 * synchronizes and then finishes. A separate button asks the view model for a password reset and
 * shows the outcome.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using AndroidX.AppCompat.Widget;
using Google.Android.Material.Button;
using Google.Android.Material.TextField;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics.Procedures.Sync;
using MessagePack;
using Debug = System.Diagnostics.Debug;

namespace Garvivik.Client.Droid.Views
{
    [Activity(
        Label               = "@string/view_miscellaneous_password_prompt",
        LaunchMode          = LaunchMode.SingleTop,
        WindowSoftInputMode = SoftInput.AdjustResize,
        ScreenOrientation   = ScreenOrientation.Portrait
    )]
    [UsedImplicitly]
    public class PasswordPromptActivity : OverlayActivityBase<PasswordPromptActivity.Args, PasswordPromptViewModel>
    {
        /// <inheritdoc />
        protected override bool RequireApplicationStarted => true;

        /// <inheritdoc />
        protected override int LayoutResource => Resource.Layout.misc_password_prompt;
        /// <inheritdoc />
        protected override ToolbarType ToolbarType { get; } = ToolbarType.Undefined;

        public class Args : OverlayActivityArgs<PasswordPromptActivity>
        {
            /// <inheritdoc />
            [IgnoreMember]
            public override OverlayPriority Priority => OverlayPriority.PasswordPrompt;
            /// <inheritdoc />
            public override OutsiderTransitionPermission CanTransitToOutsider(OutsiderTransitionArgs args)
            {
                return OutsiderTransitionPermission.Ignore;
            }
        }

        /// <inheritdoc />
        protected override PasswordPromptViewModel CreateViewModel(IViewStateLifecycle lifecycle)
        {
            // The view model is constructed with the activity itself; the lifecycle parameter is
            // not passed on.
            return new PasswordPromptViewModel(this);
        }

        /// <inheritdoc />
        public override void OnBackPressed()
        {
            // Starting the home launcher as a new task moves this task to the background, so back
            // never dismisses the prompt without a password.
            var intent = new Intent(Intent.ActionMain);
            intent.AddCategory(Intent.CategoryHome);
            intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ResetTaskIfNeeded);
            this.StartActivity(intent);
        }

        /// <inheritdoc />
        protected override void InitializeViewModel(PasswordPromptViewModel viewModel, Args args)
        {
            viewModel.InitializeAsync().Forget();
        }

        /// <inheritdoc />
        protected override void OnViewCreated()
        {
            /* ツールバー */
            {
                var toolbar = this.FindViewById<Toolbar>(Resource.Id.toolbar);
                SetSupportActionBar(toolbar);
            }
            /* ログイン画面 */
            {
                var passwordInput = this.FindViewById<TextInputEditText>(Resource.Id.password_prompt_password_input);
                var loginButton   = this.FindViewById<MaterialButton>(Resource.Id.password_prompt_login);

                passwordInput.EditorAction += (sender, e) =>
                {
                    // The button's Enabled state guards the Go action too, so pressing Go with an
                    // empty field or during a running check does nothing.
                    if (loginButton.Enabled && e.ActionId == ImeAction.Go) loginButton.PerformClick();
                };
                passwordInput.TextChanged += (sender, e) => loginButton.Enabled = !string.IsNullOrEmpty(passwordInput.Text);

                loginButton.ClickAsViewAction(this, async () =>
                {
                    // The indicator stays open for the whole lambda, including the
                    // synchronization, and is disposed only after the finally block has run.
                    using var _ = await ProgressIndicatorDialog.Create(ProgressIndicatorDialog.ProgressKind.Communicating).ShowAsync(this);
                    // Disabling the button while the check runs blocks a second submission from a
                    // double tap or the Go key.
                    loginButton.Enabled = false;
                    try
                    {
                        // ログイン
                        {
                            // A null text is sent as an empty string.
                            var res = await ViewModel.CheckPasswordAsync(passwordInput.Text ?? "");

                            /* ダイアログ表示 */
                            {
                                // The result may come back on another thread, so the continuation
                                // moves to the main thread before showing any dialog.
                                await UIDispatcher.OnMainThread();
                                res.DisplayMessageIfNeeded(this);
                            }

                            if (res.IsSucceeded)
                            {
                                // SynchronizeAsync catches and logs its own failures, so Finish
                                // runs after a correct password even if the sync fails.
                                await SynchronizeAsync();
                                Finish();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any other exception is logged and swallowed, leaving the prompt open so
                        // the user can try again.
                        Logger.Error(ex);
                    }
                    finally
                    {
                        // The button is re-enabled on the main thread in every outcome, including
                        // success, just before the activity finishes.
                        await UIDispatcher.OnMainThread();
                        loginButton.Enabled = true;
                    }
                });
            }
            /* パスワードリセットボタン */
            {
                var resetPasswordButton = this.FindViewById<MaterialButton>(Resource.Id.password_prompt_reset_password);
                resetPasswordButton.ClickAsViewAction(this, async () =>
                {
                    /* ハンドリング */
                    {
                        // The response is shown on the main thread, as in the login path.
                        var res = await ViewModel.RequestResetAsync();
                        await UIDispatcher.OnMainThread();
                        res.DisplayMessageIfNeeded(this, true);
                    }
                });
            }
        }

        /// <inheritdoc />
        protected override void SetupView(PasswordPromptViewModel viewModel) { }

        /// <summary>
        /// Runs only after a successful password check, inside the login click's still-open
        /// indicator, so a second indicator is stacked for the synchronization.
        /// </summary>
        private async Task SynchronizeAsync()
        {
            try
            {
                var sync = await ProgressIndicatorDialog.Create(ProgressIndicatorDialog.ProgressKind.Communicating).ShowAsync(this);
                try
                {
                    // ConfigureAwait(false) lets the continuations run off the main thread;
                    // user-context states are updated only when the synchronization succeeded.
                    var res = await ViewModel.SynchronizeAsync().ConfigureAwait(false);
                    if(res.IsSucceeded) await res.UpdateStatesAsync(OutboundResultCategory.UserContext).ConfigureAwait(false);
                }
                finally
                {
                    // Waits for IsRunning to yield true before disposing the indicator; if the
                    // sequence ends without a true value, the default false skips the dispose.
                    if (await IsRunning.FirstOrDefaultAsync(x => x)) sync.Dispose();
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged as warnings, so the caller carries on and closes the
                // prompt.
                Logger.Warn(Logger.StringifyException("パスワード再入力後の同期に失敗しました。", ex));
            }
        }
    }
}
