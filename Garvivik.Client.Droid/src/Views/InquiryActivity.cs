/*
 * Shows an inquiry screen whose explanatory message and toolbar style depend on the inquiry kind
 * passed in Args, and sends the entered email address through InquiryViewModel. SetupView copies
 * the view model's title and stored address into the views, and the send button stays enabled only
 * while the address field is non-empty. Pressing it shows a progress dialog, awaits SendAsync with
 * the default shared preferences, and reports success or failure in a close-only dialog with the
 * returned message. Before instance state is saved, the typed address is written back into the
 * view model so it holds the latest text.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Preference;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Shared;
using MessagePack;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// お問い合わせの画面を表します。
    /// </summary>
    [Activity(Label = "@string/view_miscellaneous_inquiry", WindowSoftInputMode = SoftInput.AdjustResize, ScreenOrientation = ScreenOrientation.Portrait)]
    [UsedImplicitly]
    public class InquiryActivity : ViewModelActivityBase<InquiryActivity.Args, InquiryViewModel>
    {
        /// <summary>
        /// 引数のオブジェクトを表します。
        /// </summary>
        public class Args : ActivityArgs<InquiryActivity>
        {
            /// <summary>
            /// <see cref="InquiryKind"/>のバインドのための空のコンストラクタです。
            /// </summary>
            [Obsolete("シリアライザー専用です。", true)]
            public Args()
            {
            }

            /// <summary>
            /// お問合せ種別を指定して初期化します。
            /// </summary>
            /// <param name="inquiryKind">お問合せ種別。</param>
            public Args(InquiryKind inquiryKind)
            {
                // Kept in the Key(0) property so the kind is carried through MessagePack
                // serialization of the arguments.
                InquiryKind = inquiryKind;
            }

            /// <summary>
            /// お問合せ種別。
            /// </summary>
            [Key(0)]
            public InquiryKind InquiryKind { get; set; }
        }

        /// <summary>
        /// 送信完了を表します。
        /// </summary>
        public class SendCompletionDialog : OkOnlyDialog
        {
            /// <summary>
            /// <see cref="OkOnlyDialog"/>のインスタンスを作成します。
            /// </summary>
            /// <param name="title">タイトル。</param>
            /// <param name="message">メッセージ。</param>
            /// <param name="context"><see cref="Context"/>。</param>
            /// <returns><see cref="OkOnlyDialog"/>のインスタンス。</returns>
            public static SendCompletionDialog Create(string title, string message, Android.Content.Context context)
            {
                // Uses the localized close string as the single button label; the Result type
                // argument ties the dialog to the empty MessagePack result class below.
                return Create<SendCompletionDialog, Result>(title, message, context.GetString(Resource.String.dialog_close), false);
            }

            /// <summary>
            /// 《MessagePackの規約上、これは必要です。》
            /// </summary>
            [MessagePackObject(false)]
            [UsedImplicitly]
            public class Result : AnonymousResult
            {
            }
        }

        /// <summary>
        /// <see cref="TitleText"/>を取得します。
        /// </summary>
        private TextView TitleText => FindViewById<TextView>(Resource.Id.inquiry_title_text);

        /// <summary>
        /// <see cref="MessageText"/>を取得します。
        /// </summary>
        private TextView MessageText => FindViewById<TextView>(Resource.Id.inquiry_message_text);

        /// <summary>
        /// <see cref="EmailAddress"/>を取得します。
        /// </summary>
        private EditText EmailAddress => FindViewById<EditText>(Resource.Id.inquiry_email_address);

        /// <summary>
        /// <see cref="SendButton"/>を取得します。
        /// </summary>
        private Button SendButton => FindViewById<Button>(Resource.Id.inquiry_send_button);

        /// <inheritdoc />
        protected override bool RequireApplicationStarted => true;

        /// <inheritdoc />
        protected override int LayoutResource => Resource.Layout.activity_inquiry;

        /// <inheritdoc />
        protected override ToolbarType ToolbarType => Arguments?.InquiryKind == InquiryKind.ManualSynchronizationError
                                                          ? ToolbarType.Close
                                                          : ToolbarType.Back;

        /// <inheritdoc />
        protected override InquiryViewModel CreateViewModel(IViewStateLifecycle lifecycle)
        {
            return new InquiryViewModel(this);
        }

        /// <inheritdoc />
        protected override void InitializeViewModel(InquiryViewModel viewModel, Args args)
        {
            // The returned task is not awaited here, so this method returns before InitializeAsync
            // has finished.
            viewModel
               .InitializeAsync(args.InquiryKind)
               .Forget();
        }

        /// <inheritdoc />
        protected override void OnViewCreated()
        {
            // Re-evaluates the send button on every edit, so typing into an empty field enables it
            // and clearing the field disables it again.
            EmailAddress.TextChanged += (_, _) => UpdateButtonState();
            // Only two kinds are handled; any other kind throws ArgumentOutOfRangeException, so a
            // new InquiryKind value needs its own message here.
            switch (Arguments.InquiryKind)
            {
                case InquiryKind.LegacyWebQuestion:
                    MessageText.Text = GetString(Resource.String.view_miscellaneous_inquiry_requirement_product_message);
                    break;
                case InquiryKind.ManualSynchronizationError:
                    MessageText.Text = GetString(Resource.String.view_miscellaneous_inquiry_requirement_service_message);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // ReSharper disable once AsyncVoidLambda
            SendButton.ClickAsViewAction(this, async () =>
                                               {
                                                   // The using declaration disposes the progress dialog
                                                   // only when the whole handler ends, so it stays open
                                                   // through the result dialog and the finally block,
                                                   // and is also disposed if an exception escapes.
                                                   using var _ =
                                                       await ProgressIndicatorDialog
                                                            .Create(ProgressIndicatorDialog.ProgressKind.Communicating)
                                                            .ShowAsync(this);
                                                   // Disabled while sending so a second tap cannot
                                                   // start another send; the finally block later
                                                   // restores the state from the address text rather
                                                   // than forcing it on.
                                                   SendButton.Enabled = false;
                                                   try
                                                   {
                                                       // A null Text is sent as an empty string.
                                                       var result =
                                                           await ViewModel
                                                                .SendAsync(EmailAddress.Text ?? "",
                                                                           PreferenceManager
                                                                              .GetDefaultSharedPreferences(this));
                                                       // Switches back to the main thread before touching
                                                       // dialogs and views after the awaited send.
                                                       await UIDispatcher.OnMainThread();
                                                       // Both branches show the same dialog type with
                                                       // result.Message; only the title string differs.
                                                       if (result.IsSucceeded)
                                                       {
                                                           await SendCompletionDialog
                                                                .Create(GetString(Resource.String.view_miscellaneous_inquiry_message_send_completion_title),
                                                                        result.Message, this)
                                                                .ShowAsync(this);
                                                       }
                                                       else
                                                       {
                                                           await SendCompletionDialog
                                                                .Create(GetString(Resource.String.view_miscellaneous_inquiry_message_send_failure_title),
                                                                        result.Message, this)
                                                                .ShowAsync(this);
                                                       }
                                                   }
                                                   finally
                                                   {
                                                       // Runs even if SendAsync or a dialog throws, so the
                                                       // button does not stay disabled after a failure.
                                                       await UIDispatcher.OnMainThread();
                                                       UpdateButtonState();
                                                   }
                                               }, ExecutingViewState.KeepCurrent);
        }

        /// <inheritdoc />
        protected override void SetupView(InquiryViewModel viewModel)
        {
            TitleText.Text = viewModel.Title;
            // When the view model has no stored address, the field is set to an empty or null
            // value and the focus request below follows.
            EmailAddress.Text = viewModel.EmailAddress;
            if (string.IsNullOrEmpty(viewModel.EmailAddress))
            {
                // Post queues the focus request on the view's message queue, so it runs after the
                // current UI work, and only when there is no stored address to show.
                EmailAddress.Post(() => EmailAddress.RequestFocus());
            }
        }

        /// <inheritdoc/>
        protected override void PrepareSaveInstanceState()
        {
            base.PrepareSaveInstanceState();
            // Uses the null-returning lookup and skips the copy when the field cannot be found.
            if (!(FindViewByIdOrNull<EditText>(Resource.Id.inquiry_email_address) is { } emailAddress))
            {
                return;
            }

            // An empty field is stored as an empty string rather than null.
            ViewModel.UpdateEmailAddress(emailAddress.Text ?? "");
        }

        /// <summary>
        /// 送信ボタンの状態を更新します。
        /// </summary>
        private void UpdateButtonState()
        {
            // Any non-empty text enables the button; no format check of the address happens here.
            SendButton.Enabled = !string.IsNullOrEmpty(EmailAddress.Text);
        }
    }
}
