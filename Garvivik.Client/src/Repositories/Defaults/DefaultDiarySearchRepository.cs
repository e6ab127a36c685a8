/*
 * Searches diaries by words in the body, optionally only from a given date on, newest first. The
 * query is split into one predicate per word, a date predicate is appended when a minimum date is
 * given, and the whole sequence goes to the base enumeration. Each hit is paired with its sorted
 * attachment files, in the same way as the diary list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Garvivik.Shared;
using Garvivik.Shared.Linq;

namespace Garvivik.Client.Repositories.Defaults
{
    internal class DefaultDiarySearchRepository : DefaultAttachmentFileRepository, IDiarySearchRepository
    {
        public DefaultDiarySearchRepository(DefaultDbRepositoryConstructionArgs args) : base(args)
        {
        }

        public IReadOnlyList<DiarySearchDataBundle> GetDiariesByQuery(string query, UserDate? minimumDate)
        {
            var predicate = query
                .Split(new [] {' ', '　'}, StringSplitOptions.RemoveEmptyEntries)
                .Select(f => (Expression<Func<DiaryRealmObjectV1, bool>>) (x => Realms.StringExtensions.Contains(x.Body, f, StringComparison.OrdinalIgnoreCase)));

            if (minimumDate.HasValue)
            {
                // The date is converted to the stored DateTimeOffset form before it is captured,
                // because the predicate compares it with the stored Date field.
                var realmMinimumDate = RealmConvert.UserDateToDateTimeOffset(minimumDate.Value);

                // Concat appends the date check to the still-lazy word predicates; nothing is
                // evaluated until the enumeration runs.
                predicate = predicate.Concat(new Expression<Func<DiaryRealmObjectV1, bool>>[] { x => x.Date >= realmMinimumDate });
            }

            return EnumerateDiaryData(predicate, x => x.Date, 
                    OrderMode.Descending)
                .Select(diaryData =>
                {
                var attachmentFiles = diaryData.AttachmentFileSetId.HasValue 
                        ? EnumerateAttachmentFileDataByAttachmentFileSetId(diaryData.AttachmentFileSetId.Value,
                                null, null, OrderMode.Ascending)
                            .ToArray()
                        : Array.Empty<AttachmentFileData>();

                    // Same comparer as the diary list, so attachments appear in the same order on
                    // both screens.
                    Array.Sort(attachmentFiles, RepositorySortComparers.AttachmentFile);

                    return new DiarySearchDataBundle(diaryData, attachmentFiles);
                }).ToArray();
        }

        public DiaryData GetById(ClientDiaryId id)
        {
            return GetDiaryData(id, true);
        }
    }
}
