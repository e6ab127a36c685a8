/*
 * Backs a task list adapter: exposes items and their change set, toggles status and star, and runs
 * deletion and reordering as multistep flows over TaskListViewItem.Task entries.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Infrastructures;

namespace Garvivik.Client.Droid.ViewModels
{
    public interface ITaskListAdapterViewModel : IViewModel
    {
        IReadOnlyList<TaskListViewItem> Items { get; }
        TaskListViewModel.IItemsChanges ItemsChanges { get; }

        Task ToggleStatusAsync(TaskListViewItem.Task item);
        Task ToggleStarAsync(TaskListViewItem.Task item);

        /// <summary>
        /// Deletion is split into mark, unmark and commit; marking returns the affected items, each
        /// paired with an index.
        /// </summary>
        Task<IReadOnlyList<ItemWithIndex<TaskListViewItem.Task>>> MarkAsDeletedAsync(IReadOnlyList<TaskListViewItem.Task> items);
        void UnmarkAsDeleted(IReadOnlyList<TaskListViewItem.Task> items);
        Task CommitDeletionAsync(IReadOnlyList<TaskListViewItem.Task> items);

        /// <summary>
        /// Every later reordering call takes the selection returned here.
        /// </summary>
        MultiItemReorderingSelection<TaskListViewItem.Task> GetReorderingSelection([NotNull] TaskListViewItem selectedItem);

        /// <summary>
        /// Annotated never to return null.
        /// </summary>
        [NotNull]
        MultiItemReorderingResult<TaskListViewItem.Task> MoveItemsAndGetActualTarget([NotNull] MultiItemReorderingSelection<TaskListViewItem.Task> selection,
            [NotNull] TaskListViewItem toItem);

        Task CommitReorderAsync([NotNull] MultiItemReorderingSelection<TaskListViewItem.Task> selection,
            [NotNull] TaskListViewItem.Task toItem,
            ReorderingDirection direction);

        void CancelReorder(MultiItemReorderingSelection<TaskListViewItem.Task> selection);
    }
}
