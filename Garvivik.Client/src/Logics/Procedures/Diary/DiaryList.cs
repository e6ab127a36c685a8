/*
 * Lists every diary with its attachment files, and deletes a single attachment from a diary.
 * Deleting runs inside a repository transaction and a calendar update scope: after the commit, the
 * calendar is given the diary and its remaining files.
 */
using JetBrains.Annotations;
using System.Collections.Generic;
using System.Linq;
using Garvivik.Client.Data;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Repositories;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Procedures.Diary
{
    public class DiaryList : ProcedureBase
    {
        [NotNull]
        public IReadOnlyList<DiaryListItem> GetAll()
        {
            using var repo = DbRepositories.DiaryList();
            // Each attachment file is wrapped as an AttachmentFileListItem for display.
            return repo.GetDiaries()
                .Select(x => new DiaryListItem(x.Diary, x.AttachmentFiles.ConvertAll(y => new AttachmentFileListItem(y))))
                .ToArray();
        }

        public void DeleteAttachmentFile(ClientDiaryId id, ClientAttachmentFileId attachmentFileId)
        {
            var procedure = AttachmentFileEdit.CreateInstance();
            var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;
            // Declared before the repository, so the repository is disposed first and the calendar
            // update scope closes last.
            using var calendarUpdater = GarvivikApplication.Current.Calendar.BeginUpdate();
            using var repo = DbRepositories.DiaryListWithTransaction();
            var diaryData = repo.GetById(id);
            // A diary without an attachment set has nothing to delete. The method returns without
            // completing the transaction, so nothing is committed.
            if (!diaryData.AttachmentFileSetId.HasValue)
            {
                return;
            }
            var result = procedure.DeleteAttachmentFile(diaryData.AttachmentFileSetId.Value, attachmentFileId, now, repo);
            repo.CompleteTransaction();
            // Runs only after the commit, with the files left after deletion. diaryData is the row
            // as read before the deletion.
            calendarUpdater.AddOrUpdate(id, diaryData, result.ResultFiles);
        }
    }

    public class DiaryListItem
    {
        public DiaryData Diary { get; }
        public IReadOnlyList<AttachmentFileListItem> Images { get; }

        public DiaryListItem(DiaryData diary, IReadOnlyList<AttachmentFileListItem> images)
        {
            Diary = diary;
            Images = images;
        }
    }
}
