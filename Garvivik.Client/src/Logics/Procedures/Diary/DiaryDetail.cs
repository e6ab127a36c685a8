/*
 * Loads diaries together with their attachment files and builds DiaryDetailItem values from them.
 * It also deletes a diary and adds or removes a diary's attachment files. The read methods open a
 * plain repository for each call. The write methods open a transactional repository, let
 * AttachmentFileEdit change the attachment set inside that same transaction and commit with
 * CompleteTransaction. Only after that do they push the new state to the shared calendar through a
 * calendar updater and move the calendar focus. Each write takes one timestamp from the
 * application clock, so every row it writes carries the same time.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using JetBrains.Annotations;

namespace Garvivik.Client.Logics.Procedures.Diary
{
    public class DiaryDetail : ProcedureBase
    {
        [NotNull]
        public IReadOnlyList<DiaryDetailItem> GetAll()
        {
            // ToArray runs inside the using block, so the query is fully read before the
            // repository is disposed.
            using (var diaryDetailRepository = DbRepositories.DiaryDetail())
            {
                // Results are sorted by diary date in ascending order. OrderBy is stable, so
                // diaries on the same date keep the order the repository returned them in.
                return diaryDetailRepository.GetDiaries()
                    .Select(
                        x => new DiaryDetailItem(
                            x.Diary,
                            x.AttachmentFiles.Select(y => new AttachmentFileListItem(y)).ToArray()))
                    .OrderBy(x => x.Diary.Date)
                    .ToArray();
            }
        }

        [NotNull]
        public DiaryDetailItem GetById(ClientDiaryId id)
        {
            using (var diaryDetailRepository = DbRepositories.DiaryDetail())
            {
                // Two lookups share one repository: the diary first, then its attachment files
                // through the set id stored on that diary.
                var diary = diaryDetailRepository.GetById(id);
                var attachmentFiles = diaryDetailRepository.GetAttachmentFiles(diary.AttachmentFileSetId);

                return new DiaryDetailItem(diary, attachmentFiles.Select(x => new AttachmentFileListItem(x)).ToArray());
            }
        }

        [NotNull]
        public IReadOnlyList<DiaryDetailItem> GetByIds(IImmutableSet<ClientDiaryId> ids)
        {
            using (var diaryDetailRepository = DbRepositories.DiaryDetail())
            {
                // Every diary from GetDiaries is checked against ids. Ids with no matching diary
                // are skipped without error, and the result follows date order, not the order of
                // ids.
                return diaryDetailRepository.GetDiaries()
                    .Where(x => ids.Contains(x.Diary.DiaryId))
                    .Select(
                        x => new DiaryDetailItem(
                            x.Diary,
                            x.AttachmentFiles.Select(y => new AttachmentFileListItem(y)).ToArray()))
                    .OrderBy(x => x.Diary.Date)
                    .ToArray();
            }
        }

        public void Delete(ClientDiaryId id)
        {
            // The timestamp is taken once, so the diary deletion and the attachment change record
            // the same time.
            var attachmentFileEdit = AttachmentFileEdit.CreateInstance();
            var deletedAt = GarvivikApplication.Current.Clock.Now().ClientDateTime;

            // The variable is declared outside the using block so the diary's date is still
            // available after the repository is disposed.
            DiaryData diary;
            using (var diaryDetailRepository = DbRepositories.DiaryDetailWithTransaction())
            {
                // The diary is read before it is deleted, because its attachment set id and date
                // are needed afterwards.
                diary = diaryDetailRepository.GetById(id);

                diaryDetailRepository.Delete(id, deletedAt);
                // An empty file list with the same repository replaces the diary's attachment set
                // with nothing, inside the same transaction as the diary delete.
                attachmentFileEdit.CreateOrUpdateOrDelete(diary.AttachmentFileSetId,
                    AttachmentTargetType.Diary,
                    new IAttachmentFile[0],
                    deletedAt,
                    diaryDetailRepository);

                diaryDetailRepository.CompleteTransaction();
            }

            // The calendar is updated only after the transaction block has committed and closed.
            using (var calendarUpdater = GarvivikApplication.Current.Calendar.BeginUpdate())
            {
                calendarUpdater.Remove(id);
            }

            GarvivikApplication.Current.CalendarItemFocus.FromDiaryDeletion(diary.Date);
        }

        public void AppendAttachmentFiles(ClientDiaryId id, [NotNull] IReadOnlyList<IAttachmentFile> attachmentFiles)
        {
            var attachmentFileEdit = AttachmentFileEdit.CreateInstance();
            var updatedAt = GarvivikApplication.Current.Clock.Now().ClientDateTime;

            // The calendar updater is opened first, so it is disposed after the repository.
            using (var calendarUpdater = GarvivikApplication.Current.Calendar.BeginUpdate())
            using (var diaryDetailRepository = DbRepositories.DiaryDetailWithTransaction())
            {
                var diary = diaryDetailRepository.GetById(id);

                var diaryUpdate = attachmentFileEdit.CreateOrAppend(
                    diary.AttachmentFileSetId,
                    AttachmentTargetType.Diary,
                    attachmentFiles,
                    updatedAt,
                    diaryDetailRepository);

                // When the returned set id differs from the stored one (null included), the diary
                // row is pointed at the new set and its ClientUpdatedAt is stamped. Otherwise the
                // diary row is left unchanged.
                if (diary.AttachmentFileSetId != diaryUpdate.ResultId)
                {
                    diary.AttachmentFileSetId = diaryUpdate.ResultId;
                    diary.ClientUpdatedAt = updatedAt;
                    diaryDetailRepository.Update(diary);
                }

                // The commit comes before the calendar update, so the calendar gets the committed
                // files.
                diaryDetailRepository.CompleteTransaction();
                calendarUpdater.AddOrUpdate(id, diary, diaryUpdate.ResultFiles);
                GarvivikApplication.Current.CalendarItemFocus.FromDiaryEditing(id, diary.Date);
            }
        }

        public DeleteAttachmentFileResult DeleteAttachmentFile(ClientDiaryId id, ClientAttachmentFileId attachmentFileId)
        {
            var attachmentFileEdit = AttachmentFileEdit.CreateInstance();
            var updatedAt = GarvivikApplication.Current.Clock.Now().ClientDateTime;

            using (var calendarUpdater = GarvivikApplication.Current.Calendar.BeginUpdate())
            using (var diaryDetailRepository = DbRepositories.DiaryDetailWithTransaction())
            {
                var diary = diaryDetailRepository.GetById(id);

                // A diary with no attachment set reports that everything is deleted. It returns
                // without CompleteTransaction, and the calendar and focus are left untouched.
                if (diary.AttachmentFileSetId is null)
                {
                    return new DeleteAttachmentFileResult(true);
                }

                var diaryFileUpdate = attachmentFileEdit.DeleteAttachmentFile(
                    diary.AttachmentFileSetId.Value,
                    attachmentFileId,
                    updatedAt,
                    diaryDetailRepository);

                diaryDetailRepository.CompleteTransaction();
                calendarUpdater.AddOrUpdate(id, diary, diaryFileUpdate.ResultFiles);
                GarvivikApplication.Current.CalendarItemFocus.FromDiaryEditing(id, diary.Date);

                // IsAllDeleted is true when no files remain in the set after the removal.
                return new DeleteAttachmentFileResult(diaryFileUpdate.ResultFiles.Count == 0);
            }
        }

        /// <summary>
        /// Immutable result telling the caller whether the diary has any attachment files left.
        /// </summary>
        public class DeleteAttachmentFileResult
        {
            private readonly bool isAllDeleted;

            public bool IsAllDeleted => isAllDeleted;

            public DeleteAttachmentFileResult(bool isAllDeleted)
            {
                this.isAllDeleted = isAllDeleted;
            }
        }
    }

    /// <summary>
    /// Pairs a diary with list items built from its attachment files. Both values are set once in
    /// the constructor.
    /// </summary>
    public class DiaryDetailItem
    {
        public DiaryDetailItem(DiaryData diary,
            IReadOnlyList<AttachmentFileListItem> images)
        {
            Diary = diary;
            Images = images;
        }

        public DiaryData Diary { get; }

        public IReadOnlyList<AttachmentFileListItem> Images { get; }
    }
}
