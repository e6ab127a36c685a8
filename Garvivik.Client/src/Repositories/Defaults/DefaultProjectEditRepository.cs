/*
 * Repository for editing a project and the records around it. Reads pass straight through to the
 * inherited query helpers, and each list is copied into an array before it is returned. Writes are
 * inserts, updates and deletes, and every delete takes the time to record as the change time.
 * Deleting a project also deletes the calendar set items that point at it.
 */
using System.Collections.Generic;
using System.Linq;
using Garvivik.Shared;
using Realms;

namespace Garvivik.Client.Repositories.Defaults
{
    internal class DefaultProjectEditRepository: DefaultAttachmentFileRepository, IProjectEditRepository
    {
        public DefaultProjectEditRepository(DefaultDbRepositoryConstructionArgs args): base(args)
        {
        }
        
        public ProjectData GetById(ClientProjectId projectId)
            => GetProjectData(projectId, true);

        public IReadOnlyList<ProjectData> GetUnfinishedProjects()
            => EnumerateProjectData(x => x.FinishedAt == null, orderMode: OrderMode.Ascending).ToArray();

        public ClientProjectId Insert(ProjectData data)
            => InsertData(data);
        
        public void Insert(CalendarSetItemData data)
            => InsertData(data);
        
        public IReadOnlyList<TaskData> GetTasksByProjectId(ClientProjectId projectId)
            => EnumerateTaskDataByProjectId(projectId, orderMode: OrderMode.Ascending).ToArray();

        /// <summary>
        /// A null parent maps to a null raw id, so the query matches tasks whose ParentTaskId is
        /// null.
        /// </summary>
        public IReadOnlyList<TaskData> GetTasksByParentId(ClientTaskId? parentTaskId)
        {
            var rawParentTaskId = parentTaskId != null ? (long?) ClientTaskId.UnsafeGetValue(parentTaskId.Value) : null;
            return EnumerateTaskData(x => x.ParentTaskId == rawParentTaskId, orderMode: OrderMode.Ascending).ToArray();
        }
        
        public IReadOnlyList<RoutineTaskData> GetRoutineTasksByProjectId(ClientProjectId projectId)
            => EnumerateRoutineTaskDataByProjectId(projectId, orderMode: OrderMode.Ascending).ToArray();

        public void Update(ProjectData data)
            => UpdateData(data);

        /// <summary>
        /// The project is deleted first. Then each calendar set item of type Project whose ItemId
        /// equals the project's raw id is deleted, and each of these deletes is given the same
        /// updatedAt.
        /// </summary>
        public void Delete(ClientProjectId projectId, JstClientDateTime updatedAt)
        {
            var rawId = ClientProjectId.UnsafeGetValue(projectId);
            
            DeleteProject(projectId, updatedAt);
            
            foreach (var categoryItem in EnumerateCalendarSetItemData(
                x => x.ItemType == (int) CalendarSetItemType.Project
                     && x.ItemId == rawId,
                orderMode: OrderMode.Ascending))
            {
                DeleteCalendarSetItem(categoryItem.CalendarSetItemId, updatedAt);
            }
        }

        public void Delete(ClientTaskId taskId, JstClientDateTime updatedAt)
            => DeleteTask(taskId, updatedAt);

        public void Delete(ClientRoutineId routineId, JstClientDateTime updatedAt)
            => DeleteRoutine(routineId, updatedAt);
    }
}
