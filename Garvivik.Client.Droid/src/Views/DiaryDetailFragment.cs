/*
 * Shows one diary entry: its body text with auto links, and a list of attached images. The view
 * model loads the entry by the id in the arguments. Each time the view is created, an attachment
 * adapter is bound to the list, and tapping an image opens the full image viewer. A delete result
 * from that viewer removes the file and reloads. The hosting activity calls
 * NotifyAfterAttachedAsync after new files are added.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.OS;
using AndroidX.RecyclerView.Widget;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using MessagePack;

namespace Garvivik.Client.Droid.Views
{
    public class DiaryDetailFragment : ViewModelFragmentBase<DiaryDetailFragment.Args, DiaryDetailItemViewModel>
    {
        private DetailViewAttachmentAdapter<DiaryDetailItemViewModel> _adapter;

        protected override bool RequireApplicationStarted => true;

        public DiaryDetailFragment()
        {
            OnViewCreatedAsObservable.SubscribeWeakWithLogging(args =>
            {
                // Recreated for every view creation and tied to the view lifecycle; its tap
                // subscription is disposed with the view.
                _adapter = new DetailViewAttachmentAdapter<DiaryDetailItemViewModel>(
                    ViewLifecycleOwner,
                    ViewModel,
                    x => x.Images);

                var attachments = args.View.FindById<RecyclerView>(2131296872);
                _adapter.SetupWithRecyclerView(attachments);

                _adapter.AttachmentFileSelected
                    .SubscribeAsViewAction(this, item =>
                    {
                        // Opens the viewer at the tapped index and passes the tapped image view
                        // along with the launch.
                        new ImageDetailActivity.Args(ViewModel.Images, item.Index, true)
                            .ShowActivity(this, item.ImageView);
                    })
                    .AddTo(ViewCleanable);
            }).AddTo(LifetimeCleanable);

            this.RegisterOnViewResult<ImageDetailResult>(
                async result =>
                {
                    // 添付ファイル削除
                    if (!result.IsDelete || !result.DeleteTargetFile.AttachmentFileId.HasValue) return;

                    await ViewModel.DeleteAttachmentFileAsync(result.DeleteTargetFile.AttachmentFileId.Value);
                    await ViewModel.ReloadAsync();
                });
        }

        protected override int LayoutResource => 2131493019;

        public async Task NotifyAfterAttachedAsync()
        {
            await ViewModel.ReloadAsync();
            // Reload may resume off the UI thread, so the code switches back to the main thread
            // before touching views.
            await UIDispatcher.OnMainThread();

            AttachmentFileHelper.NotifyAfterAttached(
                this,
                View.FindById<Android.Widget.ScrollView>(2131296867),
                _adapter,
                scroll => View.FindById<Android.Widget.TextView>(2131296873).Top <
                          scroll.ScrollY,
                scroll => { scroll.SmoothScrollTo(0, 0); });
        }

        protected override DiaryDetailItemViewModel CreateViewModel(IViewStateLifecycle lifecycle)
        {
            return new DiaryDetailItemViewModel(lifecycle);
        }

        protected override void InitializeViewModel(DiaryDetailItemViewModel viewModel, Args args)
        {
            viewModel.InitializeAsync(args.Id).Forget();
        }

        protected override void SetupView(DiaryDetailItemViewModel viewModel, global::Android.Views.View view)
        {
            var body = view.FindById<Android.Widget.TextView>(2131296873);
            body.Text = ViewModel.Diary.Body;
            body.SetSelectedAutoLink();

            var attachments = view.FindById<RecyclerView>(2131296872);
            // The attachment list is hidden when the entry has no images.
            attachments.Visibility = (ViewModel.Images.Count > 0).ToViewState();
        }

        public class Args : FragmentArgs<DiaryDetailFragment>
        {
            [Key(0)]
            public ClientDiaryId Id { get; set; }
        }
    }
}
