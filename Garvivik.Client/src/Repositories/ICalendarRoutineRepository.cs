/*
 * Defines the data access for routines and their anomaly routines: schedules, tasks, labels,
 * reminders, stamps, task statuses, preferences and positions, fetched by client id or date range
 * and written back as data objects. Routines themselves are only read, updated and deleted here,
 * while anomaly routines, their schedules, tasks and stamps, and task statuses can also be
 * inserted. Methods annotated NotNull promise a result, and the others carry no such promise, so
 * callers check them for null. Deletion takes an id and the current time rather than a data
 * object.
 */
using System.Collections.Generic;
using Garvivik.Client.Data;
using Garvivik.Shared;
using JetBrains.Annotations;

namespace Garvivik.Client.Repositories
{
    public interface ICalendarRoutineRepository : ICalendarItemCommonRepository, IAttachmentFileRepository
    {
        /// <summary>
        /// Unlike GetRoutineOrNull below, the NotNull contract lets callers use the result without
        /// a null check.
        /// </summary>
        [NotNull]
        RoutineData GetRoutine(ClientRoutineId id);

        RoutineData GetRoutineOrNull(ClientRoutineId id);

        RoutineScheduleData GetRoutineScheduleOrNull(ClientRoutineId id);

        /// <summary>
        /// GetLabelOrNull is overloaded on both keys. A routine id or an anomaly routine id is
        /// paired with either a calendar label definition id, which yields schedule-family labels,
        /// or a project global label definition id, which yields task-family labels.
        /// </summary>
        ScheduleFamilyLabelData GetLabelOrNull(ClientRoutineId routineId, ClientCalendarLabelDefinitionId labelDefinitionId);

        ScheduleFamilyLabelData GetLabelOrNull(ClientAnomalyRoutineId anomalyRoutineId, ClientCalendarLabelDefinitionId labelDefinitionId);

        CalendarLabelDefinitionData ForceGetLabelDefinitionOrNull(ClientCalendarLabelDefinitionId id);

        RoutineTaskData GetRoutineTaskOrNull(ClientRoutineId id);

        ProjectData GetProjectOrNull(ClientProjectId id);

        TaskFamilyLabelData GetLabelOrNull(ClientRoutineId routineId, ClientProjectGlobalLabelDefinitionId labelDefinitionId);

        TaskFamilyLabelData GetLabelOrNull(ClientAnomalyRoutineId anomalyRoutineId, ClientProjectGlobalLabelDefinitionId labelDefinitionId);

        [NotNull]
        AnomalyRoutineData GetAnomalyRoutine(ClientAnomalyRoutineId id);

        AnomalyRoutineData GetAnomalyRoutineOrNull(ClientAnomalyRoutineId id);

        /// <summary>
        /// Finds an anomaly routine by a routine id and a repeat order instead of by its own id.
        /// </summary>
        AnomalyRoutineData GetAnomalyRoutineOrNull(ClientRoutineId id, RepeatOrder repeatOrder);

        AnomalyScheduleData GetAnomalyScheduleOrNull(ClientAnomalyRoutineId id);

        AnomalyTaskData GetAnomalyTaskOrNull(ClientAnomalyRoutineId id);

        RoutineStampData GetRoutineStampOrNull(ClientRoutineId id);

        AnomalyRoutineStampData GetAnomalyRoutineStampOrNull(ClientAnomalyRoutineId id);

        /// <summary>
        /// Task statuses are likewise looked up by a routine id and a repeat order.
        /// </summary>
        RoutineTaskStatusData GetRoutineTaskStatusOrNull(ClientRoutineId id, RepeatOrder repeatOrder);

        /// <summary>
        /// The family type goes with an id that may hold either a routine id or an anomaly routine
        /// id.
        /// </summary>
        UserRoutineFamilyPreferenceData GetPreferenceOrNull(RoutineFamilyType routineFamilyType, AnyOfObjectId<ClientRoutineId, ClientAnomalyRoutineId> routineFamilyId);

        UserTaskFamilyPositionData GetTaskFamilyPositionOrNull(TaskFamilyType taskFamilyType, AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId> taskFamilyId);

        int GetLastTaskPosition(ClientProjectId projectId);

        [NotNull]
        IReadOnlyList<RoutineData> GetRoutines(UserDate from, UserDate to, bool requireSchedule, bool requireTask);

        [NotNull]
        IReadOnlyList<AnomalyRoutineData> GetAnomalyRoutines(UserDate from, UserDate to, bool requireSchedule, bool requireTask);

        [NotNull]
        IReadOnlyList<AnomalyRoutineData> GetAnomalyRoutines(ClientRoutineId id);

        [NotNull]
        IReadOnlyList<ScheduleFamilyLabelData> GetLabels(ScheduleFamilyType scheduleFamilyType, AnyOfObjectId<ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId> scheduleFamilyId);

        [NotNull]
        IReadOnlyList<TaskFamilyLabelData> GetLabels(TaskFamilyType taskFamilyType, AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId> taskFamilyId);

        [NotNull]
        IReadOnlyList<RoutineReminderData> GetReminders(ClientRoutineId id, RoutineReminderType reminderType);

        [NotNull]
        IReadOnlyList<AnomalyRoutineReminderData> GetReminders(ClientAnomalyRoutineId id, AnomalyRoutineReminderType reminderType);

        [NotNull]
        IReadOnlyList<RoutineTaskStatusData> GetTaskStatuses(ClientRoutineId id);

        /// <summary>
        /// This is the only insert here that returns an id; the other inserts return nothing.
        /// </summary>
        ClientAnomalyRoutineId Insert(AnomalyRoutineData data);
        void Insert(AnomalyScheduleData data);
        void Insert(RoutineTaskStatusData data);
        void Insert(AnomalyTaskData data);
        void Insert(AnomalyRoutineStampData data);
        void Update(RoutineData data);
        void Update(AnomalyRoutineData data);
        void Update(RoutineScheduleData data);
        void Update(AnomalyScheduleData data);
        void Update(ScheduleFamilyLabelData data);
        void Update(RoutineTaskData data);
        void Update(TaskFamilyLabelData data);
        void Update(UserRoutineFamilyPreferenceData data);
        void Update(RoutineTaskStatusData data);
        void Update(AnomalyTaskData data);
        void Update(RoutineStampData data);
        void Update(AnomalyRoutineStampData data);
        /// <summary>
        /// Deletes take the current time as an argument, so the caller, not the repository,
        /// supplies the time.
        /// </summary>
        void Delete(ClientRoutineId id, JstClientDateTime now);
        void DeleteStamp(ClientRoutineId id, JstClientDateTime now);
        void DeleteStamp(ClientStandaloneStampId id, JstClientDateTime now);
    }
}
