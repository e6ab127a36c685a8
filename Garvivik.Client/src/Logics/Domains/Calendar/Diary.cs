/*
 * Wraps a stored diary record and its attachment images as a single-day calendar item that can
 * also edit its attachments. Loading goes through a CalendarObjectPool first and falls back to the
 * diary repository, which builds a Diary together with its attachment data fetched through
 * AttachmentFileEdit. Deleting an attachment writes inside a repository transaction, completes it,
 * and then pushes the updated record and remaining files into the application calendar before
 * moving the calendar focus to this diary.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Linq;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    public class Diary : ICalendarItem, IAttachmentEditable
    {
        /// <summary>
        /// Id, Date and Body read straight from this record on each access.
        /// </summary>
        [NotNull] private readonly DiaryData _diaryData;

        public ClientDiaryId Id => _diaryData.DiaryId;
        public UserDate Date => _diaryData.Date;
        public string Body => _diaryData.Body;
        /// <summary>
        /// Built once in the constructor into a new array, so later changes to the passed list are
        /// not seen.
        /// </summary>
        [NotNull] public IReadOnlyList<AttachmentFile> Images { get; }
        ClientAttachmentFileSetId? IAttachmentEditable.AttachmentFileSetId => _diaryData.AttachmentFileSetId;

        /// <summary>
        /// A diary covers exactly one day, so the term starts and ends on Date.
        /// </summary>
        UserTerm ICalendarItem.CalendarTerm => new UserTerm(Date, Date);

        public Diary([NotNull] DiaryData diaryData, [NotNull] IReadOnlyList<AttachmentFileData> images)
        {
            _diaryData = diaryData;
            Images = images.Select(x => new AttachmentFile(x)).ToArray();
        }

        public bool IsOwn(ClientAttachmentFileSetId id)
        {
            return _diaryData.AttachmentFileSetId == id;
        }

        public void DeleteAttachmentFile(ClientAttachmentFileId attachmentFileId)
        {
            var edit = AttachmentFileEdit.CreateInstance();
            var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;
            using (var rdb = DbRepositories.CalendarDiaryWithTransaction())
            {
                // The clone, not _diaryData, is what gets passed to the calendar update below.
                var data = _diaryData.ShallowClone();
                // Without an attachment set there is nothing to delete, so the method returns
                // without completing the transaction or touching the calendar.
                if (!data.AttachmentFileSetId.HasValue) return;
                var result = edit.DeleteAttachmentFile(data.AttachmentFileSetId.Value, attachmentFileId, now, rdb);

                // The transaction is completed before the in-memory calendar receives
                // result.ResultFiles, the files that remain after the deletion.
                rdb.CompleteTransaction();
                using (var cu = GarvivikApplication.Current.Calendar.BeginUpdate())
                {
                    cu.AddOrUpdate(data.DiaryId, data, result.ResultFiles);
                }

                GarvivikApplication.Current.CalendarItemFocus.FromDiaryEditing(data.DiaryId, data.Date);
            }
        }

        public static Diary GetOrNull(ClientDiaryId id)
        {
            return GetOrNull(id, GarvivikApplication.Current.Calendar.Objects);
        }

        internal static Diary GetOrNull(ClientDiaryId id, CalendarObjectPool pool, bool useCache = true)
        {
            // When useCache is false the pool is skipped and the diary is always rebuilt from the
            // repository.
            var cache = useCache
                            ? pool.Get(id)
                            : null;
            if (cache != null) return cache;

            using (var rdb = DbRepositories.CalendarDiary())
            {
                var data = rdb.GetDiaryOrNull(id);
                // An id the repository does not know yields null.
                if (data == null) return null;

                // Reuses the batch loader with a one-element list and an accept-all predicate.
                // With that predicate the list holds this single diary, and the emptiness check
                // only guards the index.
                var diaries = GetMany(new[] {data}, useCache, _ => true, pool, rdb);
                return diaries.IsEmpty() ? null : diaries[0];
            }
        }

        internal static IReadOnlyList<Diary> GetMany(UserDate from, UserDate to, CalendarObjectPool pool,
                                                     bool useCache = true,
                                                     IProfilerSession? profilerSession = null)
        {
            // Only diaries in the current user's inbox diarybook are read.
            var diaybookId = GarvivikApplication.Current.UserContext.SpecialObjectIds.InboxDiarybookId;
            using (var rdb = DbRepositories.CalendarDiary())
            {
                rdb.RegisterParentProfilerSession(profilerSession);
                return GetMany(rdb.GetDiaries(diaybookId, from, to), useCache, _ => true, pool, rdb);
            }
        }

        private static IReadOnlyList<Diary> GetMany([NotNull] IReadOnlyList<DiaryData> sources,
                                                    bool useCache,
                                                    [NotNull] [InstantHandle] System.Func<Diary, bool> predicate,
                                                    CalendarObjectPool pool,
                                                    [NotNull] ICalendarDiaryRepository repo)
        {
            var edit = AttachmentFileEdit.CreateInstance();

            var resultSources = new List<Diary>();
            foreach (var diaryData in sources)
            {
                var diaryId = diaryData.DiaryId;
                var cache = useCache
                                ? pool.Get(diaryId)
                                : null;
                // A pooled instance is used as is and is never rebuilt from diaryData.
                if (cache != null)
                {
                    if (predicate(cache)) resultSources.Add(cache);
                    continue;
                }

                // Attachment data is fetched separately for each diary that is not in the pool.
                var imageData = edit.GetById(diaryData.AttachmentFileSetId, repo);

                // Newly built diaries are not put back into the pool here.
                cache = new Diary(diaryData, imageData);
                if (predicate(cache)) resultSources.Add(cache);
            }

            return resultSources;
        }
    }
}
