/*
 * Shown when initialization fails, letting the user send an email address through the view model's
 * SendAsync. A success opens a completion dialog, and its result, registered in the constructor,
 * shuts the application down. A failure shows either a warning notification or the result's own
 * message. The send button is enabled only while the address field is non-empty. The address is
 * pushed into the view model before state is saved and written back into the field in SetupView,
 * so it survives recreation. Back and up both shut down.
 */
using System;
using System.Reactive;
using Android.App;
using AndroidX.Preference;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Client.Notifications;
using Garvivik.Shared;
using MessagePack;
using Nito.AsyncEx;
using Android.Content.PM;
using Android.Content;

namespace Garvivik.Client.Droid.Views
{
    [Activity(Label = "@string/view_miscellaneous_initialization_error", WindowSoftInputMode = SoftInput.AdjustResize,
        ScreenOrientation = ScreenOrientation.Portrait)]
    [UsedImplicitly]
    public class InitializationErrorActivity : ViewModelActivityBase<InitializationErrorActivity.Args, InitializationErrorViewModel>
    {
        /// <summary>
        /// These properties look the view up again on every access rather than caching it.
        /// </summary>
        private EditText EmailAddress => this.FindViewById<EditText>(Resource.Id.EmailAddress);
        private Button SendButton => this.FindViewById<Button>(Resource.Id.SendButton);

        protected override bool RequireApplicationStarted => false;

        public override IThemeProvider GarvivikTheme => PlatformGarvivikApplication.Current.ThemeProvider.ForceSystem;
        protected override int LayoutResource => Resource.Layout.view_confirm_initialization_error;
        protected override ToolbarType ToolbarType => ToolbarType.Close;

        public InitializationErrorActivity()
        {
            //  モーダルでダイアログを表示しているのでこちらで実行する
            RegisterOnViewResult<SendCompletionDialog.Result>(result =>
            {
                // The result's content is ignored; any result from the completion dialog ends the
                // application.
                GarvivikApplication.Current.Shutdown();
            });
        }

        protected override InitializationErrorViewModel CreateViewModel(IViewStateLifecycle lifecycle)
            => new InitializationErrorViewModel(this);

        protected override void InitializeViewModel(InitializationErrorViewModel viewModel, Args args)
            => viewModel.InitializeAsync().Forget();

        protected override void OnViewCreated()
        {
            // The button state is checked again on every edit of the address.
            EmailAddress.TextChanged += (sender, e) => UpdateButtonState();

            SendButton.ClickAsViewAction(this, async () =>
            {
                // The using declaration keeps the progress dialog open until the whole handler,
                // including the finally block, has run.
                using var progress = await ProgressIndicatorDialog.Create(ProgressIndicatorDialog.ProgressKind.Communicating)
                    .ShowAsync(this);

                // The button is disabled while the request runs; the finally block sets it again
                // from the current text, even when SendAsync throws.
                SendButton.Enabled = false;
                try
                {
                    var result = await ViewModel.SendAsync(EmailAddress.Text ?? "", PreferenceManager.GetDefaultSharedPreferences(this));
                    // Execution returns to the main thread before any view is touched, since the
                    // awaited send may finish elsewhere.
                    await UIDispatcher.OnMainThread();

                    if (result.IsSucceeded)
                    {
                        //  ダイアログを親 Activity に渡す
                        //  Dialog で返ってきたイベントでこの画面を閉じる
                        await SendCompletionDialog.Create(result.Message, this)
                            .ShowAsync(this);
                    }
                    else if (result.Description == LogicResultDescription.Error)
                    {
                        ((INotificationReceiver)this).ShowInAppNotification(new InAppNotificationPayload(NotificationLevel.Warning, result.Message));
                    }
                    else
                    {
                        result.DisplayMessageIfNeeded(this);
                    }
                }
                finally
                {
                    await UIDispatcher.OnMainThread();
                    UpdateButtonState();
                }
            });
        }

        protected override void SetupView(InitializationErrorViewModel viewModel)
        {
            EmailAddress.Text = viewModel.EmailAddress;
        }

        protected override void PrepareSaveInstanceState()
        {
            base.PrepareSaveInstanceState();

            // The null-tolerant lookup covers a save that happens before the view exists, in which
            // case the view model keeps its old address.
            if (this.FindViewByIdOrNull<EditText>(Resource.Id.EmailAddress) is { } emailAddressView)
            {
                ViewModel.UpdateEmailAddress(emailAddressView.Text ?? "");
            }
        }

        private void UpdateButtonState()
        {
            // A null or empty address disables sending.
            SendButton.Enabled = !string.IsNullOrEmpty(EmailAddress.Text);
        }

        public override bool OnSupportNavigateUp()
        {
            OnBackPressed();
            return false;
        }

        public override void OnBackPressed()
        {
            GarvivikApplication.Current.Shutdown();
        }

        public class Args : ActivityArgs<InitializationErrorActivity>
        {
        }

        public class SendCompletionDialog : OkOnlyDialog
        {
            /// <summary>
            /// The dialog's title and OK text come from string resources, and its message from the
            /// send result.
            /// </summary>
            public static SendCompletionDialog Create(string message, Context context)
                => Create<SendCompletionDialog, Result>(
                    context.GetString(Resource.String.view_confirm_initialization_error_completion_title),
                    message,
                    context.GetString(Resource.String.common_ok),
                    false
                );
#pragma warning disable CA1034 // シリアライズ可能ではない入れ子型の入れ子にしないでください
            [MessagePackObject(false), UsedImplicitly]
            public class Result : AnonymousResult
            {
            }
#pragma warning restore CA1034 // シリアライズ可能ではない入れ子型の入れ子にしないでください
        }
    }
}
