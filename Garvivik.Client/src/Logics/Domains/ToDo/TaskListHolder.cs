/*
 * Read models for task list rows and the internal operations on them. A row names its project,
 * parent, dates, labels and flags such as hierarchy level and finish state; routine rows add the
 * routine id, repeat order and concrete start and end.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Logics.Domains.Stamp;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Media;
using Mio;
using JetBrains.Annotations;

namespace Garvivik.Client.Logics.Domains.ToDo
{
    public interface IParentTask
    {
        TaskFamilyId Id { get; }
        string Title { get; }
    }

    public interface ITaskListItem
    {
        TaskFamilyId Id { get; }

        [NotNull] ProjectData Project { get; }

        IParentTask Parent { get; }

        string Title { get; }
        bool IsAllday { get; }
        /// <summary>
        /// Nullable, so a row may have no start or no end.
        /// </summary>
        UserDateTime? StartsAt { get; }
        UserDateTime? EndsAt { get; }
        string Comment { get; }
        string Location { get; }

        IReadOnlyList<TaskListLabelInfo> Labels { get; }

        bool HasChildren { get; }
        bool HasAttachment { get; }
        int HierarchicalLevel { get; }
        bool IsStarred { get; }
        bool IsFinished { get; }
        bool HasReminder { get; }
    }

    public interface IRoutineTaskListItem : ITaskListItem
    {
        ClientRoutineId RoutineId { get; }

        RepeatOrder RepeatOrder { get; }

        /// <summary>
        /// Declared without ?, unlike StartsAt and EndsAt in the base interface.
        /// </summary>
        UserDateTime ActualStartsAt { get; }
        UserDateTime ActualEndsAt { get; }
    }

    interface ITaskListItemOperation : ITaskListItem
    {
        /// <summary>
        /// Returns an immutable set of task ids separately from Delete, so it can be read without
        /// deleting anything.
        /// </summary>
        ImmutableHashSet<TaskFamilyId> GetDeleteAffectedIds();
        TaskListBase.DeleteResult Delete();
        TaskListBase.SetStartResult SetStar(bool isStarred);
        TaskListBase.SetStatusResult SetStatus(bool isFinished);
    }
}
