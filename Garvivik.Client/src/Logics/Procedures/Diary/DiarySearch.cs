/*
 * Searches diaries with an incremental cache. When a new query extends the previous one, the
 * cached results are narrowed in memory instead of querying the database again. A full fetch
 * happens when there is no cache, when the caller asks for invalidation, or when the query no
 * longer starts with the previous one. Users whose plan lacks SearchRange only see diaries from
 * the past year.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garvivik.Client.Data;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Repositories;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Procedures.Diary
{
    public class DiarySearch : ProcedureBase
    {
        private string _lastQuery = "";
        private DiarySearchItem[] _searchResultCache;

        public List<DiarySearchItem> GetDiariesByQuery(string query, bool invalidateCache)
        {
            // Both ASCII spaces and ideographic full-width spaces count as separators and are
            // trimmed.
            query = query.Trim(' ', '　');
            var fragments = query.Split(new[] { ' ', '　' }, StringSplitOptions.RemoveEmptyEntries);

            // Example: previous query "cat" followed by "cat red" is narrowed from the cache,
            // while "dog" triggers a full fetch. The prefix check ignores case.
            if (_searchResultCache == null | invalidateCache || !query.StartsWith(_lastQuery, StringComparison.OrdinalIgnoreCase))
            {
                UserDate? fetchSincePredicate;
                if (!GarvivikApplication.Current.UserContext.PlanStatus.CurrentPlan.Value.IsEnabled(PlanFeature.SearchRange))
                {
                    // Limits the fetch to dates from one year before today's user date.
                    fetchSincePredicate = GarvivikApplication.Current.Clock.Now().UserDate.AddYears(-1);
                }
                else
                {
                    fetchSincePredicate = null;
                }

                using var repo = DbRepositories.DiarySearch();
                // The repository receives the whole trimmed query. Only the in-memory narrowing
                // splits it into fragments.
                _searchResultCache = repo.GetDiariesByQuery(query, fetchSincePredicate)
                    .Select(x => new DiarySearchItem(x.Diary, x.AttachmentFiles.ConvertAll(y => new AttachmentFileListItem(y))))
                    .ToArray();
            }
            else if (query == _lastQuery)
            {
                // Return cache as it is
                return _searchResultCache.ToList();
            }
            else
            {
                // Keeps items whose Body contains every fragment, ignoring case. For example, "cat
                // red" keeps only bodies that contain both "cat" and "red".
                _searchResultCache = _searchResultCache.Where(x => fragments.All(f => x.Diary.Body.IndexOf(f, StringComparison.OrdinalIgnoreCase) >= 0)).ToArray();
            }

            // Updated after a fetch or a narrowing, so the next call compares against this query.
            _lastQuery = query;
            // A new list is returned each time, so callers cannot change the cached array.
            return _searchResultCache.ToList();
        }

        public void DeleteAttachmentFile(ClientDiaryId id, ClientAttachmentFileId attachmentFileId)
        {
            var procedure = AttachmentFileEdit.CreateInstance();
            var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;
            using var calendarUpdater = GarvivikApplication.Current.Calendar.BeginUpdate();
            using var repo = DbRepositories.DiarySearchWithTransaction();
            var diaryData = repo.GetById(id);
            if (!diaryData.AttachmentFileSetId.HasValue)
            {
                return;
            }
            // The search cache is not touched here, so cached items keep their old images until a
            // later call passes invalidateCache.
            var result = procedure.DeleteAttachmentFile(diaryData.AttachmentFileSetId.Value, attachmentFileId, now, repo);
            repo.CompleteTransaction();
            calendarUpdater.AddOrUpdate(id, diaryData, result.ResultFiles);
        }
    }

    public class DiarySearchItem
    {
        public DiaryData Diary { get; }
        public IReadOnlyList<AttachmentFileListItem> Images { get; }

        public DiarySearchItem(DiaryData diary, IReadOnlyList<AttachmentFileListItem> images)
        {
            Diary = diary;
            Images = images;
        }
    }
}
