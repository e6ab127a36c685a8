/*
 * Loads diaries with their attachment lists for editing, and saves a new or changed diary together
 * with its attachment set. CreateOrUpdateAsync hands CreateOrUpdate to the thread pool.
 * CreateOrUpdate validates the input and then, in one transaction, rebuilds the attachment set
 * through AttachmentFileEdit, writes the diary row and commits. After the commit it pushes the
 * saved diary and its files into the calendar through an update scope. Focus and analytics run
 * only after both scopes have closed, and any exception is logged and returned as a failure result
 * instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Infrastructures.Tracking;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using JetBrains.Annotations;

namespace Garvivik.Client.Logics.Procedures.Diary
{
    public class DiaryEdit : ProcedureBase
    {
        [NotNull]
        public DiaryEditItem GetById(ClientDiaryId id)
        {
            // AttachmentFileEdit is given the open repository below, so the file lookup runs
            // before that repository is disposed.
            var attachmentFileEdit = AttachmentFileEdit.CreateInstance();

            using (var diaryEditRepository = DbRepositories.DiaryEdit())
            {
                // Unlike GetByDateAndDiarybookId, the result is used with no null check, so the id
                // must refer to an existing diary.
                var diary = diaryEditRepository.GetById(id);
                var attachmentFiles = attachmentFileEdit.GetFilesById(diary.AttachmentFileSetId, diaryEditRepository);

                return new DiaryEditItem(diary, attachmentFiles);
            }
        }
        
        public DiaryEditItem GetByDateAndDiarybookId(UserDate date, ClientDiarybookId diarybookId)
        {
            var attachmentFileEdit = AttachmentFileEdit.CreateInstance();

            using (var diaryEditRepository = DbRepositories.DiaryEdit())
            {
                var diary = diaryEditRepository.GetByDateAndDiarybookId(date, diarybookId);
                // This method has no NotNull attribute, unlike GetById: it returns null when the
                // diarybook has no diary on that date, and callers must handle that.
                if (diary == null)
                {
                    return null;
                }
                var attachmentFiles = attachmentFileEdit.GetFilesById(diary.AttachmentFileSetId, diaryEditRepository);

                return new DiaryEditItem(diary, attachmentFiles);
            }
        }

        public IReadOnlyList<UserDate> GetDatesHasDiary()
        {
            // Like the other reads here, this uses the repository without a transaction.
            using (var diaryEditRepository = DbRepositories.DiaryEdit())
            {
                return diaryEditRepository.GetDatesHasDiary();
            }
        }

        /// <summary>
        /// Runs the database work on the thread pool so the caller's thread is not blocked.
        /// </summary>
        public Task<LogicResult> CreateOrUpdateAsync(
            ClientDiaryId? id,
            UserDate date,
            Input input,
            ClientDiarybookId diarybookId,
            [NotNull] IReadOnlyList<IAttachmentFile> attachmentFiles)
        {
            // The task carries CreateOrUpdate's result. Because that method catches its own
            // exceptions, the task normally ends with a failure result rather than faulting.
            return Task.Run(() => CreateOrUpdate(id, date, input, diarybookId, attachmentFiles));
        }

        /// <summary>
        /// A null id inserts a new diary; any other id updates the existing one.
        /// </summary>
        private LogicResult CreateOrUpdate(
            ClientDiaryId? id,
            UserDate date,
            Input input,
            ClientDiarybookId diarybookId,
            [NotNull] IReadOnlyList<IAttachmentFile> attachmentFiles)
        {
            try
            {
                {
                    // Invalid input returns early, before any transaction is opened.
                    var validated = input.Validate();
                    if (!validated.IsSucceeded)
                    {
                        return validated;
                    }
                }

                // The same timestamp is used for the attachment set and for the diary's created
                // and updated fields.
                var updatedAt = GarvivikApplication.Current.Clock.Now().ClientDateTime;
                var attachmentFileEdit = AttachmentFileEdit.CreateInstance();

                if (id is null)
                {
                    // The calendar scope is opened first, so it is disposed after the repository,
                    // once the commit has happened.
                    using (var calendarUpdater = GarvivikApplication.Current.Calendar.BeginUpdate())
                    using (var diaryEditRepository = DbRepositories.DiaryEditWithTransaction())
                    {
                        // A null set id means a new set is created only when files are given;
                        // otherwise the result id may stay null.
                        var diaryFileUpdate = attachmentFileEdit.CreateOrUpdateOrDelete(
                            null,
                            AttachmentTargetType.Diary,
                            attachmentFiles,
                            updatedAt,
                            diaryEditRepository);

                        // ClientDeletedAt starts as null; Delete in DiaryDetail later fills it in.
                        var diary = new DiaryData
                        {
                            DiarybookId = diarybookId,
                            CreatorUserId = UserId,
                            Date = date,
                            Body = input.Body,
                            AttachmentFileSetId = diaryFileUpdate.ResultId,
                            ClientCreatedAt = updatedAt,
                            ClientUpdatedAt = updatedAt,
                            ClientDeletedAt = null,
                        };
                        // Insert assigns the id, which is later needed for focus and for the
                        // calendar entry.
                        id = diaryEditRepository.Insert(diary);

                        // The commit comes before the file read and the calendar update. If the
                        // insert throws, neither the calendar entry nor the focus call is reached.
                        diaryEditRepository.CompleteTransaction();

                        // With no set there are no files, so the query is skipped.
                        var files = !diary.AttachmentFileSetId.HasValue
                            ? new AttachmentFileData[0]
                            : diaryEditRepository.GetAttachmentFiles(diary.AttachmentFileSetId);
                        
                        calendarUpdater.AddOrUpdate(diary.DiaryId, diary, files);
                    }

                    // Focus and tracking run after the calendar scope closes, and only once saving
                    // has succeeded.
                    GarvivikApplication.Current.CalendarItemFocus.FromDiaryCreation(id.Value, date);
                    // The attachment count comes from the input list, not from the stored set.
                    GarvivikApplication.Current.AnalyticsTracker.TrackEvent(new DiaryCreated(
                        length: input.Body.Length,
                        attachmentCount: attachmentFiles.Count));
                }
                else
                {
                    using (var calendarUpdater = GarvivikApplication.Current.Calendar.BeginUpdate())
                    using (var diaryEditRepository = DbRepositories.DiaryEditWithTransaction())
                    {
                        // The existing row is loaded inside the transaction so its current set id
                        // can be handed to the attachment edit.
                        var diary = diaryEditRepository.GetById(id.Value);

                        // Replaces the whole file set with the given list, which may create,
                        // update or delete it.
                        var diaryFileUpdate = attachmentFileEdit.CreateOrUpdateOrDelete(
                            diary.AttachmentFileSetId,
                            AttachmentTargetType.Diary,
                            attachmentFiles,
                            updatedAt,
                            diaryEditRepository);

                        // Date and diarybook can change on edit; the focus call below uses the new
                        // date.
                        diary.Date = date;
                        diary.Body = input.Body;
                        diary.DiarybookId = diarybookId;
                        // The row takes whatever set id the attachment edit produced, so a set
                        // that was created or removed is reflected in the diary.
                        diary.AttachmentFileSetId = diaryFileUpdate.ResultId;
                        diary.ClientUpdatedAt = updatedAt;
                        diaryEditRepository.Update(diary);

                        diaryEditRepository.CompleteTransaction();
                        
                        var files = !diary.AttachmentFileSetId.HasValue
                            ? new AttachmentFileData[0]
                            : diaryEditRepository.GetAttachmentFiles(diary.AttachmentFileSetId);

                        // The calendar gets the files read after the commit, not the input list.
                        calendarUpdater.AddOrUpdate(id.Value, diary, files);
                    }

                    GarvivikApplication.Current.CalendarItemFocus.FromDiaryEditing(id.Value, date);
                    // DiaryUpdated carries no data, unlike DiaryCreated.
                    GarvivikApplication.Current.AnalyticsTracker.TrackEvent(new DiaryUpdated());
                }

                // Reached only when the chosen branch finished without an exception.
                return LogicResult.Success();
            }
            catch (Exception e)
            {
                // Exception details go only to the log; the caller receives a fixed message.
                Logger.Error(e);
                return LogicResult.Failure("保存に失敗しました。");
            }
        }

        /// <summary>
        /// Pairs the text to save with the display name that validation uses in its messages.
        /// </summary>
        public class Input
        {
            public Input(string body, string bodyDisplayText)
            {
                Body = body;
                BodyDisplayText = bodyDisplayText;
            }

            public string Body { get; }
            public string BodyDisplayText { get; }

            /// <summary>
            /// Body is the only field checked. Each check returns its failure as soon as it fails,
            /// before any later check runs.
            /// </summary>
            public LogicResult Validate()
            {
                {
                    // Body is validated as medium text; BodyDisplayText is passed for the error
                    // message.
                    var validated = GeneralValidator.ValidateText(Body, BodyDisplayText, TextValidationType.MediumText);
                    if (!validated.IsSucceeded)
                    {
                        return validated;
                    }
                }

                return LogicResult.Success();
            }
        }
    }

    /// <summary>
    /// Pairs a diary row with the attachment list built from its set; both members are marked
    /// NotNull.
    /// </summary>
    public class DiaryEditItem
    {
        public DiaryEditItem(
            [NotNull] DiaryData diary,
            [NotNull] IReadOnlyList<AttachmentFileListItem> attachmentFiles)
        {
            Diary = diary;
            AttachmentFiles = attachmentFiles;
        }

        [NotNull] public DiaryData Diary { get; }

        [NotNull] public IReadOnlyList<AttachmentFileListItem> AttachmentFiles { get; }
    }
}
