/*
 * Builds a task that has a start or an end and derives its schedule term from them. A missing end
 * is copied from the start and a missing start from the end. All-day tasks keep dates only, while
 * others keep full times. The task reports a reminder when it has any start or end reminder.
 */
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    public class TermedTask : TaskBase, ITermedTask
    {
        public ScheduleTermBase Term { get; }

        UserTerm ICalendarItem.CalendarTerm => Term.Dates;

        public bool HasReminder => StartReminders.Any() || EndReminders.Any();

        public TermedTask(
            [NotNull] TaskData taskData,
            UserTaskPreferenceData taskPreferenceData,
            [NotNull] IReadOnlyList<TaskFamilyLabelData> taskFamilyLabelsData,
            [NotNull] IReadOnlyList<TaskReminderData> startReminders,
            [NotNull] IReadOnlyList<TaskReminderData> endReminders,
            [NotNull] IReadOnlyList<AttachmentFileData> images)
            : base(taskData, taskPreferenceData, taskFamilyLabelsData, startReminders, endReminders, images)
        {
            // At least one of start and end is required; UnlimitedTask takes exactly the opposite
            // case.
            if (!taskData.StartsAt.HasValue && !taskData.EndsAt.HasValue)
                throw new ArgumentException($"{nameof(TermedTask)} は開始日時もしくは終了日時が必須です。");

            // For example, a timed task with only an end of day 10 15:00 gets the zero-length term
            // day 10 15:00 to 15:00.
            Term = taskData.IsAllDay
                ? (ScheduleTermBase)new AlldayScheduleTerm(
                    start: taskData.StartsAt?.Date ?? taskData.EndsAt.Value.Date,
                    end: taskData.EndsAt?.Date ?? taskData.StartsAt.Value.Date)
                : new ScheduleTerm(
                    start: taskData.StartsAt ?? taskData.EndsAt.Value,
                    end: taskData.EndsAt ?? taskData.StartsAt.Value);
        }
    }
}
