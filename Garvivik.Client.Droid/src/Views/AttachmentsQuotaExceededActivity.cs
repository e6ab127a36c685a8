/*
 * Shows an overlay when the attachment storage quota is exceeded, listing the attachment files
 * that would be removed and offering either a plan upgrade or removal. The view model is created
 * and its initialization is started without awaiting. OnViewCreated then sets up the toolbar, the
 * tinted icon, the attachment list and both buttons, and SetupView binds the view model's
 * observable descriptions to text views. The screen closes after a removal finishes or when the
 * view model reports the plan upgraded, while the back key sends the user to the home screen and
 * leaves the overlay in place.
 */
using System;
using System.Reactive;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using JetBrains.Annotations;
using MessagePack;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics.Procedures.Attachment;
using Nito.AsyncEx;

namespace Garvivik.Client.Droid.Views
{
    [Activity(Label = "@string/view_miscellaneous_attachments_quota_exceeded", LaunchMode = LaunchMode.SingleTop,
        ScreenOrientation = ScreenOrientation.Portrait)]
    [UsedImplicitly]
    public class AttachmentsQuotaExceededActivity : OverlayActivityBase<AttachmentsQuotaExceededActivity.Args, AttachmentsQuotaExceededViewModel>
    {
        protected override int LayoutResource => Resource.Layout.view_overlay_attachments_quota_exceeded;

        protected override bool RequireApplicationStarted => true;
        protected override ToolbarType ToolbarType => ToolbarType.Undefined;

        /// <summary>
        /// Set in OnViewCreated and bound to the view model's RemovingAttachmentFiles, so the list
        /// shows whatever that property holds.
        /// </summary>
        private DetailViewAttachmentAdapter<AttachmentsQuotaExceededViewModel> _adapter;

        protected override AttachmentsQuotaExceededViewModel CreateViewModel(IViewStateLifecycle lifecycle)
            => new AttachmentsQuotaExceededViewModel(lifecycle);

        /// <summary>
        /// Initialization runs without being awaited, so the layout is built before any data
        /// arrives; the descriptions reach the screen later through the SetupView subscriptions.
        /// </summary>
        protected override void InitializeViewModel(AttachmentsQuotaExceededViewModel viewModel, Args args)
            => viewModel.InitializeAsync().Forget();

        protected override void OnViewCreated()
        {
            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);

            // Despite its name, this variable holds the QuotaTermDescription text view; the tinted
            // arrow is drawn at its start edge.
            var upgradeButton = FindViewById<TextView>(Resource.Id.QuotaTermDescription);
            // The drawable is mutated before tinting so the shared drawable used elsewhere keeps
            // its colour.
            var icon = GetDrawable(Resource.Drawable.ic_arrow_right).Mutate();
            icon.SetTint(GetColor(Resource.Color.age_color_maple));
            upgradeButton.SetCompoundDrawablesWithIntrinsicBounds(icon, null, null, null);

            // The selector tells the shared adapter which view model collection to display, and
            // the view lifecycle owner scopes its updates.
            _adapter = new DetailViewAttachmentAdapter<AttachmentsQuotaExceededViewModel>(
                ViewLifecycleOwner, ViewModel, vm => vm.RemovingAttachmentFiles);
            _adapter.SetupWithRecyclerView(FindViewById<RecyclerView>(Resource.Id.RemovingAttachments));

            FindViewById<Button>(Resource.Id.TransitionToUpgradePlanGuidanceButton)
                .ClickAsViewAction(this, () =>
                {
                    StartActivity(new PlanGuidanceActivity.Args().ToIntent(this));
                });

            FindViewById<Button>(Resource.Id.RemoveButton)
                .ClickAsViewAction(this,
                    async () =>
                    {
                        // Finish is reached only after the removal completes; if
                        // RemoveAttachmentFilesAsync throws, the overlay stays open.
                        await ViewModel.RemoveAttachmentFilesAsync();

                        Finish();
                    });
        }

        protected override void SetupView(AttachmentsQuotaExceededViewModel viewModel)
        {
            // Each subscription is registered with SetupViewCleanable, so it shares that
            // container's lifetime rather than the activity's.
            viewModel
                .QuotaSizeDescription
                .SubscribeWeakWithLogging(x => FindViewById<TextView>(Resource.Id.QuotaSizeDescription).Text = x)
                .AddTo(SetupViewCleanable);

            viewModel
                .QuotaTermDescription
                .SubscribeWeakWithLogging(x => FindViewById<TextView>(Resource.Id.QuotaTermDescription).Text = x)
                .AddTo(SetupViewCleanable);

            // Any value emitted by CurrentPlanUpgraded closes the overlay, whatever it carries.
            viewModel.CurrentPlanUpgraded
                .SubscribeWeakWithLogging(_ => Finish())
                .AddTo(SetupViewCleanable);
        }

        public class Args : OverlayActivityArgs<AttachmentsQuotaExceededActivity>
        {
            /// <summary>
            /// Priority is computed and marked IgnoreMember, so MessagePack leaves it out of the
            /// serialized arguments.
            /// </summary>
            [IgnoreMember]
            public override OverlayPriority Priority => OverlayPriority.QuotaExceeded;
        }

        /// <summary>
        /// The base method is never called, so back does not close the overlay; instead a
        /// home-screen intent moves the app to the background with the overlay still on its task.
        /// </summary>
        public override void OnBackPressed()
        {
            var startMain = new Intent(Intent.ActionMain);
            startMain.AddCategory(Intent.CategoryHome);
            startMain.AddFlags(ActivityFlags.NewTask | ActivityFlags.ResetTaskIfNeeded);
            StartActivity(startMain);
        }
    }
}
