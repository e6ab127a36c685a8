/*
 * Tab page listing diary entries from a DiaryListViewModel, also supplying the title, search hint,
 * search arguments and new-entry arguments required by DiaryNoteFragment.IChildFragment. Each
 * created view gets an adapter whose item taps open the diary detail page and whose image taps
 * open the image viewer. An empty-view observer is registered on that adapter. On each resume, the
 * padding of the list and empty view follows the tab activity's margin. Image deletions made in
 * the viewer are applied through the view model and followed by a reload.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Serialization;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using MessagePack;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Logics;
using AndroidX.RecyclerView.Widget;
using Garvivik.Shared;
using Garvivik.Client.Droid.Infrastructures;

namespace Garvivik.Client.Droid.Views
{
    public class DiaryListFragment : ViewModelFragmentBase<DiaryListFragment.Args, DiaryListViewModel>, DiaryNoteFragment.IChildFragment
    {
        protected override int LayoutResource => Resource.Layout.FragmentDiaryListLayout;

        protected override bool RequireApplicationStarted => true;

        public int Title => Resource.String.tabtitle_diarylist;

        public int SearchHint => Resource.String.search_hint_diarylist;

        public enum SectionStyle
        {
            NoOffset,
            Offset,
            FullBleedWithNoOffset,
            FullBleedWithOffset
        }

        public ActivityArgs GetSearchArgs() => new DiarySearchActivity.Args();
        
        public ActivityArgs GetCreateItemArgs() => DiaryEditActivity.Args.CreateNewOrModifyDate(null, null);

        /// <summary>
        /// Scrolls the list back to its first item; nothing happens if the list view is not found.
        /// </summary>
        public void OnMainTabReselected()
        {
            var list = View.FindViewById<RecyclerView>(Resource.Id.diaries_list);
            list?.SmoothScrollToPosition(0);
        }

        public static DiaryListFragment CreateInstance() => new Args().CreateFragment();

        public class Args : FragmentArgs<DiaryListFragment>
        {
        }

        public DiaryListFragment()
        {
            OnViewCreatedAsObservable.SubscribeWeakWithLogging(_ =>
            {
                // 一覧
                var adapter = new DiaryListAdapter<DiaryListViewModel>(
                    ViewLifecycleOwner, 
                    ViewModel,
                    x => x.Items);

                adapter.ItemSelected.SubscribeAsViewAction(this, item =>
                {
                    this.StartActivityIfAttached<DiaryDetailActivity>(DiaryDetailActivity.Args.CreateAllPage(item.Id));
                }).AddTo(ViewCleanable);

                adapter.AttachmentFileSelected.SubscribeAsViewAction(this, item =>
                {
                    var args = new ImageDetailActivity.Args(item.Item1.Images, 0, true);
                    // The diary id is serialized and passed with the viewer request. It comes back
                    // as SerializedParameters in the ImageDetailResult handler below, which needs
                    // it to know which entry the image belongs to. The viewer starts at the first
                    // image.
                    args.ShowActivity(this, item.Item2, BundleSerializer.Serialize(item.Item1.Id));
                }).AddTo(ViewCleanable);

                var list = View.FindById<RecyclerView>(Resource.Id.diaries_list);
                var empty = View.FindById<View>(Resource.Id.empty_view);

                adapter.SetupWithRecyclerView(list);
                // Registers an observer that links the list and the empty view to the adapter's
                // data changes.
                adapter.RegisterAdapterDataObserver(new RecyclerViewAdapterEmptyViewObserver(list, empty));

            }).AddTo(LifetimeCleanable);

            OnResumeAsObservable.SubscribeWeakWithLogging(x =>
            {
                var list = View.FindById<RecyclerView>(Resource.Id.diaries_list);
                var empty = View.FindById<View>(Resource.Id.empty_view);

                // Bottom padding for both views comes from the tab activity's GetTabTopMargin,
                // falling back to 0 when the fragment has no activity. It is reapplied on each
                // resume.
                var offset = ((IMainTabActivity)Activity)?.GetTabTopMargin() ?? 0;
                list.SetPadding(0, 0, 0, offset);
                empty.SetPadding(0, 0, 0, offset);
            }).AddTo(LifetimeCleanable);
            
            // 画像が削除されていたら削除する
            this.RegisterOnViewResult<ImageDetailResult>(async result =>
            {
                // Only deletions of files that carry an attachment id are handled, since the view
                // model call needs that id's value.
                if (!result.IsDelete || result.DeleteTargetFile.AttachmentFileId.HasValue == false)
                {
                    return;
                }

                // Recovers the diary id sent with the viewer request, then deletes the file before
                // reloading so that the reload reflects the deletion.
                var id = BundleSerializer.Deserialize<ClientDiaryId>(result.SerializedParameters);
                await ViewModel.DeleteAttachmentFileAsync(id, result.DeleteTargetFile.AttachmentFileId.Value);
                await ViewModel.ReloadAsync();
            });
        }

        protected override DiaryListViewModel CreateViewModel(IViewStateLifecycle lifecycle)
        {
            return new DiaryListViewModel(lifecycle);
        }

        protected override void InitializeViewModel(DiaryListViewModel viewModel, Args args)
        {
            viewModel.InitializeAsync().Forget();
        }

        protected override void SetupView(DiaryListViewModel viewModel, View view)
        {
        }
    }
}
