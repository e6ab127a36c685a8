/*
 * Same shape as the other diary bundles: one diary plus its attachment file list, both stored
 * unchanged by the constructor.
 */
using System.Collections.Generic;

namespace Garvivik.Client.Repositories
{
    public class DiaryListDataBundle
    {
        public DiaryListDataBundle(DiaryData diary, IReadOnlyList<AttachmentFileData> attachmentFiles)
        {
            Diary = diary;
            AttachmentFiles = attachmentFiles;
        }

        public DiaryData Diary { get; }

        public IReadOnlyList<AttachmentFileData> AttachmentFiles { get; }
    }
}
