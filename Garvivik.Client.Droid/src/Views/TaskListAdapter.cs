/*
 * Shows a view model's mixed list of task rows and section headers in a RecyclerView, with
 * swipe-to-delete and multi-item drag reordering. Setup must run first: it attaches the adapter,
 * layout, divider decoration and two ItemTouchHelpers, and holders' BeginReorder signals drag
 * through the reorder helper it creates. NotifySourceUpdated subscribes to the view model's change
 * streams, replacing any earlier subscription, and turns them into RecyclerView notifications.
 * Positions are resolved through GetItemOrNull. Deletion, restore, commit and reorder steps are
 * forwarded to the view model, and item taps are republished through ItemSelected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Android.Text;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Shared.Linq;
using Task = Garvivik.Client.Droid.ViewModels.TaskListViewItem.Task;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// タスクの一覧を表示する <see cref="ItemDeletableRecyclerViewAdapter{TViewModel,TItem}"/>。
    /// </summary>
    public class TaskListAdapter
        : ItemDeletableRecyclerViewAdapter<ITaskListAdapterViewModel, Task>, IMultiItemReorderableAdapter<Task>
    {
        protected override bool ReloadOnPrepared => false;

        /// <summary>
        /// Assigning a new Disposable disposes the previous one, so repeated NotifySourceUpdated
        /// calls replace the change handlers instead of stacking them.
        /// </summary>
        private readonly SerialDisposable _changedListener = new SerialDisposable();

        /// <summary>
        /// Null until Setup runs; BeginReorder uses ?. so a drag requested before Setup does
        /// nothing.
        /// </summary>
        private ItemTouchHelper? _reorderHelper;

        /// <summary>
        /// A null Items list counts as empty, so nothing is shown.
        /// </summary>
        public override int ItemCount => ViewModel.Items?.Count ?? 0;

        /// <summary>
        /// Every item holder created in OnCreateViewHolder forwards its selections into this
        /// subject.
        /// </summary>
        private readonly Subject<Task> _itemSelected = new Subject<Task>();

        public IObservable<Task> ItemSelected => _itemSelected;

        public TaskListAdapter(
            ILifecycleOwner owner,
            ITaskListAdapterViewModel viewModel,
            RecyclerView recyclerView)
            : base(owner, recyclerView, viewModel)
        {
        }

        /// <summary>
        /// <see cref="RecyclerView"/> の初期化を行う。
        /// </summary>
        public void Setup()
        {
            RecyclerView.SetAdapter(this);
            RecyclerView.SetLayoutManager(new LinearLayoutManager(RecyclerView.Context, LinearLayoutManager.Vertical, false));
            // Decorates per item: section headers get a full-bleed divider and tasks get none;
            // out-of-range positions give null through GetItemOrNull.
            RecyclerView.AddItemDecoration(new ItemBasedDividerItemDecoration<TaskListViewItem>(
                RecyclerView.Context,
                position => GetItemOrNull(position),
                item => item is TaskListViewItem.SectionHeader
                    ? PositionDividerItemDecoration.DividerKind.FullBleed
                    : PositionDividerItemDecoration.DividerKind.None));

            // Swipe deletion applies only to TaskListItemViewHolder instances whose HasInteraction
            // is true; headers and other holders fail the predicate.
            var swipeDeleteHelper = new ItemTouchHelper(
                new SwipeDeleteCallback(
                    RecyclerView,
                    x => x is TaskListItemViewHolder holder && holder.HasInteraction)
            );
            swipeDeleteHelper.AttachToRecyclerView(RecyclerView);

            // Kept in a field because holders created later start their drags on this helper.
            _reorderHelper = new ItemTouchHelper(new MultiItemReorderCallback<Task>(RecyclerView));
            _reorderHelper.AttachToRecyclerView(RecyclerView);
        }

        /// <summary>
        /// ソースが更新された場合に呼び出す。
        /// </summary>
        public void NotifySourceUpdated()
        {
            // When ItemsChanges is null, the earlier subscription stays and only the full refresh
            // below runs.
            if (ViewModel.ItemsChanges is {} changes)
            {
                // Each change event maps to the matching notification; an insertion at index 3
                // with count 2 becomes NotifyItemRangeInserted(3, 2). Scroll requests
                // smooth-scroll instead of notifying.
                _changedListener.Disposable = new CompositeDisposable(
                    changes.ItemsInserted.SubscribeWeakWithLogging(x => NotifyItemRangeInserted(x.Index, x.Count)),
                    changes.ItemsRemoved.SubscribeWeakWithLogging(x => NotifyItemRangeRemoved(x.Index, x.Count)),
                    changes.ItemChanged.SubscribeWeakWithLogging(x => NotifyItemChanged(x.Index)),
                    changes.ItemMoved.SubscribeWeakWithLogging(x => NotifyItemMoved(x.FromIndex, x.ToIndex)),
                    changes.ItemsReset.SubscribeWeakWithLogging(_ => NotifyDataSetChanged()),
                    changes.ItemsScrollTo.SubscribeWeakWithLogging(x => RecyclerView.SmoothScrollToPosition(x.Index))
                );
            }

            // The full refresh always runs, so the view matches the current list even before any
            // change event arrives.
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Out-of-range positions, and items whose ViewType is null, give 0, which
        /// OnCreateViewHolder reads back as the ItemViewType with that value.
        /// </summary>
        public override int GetItemViewType(int position) =>
            GetItemOrNull(position)?.ViewType is {} t
                ? (int)t
                : default;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var item = GetItemOrNull(position);
            // The casts rely on OnCreateViewHolder having built the holder type that matches this
            // position's view type; a null item leaves the holder unbound.
            if (item is Task task)
            {
                var viewHolder = (TaskListItemViewHolder)holder;
                viewHolder.Bind(task);
            }
            else if (item is TaskListViewItem.SectionHeader sectionHeader)
            {
                var viewHolder = (RecyclerViewViewHolder<SectionHeaderListItem>)holder;
                viewHolder.ItemView.Title = sectionHeader.Title;
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            switch ((TaskListViewItem.ItemViewType)viewType)
            {
                case TaskListViewItem.ItemViewType.Item:
                {
                    // Each holder is wired once when it is created, not on every bind; its
                    // subscriptions are tied to LifetimeCleanable.
                    var viewHolder = new TaskListItemViewHolder(this, parent);
                    viewHolder.ItemSelected.SubscribeWeakWithLogging(x => _itemSelected.OnNext(x))
                        .AddTo(LifetimeCleanable);
                    // The toggles are fire-and-forget through Forget, so the handler does not wait
                    // for the view model.
                    viewHolder.ToggleStatus.SubscribeWeakWithLogging(x => ViewModel.ToggleStatusAsync(x).Forget())
                        .AddTo(LifetimeCleanable);
                    viewHolder.ToggleStar.SubscribeWeakWithLogging(x => ViewModel.ToggleStarAsync(x).Forget())
                        .AddTo(LifetimeCleanable);
                    // Captures this holder, so the drag starts on the row that raised the signal.
                    viewHolder.BeginReorder.SubscribeWeakWithLogging(_ => _reorderHelper?.StartDrag(viewHolder))
                        .AddTo(LifetimeCleanable);
                    return viewHolder;
                }
                case TaskListViewItem.ItemViewType.Header:
                {
                    return RecyclerViewViewHolder.FromView(this,
                        new SectionHeaderListItem(parent.Context));
                }
            }

            // Any view type other than Item or Header reaches this throw.
            throw new ArgumentException($"{nameof(viewType)} {viewType} は未対応です。");
        }

        private TaskListViewItem? GetItemOrNull(int position)
        {
            // Returns null for a negative position (such as the -1 RecyclerView reports for a
            // holder with no position), when Items is null, or at or past the end.
            return position >= 0 && ViewModel.Items is {} list && position < list.Count ? list[position] : null;
        }

        protected override Task<IReadOnlyList<ItemWithIndex<Task>>> RemoveItemsAsync(int position, int count)
        {
            // With position 4 and count 2, positions 4 and 5 are read; headers and out-of-range
            // positions are dropped by OfType, so only tasks reach MarkAsDeletedAsync.
            var tasks = Enumerable.Range(position, count)
                .Select(GetItemOrNull)
                .OfType<Task>()
                .ToArray();

            return ViewModel.MarkAsDeletedAsync(tasks);
        }

        protected override System.Threading.Tasks.Task RestoreItemsAsync(IReadOnlyList<ItemWithIndex<Task>> removedItems)
        {
            // Only the items are passed on and their indices are dropped; the work is synchronous,
            // so an already completed task is returned.
            ViewModel.UnmarkAsDeleted(removedItems.Select(static x => x.Item).ToArray());
            return System.Threading.Tasks.Task.CompletedTask;
        }

        protected override System.Threading.Tasks.Task CommitRemoveItemsAsync(IReadOnlyList<ItemWithIndex<Task>> removedItems)
        {
            return ViewModel.CommitDeletionAsync(removedItems.Select(static x => x.Item).ToArray());
        }

        /// <summary>
        /// アイテムの並び替えが可能かどうかを調べ、可能な場合は選択情報を返す。
        /// </summary>
        /// <param name="viewHolder">並び替え中にドラッグされている <see cref="RecyclerView.ViewHolder"/>。</param>
        /// <returns>
        /// 並び替えの対象となるか最終的な並び替え操作で使用する情報。
        /// <paramref name="viewHolder"/> に対応するアイテムがない場合は <c>null</c>。
        /// </returns>
        public MultiItemReorderingSelection<Task>? GetReorderingSelection(RecyclerView.ViewHolder viewHolder)
        {
            // The item can also be a section header; the view model decides whether it yields a
            // selection.
            if (GetItemOrNull(viewHolder.AdapterPosition) is {} item)
            {
                return ViewModel.GetReorderingSelection(item);
            }

            return null;
        }

        /// <summary>
        /// <paramref name="selection"/> を <paramref name="to"/> の位置へ移動させ、その結果を返す。
        /// </summary>
        /// <param name="selection">並び替えの対象となる情報。</param>
        /// <param name="to">ドラッグ操作の対象位置。</param>
        /// <returns>
        /// 並び替えの結果。
        /// 対象位置にアイテムがない場合は失敗を表す値。
        /// </returns>
        public MultiItemReorderingResult<Task> Reorder(MultiItemReorderingSelection<Task> selection,
            RecyclerView.ViewHolder to)
        {
            // The target can be a header as well; the view model works out the actual target that
            // goes into the result.
            if (GetItemOrNull(to.AdapterPosition) is {} targetItem)
            {
                return ViewModel.MoveItemsAndGetActualTarget(selection, targetItem);
            }

            // Reached when the target holder's position has no item, for example a holder with no
            // position.
            return MultiItemReorderingResult.Failure<Task>();
        }

        /// <summary>
        /// 対象のアイテムと移動の方向から並び替えの操作を確定させる。
        /// </summary>
        /// <param name="selection">並び替えの対象となる情報。</param>
        /// <param name="targetItem">並び替えの結果、対象となるアイテム。</param>
        /// <param name="direction">並び替えのドラッグ操作が動いた方向。</param>
        /// <returns>
        /// 処理の完了を表す <see cref="System.Threading.Tasks.Task"/>。
        /// </returns>
        public System.Threading.Tasks.Task CommitReorderAsync(
            MultiItemReorderingSelection<Task> selection,
            Task targetItem,
            ReorderingDirection direction)
        {
            return ViewModel.CommitReorderAsync(selection, targetItem, direction);
        }

        /// <summary>
        /// 並び替えを取り消す。
        /// </summary>
        /// <param name="selection">並び替えの対象となる情報。</param>
        public void CancelReorder(MultiItemReorderingSelection<Task> selection)
        {
            ViewModel.CancelReorder(selection);
        }

        public IReadOnlyList<RecyclerView.ViewHolder?> GetViewHolders(IReadOnlyList<Task> items)
        {
            // Each task is looked up in Items by Id, matching only Task entries, and its holder is
            // found at that index. Tasks missing from the list, or without a laid-out holder, are
            // dropped by WhereNotNull, so the result can be shorter than items and its positions
            // need not match the input.
            return items
                .Select(x => ViewModel.Items?.IndexOf(x, (item, target) => item is Task t && t.Id == target.Id)
                             is int index and >= 0
                    ? RecyclerView.FindViewHolderForAdapterPosition(index)
                    : null)
                .WhereNotNull()
                .ToArray();
        }
    }
}
