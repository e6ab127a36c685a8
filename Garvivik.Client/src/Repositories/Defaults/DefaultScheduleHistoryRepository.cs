/*
 * Builds schedule history views. Each internal history entry is expanded into a bundle holding the
 * schedule, its Normal-type label link and its reminders. External history entries are returned as
 * stored. GetHistory and GetHistories perform the same per-entry assembly, one for a single id and
 * one for every entry, newest ClientUpdatedAt first. Deletes pass an id and a timestamp to base
 * helpers.
 */
using System.Collections.Generic;
using System.Linq;
using Garvivik.Shared;
using Garvivik.Client.Repositories;

namespace Garvivik.Client.Repositories.Defaults
{
    internal class DefaultScheduleHistoryRepository : DefaultDbRepositoryBase, IScheduleHistoryRepository
    {
        public DefaultScheduleHistoryRepository(DefaultDbRepositoryConstructionArgs args) : base(args)
        {
        }

        public CalendarScheduleHistoryDataBundle GetHistory(ClientUserScheduleHistoryId id)
        {
            var userScheduleHistoryData = GetUserScheduleHistoryData(id, true);
            // The raw schedule id is needed because the label query compares ScheduleFamilyId with
            // stored values.
            var rawScheduleFamilyId = ClientScheduleId.UnsafeGetValue(userScheduleHistoryData.ScheduleId);
            var scheduleData = GetScheduleData(userScheduleHistoryData.ScheduleId, false);
            // Only the Normal family type is matched, so a link of another family type that shares
            // the raw id is not picked. The first match, or null, goes into the bundle.
            var scheduleFamilyLabelData = EnumerateScheduleFamilyLabelData(x => x.ScheduleFamilyType == (long)ScheduleFamilyType.Normal && x.ScheduleFamilyId == rawScheduleFamilyId, null, OrderMode.Ascending).FirstOrDefault();
            // Reminders are looked up by the id on the fetched schedule data.
            var scheduleReminderDatas = EnumerateScheduleReminderDataByScheduleId(scheduleData.ScheduleId, null, null, OrderMode.Ascending).ToArray();
            // The bundle keeps the history entry's own id and ClientUpdatedAt next to the
            // schedule's data.
            return new CalendarScheduleHistoryDataBundle(userScheduleHistoryData.UserScheduleHistoryId, userScheduleHistoryData.ClientUpdatedAt, scheduleData, scheduleFamilyLabelData, scheduleReminderDatas);
        }

        public UserExternalScheduleHistoryData GetExternalHistory(ClientUserExternalScheduleHistoryId id)
        {
            return this.GetUserExternalScheduleHistoryData(id, true);
        }

        public IReadOnlyList<CalendarScheduleHistoryDataBundle> GetHistories()
        {
            // Newest first by ClientUpdatedAt. Each entry costs one schedule fetch, one label
            // query and one reminder query.
            var userScheduleHistoryDatas = EnumerateUserScheduleHistoryData(null, x => x.ClientUpdatedAt, OrderMode.Descending);
            return userScheduleHistoryDatas.Select(history =>
            {
                var rawScheduleFamilyId = ClientScheduleId.UnsafeGetValue(history.ScheduleId);
                var scheduleData = GetScheduleData(history.ScheduleId, false);
                var scheduleFamilyLabelData = EnumerateScheduleFamilyLabelData(x => x.ScheduleFamilyType == (long)ScheduleFamilyType.Normal && x.ScheduleFamilyId == rawScheduleFamilyId, null, OrderMode.Ascending).FirstOrDefault();
                var scheduleReminderDatas = EnumerateScheduleReminderDataByScheduleId(scheduleData.ScheduleId, null, null, OrderMode.Ascending).ToArray();
                return new CalendarScheduleHistoryDataBundle(history.UserScheduleHistoryId, history.ClientUpdatedAt, scheduleData, scheduleFamilyLabelData, scheduleReminderDatas);
            }).ToArray();
        }

        public IReadOnlyList<UserExternalScheduleHistoryData> GetExternalHistories()
        {
            // External entries are sorted newest first like internal ones, but are returned
            // without extra lookups.
            return EnumerateUserExternalScheduleHistoryData(null, x => x.ClientUpdatedAt, OrderMode.Descending).ToArray();
        }

        public void Delete(ClientUserScheduleHistoryId id, Garvivik.Shared.JstClientDateTime now)
        {
            DeleteUserScheduleHistory(id, now);
        }

        public void Delete(ClientUserExternalScheduleHistoryId id, Garvivik.Shared.JstClientDateTime now)
        {
            DeleteUserExternalScheduleHistory(id, now);
        }
    }
}
