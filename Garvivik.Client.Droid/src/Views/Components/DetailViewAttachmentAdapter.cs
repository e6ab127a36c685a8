/*
 * Horizontal attachment list for a detail screen, backed by its own snapshot _items. Each true
 * value from the view model's Prepared stream triggers Reload. Reload fetches the current list
 * through the supplied function, diffs it against the snapshot by attachment id, then swaps the
 * snapshot and dispatches the changes. Tapping a thumbnail publishes its position, item and image
 * view on AttachmentFileSelected. SetupWithRecyclerView attaches the adapter to a RecyclerView and
 * must run before ScrollToLast has any effect.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Logics.Procedures.Attachment;

namespace Garvivik.Client.Droid.Views.Components
{
    public class DetailViewAttachmentAdapter<TViewModel> : ViewModelRecyclerViewAdapter<TViewModel>, IAttachmentAdapter
        where TViewModel : ViewModels.IViewModel
    {
        public class AttachmentFileSelectedArgs
        {
            public int Index { get; }
            public AttachmentFileListItem Item { get; }
            public ImageView ImageView { get; }

            public AttachmentFileSelectedArgs(int index, AttachmentFileListItem item, ImageView imageView)
            {
                Index = index;
                Item = item;
                ImageView = imageView;
            }
        }
        
        private readonly Subject<AttachmentFileSelectedArgs> _attachmentFileSelected = new Subject<AttachmentFileSelectedArgs>();
        private readonly Func<TViewModel, IReadOnlyList<AttachmentFileListItem>> _getAttachmentFiles;
        private AndroidX.RecyclerView.Widget.RecyclerView? _recyclerView;
        protected override bool ReloadOnPrepared => false;

        /// <summary>
        /// Starting empty makes ItemCount 0 before the first Reload, so the first diff reports
        /// every item as inserted.
        /// </summary>
        private IReadOnlyList<AttachmentFileListItem> _items = Array.Empty<AttachmentFileListItem>();

        public IObservable<AttachmentFileSelectedArgs> AttachmentFileSelected => _attachmentFileSelected;

        public override int ItemCount => _items.Count;

        public DetailViewAttachmentAdapter(ILifecycleOwner owner, TViewModel viewModel, Func<TViewModel, IReadOnlyList<AttachmentFileListItem>> getAttachmentFiles) : base(owner, viewModel)
        {
            _getAttachmentFiles = getAttachmentFiles;

            // Only true values reload. The subscription is added to LifetimeCleanable, so it ends
            // when the adapter is cleaned up.
            viewModel.Prepared.Where(x => x).SubscribeWeakWithLogging(_ => Reload())
                .AddTo(LifetimeCleanable);
        }

        public void SetupWithRecyclerView(AndroidX.RecyclerView.Widget.RecyclerView recyclerView)
        {
            _recyclerView = recyclerView;
            recyclerView.SetAdapter(this);
            recyclerView.SetLayoutManager(new LinearLayoutManager(recyclerView.Context, LinearLayoutManager.Horizontal, false));

            recyclerView.AddItemDecoration(new SpacingItemDecoration(Orientation.Horizontal, recyclerView.Resources.GetDimensionPixelOffset(Resource.Dimension.spacing_12)));
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(Android.Views.ViewGroup parent, int viewType)
        {
            var viewHolder = new AttachmentViewHolder(this, parent);

            viewHolder.Thumbnail.Click += (sender, e) =>
            {
                // AdapterPosition is NoPosition while the row is being removed or a layout is
                // pending. Such taps are ignored instead of indexing out of range.
                var position = viewHolder.AdapterPosition;
                if (position == RecyclerView.NoPosition) return;
                var item = _items[position];
                _attachmentFileSelected.OnNext(new AttachmentFileSelectedArgs(position, item, viewHolder.Thumbnail));
            };

            return viewHolder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var viewHolder = (AttachmentViewHolder)holder;
            var item = _items[position];

            // The load is not awaited. The holder itself cancels an earlier load when a different
            // item is bound.
            viewHolder.LoadAttachmentFileAsync(item).Forget();
        }

        public void ScrollToLast()
        {
            // This does nothing until SetupWithRecyclerView has stored the RecyclerView.
            _recyclerView?.SmoothScrollToPosition(ItemCount - 1);
        }

        private void Reload()
        {
            var oldItems = _items;
            var newItems = _getAttachmentFiles(ViewModel);
            // The diff runs against the old snapshot before the swap, and dispatch comes after it,
            // so binds triggered by dispatch read the new list. Example: old [A,B] and new [B,C]
            // give a removal at 0 and an insertion at 1, and B is not rebound.
            var diff = DiffUtil.CalculateDiff(new AttachmentFileListItemDiffCallBack(ref oldItems, ref newItems));
            _items = newItems;
            diff.DispatchUpdatesTo(this);
        }
    }
}
