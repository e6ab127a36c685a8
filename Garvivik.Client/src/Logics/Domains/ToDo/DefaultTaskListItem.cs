/*
 * Adapts a TaskData row and precomputed flags from a repository bundle into a task-list item, and
 * implements the star, status and delete operations. Title, times, status and hierarchy read live
 * from the wrapped TaskData, while labels, position, children, attachment and reminder are fixed
 * at construction. Each operation first forwards to the Calendar.TaskBase entry for the task id,
 * when one exists, and then updates local state. Each one returns the task id with no routine id.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Garvivik.Client.Repositories;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Domains.ToDo
{
    public class DefaultTaskListItem : ITaskListItemOperation, ITaskListItem
    {
        private readonly TaskData _task;

        /// <summary>
        /// A new TaskFamilyId is built from the task id on every read.
        /// </summary>
        public TaskFamilyId Id => new TaskFamilyId(_task.TaskId);

        public ProjectData Project { get; }

        public IParentTask Parent { get; }

        public string Title => _task.Title;

        public bool IsAllday => _task.IsAllDay;

        public UserDateTime? StartsAt => _task.StartsAt;

        public UserDateTime? EndsAt => _task.EndsAt;

        /// <summary>
        /// A null comment or location is exposed as an empty string.
        /// </summary>
        public string Comment => _task.Comment ?? "";

        public string Location => _task.Location ?? "";

        public bool HasAttachment { get; }

        public int HierarchicalLevel => _task.HierarchicalLevel;

        public IReadOnlyList<TaskListLabelInfo> Labels { get; }

        public int? Position { get; }

        public bool HasChildren { get; }

        /// <summary>
        /// Unlike IsFinished, this is stored on the item itself, so only SetStar changes it after
        /// construction.
        /// </summary>
        public bool IsStarred { get; private set; }

        public bool IsFinished => _task.Status == TaskStatus.Finished;

        public bool HasReminder { get; }

        public ClientTaskId RootTaskId => _task.RootTaskId;

        public DefaultTaskListItem(TaskData task, TaskData parentTask, IReadOnlyList<TaskListLabelInfo> labels,
            bool isStarred, int? position, bool hasChildren, bool hasAttachment, bool hasReminder, ProjectData project)
        {
            _task = task;
            Project = project;
            // Parent is null when there is no parent task; otherwise only the parent's id and
            // title are exposed.
            Parent = parentTask == null ? null : new ParentTask(parentTask);
            Labels = labels;
            HasChildren = hasChildren;
            HasAttachment = hasAttachment;
            HasReminder = hasReminder;
            Position = position;
            IsStarred = isStarred;
        }

        /// <summary>
        /// Missing preference means not starred; missing position gives a null Position. Labels are
        /// copied into an array once.
        /// </summary>
        public static DefaultTaskListItem FromDataBundle(UserId userId, TaskListDataBundle bundle) =>
            new DefaultTaskListItem(
                task: bundle.Task,
                parentTask: bundle.ParentTask,
                labels: bundle.Labels.Select(x => TaskListLabelInfo.Create(x.Label)).ToArray(),
                isStarred: bundle.Preference?.IsStarred ?? false,
                position: bundle.Position?.Position,
                hasChildren: bundle.HasChildren,
                hasAttachment: bundle.HasAttachment,
                hasReminder: bundle.HasReminder,
                project: bundle.Project
            );

        /// <summary>
        /// The Calendar update is skipped when no entry exists for this task id, but IsStarred is
        /// still set, so the list shows the new star either way.
        /// </summary>
        TaskListBase.SetStartResult ITaskListItemOperation.SetStar(bool isStarred)
        {
            Calendar.TaskBase.GetOrNull(_task.TaskId)?.SetStar(isStarred);
            IsStarred = isStarred;
            return new TaskListBase.SetStartResult(updatedTaskId: _task.TaskId, updatedRoutineId: null);
        }

        TaskListBase.SetStatusResult ITaskListItemOperation.SetStatus(bool isFinished)
        {
            Calendar.TaskBase.GetOrNull(_task.TaskId)?.SetStatus(isFinished);
            // Unfinishing always sets Initial, whatever status the task had before.
            _task.Status = isFinished ? TaskStatus.Finished : TaskStatus.Initial;
            // The change time is taken from the application clock, so it is set even when the
            // status did not actually change.
            _task.StatusChangedAt = GarvivikApplication.Current.Clock.Now().ClientDateTime;
            return new TaskListBase.SetStatusResult(updatedTaskId: _task.TaskId, updatedRoutineId: null);
        }

        /// <summary>
        /// With no Calendar entry this yields an empty set, whereas Delete in the same case reports
        /// this task's own id.
        /// </summary>
        ImmutableHashSet<TaskFamilyId> ITaskListItemOperation.GetDeleteAffectedIds() =>
            Calendar.TaskBase.GetOrNull(_task.TaskId)
                ?.GetSelfAndDescendantIds()
                .Select(x => new TaskFamilyId(x))
                .ToImmutableHashSet()
            ?? ImmutableHashSet<TaskFamilyId>.Empty;

        TaskListBase.DeleteResult ITaskListItemOperation.Delete()
        {
            // DeleteWithSubtasks supplies the ids of the task and its subtasks; without a Calendar
            // entry, the result falls back to just this task's id.
            var deletedIds = Calendar.TaskBase.GetOrNull(_task.TaskId)?.DeleteWithSubtasks();
            if (deletedIds == null)
            {
                deletedIds = new HashSet<ClientTaskId>();
                deletedIds.Add(_task.TaskId);
            }

            return new TaskListBase.DeleteResult(deletedIds, updatedRoutineId: null);
        }

        private class ParentTask : IParentTask
        {
            private readonly TaskData _task;

            public TaskFamilyId Id => new TaskFamilyId(_task.TaskId);
            public string Title => _task.Title;

            public ParentTask(TaskData task)
            {
                _task = task;
            }
        }
    }
}
