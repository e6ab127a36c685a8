/*
 * A generic RecyclerView adapter for note lists that keeps no copy of its rows. It reads them from
 * the view model through a selector on every access, so ItemCount, binding and GetItems all
 * reflect whatever the selector returns at that moment. Row taps and thumbnail taps are published
 * as observables. The base class receives the note id as the key for swipe deletion.
 * SetupWithRecyclerView attaches a vertical layout, a divider, the adapter itself and a swipe
 * helper, and it must be called for the list to appear.
 */
using System;
using System.Reactive.Subjects;
using System.Linq;
using System.Collections.Generic;
using Android.Content;
using Android.Widget;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Android.OS;
using JetBrains.Annotations;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;

using static Garvivik.Client.Droid.Views.Helpers.ExecutingViewState;

namespace Garvivik.Client.Droid.Views
{
    public class NoteListAdapter<TViewModel> : SimpleItemDeletableRecyclerViewAdapter<
            TViewModel,
            NoteListViewItem,
            ClientNoteId>
        where TViewModel : ISwipeDeletableViewModel<ClientNoteId>
    {
        /// <summary>
        /// The selector picks the list out of the view model and is invoked anew each time Items is
        /// read.
        /// </summary>
        [NotNull] private readonly Func<TViewModel, IReadOnlyList<NoteListViewItem>> _itemsSelector;

        private readonly Subject<NoteListViewItem> _itemSelected = new Subject<NoteListViewItem>();
        private readonly Subject<(NoteListViewItem Item, ImageView ImageView)> _attachmentFileSelected
            = new Subject<(NoteListViewItem Item, ImageView ImageView)>();

        private IReadOnlyList<NoteListViewItem> Items => _itemsSelector(ViewModel);
        private NoteListViewItem this[int index] => Items[index];

        public override int ItemCount => Items.Count;
        public IObservable<NoteListViewItem> ItemSelected => _itemSelected;
        public IObservable<(NoteListViewItem Item, ImageView ImageView)> AttachmentFileSelected => _attachmentFileSelected;


        /// <summary>
        /// The base constructor receives x =&gt; x.Id, so deletable rows are identified by
        /// ClientNoteId.
        /// </summary>
        public NoteListAdapter(
            [NotNull] ILifecycleOwner owner,
            [NotNull] RecyclerView recyclerView,
            [NotNull] TViewModel viewModel,
            [NotNull] Func<TViewModel, IReadOnlyList<NoteListViewItem>> itemsSelector)
            : base(owner, recyclerView, viewModel, x => x.Id)
        {
            _itemsSelector = itemsSelector;
        }

        public void SetupWithRecyclerView(RecyclerView recyclerView)
        {
            // LayoutManager
            var manager = new LinearLayoutManager(recyclerView.Context, LinearLayout.Vertical, false);
            recyclerView.SetLayoutManager(manager);

            // Decorator
            recyclerView.AddItemDecoration(
                new DividerItemDecoration(recyclerView.Context, DividerItemDecoration.Vertical));

            // Adapter
            recyclerView.SetAdapter(this);

            // スワイプ削除
            var helper = new AndroidX.RecyclerView.Widget.ItemTouchHelper(new SwipeDeleteCallback(recyclerView, null));
            // Attaching the helper routes swipe gestures on rows to the SwipeDeleteCallback.
            helper.AttachToRecyclerView(recyclerView);
        }
        
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var viewHolder = new NoteListItemViewHolder(this, parent);

            // Handlers are attached once per holder at creation, so the position is read at click
            // time because holders are rebound to other rows. AdapterPosition is negative when the
            // holder has no current position, such as after removal, and such clicks are dropped.
            viewHolder.ItemView.Click += (sender, e) =>
            {
                var position = viewHolder.AdapterPosition;
                if (position >= 0)
                    _itemSelected.OnNext(this[position]);
            };

            viewHolder.Thumbnail.Click += (sender, e) =>
            {
                var position = viewHolder.AdapterPosition;
                if (position >= 0)
                    _attachmentFileSelected.OnNext((this[position], viewHolder.Thumbnail));
            };

            return viewHolder;
        }
        
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            ((NoteListItemViewHolder) holder).Bind(this[position]);
        }

        /// <summary>
        /// Skip and Take clamp at the end of the list. With 5 items, position 3 and count 4 yield
        /// only items 3 and 4.
        /// </summary>
        protected override IReadOnlyList<NoteListViewItem> GetItems(int position, int count) =>
            Items.Skip(position).Take(count).ToArray();
    }
}
