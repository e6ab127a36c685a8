/*
 * Gives task-list screens one data source for tasks and routines. Tasks can be gathered by
 * project, label, star, date range, unfinished state or text query, and routine bundles by the
 * same groupings. It also covers label-definition and task-preference lookups, parent and root
 * ordering positions, and inserts and updates of tasks and their labels, preferences and
 * positions. Attachment-file operations come from the inherited interface.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories
{
    public interface ITaskListRepository : IAttachmentFileRepository, IDbRepository, IDisposable
    {
        [CanBeNull]
        TaskData GetTaskByIdOrNull(ClientTaskId taskId);

        [CanBeNull]
        ProjectData GetProjectByIdOrNull(ClientProjectId projectId);

        /// <summary>
        /// This never returns null. The OrNull variant below is the one to use when the definition
        /// may be absent.
        /// </summary>
        [NotNull]
        ProjectGlobalLabelDefinitionData GetLabelDefinitionById(ClientProjectGlobalLabelDefinitionId labelDefinitionId);

        [CanBeNull]
        ProjectGlobalLabelDefinitionData GetLabelDefinitionByIdOrNull(
            ClientProjectGlobalLabelDefinitionId labelDefinitionId);

        [CanBeNull]
        TaskListRoutineDataBundle GetRoutineBundleOrNull(ClientRoutineId routineId);

        /// <summary>
        /// As the name says, the result holds the task itself along with its children.
        /// </summary>
        [NotNull]
        [ItemNotNull]
        IReadOnlyList<TaskListDataBundle> GetChildrenAndSelf(ClientTaskId taskId);

        [CanBeNull]
        UserTaskPreferenceData GetUserTaskPreferenceByTaskIdOrNull(ClientTaskId taskId);

        /// <summary>
        /// The filter delegate is marked InstantHandle, so it is only called during this method and
        /// not stored. It runs on TaskData, which lets a caller drop tasks before bundles are
        /// returned.
        /// </summary>
        [NotNull]
        [ItemNotNull]
        IReadOnlyList<TaskListDataBundle> GetTasksByProjectId(
            ClientProjectId projectId, [InstantHandle] Func<TaskData, bool> fastFilter);

        /// <summary>
        /// Routine queries take the current time instead of a filter delegate.
        /// </summary>
        [NotNull]
        [ItemNotNull]
        IReadOnlyList<TaskListRoutineDataBundle> GetRoutineTasksByProjectId(
            ClientProjectId projectId, JstClientDateTime now);

        [NotNull]
        [ItemNotNull]
        IReadOnlyList<TaskListDataBundle> GetTasksByLabel(ClientProjectGlobalLabelDefinitionId labelDefinitionId,
            [InstantHandle] Func<TaskData, bool> fastFilter);

        [NotNull]
        [ItemNotNull]
        IReadOnlyList<TaskListRoutineDataBundle> GetRoutineTasksByLabel(
            ClientProjectGlobalLabelDefinitionId labelDefinitionId, JstClientDateTime now);

        [NotNull]
        [ItemNotNull]
        IReadOnlyList<TaskListDataBundle> GetTasksStarred([InstantHandle] Func<TaskData, bool> fastFilter);

        [NotNull]
        [ItemNotNull]
        IReadOnlyList<TaskListRoutineDataBundle> GetRoutinesStarred(JstClientDateTime now);

        /// <summary>
        /// Tasks are selected between two UserDate values; whether each end is included is left to
        /// the implementation.
        /// </summary>
        [NotNull]
        [ItemNotNull]
        IReadOnlyList<TaskListDataBundle> GetTasksBetween(UserDate from, UserDate to,
            [InstantHandle] Func<TaskData, bool> fastFilter);

        [NotNull]
        [ItemNotNull]
        IReadOnlyList<TaskListDataBundle> GetTasksNotFinished([InstantHandle] Func<TaskData, bool> fastFilter);

        [NotNull]
        [ItemNotNull]
        IReadOnlyList<TaskListRoutineDataBundle> GetRoutinesBefore(UserDate to, JstClientDateTime now);

        /// <summary>
        /// The query is split into fragments by the caller. A null minimumCreatedAt puts no
        /// creation-time limit on the results.
        /// </summary>
        [NotNull]
        [ItemNotNull]
        IReadOnlyList<TaskListDataBundle> GetTasksByQuery([NotNull] [ItemNotNull] IReadOnlyList<string> queryFragments,
            JstClientDateTime? minimumCreatedAt, [InstantHandle] Func<TaskData, bool> fastFilter);

        [NotNull]
        [ItemNotNull]
        IReadOnlyList<TaskListRoutineDataBundle> GetRoutinesByQuery(
            [NotNull] [ItemNotNull] IReadOnlyList<string> queryFragments, JstClientDateTime now);

        /// <summary>
        /// This returns a plain int, unlike the nullable maximum positions in other repositories,
        /// so the empty-project case is not signalled by null.
        /// </summary>
        int GetLastTaskPosition(ClientProjectId projectId);

        /// <summary>
        /// Positions are kept separately for children of a parent task and for root tasks of a
        /// project.
        /// </summary>
        [NotNull]
        [ItemNotNull]
        IReadOnlyList<UserTaskFamilyPositionData> GetPositionsByParentTaskId(ClientTaskId parentTaskId);

        [NotNull]
        [ItemNotNull]
        IReadOnlyList<UserTaskFamilyPositionData> GetRootPositions(ClientProjectId projectId);

        /// <summary>
        /// Only task insertion returns an id, so a task must be inserted before labels, preferences
        /// or positions that reference it.
        /// </summary>
        [NotNull]
        ClientTaskId Insert([NotNull] TaskData task);

        void Insert([NotNull] TaskFamilyLabelData taskLabel);

        void Insert([NotNull] UserTaskPreferenceData taskPreference);

        void Insert([NotNull] UserTaskFamilyPositionData taskPosition);

        void Update([NotNull] TaskData task);

        void Update([NotNull] UserTaskPreferenceData taskPreference);

        void Update([NotNull] UserTaskFamilyPositionData taskPosition);
    }
}
