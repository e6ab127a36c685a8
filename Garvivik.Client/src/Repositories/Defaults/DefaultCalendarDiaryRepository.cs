/*
 * Reads diary entries from the local store, either one entry by client id or all entries of one
 * diarybook whose date falls in an inclusive day range.
 */
using System.Collections.Generic;
using System.Linq;
using Garvivik.Shared;
using Garvivik.Shared.Media;
using Realms;

namespace Garvivik.Client.Repositories.Defaults
{
    // ReSharper disable once InconsistentNaming
    internal class DefaultCalendarDiaryRepository : DefaultAttachmentFileRepository, ICalendarDiaryRepository
    {
        #region DefaultDbRepositoryBase

        public DefaultCalendarDiaryRepository(DefaultDbRepositoryConstructionArgs args)
            : base(args)
        {
        }

        #endregion

        public DiaryData? GetDiaryOrNull(ClientDiaryId id)
        {
            return this.GetDiaryDataOrNull(id);
        }

        public IReadOnlyList<DiaryData> GetDiaries(ClientDiarybookId diarybookId, UserDate from, UserDate to)
        {
            var fromDt = RealmConvert.UserDateToDateTimeOffset(from);
            var toExclusive = RealmConvert.UserDateToDateTimeOffset(to);
            // The upper bound becomes the start of the day after to, minus one tick, so the whole
            // of the to day is included; when from equals to, only that one day's entries match.
            toExclusive = toExclusive.AddDays(1);
            var toDt = toExclusive.AddTicks(-1);

            // The query filters on the requested diarybook.
            var rawDiarybookId = ClientDiarybookId.UnsafeGetValue(diarybookId);

            return this.EnumerateDiaryData(x => x.DiarybookId == rawDiarybookId && x.Date >= fromDt && x.Date <= toDt)
                .ToArray();
        }
    }
}
