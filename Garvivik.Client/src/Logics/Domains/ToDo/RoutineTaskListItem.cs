/*
 * Presents one occurrence of a routine, picked by its repeat order, as a row in the to-do list.
 * The constructor finds the occurrence's date through the bundle's date provider and reads star,
 * finish status and labels from the bundle once, keeping them as fixed values. Title, times,
 * project and flags are read from the shared bundle on each access instead. Star, status and
 * delete requests leave this object unchanged: they look up the matching calendar routine item and
 * forward the change, limited to this occurrence. The row has no parent or children and sits at
 * level zero.
 */
namespace Garvivik.Client.Logics.Domains.ToDo
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using Client.Repositories;
    using Garvivik.Shared;

    using JetBrains.Annotations;

    /// <summary>
    /// ルーティンタスク
    /// </summary>
    public class RoutineTaskListItem : ITaskListItemOperation, ITaskListItem, IRoutineTaskListItem
    {
        /// <summary>
        /// Shared routine data; most members read through it, so it must be set before anything
        /// else in the constructor.
        /// </summary>
        private readonly TaskListRoutineDataBundle _bundle;

        [System.Diagnostics.Contracts.Pure]
        [NotNull]
        private RoutineTaskData RoutineTask
            => _bundle.RoutineTask;

        /// <inheritdoc />
        public ClientRoutineId RoutineId
            => _bundle.Routine.RoutineId;

        /// <summary>
        /// 繰り返し順
        /// </summary>
        public RepeatOrder RepeatOrder { get; }

        /// <inheritdoc />
        public TaskFamilyId Id { get; }

        /// <inheritdoc />
        public ProjectData? Project
            => _bundle.Project;

        /// <inheritdoc />
        public IParentTask? Parent
            => null;

        /// <inheritdoc />
        public string Title
            => _bundle.Routine.Title;

        /// <inheritdoc />
        public UserDate StartDate { get; }

        /// <inheritdoc />
        public UserDateTime ActualStartsAt
            => StartDate.Add(StartTime ?? UserTime.Zero);

        /// <summary>
        /// Never null for a routine row. It is StartDate plus StartTime, or midnight
        /// (UserTime.Zero) when the routine is all-day or has no start time. An all-day occurrence
        /// therefore starts and ends at the same instant.
        /// </summary>
        UserDateTime? ITaskListItem.StartsAt
            => ActualStartsAt;

        /// <inheritdoc />
        public bool IsAllday
            => _bundle.Routine.IsAllDay;

        /// <inheritdoc />
        public UserTime? StartTime
            => IsAllday
                ? default
                : _bundle.Routine.StartTime;

        /// <inheritdoc />
        public UserDateTime ActualEndsAt
            => StartDate.Add(EndTime ?? UserTime.Zero);

        /// <inheritdoc />
        UserDateTime? ITaskListItem.EndsAt
            => ActualEndsAt;

        /// <inheritdoc />
        public UserTime? EndTime
            => IsAllday
                ? default
                : _bundle.Routine.EndTime;

        /// <inheritdoc />
        public string Comment
            => RoutineTask.Comment ?? "";

        /// <inheritdoc />
        public string Location
            => RoutineTask.Location ?? "";

        /// <inheritdoc />
        public IReadOnlyList<TaskListLabelInfo> Labels { get; }

        /// <inheritdoc />
        public bool HasChildren
            => false;

        /// <inheritdoc />
        public bool HasAttachment
            => _bundle.HasAttachment;

        /// <inheritdoc />
        public int HierarchicalLevel
            => 0;

        /// <inheritdoc />
        public bool IsStarred { get; }

        /// <inheritdoc />
        public bool IsFinished { get; }

        /// <summary>
        /// Time of the last status change for this occurrence, taken from its status entry; null
        /// when the order has no entry.
        /// </summary>
        internal JstClientDateTime? StatusChangedAt { get; }

        /// <inheritdoc />
        public bool HasReminder
            => _bundle.HasReminder;

        /// <exception cref="ArgumentException"><paramref name="repeatOrder" /> に該当する日付が存在しない</exception>
        [Pure]
        [ContractAnnotation("bundle:null => halt")]
        public RoutineTaskListItem(RepeatOrder repeatOrder, TaskListRoutineDataBundle? bundle)
        {
            // Stored first because RoutineId, used to build Id two lines below, reads through the
            // bundle.
            _bundle = bundle!;

            RepeatOrder = repeatOrder;
            // Ties the row to one occurrence: the same routine with another repeat order gives a
            // different Id.
            Id = new TaskFamilyId(RoutineId, repeatOrder);

            // Two separate failures raise the same ArgumentException: the order has no repeat
            // count, or the date provider has no date for that count.
            var repeatCount = repeatOrder.ToRepeatCount()
                              ?? throw new ArgumentException($"RepeatOrder {repeatOrder} に該当する日付が存在しません。",
                                                             nameof(repeatOrder));
            var date = _bundle.DateProvider.GetDate(repeatCount)
                       ?? throw new ArgumentException($"RepeatOrder {repeatOrder} に該当する日付が存在しません。",
                                                      nameof(repeatOrder));

            StartDate = date;
            // With no preference entry the row counts as not starred.
            IsStarred = _bundle.Preference?.IsStarred ?? false;
            // An order with no status entry counts as not finished, and StatusChangedAt stays
            // null. Only Finished counts as finished; any other status does not.
            var status = _bundle.StatusesByRepeatOrder.GetValueOrDefault(repeatOrder);
            IsFinished = (status != null) && (status.Status == TaskStatus.Finished);
            StatusChangedAt = status?.StatusChangedAt;
            // Labels are copied into an array here, so later changes to the bundle's labels do not
            // reach this row.
            Labels = _bundle.Labels.Select(x => TaskListLabelInfo.Create(x.Label)).ToArray();
        }

        /// <inheritdoc />
        TaskListBase.SetStartResult ITaskListItemOperation.SetStar(bool isStarred)
        {
            // The result holds only the routine id and is built before the lookup, so it is the
            // same whether or not the star change is applied.
            var result = new TaskListBase.SetStartResult(default, RoutineId);

            // When no item is found, or the item is not a routine task, the request is dropped
            // without an error.
            var item = Logics.Domains.Calendar.Routine.GetItemOrNull(RoutineId, RepeatOrder);
            if (!(item is Calendar.RoutineTaskItem routineTaskItem))
                return result;

            var editedItem = EditedTask.ForSetStar(routineTaskItem, isStarred);
            // Scope Only applies the edit to this single occurrence, not to the rest of the
            // routine.
            routineTaskItem.Update(RoutineApplicableScope.Only, editedItem);
            return result;
        }

        /// <inheritdoc />
        TaskListBase.SetStatusResult ITaskListItemOperation.SetStatus(bool isFinished)
        {
            // As with SetStar, the result does not depend on whether the calendar item was found.
            var result = new TaskListBase.SetStatusResult(default, RoutineId);

            var item = Logics.Domains.Calendar.Routine.GetItemOrNull(RoutineId, RepeatOrder);
            if (!(item is Calendar.RoutineTaskItem routineTaskItem))
                return result;

            // The change is made on the calendar item; IsFinished on this row keeps its value from
            // construction.
            routineTaskItem.SetStatus(isFinished);
            return result;
        }

        /// <inheritdoc />
        ImmutableHashSet<TaskFamilyId> ITaskListItemOperation.GetDeleteAffectedIds()
            => ImmutableHashSet<TaskFamilyId>.Empty.Add(Id);

        /// <inheritdoc />
        TaskListBase.DeleteResult ITaskListItemOperation.Delete()
        {
            // Same lookup-then-forward pattern as SetStar and SetStatus; a missing item returns
            // this result unchanged.
            var result = new TaskListBase.DeleteResult(default, RoutineId);

            var item = Logics.Domains.Calendar.Routine.GetItemOrNull(RoutineId, RepeatOrder);
            if (!(item is Calendar.RoutineTaskItem routineTaskItem))
                return result;

            // Deletes only this occurrence, which matches GetDeleteAffectedIds reporting just this
            // row's Id.
            routineTaskItem.Delete(RoutineApplicableScope.Only);
            return result;
        }
    }
}
