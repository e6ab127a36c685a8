/*
 * Supplies one shared comparer that orders attachment files by three keys in turn.
 */
using System;
using System.Collections.Generic;

namespace Garvivik.Client.Repositories
{
    public static class RepositorySortComparers
    {
        public static IComparer<AttachmentFileData> AttachmentFile { get; } = Comparer<AttachmentFileData>.Create((x, y) =>
        {
            int result;
            // Nullable.Compare ranks null below any value, so files without a Position come first,
            // e.g. null, 1, 3; both arguments are dereferenced, so the list must hold no null
            // entries.
            if ((result = Nullable.Compare(x.Position, y.Position)) != 0) return result;
            if ((result = x.ClientAttachedAt.CompareTo(y.ClientAttachedAt)) != 0) return result;
            // Ties on position and attach time fall through to the id, and 0 is returned only when
            // all three keys match.
            if ((result = ((IComparable<ClientAttachmentFileId>)x.AttachmentFileId).CompareTo(y.AttachmentFileId)) != 0) return result;
            return 0;
        });
    }
}
