/*
 * Shows a confirmation screen after an inquiry has been sent. It takes no arguments and keeps no
 * state, so it uses the shared empty view model and leaves the setup hooks empty. Its only
 * behavior is setting the layout's toolbar as the action bar and sending Back to the launcher
 * instead of returning to the inquiry form.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Infrastructures;
using MessagePack;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// SingleTop reuses an instance already at the top of the task instead of stacking a second
    /// one.
    /// </summary>
    [Activity(Label = "@string/view_datamigration_fromv1_inquiry_sent", LaunchMode = LaunchMode.SingleTop, ScreenOrientation = ScreenOrientation.Portrait)]
    public class DataMigrationInquirySentActivity : ViewModelActivityBase<DataMigrationInquirySentActivity.Args, EmptyViewModel>
    {
        public class Args : ActivityArgs<DataMigrationInquirySentActivity>
        {
        }

        protected override bool RequireApplicationStarted => false;

        protected override int LayoutResource => Resource.Layout.activity_datamigration_fromv1_transition;
        protected override ToolbarType ToolbarType => ToolbarType.Undefined;
        
        /// <summary>
        /// The activity is not finished here; the home intent moves the user to the launcher.
        /// </summary>
        public override void OnBackPressed()
        {
            // Go back to home screen.
            var intent = new Intent(Intent.ActionMain);
            intent.AddCategory(Intent.CategoryHome);
            intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ResetTaskIfNeeded);
            StartActivity(intent);
        }

        protected override EmptyViewModel CreateViewModel(IViewStateLifecycle lifecycle)
        {
            return EmptyViewModel.Instance;
        }

        protected override void InitializeViewModel(EmptyViewModel viewModel, Args args) { }

        protected override void OnViewCreated()
        {
            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar)!;
            SetSupportActionBar(toolbar);
        }

        protected override void SetupView(EmptyViewModel viewModel) { }
    }
}
