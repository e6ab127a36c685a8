/*
 * Collects an email address for a migration inquiry and sends it after the user confirms. Typing
 * enables the send button whenever the field is not empty. A click validates the address, shows
 * any validation message, and on success opens a confirmation dialog that carries the address as
 * its parameter. The dialog's result reaches the handler registered in the constructor, which
 * sends through the view model under a progress dialog and opens DataMigrationInquirySentActivity
 * on success. The typed address is copied into the view model when state is saved, and SetupView
 * restores it into the field.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using AndroidX.AppCompat.App;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Migration.FromV1;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using MessagePack;
using System.Threading.Tasks;
using static Garvivik.Client.Droid.Views.Helpers.EventHandlerHelper;
using Resource = Garvivik.Client.Droid.Resource;

namespace Garvivik.Client.Droid.Views
{
    [Activity(Label = "@string/view_datamigration_fromv1_inquiry", ScreenOrientation = ScreenOrientation.Portrait)]
    public class DataMigrationInquiryActivity : ViewModelActivityBase<DataMigrationInquiryActivity.Args, DataMigrationInquiryViewModel>
    {
        public class Args : ActivityArgs<DataMigrationInquiryActivity>
        {
            /// <summary>
            /// The migration error is serialized under MessagePack key 0 and may be null; it is
            /// passed unchanged to the view model's initialization.
            /// </summary>
            [Key(0)]
            public MigrationStatus.Error? Error { get; set; }
        }
        
        public class SendConfirmationDialog : OkCancelDialog<string>
        {
            public static SendConfirmationDialog Create(string emailAddress, Context context)
            {
                // The email address becomes the dialog parameter returned in the result, and it is
                // also formatted into the description text. The confirm button uses the common Yes
                // label.
                return Create<SendConfirmationDialog, Result>(emailAddress, context.GetString(Resource.String.view_datamigration_fromv1_inquiry_send_title), string.Format(context.GetString(Resource.String.view_datamigration_fromv1_inquiry_send_description), emailAddress), context.GetString(Resource.String.common_yes), null);
            }
            
            [MessagePack.MessagePackObject(false)]
            [UsedImplicitly]
            public new class Result : OkCancelDialog<string>.AnonymousResult
            {
            }
        }

        private Android.Widget.EditText EmailAddress => 
            FindViewById<Android.Widget.EditText>(Resource.Id.view_datamigration_fromv1_inquiry_email)!;
        private Android.Widget.Button SendButton => 
            FindViewById<Android.Widget.Button>(Resource.Id.view_datamigration_fromv1_inquiry_send)!;
        
        protected override bool RequireApplicationStarted => false;

        protected override int LayoutResource => Resource.Layout.activity_datamigration_fromv1_inquiry;
        protected override ToolbarType ToolbarType => ToolbarType.Close;

        public DataMigrationInquiryActivity()
        {
            // Canceling does nothing. The using declaration keeps the progress dialog up until the
            // handler ends. The send button stays disabled during the request, and the finally
            // block recomputes its state from the field text, even if sending throws.
            RegisterOnViewResult<SendConfirmationDialog.Result>(async x =>
            {
                if (x.IsCanceled)
                {
                    return;
                }
                
                var emailAddress = x.Parameter;
                
                using var _ = await ProgressIndicatorDialog.Create(ProgressIndicatorDialog.ProgressKind.Communicating).ShowAsync(this);
                
                SendButton.Enabled = false;
                try
                {
                    var result = await ViewModel.SendAsync(emailAddress!);
                    
                    // The await may resume off the main thread, so control returns to the main
                    // thread before any view is touched.
                    await UIDispatcher.OnMainThread();
                    
                    result.DisplayMessageIfNeeded(this);

                    if (result.IsSucceeded)
                    {
                        StartActivity(new DataMigrationInquirySentActivity.Args().ToIntent(this));
                    }
                }
                finally
                {
                    await UIDispatcher.OnMainThread();
                    UpdateButtonState();
                }
            });
        }

        protected override DataMigrationInquiryViewModel CreateViewModel(IViewStateLifecycle lifecycle)
        {
            return new DataMigrationInquiryViewModel(this);
        }

        protected override void InitializeViewModel(DataMigrationInquiryViewModel viewModel, Args args)
        {
            viewModel.InitializeAsync(args.Error).Forget();
        }

        protected override void OnViewCreated()
        {
            EmailAddress.TextChanged += (_, _) => UpdateButtonState();
            Helpers.EventHandlerHelper.ClickAsViewAction(SendButton, this, () =>
            {
                var validation = ViewModel.ValidateEmailAddress(EmailAddress.Text!);
                validation.DisplayMessageIfNeeded(this);
                // When validation fails, a completed task is returned, so no dialog opens and the
                // message shown above is the only feedback.
                return validation.IsSucceeded ? SendConfirmationDialog.Create(EmailAddress.Text ?? "", this).ShowAsync(this) : Task.CompletedTask;
            }, ExecutingViewState.KeepCurrent);
        }

        protected override void SetupView(DataMigrationInquiryViewModel viewModel)
        {
            EmailAddress.Text = viewModel.EmailAddress;
            
            if (string.IsNullOrEmpty(viewModel.EmailAddress))
            {
                // Post defers the focus request until the view is ready, so an empty field is
                // focused for typing.
                EmailAddress.Post(() => EmailAddress.RequestFocus());
            }
        }

        protected override void PrepareSaveInstanceState()
        {
            base.PrepareSaveInstanceState();

            // Returns early when the field is not found; otherwise its text, or an empty string,
            // is stored so that SetupView can restore it.
            var emailAddressView = FindViewByIdOrNull<Android.Widget.EditText>(Resource.Id.view_datamigration_fromv1_inquiry_email);
            if (emailAddressView is null)
            {
                return;
            }
            
            ViewModel.UpdateEmailAddress(emailAddressView.Text ?? "");
        }

        private void UpdateButtonState()
        {
            // Only emptiness is checked here; the format is checked when the button is clicked.
            SendButton.Enabled = !string.IsNullOrEmpty(EmailAddress.Text);
        }
    }
}
