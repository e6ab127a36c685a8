/*
 * Runs the mail-address change as a dialog on top of an activity that shows nothing of its own.
 * SetupView opens the dialog filled with the view model's current address. The registered result
 * handler submits the typed address behind a progress indicator. On failure it reopens the dialog
 * with the typed text and the returned message. On cancel or success the activity finishes. The
 * nested Args type also decides how a transition to another outsider screen is treated while this
 * one is open.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Views;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Infrastructures;
using MessagePack;

namespace Garvivik.Client.Droid.Views
{
    using IViewStateLifecycle = Droid.Infrastructures.IViewStateLifecycle;

    [Activity(
        Label             = "@string/view_miscellaneous_account_modify_mailaddress",
        WindowSoftInputMode = SoftInput.StateVisible,
        ScreenOrientation = ScreenOrientation.Portrait
    )]
    public class AccountModifyMailAddressActivity : ViewModelActivityBase<AccountModifyMailAddressActivity.Args, AccountModifyMailAddressViewModel>
    {
        /// <inheritdoc />
        protected override int LayoutResource => Resource.Layout.activity_message_show;

        /// <inheritdoc />
        protected override ToolbarType ToolbarType { get; } = ToolbarType.Undefined;
        /// <inheritdoc />
        protected override bool RequireApplicationStarted => true;

        public AccountModifyMailAddressActivity()
        {
            // Every dialog result for this activity lands here, including the ones from dialogs
            // reopened after a failed change, so the loop of retries ends only on cancel or
            // success.
            RegisterOnViewResult<AccountDetailActivity.AccountModifyMailAddressDialog.Result>(async x =>
            {
                if(!x.IsCanceled)
                {
                    // The indicator's handle is disposed when this block exits, which includes the
                    // early return after a failure.
                    using(await ProgressIndicatorDialog.Create(ProgressIndicatorDialog.ProgressKind.Communicating).ShowAsync(this))
                    {
                        // A null input is submitted as an empty string rather than passing null to
                        // the view model.
                        var result = await ViewModel.ChangeEmailAddressAsync(x.Input ?? "");
                        if (result.IsSucceeded == false)
                        {
                            // ProgressDialog は Close ボタンを使っていない為、ダイアログが切り替わる時にスムーズにするため、敢えて 0.5 秒待機します。
                            await System.Threading.Tasks.Task.Delay(500);
                            // Reopening with x.Input keeps what the user typed, and result.Message
                            // shows why it failed; the return skips Finish so the activity stays
                            // open behind the new dialog.
                            AccountDetailActivity.AccountModifyMailAddressDialog.Create(this, x.Input, result.Message).ShowAsync(this).Forget();
                            return;
                        }
                    }
                }
                // Reached only when the dialog was cancelled or the change succeeded.
                Finish();
            });
        }

        /// <inheritdoc />
        protected override AccountModifyMailAddressViewModel CreateViewModel(IViewStateLifecycle lifecycle)
        {
            return new AccountModifyMailAddressViewModel(lifecycle);
        }
        /// <inheritdoc />
        protected override void InitializeViewModel(AccountModifyMailAddressViewModel viewModel, Args args)
        {
            viewModel.InitializeAsync().Forget();
        }

        /// <inheritdoc />
        protected override void OnViewCreated()
        {
        }

        /// <inheritdoc />
        protected override void SetupView(AccountModifyMailAddressViewModel viewModel)
        {
            // The error text starts empty because nothing has been submitted yet.
            AccountDetailActivity.AccountModifyMailAddressDialog.Create(this, viewModel.EmailAddress, "").ShowAsync(this).Forget();
        }

        public class Args : ActivityArgs<AccountModifyMailAddressActivity>, IOutsider
        {
            /// <inheritdoc />
            [IgnoreMember] OutsiderType IOutsider.OutsiderType => OutsiderType.AccountModifyMailAddress;

            /// <inheritdoc />
            public override OutsiderTransitionPermission CanTransitToOutsider(OutsiderTransitionArgs args)
            {
                // A transition to another screen of this same outsider type returns Ignore; every
                // other type defers to the base rule.
                if (args.Outsider.OutsiderType == OutsiderType.AccountModifyMailAddress)
                    return OutsiderTransitionPermission.Ignore;

                return base.CanTransitToOutsider(args);
            }
        }
    }
}
