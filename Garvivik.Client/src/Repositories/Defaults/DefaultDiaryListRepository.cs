/*
 * Builds the diary list newest first: diaries from the base enumeration ordered by Date
 * descending, each paired with its attachment files. Attachments are fetched per diary, one query
 * each, and then sorted with the shared attachment comparer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal class DefaultDiaryListRepository : DefaultAttachmentFileRepository, IDiaryListRepository
    {
        public DefaultDiaryListRepository(DefaultDbRepositoryConstructionArgs args) : base(args)
        {
        }

        public IReadOnlyList<DiaryListDataBundle> GetDiaries()
        {
            // The null predicate is cast so the call resolves to the overload that takes a single
            // expression, not a sequence of them.
            return EnumerateDiaryData((Expression<Func<DiaryRealmObjectV1, bool>>) null, x => x.Date, 
                    OrderMode.Descending, true)
                .Select(diary => {
                    // A diary without an attachment set gets an empty array, which Array.Sort
                    // accepts as is.
                    var attachmentFiles = diary.AttachmentFileSetId.HasValue 
                        ? EnumerateAttachmentFileDataByAttachmentFileSetId(diary.AttachmentFileSetId.Value,
                                null, null, OrderMode.Ascending)
                            .ToArray()
                        : Array.Empty<AttachmentFileData>();
    
                    // Sorted in place after loading, since the attachment query itself is given no
                    // sort key.
                    Array.Sort(attachmentFiles, RepositorySortComparers.AttachmentFile);
    
                    return new DiaryListDataBundle(diary, attachmentFiles);
                })
                .ToArray();
        }

        public DiaryData GetById(ClientDiaryId id)
        {
            return GetDiaryData(id, true);
        }
    }
}
