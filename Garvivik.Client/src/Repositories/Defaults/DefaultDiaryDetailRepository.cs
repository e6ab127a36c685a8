/*
 * Reads diaries for a detail view, pairing each diary with its attachment files. Fetching,
 * updating and deleting a single diary are handed to base-class helpers. GetDiaries and
 * GetAttachmentFiles load attachments the same way. A null attachment set id yields an empty
 * array. Otherwise the set's files are fetched and then sorted in place with
 * RepositorySortComparers.AttachmentFile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garvivik.Client;
using Garvivik.Shared;
using Garvivik.Client.Repositories;

namespace Garvivik.Client.Repositories.Defaults
{
    internal class DefaultDiaryDetailRepository : DefaultAttachmentFileRepository, IDiaryDetailRepository
    {
        public DefaultDiaryDetailRepository(DefaultDbRepositoryConstructionArgs args) : base(args)
        {
        }

        public IReadOnlyList<DiaryDetailDataBundle> GetDiaries()
        {
            // Diaries come newest date first. Each one becomes a bundle, and its attachment query
            // runs while the outer array is being built.
            return EnumerateDiaryData(null, x => x.Date, OrderMode.Descending).Select(diary =>
            {
                AttachmentFileData[] attachmentFiles;
                if (diary.AttachmentFileSetId != null)
                {
                    attachmentFiles = EnumerateAttachmentFileDataByAttachmentFileSetId(diary.AttachmentFileSetId.Value, null, null, OrderMode.Ascending).ToArray();
                    // Array.Sort reorders the fetched array itself, so the comparer's order
                    // replaces the ascending query order.
                    Array.Sort(attachmentFiles, RepositorySortComparers.AttachmentFile);
                }
                else
                {
                    // A diary with no attachment set still gets a bundle, holding an empty array
                    // rather than null.
                    attachmentFiles = Array.Empty<AttachmentFileData>();
                }
                return new DiaryDetailDataBundle(diary, attachmentFiles);
            }).ToArray();
        }

        public DiaryData GetById(ClientDiaryId id)
        {
            return GetDiaryData(id, true);
        }

        public void Update(DiaryData diary)
        {
            UpdateData(diary, false);
        }

        public void Delete(ClientDiaryId id, JstClientDateTime updatedAt)
        {
            DeleteDiary(id, updatedAt);
        }

        public AttachmentFileData[] GetAttachmentFiles(ClientAttachmentFileSetId? attachmentFileSetId)
        {
            if (attachmentFileSetId is null)
            {
                return Array.Empty<AttachmentFileData>();
            }
            // Same lookup as in GetDiaries: fetch the set's files, then sort them in place with
            // the shared comparer.
            var x = EnumerateAttachmentFileDataByAttachmentFileSetId(attachmentFileSetId.Value, null, null, OrderMode.Ascending).ToArray();
            Array.Sort(x, RepositorySortComparers.AttachmentFile);
            return x;
        }
    }
}
