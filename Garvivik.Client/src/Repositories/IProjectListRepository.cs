/*
 * Supplies the read-only data behind a project list: every project, their labels, unfinished tasks
 * and routines, and single-item lookups that may find nothing.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories
{
    public interface IProjectListRepository : IDbRepository, IDisposable
    {
        [NotNull]
        [ItemNotNull]
        IReadOnlyList<ProjectData> GetProjects();

        [NotNull]
        [ItemNotNull]
        IReadOnlyList<ProjectListLabelDataBundle> GetProjectLabels();

        /// <summary>
        /// This is typed as a collection rather than a list, so the contract promises no order or
        /// index access.
        /// </summary>
        [NotNull]
        IReadOnlyCollection<ProjectListTaskDataBundle> GetUnfinishedTasks();

        [NotNull]
        ProjectListRoutineListDataBundle GetUnfinishedRoutines();

        /// <summary>
        /// Callers must handle null, unlike the list methods, which are marked never null.
        /// </summary>
        [CanBeNull]
        TaskData GetTaskByIdOrNull(ClientTaskId id);

        [CanBeNull]
        ProjectData GetProjectByIdOrNull(ClientProjectId id);
    }
}
