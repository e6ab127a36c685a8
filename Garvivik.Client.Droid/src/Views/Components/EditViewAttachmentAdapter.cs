/*
 * Horizontal attachment list for an edit screen that keeps no snapshot. The count, binding and tap
 * lookup all call the supplied function on the view model's current list. No diffing happens here,
 * so whoever changes that list must send the adapter's notify calls. The observer added in
 * SetupWithRecyclerView sets the RecyclerView's visibility from whether items remain, whenever the
 * set changes or items are inserted or removed.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Garvivik.Client.Droid.Attachment;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;

namespace Garvivik.Client.Droid.Views.Components
{
    public class EditViewAttachmentAdapter<TViewModel> : ViewModelRecyclerViewAdapter<TViewModel>, IAttachmentAdapter
        where TViewModel : ViewModels.IViewModel
    {
        public class AttachmentFileSelectedArgs
        {
            public int Index { get; }
            /// <summary>
            /// Items may lack an AttachmentFileId. AttachmentViewHolder reloads those on every
            /// bind.
            /// </summary>
            public IIntermediateAttachmentFile Item { get; }
            public ImageView ImageView { get; }

            public AttachmentFileSelectedArgs(int index, IIntermediateAttachmentFile item, ImageView imageView)
            {
                Index = index;
                Item = item;
                ImageView = imageView;
            }
        }

        private readonly Subject<AttachmentFileSelectedArgs> _attachmentFileSelected = new Subject<AttachmentFileSelectedArgs>();
        private readonly Func<TViewModel, IReadOnlyList<IIntermediateAttachmentFile>> _attachmentFiles;
        private AndroidX.RecyclerView.Widget.RecyclerView? _recyclerView;

        public IObservable<AttachmentFileSelectedArgs> AttachmentFileSelected => _attachmentFileSelected;

        /// <summary>
        /// The count is recomputed on every call, so it follows the view model's list even between
        /// notifications.
        /// </summary>
        public override int ItemCount => _attachmentFiles(ViewModel).Count;

        public EditViewAttachmentAdapter(ILifecycleOwner owner, TViewModel viewModel, Func<TViewModel, IReadOnlyList<IIntermediateAttachmentFile>> getAttachmentFiles) : base(owner, viewModel)
        {
            _attachmentFiles = getAttachmentFiles;
        }

        public void SetupWithRecyclerView(AndroidX.RecyclerView.Widget.RecyclerView recyclerView)
        {
            _recyclerView = recyclerView;
            recyclerView.SetAdapter(this);
            recyclerView.SetLayoutManager(new LinearLayoutManager(recyclerView.Context, LinearLayoutManager.Horizontal, false));
            recyclerView.AddItemDecoration(new SpacingItemDecoration(Orientation.Horizontal, recyclerView.Resources.GetDimensionPixelOffset(Resource.Dimension.spacing_12)));
            // The observer runs only on later notifications. Visibility is not set here, and
            // changes notified before setup do not affect it.
            RegisterAdapterDataObserver(new EditViewAttachmentAdapterObserver(recyclerView));
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(Android.Views.ViewGroup parent, int viewType)
        {
            var viewHolder = new AttachmentViewHolder(this, parent);

            viewHolder.Thumbnail.Click += (sender, e) =>
            {
                var position = viewHolder.AdapterPosition;
                if (position == RecyclerView.NoPosition) return;
                // The live list is read at tap time, so the position must still match it. Stale
                // positions are caught by the NoPosition check only.
                var item = _attachmentFiles(ViewModel)[position];
                _attachmentFileSelected.OnNext(new AttachmentFileSelectedArgs(position, item, viewHolder.Thumbnail));
            };

            return viewHolder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var viewHolder = (AttachmentViewHolder)holder;
            var item = _attachmentFiles(ViewModel)[position];

            viewHolder.LoadAttachmentFileAsync(item).Forget();
        }

        public void ScrollToLast()
        {
            _recyclerView?.SmoothScrollToPosition(ItemCount - 1);
        }

        /// <summary>
        /// Keeps the RecyclerView's visibility in step with whether the adapter has any items.
        /// </summary>
        private class EditViewAttachmentAdapterObserver : AndroidX.RecyclerView.Widget.RecyclerView.AdapterDataObserver
        {
            private readonly AndroidX.RecyclerView.Widget.RecyclerView _recyclerView;

            public EditViewAttachmentAdapterObserver(AndroidX.RecyclerView.Widget.RecyclerView recyclerView)
            {
                _recyclerView = recyclerView;
            }

            /// <summary>
            /// OnChanged covers whole-set notifications. Range-changed and moved notifications are
            /// not handled because they never change the count.
            /// </summary>
            public override void OnChanged()
            {
                UpdateViewState();
            }

            public override void OnItemRangeInserted(int positionStart, int itemCount)
            {
                UpdateViewState();
            }

            public override void OnItemRangeRemoved(int positionStart, int itemCount)
            {
                UpdateViewState();
            }

            private void UpdateViewState()
            {
                // The count comes from the adapter attached to this RecyclerView. For example,
                // removing the last item gives ItemCount 0, which maps to the hidden state.
                _recyclerView.Visibility = (_recyclerView.GetAdapter().ItemCount > 0).ToViewState();
            }
        }
    }
}
