/*
 * Serves tasks, their projects, per-user preferences, labels, positions and start and end
 * reminders through ICalendarTaskRepository, forwarding to helpers inherited from
 * DefaultCalendarItemCommonRepository. Label and position lookups are fixed to the normal task
 * family, and labels to the global project label type. Lists are materialized as arrays.
 */
using System.Collections.Generic;
using System.Linq;
using Garvivik.Client.Repositories;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal class DefaultCalendarTaskRepository : DefaultCalendarItemCommonRepository, ICalendarTaskRepository
    {
        public DefaultCalendarTaskRepository(DefaultDbRepositoryConstructionArgs args)
            : base(args)
        {
        }

        public TaskData? GetTaskOrNull(ClientTaskId id)
        {
            return GetTaskDataOrNull(id, nullIfDeleted: true);
        }

        public ProjectData? GetProjectOrNull(ClientProjectId id)
        {
            return GetProjectDataOrNull(id, nullIfDeleted: true);
        }

        public UserTaskPreferenceData? GetPreferenceOrNull(ClientTaskId id)
        {
            return GetUserTaskPreferenceDataByTaskIdOrNull(id, ignoreDeleted: true);
        }

        public TaskFamilyLabelData? GetLabelOrNull(ClientTaskId id, ClientProjectGlobalLabelDefinitionId labelDefinitionId)
        {
            return GetTaskFamilyLabelDataByTaskFamilyTypeAndTaskFamilyIdAndLabelTypeAndProjectLabelDefinitionIdOrNull(TaskFamilyType.Normal, id, ProjectLabelType.Global, labelDefinitionId, ignoreDeleted: true);
        }

        public UserTaskFamilyPositionData? GetTaskFamilyPositionOrNull(ClientTaskId id)
        {
            return GetUserTaskFamilyPositionDataByTaskFamilyTypeAndTaskFamilyIdOrNull(TaskFamilyType.Normal, id, ignoreDeleted: true);
        }

        public int GetLastTaskPosition(ClientProjectId projectId)
        {
            var rawProjectId = ClientProjectId.UnsafeGetValue(projectId);
            // Finds the highest Position among the project's rows by sorting descending and taking
            // the first. Positions 1, 4 and 2 give 4, and a project with no position rows gives 0.
            return (from x in EnumerateUserTaskFamilyPositionData(x => x.ProjectId == rawProjectId, orderBy: x => x.Position, orderMode: OrderMode.Descending) select x).FirstOrDefault()?.Position ?? 0;
        }

        public IReadOnlyList<TaskData> GetTasks(UserDate from, UserDate to)
        {
            var fromDt = RealmConvert.UserDateToDateTimeOffset(from);
            // Same end-of-day widening as the other range queries.
            var toDt = RealmConvert.UserDateToDateTimeOffset(to).AddDays(1).AddTicks(-1);

            // Tasks with neither date are dropped. A missing date is replaced by the other one, so
            // a task with only EndsAt acts as a single point at EndsAt, and one with only StartsAt
            // acts as a point at StartsAt. With both dates set, this is the usual overlap test.
            // Example: for range day D, a task with no start and EndsAt on D+1 fails the first
            // bound and is skipped.
            return (from x in EnumerateTaskData(x => (x.StartsAt != null || x.EndsAt != null) &&
                ((x.StartsAt != null && x.StartsAt <= toDt) || (x.StartsAt == null && x.EndsAt != null && x.EndsAt <= toDt)) &&
                // 範囲外なら表示されないようにする
                ((x.EndsAt != null && x.EndsAt >= fromDt) || (x.EndsAt == null && x.StartsAt != null && x.StartsAt >= fromDt)), ignoreDeleted: true) select x).ToArray();
        }

        public IReadOnlyList<TaskFamilyLabelData> GetLabels(ClientTaskId id)
        {
            var rawTaskId = ClientTaskId.UnsafeGetValue(id);
            // Returns only active, normal-family, global-type labels for this task; the enum
            // values are cast to int to match the stored columns.
            return (from x in EnumerateTaskFamilyLabelData(x => x.IsActive && x.TaskFamilyType == (int)TaskFamilyType.Normal && x.LabelType == (int)ProjectLabelType.Global && x.TaskFamilyId == rawTaskId) select x).ToArray();
        }

        public IReadOnlyList<TaskReminderData> GetStartReminders(ClientTaskId id)
        {
            // Start and end reminders come from separate queries keyed by TaskReminderType.
            return (from x in EnumerateTaskReminderDataByTaskIdAndTaskReminderType(id, TaskReminderType.Start) select x).ToArray();
        }

        public IReadOnlyList<TaskReminderData> GetEndReminders(ClientTaskId id)
        {
            return (from x in EnumerateTaskReminderDataByTaskIdAndTaskReminderType(id, TaskReminderType.End) select x).ToArray();
        }

        public IReadOnlyList<TaskData> GetTasksByParentId(ClientTaskId parentTaskId)
        {
            // Cast to long? so the comparison matches the nullable ParentTaskId; unlike GetTasks,
            // no ignoreDeleted argument is passed.
            var rawParentTaskId = (long?)ClientTaskId.UnsafeGetValue(parentTaskId);
            return (from x in EnumerateTaskData(x => x.ParentTaskId == rawParentTaskId) select x).ToArray();
        }

        public void Update(TaskFamilyLabelData data)
        {
            UpdateData(data);
        }

        public void Update(UserTaskPreferenceData data)
        {
            UpdateData(data);
        }

        public void Delete(ClientTaskId id, JstClientDateTime now)
        {
            DeleteTask(id, now);
        }
    }
}
