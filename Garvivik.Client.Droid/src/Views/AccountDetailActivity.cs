/*
 * Shows the account screen as a list whose rows depend on whether the user is registered, and
 * routes every dialog or child-activity outcome back through handlers registered in the
 * constructor. Rows built in GetItemsCore open edit dialogs or activities, and each answer returns
 * to the handler keyed by its result type. That handler calls the view model, then either reloads
 * it or, for logout and deletion, shows progress, logs out, queues a widget update and restarts
 * the application. SetupView toggles the two buttons from the IsRegistered flag. The options menu
 * holding the delete action is inflated only for a registered user and is rebuilt after account
 * creation.
 */
using System.Collections.Generic;
using System.Reactive;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Droid.Workers;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Views
{
    [Activity(
        Label = "@string/view_miscellaneous_account_detail",
        WindowSoftInputMode = SoftInput.AdjustResize,
        ScreenOrientation = ScreenOrientation.Portrait)]
    [UsedImplicitly]
    public partial class AccountDetailActivity : ListViewActivityBase<AccountDetailActivity.Args, AccountDetailViewModel>
    {
        protected override int LayoutResource => Resource.Layout.AccountDetailActivity;
        protected override ToolbarType ToolbarType => ToolbarType.Back;
        protected override bool RequireApplicationStarted => true;

        protected override AccountDetailViewModel CreateViewModel(IViewStateLifecycle lifecycle) =>
            new AccountDetailViewModel(lifecycle);

        /// <summary>
        /// Initialization is fire-and-forget; GetItemsCore yields nothing until the view model's
        /// Prepared flag turns true, so the list stays empty until then.
        /// </summary>
        protected override void InitializeViewModel(AccountDetailViewModel viewModel, Args args) =>
            viewModel.InitializeAsync().Forget();

        /// <summary>
        /// Each handler is registered once per instance and is keyed by its result type, which is
        /// why every dialog nested below declares its own Result class.
        /// </summary>
        public AccountDetailActivity()
        {
            // 結果を受け取るハンドラーを登録 (ラムダ式の引数は型宣言が必要なことに注意)
            RegisterOnViewResult<LogoutDialog.Result>(async x =>
            {
                // A cancel leaves everything unchanged; a confirmed logout and a confirmed
                // deletion both end in the same PerformLogout path.
                if (x.IsCanceled) return;
                await PerformLogout();
            });
            RegisterOnViewResult<AccountCreationActivity.AccountCreationResult>(x =>
            {
                if (x.IsCanceled) return;
                // アプリケーション再起動処理をせずに更新する
                InvalidateOptionsMenu();
            });
            RegisterOnViewResult<AccountDeleteDialog.Result>(async x =>
            {
                if (x.IsCanceled) return;
                await PerformLogout();
            });

            // メールアドレスの変更
            RegisterOnViewResult<AccountModifyMailAddressDialog.Result>(async x =>
            {
                if (x.IsCanceled) return;
                // The handle returned by ShowAsync is held by a using declaration, so it is
                // disposed when the handler exits on either the failure path or the success path.
                using var _ = await ProgressIndicatorDialog.Create(ProgressIndicatorDialog.ProgressKind.Communicating)
                    .ShowAsync(this);
                // A null input is sent as an empty string; on failure, the result's Message
                // becomes the error text of the reopened dialog.
                var result = await ViewModel.ChangeEmailAddressAsync(x.Input ?? "");
                if (!result.IsSucceeded)
                {
                    // テキストボックスが閉じるのを待ってから表示する。
                    await Task.Delay(500);
                    // The dialog is reopened with the rejected input and the error message, so the
                    // user can correct the value instead of retyping it; the list is not reloaded
                    // on this path.
                    AccountModifyMailAddressDialog.Create(this, x.Input, result.Message).ShowAsync(this).Forget();
                    return;
                }

                // Only a successful change reloads the view model, which refreshes the row that
                // shows the address.
                await ViewModel.ReloadAsync();
            });
            // SmartPassユーザーIDの変更
            RegisterOnViewResult<AccountModifyUserIdDialog.Result>(async x =>
            {
                if (x.IsCanceled) return;
                using var _ = await ProgressIndicatorDialog.Create(ProgressIndicatorDialog.ProgressKind.Communicating)
                    .ShowAsync(this);
                // Same flow as the address change: the input goes to ChangeScreenNameAsync, a
                // failure reopens the user-ID dialog with its text and message, and a success
                // reloads.
                var result = await ViewModel.ChangeScreenNameAsync(x.Input ?? "");
                if (!result.IsSucceeded)
                {
                    // テキストボックスが閉じるのを待ってから表示する。
                    await Task.Delay(500);
                    AccountModifyUserIdDialog.Create(this, x.Input, result.Message).ShowAsync(this).Forget();
                    return;
                }

                await ViewModel.ReloadAsync();
            });

            // 削除ボタンの処理登録
            RegisterMenuAction(Resource.Id.menu_account_delete, _ => AccountDeleteDialog.Create(this).ShowAsync(this));

            RegisterOnViewResult<SmartPassLoginActivity.Result>(async x =>
            {
                // Unlike the other handlers, this one checks IsNeedReload rather than IsCanceled;
                // when the flag is false, nothing happens.
                if (!x.IsNeedReload) return;
                await ViewModel.ReloadAsync();
            });
        }

        protected override void OnViewCreated()
        {
            base.OnViewCreated();
            var registerButton = FindViewById<Button>(Resource.Id.button_register)!;
            // Despite its id, this button opens LogoutDialog, and a confirmed answer runs
            // PerformLogout through the handler registered in the constructor.
            registerButton.ClickAsViewAction(this, () => LogoutDialog.Create(this).ShowAsync(this), ExecutingViewState.KeepCurrent);

            var loginButton = FindViewById<Button>(Resource.Id.button_login)!;
            loginButton.ClickAsViewAction(this, () =>
            {
                // The creation activity is started for a result so that its AccountCreationResult
                // reaches the constructor handler, which rebuilds the options menu.
                StartActivityForResult<AccountCreationActivity>(new AccountCreationActivity.Args());
            });
        }

        protected override void SetupView(AccountDetailViewModel viewModel)
        {
            base.SetupView(viewModel);
            // The two buttons are mutually exclusive: login shows for an unregistered user and
            // register shows for a registered one.
            FindViewById<Button>(Resource.Id.button_login)!.Visibility = (!viewModel.IsRegistered).ToViewState();
            FindViewById<Button>(Resource.Id.button_register)!.Visibility = viewModel.IsRegistered.ToViewState();
        }

        protected override IEnumerable<IListViewItem> GetItemsCore()
        {
            var viewModel = ViewModel;
            // Items are produced lazily, and no rows are listed until the view model reports
            // Prepared.
            if (!viewModel.Prepared.Value) yield break;

            if (ViewModel.IsRegistered)
            {
                // A null or empty screen name shows the not-registered text instead of a blank
                // value.
                var name = string.IsNullOrEmpty(viewModel.ScreenName) ? GetString(Resource.String.view_not_register) : viewModel.ScreenName;
                // The edit dialogs open with the value current at click time and an empty error
                // message; their outcome is handled by the matching constructor handler.
                yield return new ListViewItem.Navigation(GetString(Resource.String.view_miscellaneous_account_edit_smartpass_userid), name,
                    () => AccountModifyUserIdDialog.Create(this, ViewModel.ScreenName, "").ShowAsync(this));
                yield return new ListViewItem.Navigation(GetString(Resource.String.view_miscellaneous_account_edit_smartpass_email), viewModel.EmailAddress,
                    () => AccountModifyMailAddressDialog.Create(this, ViewModel.EmailAddress, "").ShowAsync(this));
                // The plan row opens the plan guidance screen as a modal, and no result handler is
                // registered for it.
                yield return new ListViewItem.Navigation(GetString(Resource.String.view_miscellaneous_account_plan_label), viewModel.PlanName,
                    () => StartActivity(new PlanGuidanceActivity.Args{IsModal = true}.ToIntent(this)));
                // The description hint is added only when the description is non-empty, and the
                // same rule applies in the unregistered branch.
                if (!string.IsNullOrEmpty(viewModel.SmartPassPlanDescription))
                {
                    yield return new ListViewItem.Hint(viewModel.SmartPassPlanDescription);
                }
                if (viewModel.IsShowSmartPassLogin)
                {
                    yield return new ListViewItem.Navigation(GetString(Resource.String.view_midwar), string.Empty,
                            () => StartActivityForResult<SmartPassLoginActivity>(new SmartPassLoginActivity.Args()));
                }
                // HasDivider on the password row separates the editable rows from the quota rows
                // that follow it.
                yield return new ListViewItem.Navigation(GetString(Resource.String.view_miscellaneous_account_edit_smartpass_password), "",
                    () => StartActivity(new AccountModifyPasswordActivity.Args().ToIntent(this)))
                {
                    HasDivider = true
                };
                // The quota row has an empty action, so tapping it does nothing; the reset policy
                // follows it as a hint.
                yield return new ListViewItem.Navigation(GetString(Resource.String.view_miscellaneous_account_quota_size), viewModel.QuotaSize,
                    () => { });
                yield return new ListViewItem.Hint(viewModel.QuotaResetPolicy);
            }
            else
            {
                // 未登録ユーザー
                yield return new ListViewItem.Navigation(GetString(Resource.String.view_miscellaneous_account_plan_label), viewModel.PlanName,
                    () => StartActivity(new PlanGuidanceActivity.Args{IsModal = true}.ToIntent(this)));
                // Below the plan row, an unregistered user gets only the optional description and
                // login rows, with no edit, password or quota rows.
                if (!string.IsNullOrEmpty(viewModel.SmartPassPlanDescription))
                {
                    yield return new ListViewItem.Hint(viewModel.SmartPassPlanDescription);
                }
                if (viewModel.IsShowSmartPassLogin)
                {
                    yield return new ListViewItem.Navigation(GetString(Resource.String.view_midwar), string.Empty,
                            () => StartActivityForResult<SmartPassLoginActivity>(new SmartPassLoginActivity.Args()));
                }
            }
        }

        private async Task PerformLogout()
        {
            // Progress stays shown during LogoutAsync; UIDispatcher.OnMainThread then resumes on
            // the main thread before the widget update and the restart are requested.
            using var _ = await ProgressIndicatorDialog.Create(ProgressIndicatorDialog.ProgressKind.Communicating)
                .ShowAsync(this);
            await ViewModel.LogoutAsync();
            await UIDispatcher.OnMainThread();
            // ウィジェットも更新
            WidgetUpdateWorker.OneTimeRequest(this, WidgetUpdateWorker.OneTimeRequestParameters.InAppDefault);
            // アプリケーションを再起動
            PlatformGarvivikApplication.Current.ShutdownAndRestart(null);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // The delete action lives in this menu, so it exists only for a registered user;
            // InvalidateOptionsMenu after account creation reruns this check.
            if (GarvivikApplication.Current.UserContext.RegistrationType.Value == RegistrationType.Registered)
            {
                MenuInflater.Inflate(Resource.Menu.toolbar_miscellaneous_account, menu);
            }

            return base.OnCreateOptionsMenu(menu);
        }

        public class Args : ActivityArgs<AccountDetailActivity>
        {
        }

        public class LogoutDialog : OkCancelDialog
        {
            /// <summary>
            /// Its Result type routes a confirmed answer to the handler that calls PerformLogout.
            /// </summary>
            public static LogoutDialog Create(Context context) =>
                Create<LogoutDialog, Result>(
                    context.GetString(Resource.String.view_miscellaneous_account_register_title),
                    context.GetString(Resource.String.view_miscellaneous_account_register_confirm),
                    context.GetString(Resource.String.view_miscellaneous_account_register_login_after_action));

            public class Result : AnonymousResult
            {
            }
        }

        public class AccountDeleteDialog : OkCancelDialog
        {
            /// <summary>
            /// Confirms account deletion; a confirmed Result leads to PerformLogout, the same path
            /// that logout takes.
            /// </summary>
            public static AccountDeleteDialog Create(Context context) =>
                Create<AccountDeleteDialog, Result>(
                    context.GetString(Resource.String.view_miscellaneous_account_delete_title),
                    context.GetString(Resource.String.view_miscellaneous_account_delete_confirm),
                    context.GetString(Resource.String.view_miscellaneous_account_delete_login_after_action));

            public class Result : AnonymousResult
            {
            }
        }

        public class AccountModifyMailAddressDialog : SingleEditableTextDialog
        {
            /// <summary>
            /// errorMessage lets the handler reopen the dialog after a failed change with the
            /// message shown, and the input is typed as an email address.
            /// </summary>
            public static AccountModifyMailAddressDialog Create(Context context, string emailAddress, string errorMessage) =>
                Create<AccountModifyMailAddressDialog, Result>(context.GetString(Resource.String.view_miscellaneous_account_edit_smartpass_email),
                    string.Empty, context.GetString(Resource.String.view_miscellaneous_account_edit_smartpass_email_change_after_action),
                    true, hint: context.GetString(Resource.String.view_miscellaneous_account_edit_smartpass_email_hint),
                    initialValue: emailAddress, inputTypes: InputTypes.ClassText | InputTypes.TextVariationEmailAddress, errorMessage: errorMessage);

            public class Result : AnonymousResult
            {
            }
        }

        public class AccountModifyUserIdDialog : SingleEditableTextDialog
        {
            /// <summary>
            /// This dialog also uses the email-address input type, so the keyboard offered for the
            /// user ID is the one for addresses.
            /// </summary>
            public static AccountModifyUserIdDialog Create(Context context, string userId, string errorMessage) =>
                Create<AccountModifyUserIdDialog, Result>(context.GetString(Resource.String.view_miscellaneous_account_edit_smartpass_userid),
                    context.GetString(Resource.String.view_miscellaneous_account_edit_smartpass_userid_message),
                    context.GetString(Resource.String.view_miscellaneous_account_edit_smartpass_userid_change_after_action),
                    true, hint: context.GetString(Resource.String.view_miscellaneous_account_edit_smartpass_userid_hint),
                    initialValue: userId, inputTypes: InputTypes.ClassText | InputTypes.TextVariationEmailAddress, errorMessage: errorMessage);

            public class Result : AnonymousResult
            {
            }
        }
    }
}
