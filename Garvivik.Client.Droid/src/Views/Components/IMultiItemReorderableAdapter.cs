/*
 * Adapter side of multi-item reordering in a RecyclerView: a selection is built from one view
 * holder and then passed to reorder, commit or cancel calls.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using AndroidX.RecyclerView.Widget;
using JetBrains.Annotations;
using Garvivik.Client.Droid.ViewModels;

namespace Garvivik.Client.Droid.Views.Components
{
    public interface IMultiItemReorderableAdapter<TItem> where TItem : class
    {
        MultiItemReorderingSelection<TItem> GetReorderingSelection([NotNull] RecyclerView.ViewHolder viewHolder);

        [NotNull]
        MultiItemReorderingResult<TItem> Reorder([NotNull] MultiItemReorderingSelection<TItem> selection,
            [NotNull] RecyclerView.ViewHolder to);

        Task CommitReorderAsync([NotNull] MultiItemReorderingSelection<TItem> selection,
            [NotNull] TItem targetItem,
            ReorderingDirection direction);

        void CancelReorder(MultiItemReorderingSelection<TItem> selection);

        /// <summary>
        /// Maps items to view holders, returned as a read-only indexed list.
        /// </summary>
        IReadOnlyList<RecyclerView.ViewHolder> GetViewHolders(IReadOnlyList<TItem> items);
    }
}
