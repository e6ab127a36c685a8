/*
 * Backs project editing through a disposable repository. It loads a project with its tasks and
 * routine tasks, inserts projects and calendar set items, updates projects, and removes projects,
 * tasks and routines. Attachment-file operations come from the inherited interface.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories
{
    public interface IProjectEditRepository : IAttachmentFileRepository, IDbRepository, IDisposable
    {
        [NotNull]
        ProjectData GetById(ClientProjectId projectId);

        [NotNull]
        [ItemNotNull]
        IReadOnlyList<ProjectData> GetUnfinishedProjects();

        /// <summary>
        /// The new project's id is only obtainable from this return value, so callers that go on to
        /// link tasks or items must keep it.
        /// </summary>
        [NotNull]
        ClientProjectId Insert([NotNull] ProjectData data);

        void Insert([NotNull] CalendarSetItemData data);

        [NotNull]
        [ItemNotNull]
        IReadOnlyList<TaskData> GetTasksByProjectId(ClientProjectId projectId);

        /// <summary>
        /// The parent id is nullable, so callers may pass null here as well as a concrete task id.
        /// </summary>
        [NotNull]
        [ItemNotNull]
        IReadOnlyList<TaskData> GetTasksByParentId(ClientTaskId? parentTaskId);

        [NotNull]
        [ItemNotNull]
        IReadOnlyList<RoutineTaskData> GetRoutineTasksByProjectId(ClientProjectId projectId);

        void Update([NotNull] ProjectData data);

        /// <summary>
        /// Each delete overload is picked by the id type and also takes the time of the change,
        /// which the caller supplies.
        /// </summary>
        void Delete(ClientProjectId projectId, JstClientDateTime updatedAt);

        void Delete(ClientTaskId taskId, JstClientDateTime updatedAt);

        void Delete(ClientRoutineId taskId, JstClientDateTime updatedAt);
    }
}
