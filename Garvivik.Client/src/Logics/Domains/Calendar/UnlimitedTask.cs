/*
 * Models a task with neither a start nor an end. Its constructor rejects any task data that has
 * either one, which is the case TermedTask requires, so each task data fits exactly one of the two
 * classes.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    public class UnlimitedTask : TaskBase
    {
        public UnlimitedTask(
            [NotNull] TaskData taskData,
            UserTaskPreferenceData taskPreferenceData,
            [NotNull] IReadOnlyList<TaskFamilyLabelData> taskFamilyLabelsData,
            [NotNull] IReadOnlyList<TaskReminderData> startReminders,
            [NotNull] IReadOnlyList<TaskReminderData> endReminders,
            [NotNull] IReadOnlyList<AttachmentFileData> images)
            : base(taskData, taskPreferenceData, taskFamilyLabelsData, startReminders, endReminders, images)
        {
            if (taskData.StartsAt.HasValue || taskData.EndsAt.HasValue)
                throw new ArgumentException($"開始日時もしくは終了日時が設定されているタスクは {nameof(UnlimitedTask)} ではありません。");
        }
    }
}
