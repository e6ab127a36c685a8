/*
 * Presents one anomaly occurrence of a routine as a task-list row by layering the anomaly bundle
 * over its routine bundle: each field is taken from the anomaly side when present and otherwise
 * falls back to the routine side, a routine task, or a fixed default. Star, finished state, labels
 * and Id are fixed once in the constructor; the other values are recomputed from the bundles on
 * each access. The star, status and delete operations look up the live AnomalyTask by the anomaly
 * routine ID and act on that single occurrence with the Only scope. EditedTask carries a full set
 * of edit values, normalising all-day times and dropping reminders that have no time to attach to,
 * and TaskListLabelInfo turns label definition data into display data.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using JetBrains.Annotations;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Media;

namespace Garvivik.Client.Logics.Domains.ToDo
{
    /// <summary>
    /// This type illustrates an already recorded task once recorded.
    /// </summary>
    public class AnomalyTaskListItem : ITaskListItemOperation, ITaskListItem, IRoutineTaskListItem
    {
        /// <summary>
        /// Values here win over the routine bundle wherever the properties below use the
        /// null-coalescing fallback; the project, start date and repeat order come only from this
        /// bundle.
        /// </summary>
        private readonly TaskListAnomalyDataBundle _anomalyBundle;
        /// <summary>
        /// Supplies RoutineId, the fallback values, and the StatusesByRepeatOrder map read in the
        /// constructor; its RoutineTask may be null, so Comment and Location can end up as an empty
        /// string.
        /// </summary>
        private readonly TaskListRoutineDataBundle _routineBundle;

        /// <inheritdoc />
        public TaskFamilyId Id { get; }

        /// <inheritdoc />
        public ClientRoutineId RoutineId => _routineBundle.Routine.RoutineId;

        /// <summary>
        /// Gets this instance of routine ID.
        /// </summary>
        public ClientAnomalyRoutineId AnomalyRoutineId => _anomalyBundle.AnomalyRoutine.AnomalyRoutineId;

        /// <summary>
        /// Picks out which occurrence of the routine this item is, and serves as the key into the
        /// routine bundle's StatusesByRepeatOrder when the finished state is resolved.
        /// </summary>
        public RepeatOrder RepeatOrder => _anomalyBundle.AnomalyRoutine.RepeatOrder;

        /// <inheritdoc />
        public ProjectData Project => _anomalyBundle.Project;

        /// <inheritdoc />
        public IParentTask Parent => null;

        /// <inheritdoc />
        public string Title => _anomalyBundle.AnomalyRoutine.Title ?? _routineBundle.Routine.Title;

        /// <inheritdoc />
        public UserDate StartDate => _anomalyBundle.AnomalyRoutine.StartDate;

        /// <inheritdoc />
        public bool IsAllday => _anomalyBundle.AnomalyRoutine.IsAllDay ?? _routineBundle.Routine.IsAllDay;

        /// <inheritdoc />
        public UserTime? StartTime => IsAllday
            ? null
            : _anomalyBundle.AnomalyRoutine.StartTime ?? _routineBundle.Routine.StartTime;

        /// <inheritdoc />
        public UserDateTime ActualStartsAt => StartDate.Add(StartTime ?? UserTime.Zero);

        /// <inheritdoc />
        UserDateTime? ITaskListItem.StartsAt => ActualStartsAt;

        /// <inheritdoc />
        public UserTime? EndTime => IsAllday
            ? null
            : _anomalyBundle.AnomalyRoutine.EndTime ?? _routineBundle.Routine.EndTime;

        /// <inheritdoc />
        public UserDateTime ActualEndsAt => StartDate.Add(EndTime ?? UserTime.Zero);

        /// <inheritdoc />
        UserDateTime? ITaskListItem.EndsAt => ActualEndsAt;

        /// <inheritdoc />
        public string Comment => _anomalyBundle.AnomalyTask.Comment ?? _routineBundle.RoutineTask?.Comment ?? "";

        /// <inheritdoc />
        public string Location => _anomalyBundle.AnomalyTask.Location ?? _routineBundle.RoutineTask?.Location ?? "";

        /// <inheritdoc />
        public IReadOnlyList<TaskListLabelInfo> Labels { get; }

        /// <inheritdoc />
        public bool HasChildren => false;

        /// <inheritdoc />
        public bool HasAttachment =>
            _anomalyBundle.HasAttachment ?? _routineBundle.HasAttachment;

        /// <inheritdoc />
        public int HierarchicalLevel => 0;

        /// <inheritdoc />
        public bool IsStarred { get; }

        /// <inheritdoc />
        public bool IsFinished { get; }

        /// <inheritdoc />
        public bool HasReminder => _anomalyBundle.HasReminder ?? _routineBundle.HasReminder;

        /// <summary>
        /// Comes from the status entry stored for this repeat order, and is null when the routine
        /// bundle holds no entry for it.
        /// </summary>
        internal JstClientDateTime? StatusChangedAt { get; }

        /// <summary>
        /// Work that depends on several sources, such as star, status and labels, is resolved once
        /// here, while the remaining properties read the two bundles each time they are accessed.
        /// </summary>
        public AnomalyTaskListItem(
            TaskListAnomalyDataBundle anomalyBundle,
            TaskListRoutineDataBundle routineBundle
        )
        {
            _anomalyBundle = anomalyBundle;
            _routineBundle = routineBundle;

            // The Id is derived from the anomaly routine ID, not the routine ID, so
            // GetDeleteAffectedIds reports this single occurrence and no other occurrence of the
            // routine.
            Id = new TaskFamilyId(anomalyBundle.AnomalyRoutine.AnomalyRoutineId);

            // Precedence is anomaly preference, then routine preference, then false; for example
            // an anomaly with no Preference and a routine preference with IsStarred true gives
            // true.
            IsStarred = anomalyBundle.Preference?.IsStarred ?? routineBundle.Preference?.IsStarred ?? false;

            // A repeat order with no entry in the map yields the default value, which the next two
            // lines treat as not finished with no change time.
            var statusState = routineBundle.StatusesByRepeatOrder.GetValueOrDefault(anomalyBundle.AnomalyRoutine.RepeatOrder);

            // The property pattern fails on a missing entry, so only an entry whose Status is
            // exactly Finished marks the item finished.
            IsFinished = statusState is { Status: TaskStatus.Finished };
            // Assigned from the same lookup as IsFinished, so both values always describe the same
            // status entry.
            StatusChangedAt = statusState?.StatusChangedAt;

            // The whole list comes from one source and the two are never merged: a non-null
            // anomaly list, even an empty one, replaces the routine labels completely.
            var labels = anomalyBundle.Labels ?? routineBundle.Labels;
            // ToArray materialises the mapped labels here, so later reads of Labels do not run the
            // projection again.
            Labels = labels.Select(x => TaskListLabelInfo.Create(x.Label)).ToArray();
        }

        /// <inheritdoc />
        TaskListBase.SetStartResult ITaskListItemOperation.SetStar(bool isStarred)
        {
            // The result is built before the lookup and returned on both paths, so a caller
            // receives the same value whether or not anything was updated.
            var result = new TaskListBase.SetStartResult(null, RoutineId);

            // When no item is found or the item is not an AnomalyTask, the method returns without
            // changing anything.
            if (!(Routine.GetItemOrNull(AnomalyRoutineId) is AnomalyTask target))
                return result;

            // Copies every current value of the target except the star flag, which is replaced by
            // isStarred, so saving the edit changes only the star.
            var editValue = EditedTask.ForSetStar(target, isStarred);
            // The Only scope limits the update to this occurrence and leaves the rest of the
            // routine untouched.
            target.Update(RoutineApplicableScope.Only, editValue);

            return result;
        }

        /// <inheritdoc />
        TaskListBase.SetStatusResult ITaskListItemOperation.SetStatus(bool isFinished)
        {
            // As with SetStar, the result carries only the routine ID and does not depend on
            // whether the lookup below succeeds.
            var result = new TaskListBase.SetStatusResult(null, RoutineId);

            // A missing target or one of another type leaves the status unchanged.
            if (!(Routine.GetItemOrNull(AnomalyRoutineId) is AnomalyTask target))
                return result;

            // The finished flag is handed to the anomaly task itself rather than being written
            // into the routine's status map.
            target.SetStatus(isFinished);

            return result;
        }

        /// <inheritdoc />
        ImmutableHashSet<TaskFamilyId> ITaskListItemOperation.GetDeleteAffectedIds()
            => ImmutableHashSet.Create(Id);

        /// <inheritdoc />
        TaskListBase.DeleteResult ITaskListItemOperation.Delete()
        {
            // Returned unchanged on both paths, so the outcome of the deletion is not reflected in
            // the result.
            var result = new TaskListBase.DeleteResult(null, RoutineId);

            // Nothing is deleted when the lookup does not yield an AnomalyTask.
            if (!(Routine.GetItemOrNull(AnomalyRoutineId) is AnomalyTask target))
                return result;

            // Deleting with the Only scope removes this occurrence alone, which matches the single
            // Id reported by GetDeleteAffectedIds.
            target.Delete(RoutineApplicableScope.Only);

            return result;
        }
    }

    /// <summary>
    /// This model illustrates editing target.
    /// </summary>
    internal class EditedTask
    {
        /// <summary>
        /// Gets title.
        /// </summary>
        public string Title { get; }

        /// <summary>
        /// Gets whether it is favorite.
        /// </summary>
        public bool IsStarred { get; }

        /// <summary>
        /// Gets whether it is finished.
        /// </summary>
        public bool HasFinished { get; }

        /// <summary>
        /// Gets project ID
        /// </summary>
        public ClientProjectId ProjectId { get; }

        /// <summary>
        /// Gets whether enter all-day event.
        /// </summary>
        public bool IsAllday { get; }

        /// <summary>
        /// Gets start date / time.
        /// </summary>
        public UserDateTime? StartsAt { get; }

        /// <summary>
        /// Gets end date and time.
        /// </summary>
        public UserDateTime? EndsAt { get; }

        /// <summary>
        /// Gets a collection of label definition IDs.
        /// </summary>
        [NotNull]
        public IReadOnlyCollection<ClientProjectGlobalLabelDefinitionId> LabelIds { get; }

        /// <summary>
        /// Gets the collection of reminders before the start time.
        /// </summary>
        [NotNull]
        public IReadOnlyCollection<MarginMinutes> StartReminders { get; }

        /// <summary>
        /// Gets a collection of reminders before ending time.
        /// </summary>
        [NotNull]
        public IReadOnlyCollection<MarginMinutes> EndReminders { get; }

        /// <summary>
        /// Gets routine settings.
        /// </summary>
        [NotNull]
        public RoutineParameters Routine { get; }

        /// <summary>
        /// Gets location.
        /// </summary>
        public string Location { get; }

        /// <summary>
        /// Gets memo.
        /// </summary>
        public string Comment { get; }

        /// <summary>
        /// Gets the file attached.
        /// </summary>
        [NotNull]
        public IReadOnlyList<IAttachmentFile> AttachmentFiles { get; }

        /// <summary>
        /// Gets a value indicating this is an operation requiring an independent task.
        /// </summary>
        public bool RequireIndependent { get; }

        /// <summary>
        /// Normalises the supplied values instead of storing them as given, so each factory method
        /// can pass raw item or editor data without applying these rules itself.
        /// </summary>
        private EditedTask(
            string title,
            bool isStarred,
            bool hasFinished,
            ClientProjectId projectId,
            bool isAllday,
            UserDateTime? startsAt,
            UserDateTime? endsAt,
            [NotNull] IReadOnlyCollection<ClientProjectGlobalLabelDefinitionId> labelIds,
            [NotNull] ImmutableSortedSet<MarginMinutes> startReminders,
            [NotNull] ImmutableSortedSet<MarginMinutes> endReminders,
            [NotNull] RoutineParameters routine,
            string location,
            string comment,
            [NotNull] IReadOnlyList<IAttachmentFile> attachmentFiles,
            bool requireIndependent
        )
        {
            Title = title;
            IsStarred = isStarred;
            HasFinished = hasFinished;
            ProjectId = projectId;
            IsAllday = isAllday;
            // For an all-day task the value is rebuilt from its Date part, dropping any time of
            // day; a null value stays null, and a task that is not all day keeps its value
            // unchanged.
            StartsAt = isAllday && startsAt != null ? startsAt.Value.Date.ToUserDateTime() : startsAt;
            // Follows the same all-day rule as StartsAt, applied independently, so the two ends
            // are normalised separately.
            EndsAt = isAllday && endsAt != null ? endsAt.Value.Date.ToUserDateTime() : endsAt;
            LabelIds = labelIds;
            // Tests the raw startsAt argument, which is null exactly when StartsAt is; for example
            // a null start with a selected 10-minute reminder leaves StartReminders empty.
            StartReminders = startsAt != null ? startReminders : ImmutableSortedSet.Create<MarginMinutes>();
            // End reminders follow the same rule and depend only on endsAt, so a task with a start
            // time but no end time keeps its start reminders and loses its end reminders.
            EndReminders = endsAt != null ? endReminders : ImmutableSortedSet.Create<MarginMinutes>();
            Routine = routine;
            Location = location;
            Comment = comment;
            AttachmentFiles = attachmentFiles;
            // FromEditor passes true and both ForSetStar overloads pass false, so only values
            // coming from the editor are flagged as requiring an independent task.
            RequireIndependent = requireIndependent;
        }

        /// <summary>
        /// Create instance from editor.
        /// </summary>
        /// <param name="status">Editing status.</param>
        /// <returns>Save value.</returns>
        public static EditedTask FromEditor(TaskEditStatus status) => new EditedTask(
            title: status.Title.Value,
            isStarred: status.IsStarred.Value,
            hasFinished: status.HasFinished.Value,
            projectId: status.Project.Value.Id,
            isAllday: status.IsAllday.Value,
            startsAt: status.DateTimes.Value.StartsAt,
            endsAt: status.DateTimes.Value.EndsAt,
            labelIds: status.Labels.Value.Select(x => x.Id).ToArray(),
            startReminders: status.StartReminders.Value.Where(x => x.IsSelected)
                .Select(x => x.MarginMinutes)
                .ToImmutableSortedSet(),
            endReminders: status.EndReminders.Value.Where(x => x.IsSelected).Select(x => x.MarginMinutes)
                .ToImmutableSortedSet(),
            routine: status.Routine.Value,
            location: status.Location.Value,
            comment: status.Comment.Value,
            attachmentFiles: status.AttachmentFiles.ToArray(),
            requireIndependent: true
        );

        /// <summary>
        /// Create instance from routine task item.
        /// </summary>
        /// <param name="item">Target.</param>
        /// <param name="isStarred">Whether it is a favorite.</param>
        /// <returns></returns>
        public static EditedTask ForSetStar(
            RoutineTaskItem item,
            bool isStarred
        ) => new EditedTask(
            title: item.Title,
            isStarred: isStarred,
            hasFinished: item.HasFinished,
            projectId: item.Project.Id,
            isAllday: item.IsAllday,
            startsAt: item.Term.StartsAt,
            endsAt: item.Term.EndsAt,
            labelIds: item.GetLabels().Select(x => x.Id).ToArray(),
            startReminders: item.StartReminders,
            endReminders: item.EndReminders,
            routine: item.Routine.GetRoutineParameters(),
            location: item.Location,
            comment: item.Comment,
            attachmentFiles: item.Images.Select(x => new InternalAttachmentFile(x)).ToArray(),
            requireIndependent: false // because it is not affected
        );

        /// <summary>
        /// Create instance from anomaly item.
        /// </summary>
        /// <param name="item">Target.</param>
        /// <param name="isStarred">Whether it is a favorite.</param>
        /// <returns></returns>
        public static EditedTask ForSetStar(
            AnomalyTask item,
            bool isStarred
        ) => new EditedTask(
            title: item.Title,
            isStarred: isStarred,
            hasFinished: item.HasFinished,
            projectId: item.Project.Id,
            isAllday: item.IsAllday,
            startsAt: item.Term.StartsAt,
            endsAt: item.Term.EndsAt,
            labelIds: item.GetLabels().Select(x => x.Id).ToArray(),
            startReminders: item.StartReminders,
            endReminders: item.EndReminders,
            routine: item.Routine.GetRoutineParameters(),
            location: item.Location,
            comment: item.Comment,
            attachmentFiles: item.Images.Select(x => new InternalAttachmentFile(x)).ToArray(),
            requireIndependent: false // because it is not affected
        );

        /// <summary>
        /// Wraps an image already stored on an item as an IAttachmentFile, so ForSetStar can pass
        /// the item's existing attachments through unchanged.
        /// </summary>
        private class InternalAttachmentFile : IAttachmentFile
        {
            public ClientAttachmentFileId? AttachmentFileId { get; }

            public string Name { get; }

            public JstClientDateTime? AttachedAt { get; }

            public InternalAttachmentFile(AttachmentFile attachmentFile)
            {
                AttachmentFileId = attachmentFile.Id;
                Name = attachmentFile.Name;
                AttachedAt = attachmentFile.AttachedAt;
            }

            /// <summary>
            /// Always throws NotSupportedException, so code that receives these wrappers must not
            /// ask them to copy themselves to local storage.
            /// </summary>
            public System.Threading.Tasks.Task<AdditionalAttachmentFileInfo> CopyToLocalStorage()
            {
                throw new System.NotSupportedException();
            }
        }
    }

    /// <summary>
    /// A type indicating calendar label information
    /// </summary>
    public class TaskListLabelInfo
    {
        /// <summary>
        /// An internal type retaining calendar label definition IDS.
        /// </summary>
        private readonly ClientProjectGlobalLabelDefinitionId _calendarLabelDefinitionId;

        /// <summary>
        /// Gets label name.
        /// </summary>
        public string Name { get; }
        /// <summary>
        /// Gets color.
        /// </summary>
        public Color Color { get; }

        /// <summary>
        /// Initialize instance.
        /// </summary>
        /// <param name="calendarLabelDefinitionId">Calendar label definition ID.</param>
        /// <param name="name">Name.</param>
        /// <param name="color">Color.</param>
        public TaskListLabelInfo(ClientProjectGlobalLabelDefinitionId calendarLabelDefinitionId, string name, Color color)
        {
            _calendarLabelDefinitionId = calendarLabelDefinitionId;
            Name = name;
            Color = color;
        }

        /// <summary>
        /// Create instance from calendar label definition data.
        /// </summary>
        /// <param name="labelDefinition">Label definition data.</param>
        /// <returns>Task list label.</returns>
        public static TaskListLabelInfo Create(ProjectGlobalLabelDefinitionData labelDefinition) =>
            new TaskListLabelInfo(labelDefinition.ProjectGlobalLabelDefinitionId, labelDefinition.Name, labelDefinition.Color);
    }
}
