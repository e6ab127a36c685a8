/*
 * Shows a list of diary entries and month headers in a RecyclerView, re-reading the list from the
 * view model through the supplied selector on every access instead of keeping a copy. Each item's
 * type decides which view holder is created and bound: diary rows get a dedicated holder, month
 * sections get a header view. Taps on a row or on its thumbnail are looked up at tap time and
 * pushed into subjects that callers observe. SetupWithRecyclerView should be used to attach the
 * adapter, because it also installs the vertical layout and the section-aware dividers.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using Android.Views;
using Android.Widget;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Controls;
using AndroidX.RecyclerView.Widget;
using JetBrains.Annotations;
using Garvivik.Client.Droid.ViewModels;

namespace Garvivik.Client.Droid.Views
{
    public class DiaryListAdapter<TViewModel> : ViewModelRecyclerViewAdapter<TViewModel>
        where TViewModel : IViewModel
    {
        [NotNull]
        private readonly Func<TViewModel, IReadOnlyList<DiaryListViewItem>> _itemsSelector;

        /// <summary>
        /// Evaluated on each use, so ItemCount, indexing and binding all reflect the view model's
        /// current list rather than a snapshot.
        /// </summary>
        private IReadOnlyList<DiaryListViewItem> Items => _itemsSelector(ViewModel);

        private DiaryListViewItem this[int index] => Items[index];

        /// <summary>
        /// Subjects turn view clicks into streams; callers only see them through the IObservable
        /// properties below.
        /// </summary>
        private readonly Subject<DiaryListViewItem.Diary> _itemSelected = new Subject<DiaryListViewItem.Diary>();
        private readonly Subject<(DiaryListViewItem.Diary, ImageView)> _attachmentFileSelected = new Subject<(DiaryListViewItem.Diary, ImageView)>();

        public DiaryListAdapter([NotNull]ILifecycleOwner owner, [NotNull]TViewModel viewModel, [NotNull]Func<TViewModel, IReadOnlyList<DiaryListViewItem>> itemsSelector)
            : base(owner, viewModel)
        {
            _itemsSelector = itemsSelector;
        }

        public override int ItemCount => Items.Count;

        public IObservable<DiaryListViewItem.Diary> ItemSelected => _itemSelected;

        public IObservable<(DiaryListViewItem.Diary Diary, ImageView ImageView)> AttachmentFileSelected => _attachmentFileSelected;

        public void SetupWithRecyclerView(RecyclerView recyclerView)
        {
            var layoutManager = new LinearLayoutManager(recyclerView.Context, LinearLayoutManager.Vertical, false);
            recyclerView.SetLayoutManager(layoutManager);
            // The position lookup returns null outside 0..ItemCount-1. Headers and the first diary
            // in a section get no divider, and every other diary row gets an inset one, so a
            // header followed by three diaries draws two dividers.
            recyclerView.AddItemDecoration(new ItemBasedDividerItemDecoration<DiaryListViewItem>(recyclerView.Context, position =>
            {
                if (position < 0 || position >= ItemCount) return null;
                return this[position];
            }, item =>
            {
                if (item is not DiaryListViewItem.Diary diaryItem) return PositionDividerItemDecoration.DividerKind.None;
                if (diaryItem.IsFirstItemInSection) return PositionDividerItemDecoration.DividerKind.None;
                return PositionDividerItemDecoration.DividerKind.Inset;
            }));
            recyclerView.SetAdapter(this);
        }

        public override int GetItemViewType(int position)
        {
            // The enum value becomes the view type, and OnCreateViewHolder casts it back, so both
            // must use the same ItemType values.
            return (int)this[position].Type;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            switch ((DiaryListViewItem.ItemType)viewType)
            {
                case DiaryListViewItem.ItemType.Diary:
                    {
                        var viewHolder = new DiaryListItemViewHolder(this, parent);

                        // Registered once per created holder, so the position is read at click
                        // time because a recycled holder can show another item; a negative
                        // position (no adapter position) is ignored.
                        viewHolder.ItemView.Click += (_, _) =>
                        {
                            var position = viewHolder.AdapterPosition;
                            if (position < 0) return;
                            var item = this[position];
                            if (item is DiaryListViewItem.Diary diaryItem)
                            {
                                _itemSelected.OnNext(diaryItem);
                            }
                        };

                        viewHolder.Thumbnail.Click += (_, _) =>
                        {
                            var thumbnailPosition = viewHolder.AdapterPosition;
                            if (thumbnailPosition < 0) return;
                            var item = this[thumbnailPosition];
                            if(item is DiaryListViewItem.Diary diaryItem)
                            {
                                // The thumbnail view itself is sent along with the diary so
                                // subscribers can use it.
                                _attachmentFileSelected.OnNext((diaryItem, viewHolder.Thumbnail));
                            }

                        };

                        return viewHolder;
                    }
                case DiaryListViewItem.ItemType.MonthSection:
                    return RecyclerViewViewHolder.FromView(this, new SectionHeaderListItem(parent.Context, null, 0, Resource.Style.EmptyOpaqueListSeparator));
                // Any view type other than the two ItemType cases above throws.
                default: throw new ArgumentOutOfRangeException(nameof(viewType));
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            switch (this[position])
            {
                case DiaryListViewItem.Diary diary:
                    // This cast holds only because GetItemViewType mapped a Diary item to the
                    // Diary view type, which created a DiaryListItemViewHolder.
                    var diaryHolder = (DiaryListItemViewHolder)holder;
                    diaryHolder.Bind(diary);
                    break;
                case DiaryListViewItem.MonthSection monthSection:
                    var monthSectionHolder = (RecyclerViewViewHolder<SectionHeaderListItem>)holder;
                    // The header title is built from the first date of the section's month.
                    monthSectionHolder.ItemView.Title = monthSection.Month.FirstDate.ToYearMonthString();
                    break;
            }
        }
    }
}
