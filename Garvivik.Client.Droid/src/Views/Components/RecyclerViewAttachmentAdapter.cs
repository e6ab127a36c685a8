/*
 * Adapter for a horizontal strip of attachment thumbnails. Items come from the view model through
 * the getAttachmentFiles delegate, and the nested Updater diffs them into this adapter each time
 * the base adapter reloads. SetupWithRecyclerView attaches the adapter, a horizontal layout,
 * spacing and an observer that shows the strip only while it has items. Tapping a thumbnail
 * publishes its position, item and image view on AttachmentFileSelected.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using AndroidX.Lifecycle;
using AndroidX.RecyclerView.Widget;
using Garvivik.Client.Droid.Attachment;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Helpers;
using static AndroidX.RecyclerView.Widget.RecyclerView;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.Lifecycle;
using AndroidX.RecyclerView.Widget;
using Garvivik.Client.Droid.Attachment;
using Garvivik.Client.Droid.ViewModels;
using static AndroidX.RecyclerView.Widget.RecyclerView;

namespace Garvivik.Client.Droid.Views.Components
{
    public class RecyclerViewAttachmentAdapter<TViewModel> : ViewModelRecyclerViewAdapter<TViewModel>, IAttachmentAdapter
        where TViewModel : IViewModel
    {
        private readonly Updater _updater;
        private RecyclerView? _recyclerView;

        public IObservable<AttachmentFileSelectedArgs> AttachmentFileSelected => _attachmentFileSelected;
        private readonly Subject<AttachmentFileSelectedArgs> _attachmentFileSelected = new Subject<AttachmentFileSelectedArgs>();

        /// <summary>
        /// The count comes from the updater's cached list, so it always matches the Items that
        /// bindings and click handlers index into.
        /// </summary>
        public override int ItemCount => _updater.ItemCount;

        public RecyclerViewAttachmentAdapter(
            ILifecycleOwner owner,
            TViewModel viewModel,
            Func<TViewModel, IReadOnlyList<IIntermediateAttachmentFile>> getAttachmentFiles)
            : base(owner, viewModel)
        {
            // Constructing the Updater registers its reload operation with this adapter through
            // the base updater constructor.
            _updater = new Updater(this, viewModel, getAttachmentFiles);
        }

        public void SetupWithRecyclerView(RecyclerView recyclerView)
        {
            _recyclerView = recyclerView;
            recyclerView.SetAdapter(this);
            recyclerView.SetLayoutManager(new LinearLayoutManager(
                recyclerView.Context,
                orientation: LinearLayoutManager.Horizontal,
                reverseLayout: false));
            recyclerView.AddItemDecoration(new SpacingItemDecoration(
                Orientation.Horizontal,
                recyclerView.Resources.GetDimensionPixelOffset(Resource.Dimension.dp8)));
            // The observer acts only on later change notifications; registering it does not set
            // the strip's visibility by itself.
            RegisterAdapterDataObserver(new AutoCollapseOnAttachmentEmptyObserver(recyclerView));
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var viewHolder = new AttachmentViewHolder(this, parent);
            // The handler is attached once per holder, not per bind, so it reads the holder's
            // position at click time rather than capturing a position that recycling would make
            // stale.
            viewHolder.Thumbnail.Click += (sender, e) =>
            {
                var position = viewHolder.BindingAdapterPosition;
                // BindingAdapterPosition is negative (NO_POSITION) while the holder is being
                // removed or is not bound, and such clicks are ignored.
                if (position < 0) return;
                _attachmentFileSelected.OnNext(new AttachmentFileSelectedArgs(
                    position,
                    _updater.Items[position],
                    viewHolder.Thumbnail));
            };
            return viewHolder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var viewHolder = (AttachmentViewHolder)holder;
            var item = _updater.Items[position];
            // The load is started and not awaited, so binding returns immediately.
            viewHolder.LoadAttachmentFileAsync(item).Forget();
        }

        public void ScrollToLast()
            => _recyclerView?.SmoothScrollToPosition(ItemCount - 1);

        private class AutoCollapseOnAttachmentEmptyObserver : AdapterDataObserver
        {
            private readonly RecyclerView _recyclerView;
            public AutoCollapseOnAttachmentEmptyObserver(RecyclerView recyclerView)
            {
                _recyclerView = recyclerView;
            }

            /// <summary>
            /// Full changes, inserts and removes are the notifications handled here, since range
            /// changes and moves keep the item count the same.
            /// </summary>
            public override void OnChanged() => UpdateViewState();
            public override void OnItemRangeInserted(int positionStart, int itemCount) => UpdateViewState();
            public override void OnItemRangeRemoved(int positionStart, int itemCount) => UpdateViewState();

            private void UpdateViewState()
            {
                var adapter = _recyclerView.GetAdapter();
                if (adapter is null) return;

                // A positive item count maps to a visible state through ToViewState, and zero
                // items to a hidden one.
                _recyclerView.Visibility = (0 < adapter.ItemCount).ToViewState();
            }
        }

        public class AttachmentFileSelectedArgs
        {
            public int Index { get; }
            public IIntermediateAttachmentFile Item { get; }
            public ImageView ImageView { get; }

            public AttachmentFileSelectedArgs(int index, IIntermediateAttachmentFile item, ImageView imageView)
            {
                Index = index;
                Item = item;
                ImageView = imageView;
            }
        }

        private class Updater : CachedViewModelRecyclerViewUpdater<TViewModel, IIntermediateAttachmentFile>
        {
            private readonly Func<TViewModel, IReadOnlyList<IIntermediateAttachmentFile>> _getAttachmentFiles;

            public Updater(
                ViewModelRecyclerViewAdapter<TViewModel> adapter,
                TViewModel viewModel,
                Func<TViewModel, IReadOnlyList<IIntermediateAttachmentFile>> getAttachmentFiles)
                : base(adapter, viewModel)
            {
                _getAttachmentFiles = getAttachmentFiles;
            }

            /// <summary>
            /// Each reload asks the delegate for the view model's current attachment list.
            /// </summary>
            protected override IReadOnlyList<IIntermediateAttachmentFile> GetItemsCore() => _getAttachmentFiles(ViewModel);

            protected override DiffUtil.Callback GetDiffUtilCallback(in IReadOnlyList<IIntermediateAttachmentFile> oldItems, in IReadOnlyList<IIntermediateAttachmentFile> newItems)
            {
                // IsSameItem decides identity, so a changed file keeps its row. Equals decides
                // whether the row must be rebound. Both are called on the old item.
                return new DelegateDiffUtilCallback<IIntermediateAttachmentFile>(
                    oldItems, newItems,
                    (x, y) => x.IsSameItem(y), (x, y) => x.Equals(y));
            }
        }
    }
}
