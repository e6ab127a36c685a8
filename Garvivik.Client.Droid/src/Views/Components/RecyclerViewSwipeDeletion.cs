/*
 * Swipe-to-delete with undo for RecyclerView lists. RemoveRangeAsync removes a range, then pushes
 * an in-app notification reporting the count, with an undo action that restores the items and a
 * completion handler that commits the deletion. The simple variant does this through the view
 * model by item IDs. Removal marks IDs as deleted and notifies the removed range. Restore unmarks
 * them and notifies reinsertion. Commit hands the IDs to the view model to finalise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using AndroidX.RecyclerView.Widget;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Notifications;
using Garvivik.Shared.Collections.Generic;

namespace Garvivik.Client.Droid.Views.Components;

public abstract class RecyclerViewSwipeDeletion<TItem>
{
    public virtual async Task RemoveRangeAsync(int position, int count)
    {
        var removedItems = await RemoveItemsAsync(position, count);
        // The message reads as "deleted N items" and the action label as "undo". The undo callback
        // restores the items, and the second callback commits the removal. Both tasks are
        // fire-and-forget.
        GarvivikApplication.Current.GarvivikNotification.Push(
            PlatformInAppNotificationPayload.WithCompletionHandler(
                $"{removedItems.Count}件を削除しました",
                "元に戻す",
                () => RestoreItemsAsync(removedItems).Forget(),
                () => CommitRemoveItemsAsync(removedItems).Forget()));
    }

    /// <summary>
    /// Returns each removed item with the position it held, which restore uses to put items back.
    /// </summary>
    protected abstract Task<IReadOnlyList<ItemWithIndex<TItem>>> RemoveItemsAsync(int position, int count);
    protected abstract Task RestoreItemsAsync(IReadOnlyList<ItemWithIndex<TItem>> removedItems);
    protected abstract Task CommitRemoveItemsAsync(IReadOnlyList<ItemWithIndex<TItem>> removedItems);
}

public abstract class SimpleRecyclerViewSwipeDeletion<TViewModel, TItem, TId>
    : RecyclerViewSwipeDeletion<TItem>
    where TViewModel : ISwipeDeletableViewModel<TId>
{
    private readonly Func<TItem, TId> _idSelector;
    protected RecyclerView RecyclerView { get; }
    protected TViewModel ViewModel { get; }

    protected SimpleRecyclerViewSwipeDeletion(RecyclerView recyclerView, TViewModel viewModel, Func<TItem, TId> idSelector)
    {
        RecyclerView = recyclerView;
        ViewModel = viewModel;
        _idSelector = idSelector;
    }

    protected sealed override Task<IReadOnlyList<ItemWithIndex<TItem>>> RemoveItemsAsync(int position, int count)
    {
        // Items are fetched before MarkAsDeleted so they are read while still present in the view
        // model's list.
        var items = GetItems(position, count);
        ViewModel.MarkAsDeleted(items.Select(x => _idSelector(x)));
        NotifyItemRangeRemoved(position, count);
        // Positions are paired with items in order. For example, position 3 with count 2 yields
        // (3, item0) and (4, item1). Zip stops at the shorter sequence if fewer items came back.
        return Task.FromResult(
            Enumerable.Range(position, count)
                .Zip(items, (p, i) => new ItemWithIndex<TItem>(p, i))
                .ToArray()
                .AsReadOnlyList());
    }

    protected override Task RestoreItemsAsync(IReadOnlyList<ItemWithIndex<TItem>> removedItems)
    {
        ViewModel.UnmarkAsDeleted(removedItems.Select(x => _idSelector(x.Item)));

        // Assumes the removed items were one contiguous block starting at the first entry's index.
        // removedItems must be non-empty, since First throws on an empty list.
        var position = removedItems.First().Index;
        var count = removedItems.Count;
        NotifyItemRangeInserted(position, count);
        // If the top row is fully visible, scrolling to 0 shows items reinserted at the top
        // instead of leaving them above the viewport.
        if (RecyclerView.GetLayoutManager() is LinearLayoutManager manager
            && manager.FindFirstCompletelyVisibleItemPosition() == 0)
        {
            manager.ScrollToPosition(0);
        }
        return Task.CompletedTask;
    }

    protected override Task CommitRemoveItemsAsync(IReadOnlyList<ItemWithIndex<TItem>> removedItems)
    {
        return ViewModel.CommitDeletionAsync(removedItems.Select(x => _idSelector(x.Item)));
    }

    /// <summary>
    /// Must return the items currently at those adapter positions, in order.
    /// </summary>
    protected abstract IReadOnlyList<TItem> GetItems(int position, int count);
    protected abstract void NotifyItemRangeRemoved(int position, int count);
    protected abstract void NotifyItemRangeInserted(int position, int count);
}
