/*
 * Lets the user change the account password or request a reset: three text fields drive a save
 * menu action that is enabled only while all three are non-empty. OnViewCreated wires the fields,
 * the forgotten-password link and the save action, but the save button itself is found later in
 * OnCreateOptionsMenu, so enabling does nothing until the menu exists. Both network actions hide
 * the keyboard, show a progress dialog, await the view model, then return to the main thread
 * before closing the dialog and showing the result. Field text is handed to ViewModel.SetState
 * before instance state is saved, and SetupView copies the view model's password properties back
 * into the fields.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Text;
using Android.Views;
using Android.Widget;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Client.Reactive;
using MessagePack;
using Android.Views.InputMethods;

namespace Garvivik.Client.Droid.Views
{
    [Activity(Label = "@string/view_miscellaneous_account_modify_password", WindowSoftInputMode = SoftInput.StateVisible, ScreenOrientation = ScreenOrientation.Portrait)]
    public class AccountModifyPasswordActivity : ViewModelActivityBase<AccountModifyPasswordActivity.Args, AccountModifyPasswordViewModel>
    {
        private TextView? _currentEdit;
        private TextView? _newEdit;
        private TextView? _confirmEdit;
        /// <summary>
        /// Stays null until OnCreateOptionsMenu finds the button, so SetSaveButtonEnable and the
        /// Go-key handler both check it first.
        /// </summary>
        private View? _saveButton;

        protected override int LayoutResource => Resource.Layout.activity_account_modify_password;

        protected override ToolbarType ToolbarType => ToolbarType.Close;

        protected override bool RequireApplicationStarted => true;

        protected override void InitializeViewModel(AccountModifyPasswordViewModel viewModel, Args args)
        {
            // The initialization task is passed to Forget rather than awaited, so view creation
            // goes on without waiting for it.
            viewModel.InitializeAsync().Forget();
        }

        protected override AccountModifyPasswordViewModel CreateViewModel(IViewStateLifecycle lifecycle)
        {
            return new AccountModifyPasswordViewModel(lifecycle);
        }

        protected override void OnViewCreated()
        {
            _currentEdit = FindViewById<TextView>(Resource.Id.account_modify_password_current_edit);
            // Each of the three fields re-evaluates the save button on every text change.
            _currentEdit.TextChanged += (s, e) => SetSaveButtonEnable();

            _newEdit = FindViewById<TextView>(Resource.Id.account_modify_password_new_edit);
            _newEdit.TextChanged += (s, e) => SetSaveButtonEnable();

            _confirmEdit = FindViewById<TextView>(Resource.Id.account_modify_password_confirm_edit);
            _confirmEdit.TextChanged += (s, e) => SetSaveButtonEnable();
            // The keyboard's Go action on the last field clicks save only when the button exists
            // and is enabled, so an incomplete form cannot be sent from the keyboard.
            _confirmEdit.EditorAction += (sender, e) =>
                {
                    if (_saveButton?.Enabled == true && e.ActionId == ImeAction.Go)
                    {
                        _saveButton.PerformClick();
                    }
                };

            var forgotten = FindViewById<TextView>(Resource.Id.account_modify_password_forgotten);
            // Unlike save, the reset request leaves the screen open, and passes true rather than
            // false to DisplayMessageIfNeeded.
            forgotten.ClickAsViewAction(this, async () =>
                {
                    CloseKeyboard();

                    var inProgress = await ProgressIndicatorDialog.Create(ProgressIndicatorDialog.ProgressKind.Communicating).ShowAsync(this);
                    var result = await ViewModel.RequestResetAsync();

                    // The awaited calls may resume off the UI thread, so this switches back before
                    // the dialog is disposed or a message is shown.
                    await UIDispatcher.OnMainThread();
                    inProgress.Dispose();
                    result.DisplayMessageIfNeeded(this, true);
                }, ExecutingViewState.KeepCurrent);

            RegisterMenuAction(Resource.Id.menu_save, async _ =>
                {
                    CloseKeyboard();

                    var inProgress = await ProgressIndicatorDialog.Create(ProgressIndicatorDialog.ProgressKind.Communicating).ShowAsync(this);
                    // Null field text is sent as empty strings; the activity itself never compares
                    // the new and confirm values.
                    var result = await ViewModel.ChangePasswordAsync(_currentEdit.Text ?? "", _newEdit.Text ?? "", _confirmEdit.Text ?? "");

                    await UIDispatcher.OnMainThread();
                    inProgress.Dispose();
                    result.DisplayMessageIfNeeded(this, false);
                    // Only success closes the screen; after a failure the entered text stays for
                    // correction.
                    if (result.IsSucceeded)
                    {
                        Finish();
                    }
                });
        }

        protected override void SetupView(AccountModifyPasswordViewModel viewModel)
        {
            _currentEdit!.Text = viewModel.CurrentPassword;
            _newEdit!.Text = viewModel.NewPassword;
            _confirmEdit!.Text = viewModel.ConfirmPassword;
        }

        public override bool OnCreateOptionsMenu(IMenu? menu)
        {
            MenuInflater.Inflate(Resource.Menu.fragment_item_detail, menu);

            menu?.SetActionViewItemSelected(this);
            // Button1 inside the save item's action view is the control that gets enabled; a null
            // anywhere along the chain leaves _saveButton null.
            _saveButton = menu?.FindItem(Resource.Id.menu_save)?.ActionView?.FindViewById(global::Android.Resource.Id.Button1);
            // Applies the current field state now, since text may have changed before the button
            // existed.
            SetSaveButtonEnable();

            return base.OnCreateOptionsMenu(menu);
        }

        private void CloseKeyboard()
        {
            // The keyboard is hidden only when some view has focus, because its window token is
            // needed.
            if (GetSystemService(Context.InputMethodService) is Android.Views.InputMethods.InputMethodManager inputMethodManager && CurrentFocus != null)
            {
                inputMethodManager.HideSoftInputFromWindow(CurrentFocus.WindowToken, 0);
            }
        }

        private void SetSaveButtonEnable()
        {
            if (_saveButton == null) return;
            // All three fields must be non-empty; for example, current and new filled with confirm
            // empty leaves save disabled.
            _saveButton.Enabled = !string.IsNullOrEmpty(_currentEdit?.Text) && !string.IsNullOrEmpty(_newEdit?.Text) && !string.IsNullOrEmpty(_confirmEdit?.Text);
        }

        protected override void PrepareSaveInstanceState()
        {
            ViewModel.SetState(_currentEdit?.Text ?? "", _newEdit?.Text ?? "", _confirmEdit?.Text ?? "");
        }

        public override bool OnSupportNavigateUp()
        {
            // Up navigation behaves like back, which just finishes.
            OnBackPressed();
            return false;
        }

        public override void OnBackPressed()
        {
            // Finishes at once, with no prompt, dropping any unsaved input.
            Finish();
        }

        public class Args : ActivityArgs<AccountModifyPasswordActivity>, IOutsider
        {
            /// <summary>
            /// Excluded from MessagePack serialization; the value is fixed by the type rather than
            /// stored.
            /// </summary>
            [IgnoreMember]
            OutsiderType IOutsider.OutsiderType => OutsiderType.AccountModifyPassword;

            public override OutsiderTransitionPermission CanTransitToOutsider(OutsiderTransitionArgs args)
            {
                // A request to open another password-change screen is ignored while this one is
                // shown; other outsiders fall through to the base rule.
                if (args.Outsider.OutsiderType == OutsiderType.AccountModifyPassword)
                {
                    return OutsiderTransitionPermission.Ignore;
                }

                return base.CanTransitToOutsider(args);
            }
        }
    }
}
