/*
 * Lets the user request a password reset by email address, on a screen that does not require the
 * application to be started. OnViewCreated installs the layout's toolbar and wires the address
 * field and send button: the button tracks whether the field is empty, and the keyboard's Go
 * action clicks it when enabled. The click handler awaits RequestResetAsync under a progress
 * dialog, lets the result display its message, and on success finishes the activity with an OK
 * Result carrying that message. Any exception is logged and the screen stays open.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.App;
using Google.Android.Material.Button;
using Google.Android.Material.TextField;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// パスワードリセットの画面を表します。
    /// </summary>
    [Activity(Label = "@string/view_miscellaneous_password_reset", WindowSoftInputMode = SoftInput.AdjustResize, ScreenOrientation = ScreenOrientation.Portrait)]
    [UsedImplicitly]
    public class PasswordResetActivity : ViewModelActivityBase<PasswordResetActivity.Args, PasswordResetViewModel>
    {
        /// <summary>
        /// 引数のオブジェクトを表します。
        /// </summary>
        public class Args : ActivityArgs<PasswordResetActivity>
        {
        }

        /// <summary>
        /// パスワードリセットの結果を表します。
        /// </summary>
        public class Result : ViewResult
        {
            /// <summary>
            /// 表示用メッセージを取得または設定します。
            /// </summary>
            [MessagePack.Key(0)]
            public string Message { get; set; }
        }

        /// <inheritdoc />
        protected override bool RequireApplicationStarted => false;

        /// <inheritdoc />
        protected override int LayoutResource => Resource.Layout.activity_password_reset;

        /// <inheritdoc />
        protected override ToolbarType ToolbarType => ToolbarType.Back;

        /// <inheritdoc />
        protected override PasswordResetViewModel CreateViewModel(IViewStateLifecycle lifecycle)
        {
            return new PasswordResetViewModel(this);
        }

        /// <inheritdoc />
        protected override void InitializeViewModel(PasswordResetViewModel viewModel, Args args)
        {
            // The returned task is not awaited here.
            viewModel
               .InitializeAsync()
               .Forget();
        }

        /// <inheritdoc />
        protected override void OnViewCreated()
        {
            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            // Makes the layout's toolbar the support action bar.
            SetSupportActionBar(toolbar);
            var mailAddressInput = FindViewById<TextInputEditText>(Resource.Id.password_reset_mail_input);
            var sendButton = FindViewById<MaterialButton>(Resource.Id.password_reset_send_button);

            mailAddressInput.EditorAction += (_, e) =>
                                             {
                                                 // The Go key only clicks while the button is
                                                 // enabled, so an empty address cannot be sent from
                                                 // the keyboard.
                                                 if (sendButton.Enabled && e.ActionId == ImeAction.Go)
                                                 {
                                                     sendButton.PerformClick();
                                                 }
                                             };
            // Same non-empty rule as a button state, applied on every edit.
            mailAddressInput.TextChanged +=
                (_, _) => sendButton.Enabled = !string.IsNullOrEmpty(mailAddressInput.Text);

            // ReSharper disable once AsyncVoidLambda
            sendButton.ClickAsViewAction(this, async () =>
                                               {
                                                   using var _ =
                                                       await ProgressIndicatorDialog
                                                            .Create(ProgressIndicatorDialog.ProgressKind.Communicating)
                                                            .ShowAsync(this);
                                                   // Prevents another tap from starting a second
                                                   // request while one is in flight.
                                                   sendButton.Enabled = false;
                                                   try
                                                   {
                                                       try
                                                       {
                                                           var result =
                                                               await ViewModel
                                                                    .RequestResetAsync(mailAddressInput.Text ?? "");
                                                           await UIDispatcher.OnMainThread();
                                                           // The message step runs before ThrowIfNotSucceeded,
                                                           // so it happens for failed results too.
                                                           result.DisplayMessageIfNeeded(this);
                                                           result.ThrowIfNotSucceeded();
                                                           // Reached only when no exception was thrown, so the
                                                           // activity finishes only on success.
                                                           FinishWithResult(new Result {Result = Android.App.Result.Ok, Message = result.Message});
                                                       }
                                                       catch (Exception ex)
                                                       {
                                                           // Catches every exception, including the one from
                                                           // ThrowIfNotSucceeded, so errors end here and the
                                                           // user can try again.
                                                           Logger.Error(ex);
                                                       }
                                                   }
                                                   finally
                                                   {
                                                       await UIDispatcher.OnMainThread();
                                                       // Re-enabled regardless of the field's content; the
                                                       // TextChanged handler sets the state again on the
                                                       // next edit.
                                                       sendButton.Enabled = true;
                                                   }
                                               }, ExecutingViewState.KeepCurrent);
        }

        /// <inheritdoc />
        protected override void SetupView(PasswordResetViewModel viewModel)
        {
        }
    }
}
