/*
 * Exposes schedules and their labels, stamps, reminders and per-user history through
 * ICalendarScheduleRepository by forwarding each call to helpers inherited from
 * DefaultCalendarItemCommonRepository. Typed ids are unwrapped with UnsafeGetValue wherever a
 * query compares raw stored values. Every list result is copied into an array before it is
 * returned.
 */
using System.Collections.Generic;
using System.Linq;
using Garvivik.Client.Repositories;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal class DefaultCalendarScheduleRepository : DefaultCalendarItemCommonRepository, ICalendarScheduleRepository
    {
        public DefaultCalendarScheduleRepository(DefaultDbRepositoryConstructionArgs args)
            : base(args)
        {
        }

        public ScheduleData? GetScheduleOrNull(ClientScheduleId id)
        {
            return GetScheduleDataOrNull(id, nullIfDeleted: true);
        }

        public ScheduleFamilyLabelData? GetLabelOrNull(ClientScheduleId scheduleId, ClientCalendarLabelDefinitionId labelDefinitionId)
        {
            // The label is searched only under ScheduleFamilyType.Normal, paired with the given
            // label definition id.
            return GetScheduleFamilyLabelDataByScheduleFamilyTypeAndScheduleFamilyIdAndCalendarLabelDefinitionIdOrNull(ScheduleFamilyType.Normal, scheduleId, labelDefinitionId, ignoreDeleted: true);
        }

        public ScheduleStampData? GetScheduleStampOrNull(ClientScheduleId id)
        {
            return GetScheduleStampDataOrNull(id, nullIfDeleted: true);
        }

        public UserScheduleHistoryData? GetHistoryByScheduleIdOrNull(ClientScheduleId scheduleId)
        {
            var rawScheduleId = ClientScheduleId.UnsafeGetValue(scheduleId);
            // Takes the first matching history in enumeration order, with no ordering applied, or
            // null when the schedule has none.
            return (from x in EnumerateUserScheduleHistoryData(x => x.ScheduleId == rawScheduleId) select x).FirstOrDefault();
        }

        public IReadOnlyList<ScheduleData> GetSchedules(UserDate from, UserDate to)
        {
            var fromDt = RealmConvert.UserDateToDateTimeOffset(from);
            // The end bound becomes one tick before the following day. If the conversion yields
            // the start of a day, from = to = day D covers D 00:00 through D 23:59:59.9999999.
            var toDt = RealmConvert.UserDateToDateTimeOffset(to).AddDays(1).AddTicks(-1);

            // Overlap test: a schedule is kept when it starts no later than the range end and ends
            // no earlier than the range start, so one spanning the whole range is still returned.
            return (from x in EnumerateScheduleData(x => x.StartsAt <= toDt && x.EndsAt >= fromDt, ignoreDeleted: true) select x).ToArray();
        }

        public IReadOnlyList<ScheduleFamilyLabelData> GetLabels(ClientScheduleId id)
        {
            var rawScheduleId = ClientScheduleId.UnsafeGetValue(id);
            // ScheduleFamilyType is stored as an int, hence the cast; inactive labels and other
            // family types are excluded.
            return (from x in EnumerateScheduleFamilyLabelData(x => x.IsActive && x.ScheduleFamilyType == (int)ScheduleFamilyType.Normal && x.ScheduleFamilyId == rawScheduleId) select x).ToArray();
        }

        public CalendarLabelDefinitionData? ForceGetLabelDefinitionOrNull(ClientCalendarLabelDefinitionId id)
        {
            // Unlike the other single-record getters here, this passes nullIfDeleted: false, so
            // the deleted-state flag is switched off for this lookup.
            return GetCalendarLabelDefinitionDataOrNull(id, nullIfDeleted: false);
        }

        public IReadOnlyList<ScheduleReminderData> GetReminders(ClientScheduleId id)
        {
            return (from x in EnumerateScheduleReminderDataByScheduleId(id) select x).ToArray();
        }

        public IReadOnlyList<UserScheduleHistoryData> GetHistories()
        {
            // Newest first by ClientUpdatedAt.
            return (from x in EnumerateUserScheduleHistoryData(orderBy: x => x.ClientUpdatedAt, orderMode: OrderMode.Descending) select x).ToArray();
        }

        public void Insert(UserScheduleHistoryData data)
        {
            InsertData(data);
        }

        public void Update(ScheduleData data)
        {
            UpdateData(data);
        }

        public void Update(ScheduleFamilyLabelData data)
        {
            UpdateData(data);
        }

        public void Update(ScheduleStampData data)
        {
            UpdateData(data);
        }

        public void Update(UserScheduleHistoryData data)
        {
            UpdateData(data);
        }

        public void Delete(ClientScheduleId id, JstClientDateTime now)
        {
            DeleteSchedule(id, now);
        }

        public void Delete(ClientUserScheduleHistoryId id, JstClientDateTime now)
        {
            DeleteUserScheduleHistory(id, now);
        }

        /// <summary>
        /// Both DeleteStamp overloads share a name; the id type chooses between the stamp tied to a
        /// schedule and a standalone stamp.
        /// </summary>
        public void DeleteStamp(ClientScheduleId id, JstClientDateTime now)
        {
            DeleteScheduleStamp(id, now);
        }

        public void DeleteStamp(ClientStandaloneStampId id, JstClientDateTime now)
        {
            DeleteStandaloneStamp(id, now);
        }
    }
}
