/*
 * Another diary and attachment list pair with the same shape, kept as a separate type; both values
 * are set once and exposed read-only.
 */
using System.Collections.Generic;

namespace Garvivik.Client.Repositories
{
    public class DiarySearchDataBundle
    {
        public DiarySearchDataBundle(DiaryData diary, IReadOnlyList<AttachmentFileData> attachmentFiles)
        {
            Diary = diary;
            AttachmentFiles = attachmentFiles;
        }

        public DiaryData Diary { get; }

        public IReadOnlyList<AttachmentFileData> AttachmentFiles { get; }
    }
}
