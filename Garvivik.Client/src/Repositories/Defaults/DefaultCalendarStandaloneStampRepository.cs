/*
 * Reads, updates and deletes standalone stamps through ICalendarStandaloneStampRepository,
 * forwarding each call to helpers inherited from DefaultAttachmentFileRepository.
 */
using System.Collections.Generic;
using System.Linq;
using Garvivik.Client.Repositories;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal class DefaultCalendarStandaloneStampRepository : DefaultAttachmentFileRepository, ICalendarStandaloneStampRepository
    {
        public DefaultCalendarStandaloneStampRepository(DefaultDbRepositoryConstructionArgs args)
            : base(args)
        {
        }

        public StandaloneStampData? GetStandaloneStampOrNull(ClientStandaloneStampId id)
        {
            return GetStandaloneStampDataOrNull(id, nullIfDeleted: true);
        }

        public IReadOnlyList<StandaloneStampData> GetStandaloneStamps(UserDate from, UserDate to)
        {
            var fromDt = RealmConvert.UserDateToDateTimeOffset(from);
            // As in the schedule query, the end is moved to the last tick before the next day, so
            // the whole final day counts.
            var toDt = RealmConvert.UserDateToDateTimeOffset(to).AddDays(1).AddTicks(-1);

            // A stamp carries a single OriginDate, so this is plain inclusive containment in the
            // range rather than an overlap check.
            return (from x in EnumerateStandaloneStampData(x => x.OriginDate >= fromDt && x.OriginDate <= toDt, ignoreDeleted: true) select x).ToArray();
        }

        public void Update(StandaloneStampData data)
        {
            UpdateData(data);
        }

        public void DeleteStamp(ClientStandaloneStampId id, JstClientDateTime now)
        {
            DeleteStandaloneStamp(id, now);
        }
    }
}
