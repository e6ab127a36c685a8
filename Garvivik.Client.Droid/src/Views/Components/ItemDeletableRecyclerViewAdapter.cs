/*
 * Deletes a range of rows with a chance to undo. RemoveRangeAsync asks the subclass to remove the
 * range, then pushes an in-app notification with the removed count and an undo action. The removed
 * items, paired with their indices, are handed back to the subclass either to restore them or to
 * commit the removal.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using AndroidX.RecyclerView.Widget;
using JetBrains.Annotations;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Notifications;

namespace Garvivik.Client.Droid.Views.Components
{
    public abstract partial class ItemDeletableRecyclerViewAdapter<TViewModel, TItem>
        : ViewModelRecyclerViewAdapter<TViewModel>, SwipeDeleteCallback.ISwipeDeletableAdapter
        where TViewModel : IViewModel
    {
        protected RecyclerView RecyclerView { get; }

        protected ItemDeletableRecyclerViewAdapter(
            [NotNull] ILifecycleOwner owner,
            [NotNull] RecyclerView recyclerView,
            [NotNull] TViewModel viewModel
        )
            : base(owner, viewModel)
        {
            RecyclerView = recyclerView;
        }

        /// <summary>
        /// Returns the removed items with their indices; this same list later goes unchanged to
        /// RestoreItemsAsync or CommitRemoveItemsAsync.
        /// </summary>
        protected abstract Task<IReadOnlyList<ItemWithIndex<TItem>>> RemoveItemsAsync(int position, int count);
        protected abstract Task RestoreItemsAsync(IReadOnlyList<ItemWithIndex<TItem>> removedItems);
        protected abstract Task CommitRemoveItemsAsync(IReadOnlyList<ItemWithIndex<TItem>> removedItems);

        public virtual async Task RemoveRangeAsync(int position, int count)
        {
            var removedItems = await RemoveItemsAsync(position, count);

            // The first callback, paired with the undo label, restores the rows, and the second
            // commits the deletion; both tasks are passed to Forget rather than awaited.
            GarvivikApplication.Current.GarvivikNotification.Push(
                PlatformInAppNotificationPayload.WithCompletionHandler(
                    $"{removedItems.Count}件を削除しました",
                    "元に戻す",
                    () => RestoreItemsAsync(removedItems).Forget(),
                    () => CommitRemoveItemsAsync(removedItems).Forget()
                )
            );
        }
    }
}
