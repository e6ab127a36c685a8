/*
 * Backs diary editing. It finds a diary by id or by date plus diarybook, lists the dates that have
 * diaries, inserts and updates diaries, and returns an attachment set's files sorted in place.
 * Queries compare stored raw values, so UserDate and typed ids are converted before the predicate
 * is built.
 */
using Garvivik.Client;
using Garvivik.Shared;
using System;
using System.Linq;
using System.Collections.Generic;

namespace Garvivik.Client.Repositories.Defaults
{
    internal class DefaultDiaryEditRepository : DefaultAttachmentFileRepository, IDiaryEditRepository
    {
        public DefaultDiaryEditRepository(DefaultDbRepositoryConstructionArgs args) : base(args) { }

        public DiaryData GetById(ClientDiaryId id)
        {
            return GetDiaryData(id, true);
        }

        public DiaryData GetByDateAndDiarybookId(UserDate date, ClientDiarybookId diarybookId)
        {
            var dto = RealmConvert.UserDateToDateTimeOffset(date);
            var rawDiarybookId = ClientDiarybookId.UnsafeGetValue(diarybookId);
            // Null when no diary matches both the date and the diarybook. If several match, the
            // first one enumerated is returned.
            return EnumerateDiaryData(x => x.Date == dto && x.DiarybookId == rawDiarybookId, null, OrderMode.Ascending).FirstOrDefault();
        }

        public IReadOnlyList<UserDate> GetDatesHasDiary()
        {
            // One entry per diary with no de-duplication. A date that has diaries in two
            // diarybooks appears twice.
            return EnumerateDiaryData(null, null, OrderMode.Ascending).Select(x => x.Date).ToArray();
        }

        public ClientDiaryId Insert(DiaryData data)
        {
            return InsertData(data);
        }

        public void Update(DiaryData data)
        {
            UpdateData(data, false);
        }

        public AttachmentFileData[] GetAttachmentFiles(ClientAttachmentFileSetId? attachmentFileSetId)
        {
            if (attachmentFileSetId is null)
            {
                return Array.Empty<AttachmentFileData>();
            }
            var x = EnumerateAttachmentFileDataByAttachmentFileSetId(attachmentFileSetId.Value, null, null, OrderMode.Ascending).ToArray();
            Array.Sort(x, RepositorySortComparers.AttachmentFile);
            return x;
        }
    }
}
