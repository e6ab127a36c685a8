/*
 * Implements swipe deletion for items that carry an id. Removal marks the ids as deleted in the
 * view model and tells the RecyclerView the rows are gone. Undo unmarks them and reinserts the
 * rows, and commit asks the view model to finish the deletion. The subclass supplies the items in
 * a range through GetItems, and the selector maps each one to its id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AndroidX.RecyclerView.Widget;
using JetBrains.Annotations;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Shared.Collections.Generic;

namespace Garvivik.Client.Droid.Views.Components
{
    public abstract class SimpleItemDeletableRecyclerViewAdapter<TViewModel, TItem, TId>
        : ItemDeletableRecyclerViewAdapter<TViewModel, TItem>
        where TViewModel : ISwipeDeletableViewModel<TId>
    {
        private readonly Func<TItem, TId> _idSelector;

        protected SimpleItemDeletableRecyclerViewAdapter(
            [NotNull] ILifecycleOwner owner,
            [NotNull] RecyclerView recyclerView,
            [NotNull] TViewModel viewModel,
            [NotNull] Func<TItem, TId> idSelector
        )
            : base(owner, recyclerView, viewModel)
        {
            _idSelector = idSelector;
        }

        protected abstract IReadOnlyList<TItem> GetItems(int position, int count);

        protected sealed override Task<IReadOnlyList<ItemWithIndex<TItem>>> RemoveItemsAsync(int position, int count)
        {
            var removedItems = GetItems(position, count);

            ViewModel.MarkAsDeleted(removedItems.Select(x => _idSelector(x)));

            NotifyItemRangeRemoved(position, count);

            // Each item is paired with its absolute position. For example, position 3, count 2 and
            // items [x, y] give (3, x) and (4, y). Zip stops at the shorter sequence if GetItems
            // returns fewer than count.
            return Task.FromResult<IReadOnlyList<ItemWithIndex<TItem>>>(
                ((IReadOnlyList<ItemWithIndex<TItem>>)Enumerable
                    .Range(position, count)
                    .Zip(removedItems, (p, i) => new ItemWithIndex<TItem>(p, i))
                    .ToArray())
                    .AsReadOnly()
            );
        }

        protected override Task RestoreItemsAsync(IReadOnlyList<ItemWithIndex<TItem>> removedItems)
        {
            ViewModel.UnmarkAsDeleted(removedItems.Select(x => _idSelector(x.Item)));

            // The range is rebuilt from the first index and the count, so the items must be
            // contiguous and at least one; First throws on an empty list.
            var position = removedItems.First().Index;
            var count = removedItems.Count;

            NotifyItemRangeInserted(position, count);

            if (RecyclerView.GetLayoutManager() is LinearLayoutManager layoutManager)
            {
                // If the list was at its top, it is scrolled back to position 0 so rows reinserted
                // there come into view.
                if (layoutManager.FindFirstCompletelyVisibleItemPosition() == 0)
                {
                    layoutManager.ScrollToPosition(0);
                }
            }

            return Task.CompletedTask;
        }

        protected override Task CommitRemoveItemsAsync(IReadOnlyList<ItemWithIndex<TItem>> removedItems)
        {
            // Sends the ids of all removed items in one call, and the returned task completes when
            // the view model's commit does.
            return ViewModel.CommitDeletionAsync(removedItems.Select(x => _idSelector(x.Item)));
        }
    }
}
