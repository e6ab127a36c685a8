/*
 * Serves task data: the task, its project, preference, labels, start and end reminders, position
 * and child tasks found by parent id. Writes through this interface cover only labels and
 * preferences. Tasks themselves are only deleted here, with the caller passing the current time.
 */
using System.Collections.Generic;
using Garvivik.Client.Data;
using Garvivik.Shared;
using JetBrains.Annotations;

namespace Garvivik.Client.Repositories
{
    public interface ICalendarTaskRepository : ICalendarItemCommonRepository, IAttachmentFileRepository
    {
        TaskData GetTaskOrNull(ClientTaskId id);

        ProjectData GetProjectOrNull(ClientProjectId id);

        UserTaskPreferenceData GetPreferenceOrNull(ClientTaskId id);

        TaskFamilyLabelData GetLabelOrNull(ClientTaskId id, ClientProjectGlobalLabelDefinitionId labelDefinitionId);

        UserTaskFamilyPositionData GetTaskFamilyPositionOrNull(ClientTaskId id);

        int GetLastTaskPosition(ClientProjectId projectId);

        [NotNull]
        IReadOnlyList<TaskData> GetTasks(UserDate from, UserDate to);

        [NotNull]
        IReadOnlyList<TaskFamilyLabelData> GetLabels(ClientTaskId id);

        /// <summary>
        /// Start and end reminders come from separate methods, and each returns a NotNull list.
        /// </summary>
        [NotNull]
        IReadOnlyList<TaskReminderData> GetStartReminders(ClientTaskId id);

        [NotNull]
        IReadOnlyList<TaskReminderData> GetEndReminders(ClientTaskId id);

        [NotNull]
        IReadOnlyList<TaskData> GetTasksByParentId(ClientTaskId parentTaskId);

        // update
        void Update(TaskFamilyLabelData data);
        void Update(UserTaskPreferenceData data);

        // delete
        void Delete(ClientTaskId id, JstClientDateTime now);
    }
}
