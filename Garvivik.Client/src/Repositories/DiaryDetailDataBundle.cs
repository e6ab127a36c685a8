/*
 * Immutable pair of one diary and a read-only list of its attachment files; the constructor stores
 * both references as passed, with no null checks.
 */
using System.Collections.Generic;

namespace Garvivik.Client.Repositories
{
    public class DiaryDetailDataBundle
    {
        public DiaryDetailDataBundle(DiaryData diary, IReadOnlyList<AttachmentFileData> attachmentFiles)
        {
            Diary = diary;
            AttachmentFiles = attachmentFiles;
        }

        public DiaryData Diary { get; }

        public IReadOnlyList<AttachmentFileData> AttachmentFiles { get; }
    }
}
