/*
 * Immutable snapshot of one schedule history entry: its id and update time, the schedule itself, a
 * family label and the schedule's reminders. All of them are set once in the constructor and
 * exposed through getters.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories
{
    public class CalendarScheduleHistoryDataBundle
    {
        public CalendarScheduleHistoryDataBundle(ClientUserScheduleHistoryId historyId, JstClientDateTime historyUpdatedAt, [NotNull] ScheduleData scheduleData, ScheduleFamilyLabelData scheduleLabelData, [NotNull] IReadOnlyList<ScheduleReminderData> remindersData)
        {
            HistoryId = historyId;
            HistoryUpdatedAt = historyUpdatedAt;
            ScheduleData = scheduleData;
            ScheduleLabelData = scheduleLabelData;
            RemindersData = remindersData;
        }

        public ClientUserScheduleHistoryId HistoryId { get; }

        public JstClientDateTime HistoryUpdatedAt { get; }

        [NotNull]
        public ScheduleData ScheduleData { get; }

        /// <summary>
        /// Unlike the schedule and the reminders, this label is not annotated NotNull, so readers
        /// should not assume it is present.
        /// </summary>
        public ScheduleFamilyLabelData ScheduleLabelData { get; }

        [NotNull]
        public IReadOnlyList<ScheduleReminderData> RemindersData { get; }
    }
}
