/*
 * Orders attachment files by attach time, earliest first, putting files with a time before files
 * without one (a null file counts as having none). Ties, including two missing times, fall back to
 * comparing attachment file ids. The private constructor leaves Default as the only instance.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Domains
{
    public class AttachmentFilePositionComparer : IComparer<IAttachmentFile>
    {
        public static AttachmentFilePositionComparer Default { get; } = new AttachmentFilePositionComparer();

        private AttachmentFilePositionComparer()
        {
        }

        public int Compare(IAttachmentFile x, IAttachmentFile y)
        {
            // Example: a file with a time against one without gives -1. Two files without times
            // give 0, so the id comparison decides.
            var positionComparerResult = x?.AttachedAt != null && y?.AttachedAt != null
                ? Comparer<JstClientDateTime>.Default.Compare(x.AttachedAt.Value, y.AttachedAt.Value)
                : x?.AttachedAt == null && y?.AttachedAt == null ? 0
                : x?.AttachedAt != null ? -1 : 1;
            if (positionComparerResult != 0) return positionComparerResult;
            // The default comparer for a nullable type sorts a null id before any id that has a
            // value.
            return Comparer<ClientAttachmentFileId?>.Default.Compare(x?.AttachmentFileId, y?.AttachmentFileId);
        }
    }
}
