/*
 * Immutable pairing of one attachment file set record with the attachment file records, both
 * assigned once in the constructor and exposed through read-only getters.
 */
using System.Collections.Generic;

namespace Garvivik.Client.Repositories
{
    public class AttachmentFileDataBundle
    {
        public AttachmentFileSetData AttachmentFileSet { get; }
        public IReadOnlyList<AttachmentFileData> AttachmentFiles { get; }

        public AttachmentFileDataBundle(AttachmentFileSetData attachmentFileSet, IReadOnlyList<AttachmentFileData> attachmentFiles)
        {
            AttachmentFileSet = attachmentFileSet;
            AttachmentFiles = attachmentFiles;
        }
    }
}
