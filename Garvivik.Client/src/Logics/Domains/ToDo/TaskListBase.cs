/*
 * Shared base for to-do task lists: it creates plain tasks and merges tasks with routine items
 * into one display order. CreateTask works out the target project, then writes the task, the
 * user's preference, a list position and an optional label inside one repository transaction.
 * After the commit it pushes the task to the calendar, emits an edit signal and, for dated tasks,
 * moves calendar focus to the new task. MergeAndSort orders top-level tasks and routine groups by
 * position and then id, placing each task's children right after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;

using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Collections.Generic;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Media;

namespace Garvivik.Client.Logics.Domains.ToDo
{
    public abstract class TaskListBase
    {
        /// <summary>
        /// Read once when the instance is built, so every use on this instance reads the same clock
        /// object and not a fresh one per call.
        /// </summary>
        protected IClock Now { get; } = GarvivikApplication.Current.Clock.Now();

        /// <summary>
        /// Emits one Unit for each edit reported through NotifyEdited.
        /// </summary>
        private readonly Subject<Unit> _edited = new Subject<Unit>();

        /// <summary>
        /// Treats projects as equal when their ProjectId values match; two nulls compare equal
        /// because both sides yield null.
        /// </summary>
        protected static AdHocEqualityComparer<ProjectData> ProjectComparer { get; } = new AdHocEqualityComparer<ProjectData>(
            (x, y) => x?.ProjectId == y?.ProjectId,
            x => x.ProjectId.GetHashCode()
        );

        /// <summary>
        /// Orders routine items by ActualStartsAt and breaks ties by Id, so two items starting at
        /// the same time keep a stable order, e.g. ids 3 and 7 at 09:00 sort 3 then 7.
        /// </summary>
        protected static IComparer<IRoutineTaskListItem> RoutineItemSortCoparer { get; } = Comparer<IRoutineTaskListItem>.Create((x, y) =>
        {
            var startsAtComparison = x.ActualStartsAt.CompareTo(y.ActualStartsAt);
            if (startsAtComparison != 0)
            {
                return startsAtComparison;
            }
            return x.Id.CompareTo(y.Id);
        });

        /// <summary>
        /// Public entry point; each derived list supplies its own project, label, parent and date
        /// and forwards them to the protected overload.
        /// </summary>
        public abstract ITaskListItem CreateTask(string title, bool isStarred);

        protected UserId UserId => GarvivikApplication.Current.UserContext.UserId;

        /// <summary>
        /// Precondition: a child task may only be added under a top-level parent (HierarchicalLevel
        /// 0), so the tree is at most two levels deep.
        /// </summary>
        protected ITaskListItem CreateTask(ClientProjectId? projectId, ClientProjectGlobalLabelDefinitionId? labelDefinitionId, ClientTaskId? parentTaskId, UserDate? date, string title, bool isStarred)
        {
            var clientNow = Now.ClientDateTime;

            // All inserts and updates below share this transaction and are committed together by
            // CompleteTransaction.
            using (var repository = DbRepositories.TaskListWithTransaction())
            {
                // Without an explicit project, a top-level task goes to the user's inbox and a
                // child task inherits its parent's project.
                if (projectId == null)
                {
                    if (parentTaskId == null)
                    {
                        projectId = GarvivikApplication.Current.UserContext.SpecialObjectIds.InboxProjectId;
                    }
                    else
                    {
                        var parentTaskData = repository.GetTaskByIdOrNull(parentTaskId.Value);
                        if (parentTaskData == null)
                        {
                            Errors.UserDataNotExists("parentTask");
                        }

                        // A parent that is itself a child (level 1 or more) is rejected with an
                        // exception.
                        if (parentTaskData.HierarchicalLevel >= 1)
                        {
                            throw new InvalidOperationException("子タスクに子タスクを追加することはできません。");
                        }

                        projectId = parentTaskData.ProjectId;
                    }
                }

                // A date sets both StartsAt and EndsAt to the same all-day value; with no date
                // both stay null and the task is undated.
                var task = new TaskData
                {
                    ProjectId = projectId.Value,
                    CreatorUserId = UserId,
                    Title = title,
                    StartsAt = date?.ToUserDateTime(),
                    EndsAt = date?.ToUserDateTime(),
                    IsAllDay = true,
                    TimeZone = GarvivikApplication.Current.Clock.TimeZone,
                    Status = Shared.TaskStatus.Initial,
                    StatusChangedAt = null,
                    Attributes = TaskAttributes.None,
                    CalendarColor = null,
                    Comment = null,
                    Location = null,
                    AttachmentFileSetId = null,
                    HierarchicalLevel = parentTaskId is null ? 0 : 1,
                    ParentTaskId = parentTaskId,
                    RootTaskId = parentTaskId ?? default,
                    ClientCreatedAt = clientNow,
                    ClientUpdatedAt = clientNow,
                    ClientDeletedAt = null,
                };

                // The row must exist before the top-level case below can point RootTaskId at the
                // task's own id.
                var taskId = repository.Insert(task);

                // Child tasks already got the parent's id as RootTaskId in the initializer, so
                // only top-level tasks need this second write.
                if (parentTaskId is null)
                {
                    // 親タスク自身と親タスクを持つ子タスクらとを分けやすいよう、親タスク自身にだけ root_task_id を割当てる
                    task.RootTaskId = task.TaskId;
                    repository.Update(task);
                }

                // 今このタスクが最後尾だとして、このタスクから前に何個タスクがいるか（実質的にこのタスクの位置）
                // とする。

                var userTaskPreferenceData = new UserTaskPreferenceData
                {
                    UserId = UserId,
                    TaskId = taskId,
                    Color = null,
                    IsStarred = isStarred,
                    ClientCreatedAt = clientNow,
                    ClientUpdatedAt = clientNow,
                    ClientDeletedAt = null,
                };

                repository.Insert(userTaskPreferenceData);

                // The new task family goes at the end of the project's list: if the last position
                // is 4, the row is stored at 5.
                var taskListPosition = repository.GetLastTaskPosition(task.ProjectId);

                repository.Insert(new UserTaskFamilyPositionData
                {
                    UserId = UserId,
                    ProjectId = task.ProjectId,
                    Position = taskListPosition + 1,
                    TaskFamilyType = TaskFamilyType.Normal,
                    TaskFamilyId = new AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId>(taskId),
                    ClientCreatedAt = clientNow,
                    ClientUpdatedAt = clientNow,
                    ClientDeletedAt = null,
                });

                ProjectGlobalLabelDefinitionData? labelDefinition = null;
                TaskFamilyLabelData? taskLabel = null;
                // A label is optional; when given, a global label link is inserted and its
                // definition is loaded for the returned item.
                if (labelDefinitionId != null)
                {
                    taskLabel = new TaskFamilyLabelData
                    {
                        TaskFamilyType = TaskFamilyType.Normal,
                        TaskFamilyId = new AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId>(taskId),
                        LabelType = ProjectLabelType.Global,
                        ProjectLabelDefinitionId = labelDefinitionId.Value,
                        IsActive = true,
                        ClientCreatedAt = clientNow,
                        ClientUpdatedAt = clientNow,
                        ClientDeletedAt = null,
                    };
                    repository.Insert(taskLabel);

                    labelDefinition = repository.GetLabelDefinitionById(labelDefinitionId.Value);
                }

                // The project is loaded inside the transaction so the returned item can carry it;
                // a missing project is reported through Errors.UserDataNotExists.
                var project = repository.GetProjectByIdOrNull(projectId.Value);
                if (project == null)
                {
                    Errors.UserDataNotExists("project");
                }

                repository.CompleteTransaction();

                // The calendar is updated only after the commit; disposing the updater ends this
                // batch, and the new task has no reminders or attachments to pass.
                using (var calendarUpdater = GarvivikApplication.Current.Calendar.BeginUpdate())
                {
                    calendarUpdater.AddOrUpdate(
                        task.TaskId,
                        task,
                        userTaskPreferenceData,
                        taskLabel is null ? Array.Empty<TaskFamilyLabelData>() : new[] { taskLabel },
                        Array.Empty<TaskReminderData>(),
                        Array.Empty<TaskReminderData>(),
                        Array.Empty<AttachmentFileData>()
                    );
                }

                NotifyEdited();

                // Only dated tasks appear on the calendar, so undated tasks skip the focus step.
                if (task.StartsAt != null)
                {
                    var projectInfo = GarvivikApplication.Current.Calendar.CalendarSetItems.GarvivikProjectInfos.GetValueOrDefault(projectId.Value);
                    GarvivikApplication.Current.CalendarItemFocus.FromTaskCreation(task.TaskId, task.StartsAt.Value.Date, projectInfo);
                }

                // Returned with no parent, children, attachments or reminders, matching what was
                // just created.
                return new DefaultTaskListItem(
                    task,
                    parentTask: null,
                    labels: labelDefinition is null ? Array.Empty<TaskListLabelInfo>() : new[] { TaskListLabelInfo.Create(labelDefinition) },
                    isStarred,
                    position: taskListPosition,
                    hasChildren: false,
                    hasAttachment: false,
                    hasReminder: false,
                    project: project
                );
            }
        }

        /// <summary>
        /// Tasks with no Position sort last via int.MaxValue, and Id breaks ties; the lookup groups
        /// every task under its parent's id, with top-level tasks under null.
        /// </summary>
        protected static IEnumerable<ITaskListItem> MergeAndSort(IEnumerable<DefaultTaskListItem> taskItems, IEnumerable<RoutineItemGroup> routineItemsByRoutineId)
        {
            var tasksByParentId = taskItems
                .OrderBy(x => x.Position ?? int.MaxValue)
                .ThenBy(x => x.Id)
                .ToLookup(x => x.Parent?.Id);

            // Top-level tasks and routine groups share one ordering; a routine group gets an id
            // built from its routine key and repeat order 0. Example: task A at 2, routine R at 1,
            // task B unpositioned gives R, A, B.
            var orderedTaskFamilyItems = tasksByParentId[null]
                .Select(x => (x.Position ?? int.MaxValue, x.Id, (object)x))
                .Concat(
                    routineItemsByRoutineId
                    .Select(x => (x.Position ?? int.MaxValue, Id: new TaskFamilyId(x.Key, new RepeatOrder(0)), (object)x))
                )
                .OrderBy(x => x.Item1)
                .ThenBy(x => x.Id);

            var expandedItems = orderedTaskFamilyItems
                .Select(x => x.Item3)
                .SelectMany(itemObject =>
                {
                    // A task is followed by its descendants, found through the lookup by parent
                    // id, already in position order.
                    if (itemObject is DefaultTaskListItem taskItem)
                    {
                        return new[] { taskItem }
                            .TraverseDepthFirst(y => tasksByParentId[y.Id])
                            .ToArray();
                    }
                    else if (itemObject is RoutineItemGroup routineItem)
                    {
                        // A routine group expands to its items in the order they were stored.
                        return routineItem.Items;
                    }
                    else
                    {
                        return Enumerable.Empty<ITaskListItem>();
                    }
                })
                .ToArray();

            // Appends any task not yet emitted, such as a child whose parent is missing from the
            // input, so no task is dropped.
            return expandedItems.Concat(tasksByParentId.SelectMany(xs => xs).Except(expandedItems));
        }

        /// <summary>
        /// Called after a change is committed, so any observer of the signal sees the stored data.
        /// </summary>
        protected void NotifyEdited()
        {
            _edited.OnNext(default(Unit));
        }

        /// <summary>
        /// Groups one routine's items under its routine id together with the group's list position,
        /// which MergeAndSort uses for ordering.
        /// </summary>
        protected class RoutineItemGroup : IGrouping<ClientRoutineId, IRoutineTaskListItem>
        {
            public ClientRoutineId Key { get; }

            public IReadOnlyList<IRoutineTaskListItem> Items { get; }

            public int? Position { get; }

            public RoutineItemGroup(ClientRoutineId key, IEnumerable<IRoutineTaskListItem> items, int? position)
            {
                Key = key;
                // Copied into an array once, so later enumerations do not re-run the source query.
                Items = items.ToArray();
                // Null means unpositioned; MergeAndSort then sorts the group last.
                Position = position;
            }

            public IEnumerator<IRoutineTaskListItem> GetEnumerator()
            {
                return Items.GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }

        /// <summary>
        /// Reports the ids of the deleted tasks and, if a routine was changed as well, that
        /// routine's id.
        /// </summary>
        internal class DeleteResult
        {
            public IReadOnlyCollection<ClientTaskId> DeletedTaskIds { get; }
            public ClientRoutineId? UpdatedRoutineId { get; }
            public DeleteResult(IReadOnlyCollection<ClientTaskId> deletedTaskIds, ClientRoutineId? updatedRoutineId)
            {
                DeletedTaskIds = deletedTaskIds;
                UpdatedRoutineId = updatedRoutineId;
            }
        }

        /// <summary>
        /// Holds the task or routine whose start was changed; either may be null.
        /// </summary>
        internal class SetStartResult
        {
            public ClientTaskId? UpdatedTaskId { get; }
            public ClientRoutineId? UpdatedRoutineId { get; }
            public SetStartResult(ClientTaskId? updatedTaskId, ClientRoutineId? updatedRoutineId)
            {
                UpdatedTaskId = updatedTaskId;
                UpdatedRoutineId = updatedRoutineId;
            }
        }

        /// <summary>
        /// Holds the task or routine whose status was changed; either may be null.
        /// </summary>
        internal class SetStatusResult
        {
            public ClientTaskId? UpdatedTaskId { get; }
            public ClientRoutineId? UpdatedRoutineId { get; }
            public SetStatusResult(ClientTaskId? updatedTaskId, ClientRoutineId? updatedRoutineId)
            {
                UpdatedTaskId = updatedTaskId;
                UpdatedRoutineId = updatedRoutineId;
            }
        }
    }
}
