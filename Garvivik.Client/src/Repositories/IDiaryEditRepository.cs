/*
 * Loads a diary by id or by date and diarybook, lists the dates that have a diary, and inserts or
 * updates diaries, with insert returning the new id.
 */
using System.Collections.Generic;
using Garvivik.Client.Data;
using Garvivik.Shared;
using JetBrains.Annotations;

namespace Garvivik.Client.Repositories
{
    public interface IDiaryEditRepository : IAttachmentFileRepository
    {
        [NotNull]
        DiaryData GetById(ClientDiaryId id);

        /// <summary>
        /// This lookup lacks the NotNull contract that GetById has, so callers check its result for
        /// null.
        /// </summary>
        DiaryData GetByDateAndDiarybookId(UserDate date, ClientDiarybookId diarybookId);

        IReadOnlyList<UserDate> GetDatesHasDiary();

        ClientDiaryId Insert(DiaryData diary);
        void Update(DiaryData diary);

        AttachmentFileData[] GetAttachmentFiles(ClientAttachmentFileSetId? attachmentFileSetId);
    }
}
