/*
 * Supplies DiffUtil with an old and a new attachment list, matching items by AttachmentFileId. A
 * DiffUtil.CalculateDiff result built from it reports insertions, removals and moves, but never a
 * changed item, because the content check compares the same id.
 */
using System.Collections.Generic;
using AndroidX.RecyclerView.Widget;
using Garvivik.Client.Logics.Procedures.Attachment;

namespace Garvivik.Client.Droid.Views.Components
{
    public class AttachmentFileListItemDiffCallBack : DiffUtil.Callback
    {
        private readonly IReadOnlyList<AttachmentFileListItem> _oldItems;
        private readonly IReadOnlyList<AttachmentFileListItem> _newItems;

        public override int NewListSize => _newItems.Count;
        public override int OldListSize => _oldItems.Count;

        public AttachmentFileListItemDiffCallBack(ref IReadOnlyList<AttachmentFileListItem> oldItems, ref IReadOnlyList<AttachmentFileListItem> newItems)
        {
            _oldItems = oldItems;
            _newItems = newItems;
        }

        public override bool AreItemsTheSame(int oldItemPosition, int newItemPosition)
            => _oldItems[oldItemPosition].AttachmentFileId == _newItems[newItemPosition].AttachmentFileId;

        /// <summary>
        /// This compares ids exactly as AreItemsTheSame does, so any pair DiffUtil asks about
        /// counts as unchanged and gets no change notification. A row whose item keeps its id is
        /// therefore not rebound, even if its other data differs.
        /// </summary>
        public override bool AreContentsTheSame(int oldItemPosition, int newItemPosition)
            => _oldItems[oldItemPosition].AttachmentFileId == _newItems[newItemPosition].AttachmentFileId;
    }
}
