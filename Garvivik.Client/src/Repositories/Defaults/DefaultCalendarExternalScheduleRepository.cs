/*
 * Reads, writes and deletes the history of external calendar schedules held in the local store,
 * with each call handed to a base-class helper.
 */
using System.Collections.Generic;
using System.Linq;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal class DefaultCalendarExternalScheduleRepository : DefaultDbRepositoryBase, ICalendarExternalScheduleRepository
    {
        public DefaultCalendarExternalScheduleRepository(DefaultDbRepositoryConstructionArgs args)
            : base(args)
        {
        }

        public UserExternalScheduleHistoryData? GetHistoryOrNull(ExternalCalendarType calendarType, ClientExternalCalendarId externalCalendarId, string identifier)
        {
            // Narrows by calendar type and external calendar id first, then takes the first entry
            // whose identifier matches by ordinal string equality; returns null when none matches.
            return this.EnumerateUserExternalScheduleHistoryDataByCalendarTypeAndExternalCalendarId(calendarType, externalCalendarId)
                .FirstOrDefault(x => x.ScheduleIdentifier == identifier);
        }

        public IReadOnlyList<UserExternalScheduleHistoryData> GetHistories()
        {
            // Returns every history entry, with the one most recently updated on the client first.
            return this.EnumerateUserExternalScheduleHistoryData(orderBy: x => x.ClientUpdatedAt,
                    orderMode: OrderMode.Descending)
                .ToArray();
        }

        public void Insert(UserExternalScheduleHistoryData data)
        {
            this.InsertData(data);
        }

        public void Update(UserExternalScheduleHistoryData data)
        {
            this.UpdateData(data);
        }

        public void Delete(ClientUserExternalScheduleHistoryId id, JstClientDateTime now)
        {
            this.DeleteUserExternalScheduleHistory(id, now);
        }
    }
}
