/*
 * Gives access to schedules by date range, with their labels, reminders, stamps and per-user
 * schedule histories, alongside the common calendar item and attachment file members. Schedules
 * are read and updated but not inserted here. Histories can be inserted, updated and deleted by
 * their own id.
 */
using System.Collections.Generic;
using Garvivik.Client.Data;
using Garvivik.Shared;
using JetBrains.Annotations;

namespace Garvivik.Client.Repositories
{
    public interface ICalendarScheduleRepository : ICalendarItemCommonRepository, IAttachmentFileRepository
    {
        ScheduleData GetScheduleOrNull(ClientScheduleId id);

        ScheduleFamilyLabelData GetLabelOrNull(ClientScheduleId scheduleId, ClientCalendarLabelDefinitionId labelDefinitionId);

        ScheduleStampData GetScheduleStampOrNull(ClientScheduleId id);

        UserScheduleHistoryData GetHistoryByScheduleIdOrNull(ClientScheduleId scheduleId);

        [NotNull]
        IReadOnlyList<ScheduleData> GetSchedules(UserDate from, UserDate to);

        [NotNull]
        IReadOnlyList<ScheduleFamilyLabelData> GetLabels(ClientScheduleId id);

        CalendarLabelDefinitionData ForceGetLabelDefinitionOrNull(ClientCalendarLabelDefinitionId id);

        [NotNull]
        IReadOnlyList<ScheduleReminderData> GetReminders(ClientScheduleId id);

        [NotNull]
        IReadOnlyList<UserScheduleHistoryData> GetHistories();

        /// <summary>
        /// History records are the only kind of data this interface inserts.
        /// </summary>
        void Insert(UserScheduleHistoryData data);
        void Update(ScheduleData data);
        void Update(ScheduleFamilyLabelData data);
        void Update(ScheduleStampData data);
        void Update(UserScheduleHistoryData data);
        /// <summary>
        /// Delete is overloaded on the id type and removes either a schedule or a history record.
        /// </summary>
        void Delete(ClientScheduleId id, JstClientDateTime now);
        void Delete(ClientUserScheduleHistoryId id, JstClientDateTime now);
        void DeleteStamp(ClientScheduleId id, JstClientDateTime now);
        void DeleteStamp(ClientStandaloneStampId id, JstClientDateTime now);
    }
}
