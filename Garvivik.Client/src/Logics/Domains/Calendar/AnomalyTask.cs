/*
 * Models one occurrence of a repeating task that has its own stored rows, and lays that
 * occurrence's values over those of its parent RoutineTask. Most read-only members look at the
 * occurrence's own data first, then at the parent, and then at a fixed default. Each write method
 * opens a transactional updater through HappySet.Create, marks the routine as affected, writes
 * rows through updater.Repository and ends with CompleteTransaction; several also call
 * RoutineTask.CompleteIfNeeded first. Update and ConvertToTask check the edit and may narrow the
 * requested scope before handing off to an All, Only or After variant. Sibling occurrences can
 * point at the same attachment set, so the attachment methods check the siblings before changing a
 * set in place.
 */
using JetBrains.Annotations;
using Garvivik.Client.Logics.Domains.ToDo;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Logics;
using Garvivik.Shared.Media;
using Nito.AsyncEx;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using TaskStatus = Garvivik.Shared.TaskStatus;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    public class AnomalyTask : AnomalyRoutineItemBase, ITermedTask, IAttachmentEditable
    {
        /// <summary>
        /// The occurrence's task row. Its Attributes flags (OverrideAttachmentFile,
        /// OverrideReminder, OverrideLabel) decide where this occurrence's own values replace the
        /// parent's. No method below changes this object directly: each writes changes to a
        /// ShallowClone copy and passes that copy to the repository.
        /// </summary>
        [NotNull]
        private readonly AnomalyTaskData _anomalyTaskData;
        /// <summary>
        /// The status row for this occurrence's repeat order, as loaded with the object. It may be
        /// null when no row exists, and HasFinished then reads as not finished.
        /// </summary>
        private readonly RoutineTaskStatusData _routineTaskStatusData;
        /// <summary>
        /// When null, GetLabels uses the parent's labels. When not null, even if empty, the
        /// occurrence's own label rows are used.
        /// </summary>
        private readonly IReadOnlyList<TaskFamilyLabelData> _anomalyLabels;
        /// <summary>
        /// Start and end reminder rows stored for this occurrence. StartReminders and EndReminders
        /// read them only when OverrideReminder is set on the task row.
        /// </summary>
        private readonly IReadOnlyList<AnomalyRoutineReminderData> _anomalyStartReminderData;
        private readonly IReadOnlyList<AnomalyRoutineReminderData> _anomalyEndReminderData;
        /// <summary>
        /// Set by SetStatus after its transaction commits, so HasFinished shows the new state
        /// without reloading _routineTaskStatusData. It stays null until that happens.
        /// </summary>
        private bool? _overriddenHasFinished;
        /// <summary>
        /// Filled on the first read of StartReminders and EndReminders. After that they are never
        /// computed again for the lifetime of this object.
        /// </summary>
        private ImmutableSortedSet<MarginMinutes> _startReminders;
        private ImmutableSortedSet<MarginMinutes> _endReminders;

        /// <summary>
        /// True only when the parent routine is a RoutineTask. RoutineTask below is then not null.
        /// </summary>
        protected override bool HasSameTypeRoutine => RoutineTask != null;
        /// <summary>
        /// The occurrence's own attachment set is used only while the OverrideAttachmentFile flag is
        /// set. Otherwise the parent's set is used, even if the occurrence's data still holds an
        /// id.
        /// </summary>
        protected ClientAttachmentFileSetId? AttachmentFileSetId => (_anomalyTaskData.Attributes & AnomalyTaskAttributes.OverrideAttachmentFile) != 0
            ? _anomalyTaskData.AttachmentFileSetId
            : RoutineTask?.AttachmentFileSetId;
        /// <summary>
        /// The task identity is the occurrence's anomaly routine id, not the series id, so each
        /// occurrence counts as a separate ITask.
        /// </summary>
        TaskFamilyId ITask.Id => new TaskFamilyId(AnomalyRoutineId);
        ClientAttachmentFileSetId? IAttachmentEditable.AttachmentFileSetId => AttachmentFileSetId;

        /// <summary>
        /// Null whenever the parent routine is some other Routine type. Several methods below
        /// return a failure in that case.
        /// </summary>
        public RoutineTask RoutineTask => Routine as RoutineTask;
        /// <summary>
        /// If the occurrence stores its own ProjectId, or there is no parent task, the project is
        /// looked up in CalendarSetItems. A null ProjectId looks up the inbox id, and an id missing
        /// from the dictionary falls back to the inbox project. Example: ProjectId null and
        /// RoutineTask null gives the inbox project. Otherwise the parent's project is used.
        /// </summary>
        public GarvivikProjectInfo Project => _anomalyTaskData.ProjectId != null || RoutineTask == null
            ? GarvivikApplication.Current.Calendar.CalendarSetItems.GarvivikProjectInfos.GetValueOrDefault(_anomalyTaskData.ProjectId ?? GarvivikApplication.Current.Calendar.CalendarSetItems.InboxProject.Id) ??
              GarvivikApplication.Current.Calendar.CalendarSetItems.InboxProject
            : RoutineTask.Project;
        /// <summary>
        /// Resolved once in the constructor. It does not follow later changes to the parent.
        /// </summary>
        public string Comment { get; }
        /// <summary>
        /// Only null falls through to the parent. An occurrence location stored as an empty string
        /// therefore overrides the parent's location.
        /// </summary>
        public string Location => _anomalyTaskData.Location ?? RoutineTask?.Location ?? "";

        /// <summary>
        /// With OverrideReminder clear, the parent's reminders are used. With it set, the
        /// occurrence's own reminder rows are used, sorted. A null source becomes an empty set,
        /// never null.
        /// </summary>
        public ImmutableSortedSet<MarginMinutes> StartReminders =>
            _startReminders ?? (_startReminders =
                ((_anomalyTaskData.Attributes & AnomalyTaskAttributes.OverrideReminder) == 0
                    ? RoutineTask?.StartReminders
                    : _anomalyStartReminderData?.Select(x => x.MarginMinutes).OrderBy(x => x).ToImmutableSortedSet()) ??
                ImmutableSortedSet<MarginMinutes>.Empty);

        /// <summary>
        /// Works the same way as StartReminders, but with the end rows and the parent's end
        /// reminders. Both sets depend on the one OverrideReminder flag, so start and end reminders
        /// are overridden together.
        /// </summary>
        public ImmutableSortedSet<MarginMinutes> EndReminders =>
            _endReminders ?? (_endReminders =
                ((_anomalyTaskData.Attributes & AnomalyTaskAttributes.OverrideReminder) == 0
                    ? RoutineTask?.EndReminders
                    : _anomalyEndReminderData?.Select(x => x.MarginMinutes).OrderBy(x => x).ToImmutableSortedSet()) ??
                ImmutableSortedSet<MarginMinutes>.Empty);

        /// <summary>
        /// True when either reminder set has an entry. Reading it fills both caches.
        /// </summary>
        public bool HasReminder => StartReminders.Any() || EndReminders.Any();
        public override RoutineItemType Type => RoutineItemType.AnomalyTask;
        
        /// <summary>
        /// The == binds tighter than ??, so a value cached by SetStatus wins. Otherwise the result
        /// is true only for a loaded row whose Status is Finished; a missing row reads as false.
        /// </summary>
        public bool HasFinished => _overriddenHasFinished ?? _routineTaskStatusData?.Status == TaskStatus.Finished;

        public bool HasProjectFinished => Project.HasFinished;

        /// <summary>
        /// A preference row whose IsStarred is false still wins over a starred parent. Only a
        /// missing preference row falls back to the parent, and then to false.
        /// </summary>
        public bool IsStarred => AnomalyPreferenceData?.IsStarred ?? RoutineTask?.IsStarred ?? false;

        /// <summary>
        /// Lookup order: the per-user preference color, then the occurrence's CalendarColor, then
        /// the parent's color, and finally the project's color.
        /// </summary>
        public Color Color => AnomalyPreferenceData?.Color ?? _anomalyTaskData.CalendarColor ?? RoutineTask?.Color ?? Project.Color;

        /// <summary>
        /// Fixed at construction from the occurrence's own attachment rows or the parent's images.
        /// It does not change when attachments are edited later.
        /// </summary>
        public IReadOnlyList<AttachmentFile> Images { get; }

        /// <summary>
        /// Stores the raw rows for lazy lookups. Only Comment and Images are resolved eagerly here,
        /// so they reflect the parent as it was at construction.
        /// </summary>
        public AnomalyTask(
            [NotNull] Routine routine,
            [NotNull] AnomalyRoutineData anomalyRoutineData,
            UserRoutineFamilyPreferenceData anomalyPreferenceData,
            [NotNull] AnomalyTaskData anomalyTaskData,
            RoutineTaskStatusData routineTaskStatusData,
            IReadOnlyList<TaskFamilyLabelData> anomalyLabels,
            IReadOnlyList<AnomalyRoutineReminderData> anomalyStartReminders,
            IReadOnlyList<AnomalyRoutineReminderData> anomalyEndReminders,
            IReadOnlyList<AttachmentFileData> anomalyImages)
            : base(routine, anomalyRoutineData, anomalyPreferenceData)
        {
            _anomalyTaskData = anomalyTaskData;
            _routineTaskStatusData = routineTaskStatusData;
            _anomalyLabels = anomalyLabels;
            _anomalyStartReminderData = anomalyStartReminders;
            _anomalyEndReminderData = anomalyEndReminders;

            // Uses the occurrence comment after TextHelper.CorrectLineBreak. When that yields
            // null, it falls back to the parent's comment and then to an empty string.
            Comment = TextHelper.CorrectLineBreak(anomalyTaskData.Comment) ?? RoutineTask?.Comment ?? "";
            
            // A null anomalyImages leaves images null, so the parent's images are used. An empty
            // list is not null, so it yields an empty array that hides the parent's images.
            var images = anomalyImages?.Select(x => new AttachmentFile(x)).ToArray();
            Images = images ?? RoutineTask?.Images ?? Array.Empty<AttachmentFile>();
        }

        /// <summary>
        /// Maps each occurrence label row to its ProjectLabel through
        /// CalendarSetItems.ProjectLabels, drops ids that have no definition there, and orders the
        /// rest by Name. Without occurrence rows it uses the parent's labels, or an empty array
        /// when there is no parent task.
        /// </summary>
        public IReadOnlyList<ProjectLabel> GetLabels() =>
            _anomalyLabels != null
                ? _anomalyLabels.Select(x => x.ProjectLabelDefinitionId)
                    .Select(x => GarvivikApplication.Current.Calendar.CalendarSetItems.ProjectLabels.GetValueOrDefault(x))
                    .WhereNotNull()
                    .OrderBy(x => x.Name).ToArray()
                : RoutineTask != null
                    ? RoutineTask.GetLabels()
                    : Array.Empty<ProjectLabel>();

        /// <summary>
        /// An occurrence has no parent task in the task hierarchy, so this always returns null.
        /// </summary>
        public ITask GetParentTask()
        {
            return null;
        }

        /// <summary>
        /// Compares with the effective set id. When OverrideAttachmentFile is clear, the parent's
        /// set id is the one that matches.
        /// </summary>
        public bool IsOwn(ClientAttachmentFileSetId id)
        {
            return AttachmentFileSetId == id;
        }

        /// <summary>
        /// Returns the StatusChangedAt of the status row loaded with this object, and only while
        /// HasFinished is true. No ancestors are consulted, because GetParentTask returns null.
        /// </summary>
        public JstClientDateTime? GetEarliestFinishedAtInAncestors()
        {
            return HasFinished
                ? _routineTaskStatusData?.StatusChangedAt
                : (JstClientDateTime?)null;
        }

        /// <summary>
        /// Checks the edit, may narrow the scope, then runs the chosen conversion and
        /// CompleteIfNeeded in one repository transaction. The commit happens even when the chosen
        /// branch returns a failure.
        /// </summary>
        internal LogicResult<ClientTaskId?> ConvertToTask(
            RoutineApplicableScope scope,
            EditedTask edited)
        {
            var userId = GarvivikApplication.Current.UserContext.UserId;

            // An Independent occurrence whose edited start and end fall on the same date is
            // rejected without a message. This check runs before the scope is narrowed below.
            if (IsIndependent && edited.StartsAt != null && edited.EndsAt != null && edited.StartsAt.Value.Date == edited.EndsAt.Value.Date)
                return LogicResult.Failure<ClientTaskId?>();

            // Independent occurrences are always converted alone, whatever scope the caller asked
            // for.
            if (IsIndependent)
                scope = RoutineApplicableScope.Only;

            // A project change is accepted only with scope All; any other scope returns a failure
            // carrying a user-facing message. Example: scope Only with a different
            // edited.ProjectId fails here.
            if (Project.Id != edited.ProjectId && scope != RoutineApplicableScope.All)
            {
                return LogicResult.Failure<ClientTaskId?>(
                    "リストを変更するには「全ての行動」を選択してください。");
            }

            // Every conversion branch and the CompleteIfNeeded call share this updater, and
            // CompleteTransaction below commits their writes together.
            using var updater = HappySet.Create(DbRepositories.CalendarRoutineWithTransaction);

            // Scope values outside All, Only and After throw ArgumentOutOfRangeException before
            // anything is written.
            var result = scope switch
            {
                RoutineApplicableScope.All => ConvertToTaskAll(userId, edited, updater),
                RoutineApplicableScope.Only => ConvertToTaskOnly(userId, edited, updater),
                RoutineApplicableScope.After => ConvertToTaskAfter(userId, edited, updater),
                _ =>
                    throw new ArgumentOutOfRangeException(nameof(scope), scope, null)
            };
            
            RoutineTask.CompleteIfNeeded(RoutineId, updater);

            updater.Repository.CompleteTransaction();

            return result;
        }

        /// <summary>
        /// Replaces the whole series with one standalone task. The edited attachments are copied
        /// from the occurrence's effective set, the routine is deleted, and the new task takes the
        /// routine's list position when the project is unchanged.
        /// </summary>
        private LogicResult<ClientTaskId?> ConvertToTaskAll(
            UserId userId, EditedTask edited, IHappySet<ICalendarRoutineRepository> updater)
        {
            if (RoutineTask == null)
                return LogicResult.Failure<ClientTaskId?>();

            var routineTask = RoutineTask;
            updater.CalendarUpdater.MarkAsAffected(RoutineId);

            var attachmentFileEdit = AttachmentFileEdit.CreateInstance();

            // The effective set, which may be the parent's, is copied and edited before the
            // routine is deleted below. The new task therefore gets its own set id.
            var attachmentFileSetId = attachmentFileEdit.CloneAndUpdate(
                AttachmentFileSetId,
                AttachmentTargetType.Task,
                edited.AttachmentFiles,
                updater.Now,
                updater.Repository);

            // Deletes the routine itself, passing an empty list of set ids and false.
            routineTask.Delete(Array.Empty<ClientAttachmentFileSetId?>(), updater, false);

            // The routine's saved position is looked up only when the task stays in the same
            // project. Otherwise the task goes after the last task in the target list.
            UserTaskFamilyPositionData position = null;

            if (Project.Id == edited.ProjectId)
                position = updater.Repository.GetTaskFamilyPositionOrNull(TaskFamilyType.Routine, new AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId>(RoutineId));

            // Example: with no saved position and a last task position of 7 in the target project,
            // the new task gets 8.
            var collateralId =
                (position?.Position ?? updater.Repository.GetLastTaskPosition(edited.ProjectId) + 1);

            var taskId = TaskBase.Create(userId, collateralId, attachmentFileSetId, edited, updater);

            return LogicResult.Success<ClientTaskId?>(taskId);
        }

        /// <summary>
        /// Marks this occurrence Independent and cancelled and creates a separate task in its place,
        /// leaving the series itself unchanged.
        /// </summary>
        private LogicResult<ClientTaskId?> ConvertToTaskOnly(
            UserId userId, EditedTask edited, IHappySet<ICalendarRoutineRepository> updater)
        {
            // Unlike ConvertToTaskAll and ConvertToTaskAfter, this branch does not need a parent
            // RoutineTask.
            updater.CalendarUpdater.MarkAsAffected(RoutineId);

            var attachmentFileEdit = AttachmentFileEdit.CreateInstance();

            var anomalyRoutineData = AnomalyRoutineData.ShallowClone();
            // The Independent flag makes later series-wide updates skip this occurrence, as the cascade
            // loops in UpdateAll and UpdateAfter do; Cancelled hides it, as the new task replaces it.
            anomalyRoutineData.Attributes |= AnomalyRoutineAttributes.Independent | AnomalyRoutineAttributes.Cancelled;
            anomalyRoutineData.ClientUpdatedAt = updater.Now;

            updater.Repository.Update(anomalyRoutineData);

            // Copies the occurrence's effective attachment set, with the edited files applied,
            // into a set owned by the new task.
            var attachmentFileSetId = attachmentFileEdit.CloneAndUpdate(
                AttachmentFileSetId,
                AttachmentTargetType.Task,
                edited.AttachmentFiles,
                updater.Now,
                updater.Repository);

            // Takes the last task position of the target project as it is, without the + 1 that
            // ConvertToTaskAll adds.
            var collateralId = updater.Repository.GetLastTaskPosition(edited.ProjectId);
            var taskId = TaskBase.Create(userId, collateralId, attachmentFileSetId, edited, updater);

            return LogicResult.Success<ClientTaskId?>(taskId);
        }

        /// <summary>
        /// Ends the series at the chosen date and creates a standalone task from the edit.
        /// Occurrences before that date stay with the terminated routine.
        /// </summary>
        private LogicResult<ClientTaskId?> ConvertToTaskAfter(
            UserId userId, EditedTask edited, IHappySet<ICalendarRoutineRepository> updater)
        {
            if (RoutineTask == null)
                return LogicResult.Failure<ClientTaskId?>();

            var routineTask = RoutineTask;
            updater.CalendarUpdater.MarkAsAffected(RoutineId);

            var attachmentFileEdit = AttachmentFileEdit.CreateInstance();

            // With no edited start date, the routine is cut off at this occurrence's start.
            var applyDate = edited.StartsAt?.Date ?? CalendarTerm.Start;

            // Terminates the parent routine, passing the cut-off date and this occurrence's
            // RepeatOrder. The attachment copy below reads the effective set id after this call.
            routineTask.Terminate(applyDate, RepeatOrder, updater);

            var attachmentFileSetId = attachmentFileEdit.CloneAndUpdate(
                AttachmentFileSetId,
                AttachmentTargetType.Task,
                edited.AttachmentFiles,
                updater.Now,
                updater.Repository);

            var collateralId = updater.Repository.GetLastTaskPosition(edited.ProjectId);
            var taskId = TaskBase.Create(userId, collateralId, attachmentFileSetId, edited, updater);

            return LogicResult.Success<ClientTaskId?>(taskId);
        }

        /// <summary>
        /// Public entry point for deleting. It marks the calendar update as urgent, runs the scoped
        /// delete, runs CompleteIfNeeded, and commits everything in one transaction.
        /// </summary>
        public void Delete(RoutineApplicableScope scope)
        {
            using var updater = HappySet.Create(DbRepositories.CalendarRoutineWithTransaction);

            updater.CalendarUpdater.MarkAsUrgent();

            Delete(scope, updater);

            RoutineTask.CompleteIfNeeded(RoutineId, updater);

            updater.Repository.CompleteTransaction();
        }

        /// <summary>
        /// Sets the finished state of this occurrence only. An existing status row is updated for
        /// either value, while a new row is inserted only when finishing. Unfinishing without a row
        /// writes nothing, because a missing row already reads as not finished.
        /// </summary>
        public void SetStatus(bool hasFinished)
        {
            using var updater = HappySet.Create(DbRepositories.CalendarRoutineWithTransaction);

            updater.CalendarUpdater.MarkAsUrgent();
            updater.CalendarUpdater.MarkAsAffected(RoutineId);

            // The status row is keyed by RoutineId plus this occurrence's repeat order. It is read
            // fresh from the repository instead of using _routineTaskStatusData.
            var routineTaskStatusData = updater.Repository.GetRoutineTaskStatusOrNull(RoutineId, AnomalyRoutineData.RepeatOrder);

            if (routineTaskStatusData != null)
            {
                routineTaskStatusData.Status = hasFinished ? TaskStatus.Finished : TaskStatus.Incompleted;
                // Reactivates a row that may have been set inactive, so the new status counts.
                routineTaskStatusData.IsActive = true;
                routineTaskStatusData.StatusChangedAt = updater.Now;
                routineTaskStatusData.ClientUpdatedAt = updater.Now;

                updater.Repository.Update(routineTaskStatusData);
            }
            else if (hasFinished)
            {
                routineTaskStatusData = new RoutineTaskStatusData
                                        {
                                            RoutineId = RoutineId,
                                            RepeatOrder = AnomalyRoutineData.RepeatOrder,
                                            IsActive = true,
                                            Status = TaskStatus.Finished,
                                            StatusChangedAt = updater.Now,
                                            ClientCreatedAt = updater.Now,
                                            ClientUpdatedAt = updater.Now,
                                            ClientDeletedAt = null
                                        };

                updater.Repository.Insert(routineTaskStatusData);
            }

            // CompleteIfNeeded sees the status written above, since both run inside the same
            // uncommitted transaction.
            RoutineTask.CompleteIfNeeded(RoutineId, updater);

            updater.Repository.CompleteTransaction();

            // Cached only after the commit, so HasFinished reports the new value from now on.
            _overriddenHasFinished = hasFinished;
        }

        /// <summary>
        /// Stores the star on this occurrence's preference row, keyed by AnomalyRoutineId with
        /// RoutineFamilyType.Anomaly. A row is inserted only when starring. Unstarring with no row
        /// writes nothing, so IsStarred keeps falling back to the parent's value.
        /// </summary>
        public void SetStar(bool isStarred)
        {
            using var updater = HappySet.Create(DbRepositories.CalendarRoutineWithTransaction);

            updater.CalendarUpdater.MarkAsAffected(RoutineId);

            var preferenceData =
                updater.Repository.GetPreferenceOrNull(RoutineFamilyType.Anomaly, new AnyOfObjectId<ClientRoutineId, ClientAnomalyRoutineId>(AnomalyRoutineId));

            if (preferenceData != null)
            {
                preferenceData.IsStarred = isStarred;
                preferenceData.ClientUpdatedAt = updater.Now;

                updater.Repository.Update(preferenceData);
            }
            else if (isStarred)
            {
                preferenceData = new UserRoutineFamilyPreferenceData
                                 {
                                     UserId = GarvivikApplication.Current.UserContext.UserId,
                                     RoutineFamilyType = RoutineFamilyType.Anomaly,
                                     RoutineFamilyId = new AnyOfObjectId<ClientRoutineId, ClientAnomalyRoutineId>(AnomalyRoutineId),
                                     Color = null,
                                     IsStarred = true,
                                     ClientCreatedAt = updater.Now,
                                     ClientUpdatedAt = updater.Now,
                                     ClientDeletedAt = null
                                 };

                updater.Repository.Insert(preferenceData);
            }

            updater.Repository.CompleteTransaction();
        }

        /// <summary>
        /// Adds files to this occurrence. A set that only this occurrence points at is appended in
        /// place. Otherwise the effective set, whether the parent's or a shared one, is copied, the
        /// files are appended to the copy, and the task row is switched to that copy with
        /// OverrideAttachmentFile set.
        /// </summary>
        public void AppendAttachmentFiles(
            [NotNull] IReadOnlyList<IAttachmentFile> attachmentFiles)
        {
            ClientRoutineId routineId;

            var attachmentFileEdit = AttachmentFileEdit.CreateInstance();

            using (var updater = HappySet.Create(DbRepositories.CalendarRoutineWithTransaction))
            {
                updater.CalendarUpdater.MarkAsAffected(RoutineId);

                // Stored in a local so the second calendar update below, which runs after the
                // updater is disposed, can still mark the routine.
                routineId = RoutineId;

                // In-place editing needs three things: the occurrence stores a set id, the
                // override flag is set, and no sibling's task row holds the same id. Example:
                // occurrences A and B both point at set S. Appending on B takes the else branch,
                // so A keeps S unchanged and B gets a new copy.
                if (_anomalyTaskData.AttachmentFileSetId != null &&
                    _anomalyTaskData.Attributes.HasFlag(AnomalyTaskAttributes.OverrideAttachmentFile) &&
                    updater.Repository.GetAnomalyRoutines(routineId)
                           .Where(x => x.AnomalyRoutineId != AnomalyRoutineId)
                           .All(
                               x =>
                                   updater.Repository.GetAnomalyTaskOrNull(x.AnomalyRoutineId)
                                          ?.AttachmentFileSetId !=
                                   _anomalyTaskData.AttachmentFileSetId))
                {
                    attachmentFileEdit.CreateOrAppend(
                        AttachmentFileSetId,
                        AttachmentTargetType.Task,
                        attachmentFiles,
                        updater.Now,
                        updater.Repository);
                }
                else
                {
                    // Clone returns null when there is nothing to copy, and attachmentFileSetId is
                    // then null. CreateOrAppend then receives the null id together with the files.
                    var attachmentFileSetId = attachmentFileEdit.Clone(
                                                     AttachmentFileSetId,
                                                     updater.Now,
                                                     updater.Repository)?.ResultId ??
                                            (ClientAttachmentFileSetId?)null;

                    attachmentFileSetId = attachmentFileEdit.CreateOrAppend(
                        attachmentFileSetId,
                        AttachmentTargetType.Task,
                        attachmentFiles,
                        updater.Now,
                        updater.Repository).ResultId;

                    // The clone is written instead of _anomalyTaskData. The in-memory row,
                    // AttachmentFileSetId and Images still show the old state afterwards.
                    var anomalyTaskData = _anomalyTaskData.ShallowClone();
                    anomalyTaskData.Attributes |= AnomalyTaskAttributes.OverrideAttachmentFile;
                    anomalyTaskData.AttachmentFileSetId = attachmentFileSetId;
                    anomalyTaskData.ClientUpdatedAt = updater.Now;

                    updater.Repository.Update(anomalyTaskData);
                }

                updater.Repository.CompleteTransaction();
            }

            // Runs after the repository transaction has committed, and marks the routine as
            // affected through a separate calendar updater.
            using var calendarUpdater = GarvivikApplication.Current.Calendar.BeginUpdate();

            calendarUpdater.MarkAsAffected(routineId);
        }

        /// <summary>
        /// Removes one file from the images this occurrence shows. A shared set is never edited in
        /// place: the occurrence gets its own copy that lacks the file.
        /// </summary>
        public void DeleteAttachmentFile(ClientAttachmentFileId attachmentFileId)
        {
            var attachmentFileEdit = AttachmentFileEdit.CreateInstance();

            // Checks against the Images captured at construction. An id that is not shown there
            // returns early with nothing written.
            if (Images.All(x => x.Id != attachmentFileId))
                return;

            using (var updater = HappySet.Create(DbRepositories.CalendarRoutineWithTransaction))
            {
                updater.CalendarUpdater.MarkAsAffected(RoutineId);

                // This local reflects only the attachment override flag on the task row, not the
                // occurrence's Independent attribute.
                var isIndependent = _anomalyTaskData.Attributes.HasFlag(AnomalyTaskAttributes.OverrideAttachmentFile);

                if (_anomalyTaskData.AttachmentFileSetId != null && isIndependent &&
                    updater.Repository.GetAnomalyRoutines(RoutineId)
                           .Where(x => x.AnomalyRoutineId != AnomalyRoutineId)
                           .All(
                               x =>
                                   updater.Repository.GetAnomalyTaskOrNull(x.AnomalyRoutineId)
                                          ?.AttachmentFileSetId !=
                                   _anomalyTaskData.AttachmentFileSetId))
                {
                    // The condition above already checked AttachmentFileSetId for null, so .Value
                    // is read only when a set id is present.
                    attachmentFileEdit.DeleteAttachmentFile(
                        _anomalyTaskData.AttachmentFileSetId.Value,
                        attachmentFileId,
                        updater.Now,
                        updater.Repository);
                }
                else
                {
                    // Picks the same set that the AttachmentFileSetId property would return.
                    // CloneAndDelete then copies it without the removed file, so the parent's set
                    // and any shared set keep all their files.
                    var attachmentFileSetId = isIndependent
                        ? _anomalyTaskData.AttachmentFileSetId
                        : RoutineTask?.AttachmentFileSetId;

                    attachmentFileSetId = attachmentFileEdit.CloneAndDelete(
                        attachmentFileSetId,
                        attachmentFileId,
                        updater.Now,
                        updater.Repository);

                    var anomalyTaskData = _anomalyTaskData.ShallowClone();
                    anomalyTaskData.Attributes |= AnomalyTaskAttributes.OverrideAttachmentFile;
                    anomalyTaskData.AttachmentFileSetId = attachmentFileSetId;
                    anomalyTaskData.ClientUpdatedAt = updater.Now;

                    updater.Repository.Update(anomalyTaskData);
                }

                updater.Repository.CompleteTransaction();
            }
        }

        /// <summary>
        /// Carries out a delete inside a caller's updater and leaves the commit to the caller. All
        /// removes the whole routine. Only cancels this occurrence and releases its private
        /// attachment set. After terminates the routine at this occurrence. Each branch moves the
        /// calendar focus to a date.
        /// </summary>
        internal void Delete(RoutineApplicableScope scope, IHappySet<ICalendarRoutineRepository> updater)
        {
            var attachmentFileEdit = AttachmentFileEdit.CreateInstance();

            // Copied into locals that the sibling-check lambdas below use.
            var anomalyRoutineId = AnomalyRoutineId;
            var routineId = RoutineId;

            updater.CalendarUpdater.MarkAsAffected(RoutineId);

            switch (scope)
            {
                case RoutineApplicableScope.All:

                    // Uses Routine instead of RoutineTask, so this branch works whatever type the
                    // parent routine is.
                    Routine.Delete(Array.Empty<ClientAttachmentFileSetId?>(), updater, false);

                    GarvivikApplication.Current.CalendarItemFocus.FromTaskDeletion(Routine.RepeatStartsOn);

                    break;

                case RoutineApplicableScope.Only:

                    // Same sibling check as in AppendAttachmentFiles. A set still held by another
                    // occurrence's task row is left alone here.
                    if (_anomalyTaskData.AttachmentFileSetId != null &&
                        _anomalyTaskData.Attributes.HasFlag(AnomalyTaskAttributes.OverrideAttachmentFile) &&
                        updater.Repository.GetAnomalyRoutines(routineId)
                               .Where(x => x.AnomalyRoutineId != anomalyRoutineId)
                               .All(x => updater.Repository.GetAnomalyTaskOrNull(x.AnomalyRoutineId)
                                                ?.AttachmentFileSetId != _anomalyTaskData.AttachmentFileSetId))
                    {
                        // Passes the unshared set to CreateOrUpdateOrDelete with an empty file
                        // list.
                        attachmentFileEdit.CreateOrUpdateOrDelete(
                            _anomalyTaskData.AttachmentFileSetId,
                            AttachmentTargetType.Task,
                            Array.Empty<IAttachmentFile>(),
                            updater.Now,
                            updater.Repository);
                    }

                    var anomalyRoutineData = AnomalyRoutineData.ShallowClone();
                    // A deleted single occurrence is recorded as a Cancelled occurrence rather than by
                    // removing rows, so the regular schedule does not regenerate it.
                    anomalyRoutineData.Attributes |= AnomalyRoutineAttributes.Cancelled;
                    anomalyRoutineData.ClientUpdatedAt = updater.Now;

                    updater.Repository.Update(anomalyRoutineData);

                    // The task row's set pointer and override flag are cleared whether or not the
                    // set was released above. A shared set therefore stays with the siblings that
                    // still use it.
                    var anomalyTaskData = _anomalyTaskData.ShallowClone();
                    anomalyTaskData.AttachmentFileSetId = null;
                    anomalyTaskData.Attributes &= ~AnomalyTaskAttributes.OverrideAttachmentFile;
                    anomalyTaskData.ClientUpdatedAt = updater.Now;

                    updater.Repository.Update(anomalyTaskData);

                    // Focus goes to the occurrence's stored start date, read from the cloned
                    // routine row.
                    GarvivikApplication.Current.CalendarItemFocus.FromTaskDeletion(anomalyRoutineData.StartDate);

                    break;

                case RoutineApplicableScope.After:

                    // This local holds the start of this occurrence's CalendarTerm, not the
                    // current time. The routine is terminated from that date onward.
                    var now = CalendarTerm.Start;
                    var repeatOrder = RepeatOrder;
                    Routine.Terminate(now, repeatOrder, updater);

                    GarvivikApplication.Current.CalendarItemFocus.FromTaskDeletion(now);

                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(scope), scope, null);
            }
        }

        /// <summary>
        /// Checks the edit and fixes the scope before opening the transaction. Missing start or end
        /// times fail without a message. Independent occurrences always use Only. Changing the
        /// repeat end date requires After. Moving the date inside the series rules out All, and
        /// moving it to or past the end date forces Only. A project change still requires All after
        /// these adjustments.
        /// </summary>
        internal LogicResult<ClientRoutineId?> Update(
            RoutineApplicableScope scope, EditedTask edited)
        {
            var userId = GarvivikApplication.Current.UserContext.UserId;

            if (edited.StartsAt == null)
                return LogicResult.Failure<ClientRoutineId?>();
            if (edited.EndsAt == null)
                return LogicResult.Failure<ClientRoutineId?>();

            if (IsIndependent)
            {
                scope = RoutineApplicableScope.Only;
            }
            else
            {
                // Comparing RepeatEndsOn comes first. If the end date changed, a moved start date
                // is not examined at all.
                if (GetRoutineParameters().RepeatEndsOn != edited.Routine.RepeatEndsOn)
                {
                    if (scope != RoutineApplicableScope.After)
                    {
                        return LogicResult.Failure<ClientRoutineId?>(
                            "終了日を変更した場合は、以降の行動のみ選択できます");
                    }
                }
                else if (Term.StartsAt.Date != edited.StartsAt.Value.Date)
                {
                    // Example: the series ends on the 10th and this occurrence is on the 5th.
                    // Moving it to the 7th rejects All. Moving it to the 10th or the 12th is not
                    // before the end, so scope becomes Only without a message.
                    if (edited.Routine.RepeatEndsOn == null ||
                        edited.StartsAt.Value.Date < edited.Routine.RepeatEndsOn)
                    {
                        if (scope == RoutineApplicableScope.All)
                        {
                            return LogicResult.Failure<ClientRoutineId?>(
                                "日付を終了日より過去の範囲内で変更した場合は、この行動のみもしくは以降の行動のみ選択できます");
                        }
                    }
                    else
                    {
                        scope = RoutineApplicableScope.Only;
                    }
                }
            }

            // Runs after the scope adjustments, so an Independent occurrence, always Only by now,
            // can never change its project.
            if (Project.Id != edited.ProjectId && scope != RoutineApplicableScope.All)
            {
                return LogicResult.Failure<ClientRoutineId?>(
                    "リストを変更するには、「全ての行動」を選択してください。");
            }

            using var updater = HappySet.Create(DbRepositories.CalendarRoutineWithTransaction);

            // Every variant writes through this updater, and CompleteIfNeeded plus the commit
            // follow whichever variant ran.
            var result = scope switch
            {
                RoutineApplicableScope.All => UpdateAll(userId, edited, updater),
                RoutineApplicableScope.Only => UpdateOnly(userId, edited, updater),
                RoutineApplicableScope.After => UpdateAfter(userId, edited, updater),
                _ =>
                    throw new ArgumentOutOfRangeException(nameof(scope), scope, null)
            };

            RoutineTask.CompleteIfNeeded(RoutineId, updater);

            updater.Repository.CompleteTransaction();

            return result;
        }

        /// <summary>
        /// Applies the edit from applyDate onward. When the schedule itself changes (date, all-day,
        /// times or repeat parameters), the routine is terminated at applyDate and a new routine
        /// starts there. Otherwise changed fields are sent to occurrences from applyDate on,
        /// earlier ones are frozen, and the routine is updated in place.
        /// </summary>
        private LogicResult<ClientRoutineId?> UpdateAfter(
            UserId userId, EditedTask edited, IHappySet<ICalendarRoutineRepository> updater)
        {
            if (RoutineTask == null)
                return LogicResult.Failure<ClientRoutineId?>();

            var routineTask = RoutineTask;
            updater.CalendarUpdater.MarkAsAffected(RoutineId);

            var routineId = RoutineId;
            var attachmentFileEdit = AttachmentFileEdit.CreateInstance();

            // The cut-off is the edited start date. Update already ensured StartsAt is not null.
            var applyDate = edited.StartsAt.Value.Date;

            // Change flags are computed from this object's effective values before any writes.
            // Later steps use them to decide which fields to send on.
            var labelIds = GetLabels().Select(x => x.Id).ToHashSet();

            var isFinishedChanged = HasFinished != edited.HasFinished;
            var isImageChanged = attachmentFileEdit.IsDirty(Images, edited.AttachmentFiles);
            var isLabelChanged = !labelIds.IsSameSet(edited.LabelIds);
            var isReminderChanged = !StartReminders.IsSameSet(edited.StartReminders) ||
                                    !EndReminders.IsSameSet(edited.EndReminders);

            // Both times are null for an all-day edit. The comparisons below then treat times as
            // changed only when the edit is not all-day.
            var startTimeTimeOfDay = !edited.IsAllday ? NullableEx.Cast<UserTime>(edited.StartsAt.Value.TimeOfDay) : null;
            var endTimeTimeOfDay = !edited.IsAllday ? NullableEx.Cast<UserTime>(edited.EndsAt.Value.TimeOfDay) : null;

            // Loads every occurrence row of the routine, each with its schedule and task rows,
            // once up front, so the later checks all see the state from before any writes.
            var anomalies = updater.Repository.GetAnomalyRoutines(routineId)
                                   .Select(
                                        x => (AnomalyRoutineData: x,
                                              AnomalyScheduleData: updater.Repository.GetAnomalyScheduleOrNull(x.AnomalyRoutineId),
                                              AnomalyTaskData: updater.Repository.GetAnomalyTaskOrNull(x.AnomalyRoutineId)))
                                   .ToArray();

            // Despite its name, this holds every occurrence row except this one, whatever its
            // Independent flag. The Independent check is made inside the loop below.
            var independentAnomalies = anomalies.Where(x => x.AnomalyRoutineData.AnomalyRoutineId != AnomalyRoutineId)
                                                .ToArray();

            var oldRoutineParameters = GetRoutineParameters();

            // These fields change the schedule, so any difference in them takes the
            // terminate-and-recreate path. All other fields can be applied in place.
            var requiresRecreation = Term.StartsAt.Date != edited.StartsAt.Value.Date ||
                                     IsAllday != edited.IsAllday ||
                                     (!edited.IsAllday && StartTime != startTimeTimeOfDay) ||
                                     (!edited.IsAllday && EndTime != endTimeTimeOfDay) ||
                                     !oldRoutineParameters.IsSameParameters(edited.Routine);

            if (requiresRecreation)
            {
                // True when this occurrence alone points at its own set. That set can then move
                // over to the new routine instead of being copied.
                var isUnshared = _anomalyTaskData.AttachmentFileSetId != null &&
                                 _anomalyTaskData.Attributes.HasFlag(AnomalyTaskAttributes.OverrideAttachmentFile) &&
                                 independentAnomalies.All(x => x.AnomalyTaskData?.AttachmentFileSetId !=
                                                               _anomalyTaskData.AttachmentFileSetId);

                var attachmentFileSetId = (ClientAttachmentFileSetId?)null;

                // The set is taken off the occurrence row, updated to the edited files, and its id
                // reused for the new routine. No copy is made.
                if (isUnshared)
                {
                    var anomalyTaskData = _anomalyTaskData.ShallowClone();
                    anomalyTaskData.Attributes &= ~AnomalyTaskAttributes.OverrideAttachmentFile;
                    anomalyTaskData.AttachmentFileSetId = null;
                    anomalyTaskData.ClientUpdatedAt = updater.Now;

                    updater.Repository.Update(anomalyTaskData);

                    attachmentFileSetId = attachmentFileEdit.CreateOrUpdateOrDelete(
                        _anomalyTaskData.AttachmentFileSetId,
                        AttachmentTargetType.Task,
                        edited.AttachmentFiles,
                        updater.Now,
                        updater.Repository).ResultId;
                }
                else if (edited.AttachmentFiles.Any())
                {
                    // A shared or inherited set is copied with the edits applied. With no edited
                    // files and no private set, the new routine gets no attachment set.
                    attachmentFileSetId = attachmentFileEdit.CloneAndUpdate(AttachmentFileSetId, AttachmentTargetType.Task, edited.AttachmentFiles, updater.Now, updater.Repository);
                }

                // The old routine ends at applyDate before the new one is created from that date
                // with the edited settings.
                routineTask.Terminate(applyDate, RepeatOrder, updater);

                // The new routine is placed after the last task in the target project, whether or
                // not the project changed.
                var collateralId = updater.Repository.GetLastTaskPosition(edited.ProjectId) + 1;
                var taskId = RoutineTask.Create(userId, collateralId, attachmentFileSetId, edited, applyDate, updater);

                // Marks the new routine's occurrences finished from applyDate up to the later of
                // today and applyDate, keeping those on or before today plus applyDate itself.
                // Example, daily: applyDate three days ahead gives only applyDate. applyDate two
                // days back gives three dates, that day through today.
                if (edited.HasFinished)
                {
                    foreach (var repeatOrder in edited.Routine
                                                      .GetRepeatSettings().ToDateProvider(applyDate, RoutineFinishSettings.None).EnumerateDates()
                                                      .TakeWhile(x => x.Item1 <= DateTimeUtil.Later(updater.Today, applyDate))
                                                      .Where(x => x.Item1 <= updater.Today || x.Item1 == applyDate)
                                                      .Select(x => x.Item2.ToRepeatOrder()))
                    {
                        var routineTaskStatusData = updater.Repository.GetRoutineTaskStatusOrNull(taskId, repeatOrder);

                        if (routineTaskStatusData == null)
                        {
                            routineTaskStatusData = new RoutineTaskStatusData
                                                    {
                                                        RoutineId = taskId,
                                                        RepeatOrder = repeatOrder,
                                                        IsActive = true,
                                                        Status = TaskStatus.Finished,
                                                        StatusChangedAt = updater.Now,
                                                        ClientCreatedAt = updater.Now,
                                                        ClientUpdatedAt = updater.Now,
                                                        ClientDeletedAt = null
                                                    };

                            updater.Repository.Insert(routineTaskStatusData);
                        }
                        else if (!routineTaskStatusData.IsActive ||
                                 routineTaskStatusData.Status != TaskStatus.Finished)
                        {
                            routineTaskStatusData.IsActive = true;
                            routineTaskStatusData.Status = TaskStatus.Finished;
                            routineTaskStatusData.StatusChangedAt = updater.Now;
                            routineTaskStatusData.ClientUpdatedAt = updater.Now;

                            updater.Repository.Update(routineTaskStatusData);
                        }
                    }
                }

                var result = LogicResult.Success<ClientRoutineId?>(taskId);

                // Only unfinishing adds a message, the one kept in RoutineTask.Messages under
                // UnfinishCurrentTaskOnlyMessage. Finishing returns the plain success carrying the
                // new routine id.
                if (isFinishedChanged && !edited.HasFinished)
                    return result.WithMessage(RoutineTask.Messages.UnfinishCurrentTaskOnlyMessage);

                return result;
            }
            else
            {
                // Maps each attachment set id to the occurrences, this one included, whose task
                // rows point at it. Entries are removed as occurrences let go of a set, so this
                // occurrence's set is released below only when no holder is left.
                var attachmentReferences = anomalies
                                           .Where(x => x.AnomalyTaskData?.AttachmentFileSetId != null)
                                           .GroupBy(x => x.AnomalyTaskData.AttachmentFileSetId.Value)
                                           .ToDictionary(
                                                g => g.Key,
                                                g => g.Select(x => x.AnomalyRoutineData.AnomalyRoutineId).ToHashSet());

                // Starts from the parent's set. It is replaced by an edited copy of the effective
                // set only when the images changed, and the update parameters apply it only then.
                var attachmentFileSetId = routineTask.AttachmentFileSetId;

                if (isImageChanged)
                {
                    attachmentFileSetId = attachmentFileEdit.CloneAndUpdate(AttachmentFileSetId, AttachmentTargetType.Task, edited.AttachmentFiles, updater.Now, updater.Repository);
                }

                // Each SelectiveUpdateValue pairs an edited value with whether it differs from the
                // current effective value. Start and end reminders share isReminderChanged, so
                // they are sent on together.
                var routineTaskUpdateParameters =
                    new RoutineTaskUpdateParameters(
                        new SelectiveUpdateValue<string>(edited.Title, edited.Title != Title),
                        new SelectiveUpdateValue<bool>(edited.IsStarred, edited.IsStarred != IsStarred),
                        new SelectiveUpdateValue<ClientProjectId>(
                            edited.ProjectId, edited.ProjectId != Project.Id),
                        new SelectiveUpdateValue<IReadOnlyCollection<ClientProjectGlobalLabelDefinitionId>>(
                            edited.LabelIds, isLabelChanged),
                        new SelectiveUpdateValue<string>(edited.Location, edited.Location != Location),
                        new SelectiveUpdateValue<string>(edited.Comment, edited.Comment != Comment),
                        new SelectiveUpdateValue<IReadOnlyCollection<MarginMinutes>>(
                            edited.StartReminders, isReminderChanged),
                        new SelectiveUpdateValue<IReadOnlyCollection<MarginMinutes>>(
                            edited.EndReminders, isReminderChanged),
                        new SelectiveUpdateValue<ClientAttachmentFileSetId?>(
                            attachmentFileSetId, isImageChanged));

                // Updates the other occurrences. Those on or after applyDate follow the new
                // values; earlier ones are frozen with their current values. Independent occurrences are
                // skipped entirely.
                foreach (var (anomalyRoutineData, _, anomalyTaskData) in independentAnomalies)
                {
                    var siblingAnomalyRoutineId = anomalyRoutineData.AnomalyRoutineId;

                    // Independent siblings keep their values and are neither sent the new values
                    // nor frozen.
                    if (anomalyRoutineData.Attributes.HasFlag(AnomalyRoutineAttributes.Independent)) continue;

                    if (anomalyRoutineData.StartDate >= applyDate)
                    {
                        var cascadeAnomaly = RoutineTask.CascadeAnomaly(anomalyRoutineData, anomalyTaskData, routineTaskUpdateParameters, updater);

                        // When the images change, a Task sibling from applyDate on that overrides
                        // its attachments drops its own set and follows the routine's new one. It
                        // is also taken out of the set's reference list.
                        if (anomalyRoutineData.AnomalyRoutineType == AnomalyRoutineType.Task && cascadeAnomaly != null)
                        {
                            if (isImageChanged && cascadeAnomaly.Attributes.HasFlag(AnomalyTaskAttributes.OverrideAttachmentFile))
                            {
                                if (cascadeAnomaly.AttachmentFileSetId != null)
                                {
                                    // Only the reference entry is removed here. Sibling sets are
                                    // not released in this loop, and earlier frozen siblings
                                    // remain in the lists.
                                    attachmentReferences[cascadeAnomaly.AttachmentFileSetId.Value]
                                        .Remove(siblingAnomalyRoutineId);
                                }

                                cascadeAnomaly.AttachmentFileSetId = null;
                                cascadeAnomaly.Attributes &= ~AnomalyTaskAttributes.OverrideAttachmentFile;
                                cascadeAnomaly.ClientUpdatedAt = updater.Now;

                                updater.Repository.Update(cascadeAnomaly);
                            }
                        }
                    }
                    else
                    {
                        RoutineTask.FreezeAnomaly(userId, anomalyRoutineData, anomalyTaskData, routineTaskUpdateParameters, updater);
                    }
                }

                // Repeat orders that already have an occurrence row. HashSet.Add returns false for
                // these below, so no duplicate rows are created for them.
                var siblings = independentAnomalies
                               .Select(x => x.AnomalyRoutineData.RepeatOrder)
                               .ToHashSet();

                {
                    // This occurrence is handled after all siblings, so its set's reference list
                    // has lost every cascaded sibling before the empty check.
                    var anomalyRoutineId = AnomalyRoutineId;

                    var cascadeAnomaly =
                        RoutineTask.CascadeAnomaly(AnomalyRoutineData, _anomalyTaskData, routineTaskUpdateParameters, updater);

                    if (isImageChanged && cascadeAnomaly != null &&
                        cascadeAnomaly.Attributes.HasFlag(AnomalyTaskAttributes.OverrideAttachmentFile))
                    {
                        if (cascadeAnomaly.AttachmentFileSetId != null)
                        {
                            var references = attachmentReferences[cascadeAnomaly.AttachmentFileSetId.Value];
                            references.Remove(anomalyRoutineId);

                            // The set is released only after this occurrence's entry is removed
                            // and no entry remains. A set that a frozen earlier sibling still
                            // holds stays in place.
                            if (references.IsEmpty())
                            {
                                attachmentFileEdit.CreateOrUpdateOrDelete(
                                    cascadeAnomaly.AttachmentFileSetId,
                                    AttachmentTargetType.Task,
                                    Array.Empty<IAttachmentFile>(),
                                    updater.Now,
                                    updater.Repository);
                            }
                        }

                        cascadeAnomaly.AttachmentFileSetId = null;
                        cascadeAnomaly.Attributes &= ~AnomalyTaskAttributes.OverrideAttachmentFile;
                        cascadeAnomaly.ClientUpdatedAt = updater.Now;

                        updater.Repository.Update(cascadeAnomaly);
                    }

                    // Added so the gap-filling loop below skips this occurrence's own repeat
                    // order.
                    siblings.Add(AnomalyRoutineData.RepeatOrder);

                    var repeatSettings = oldRoutineParameters.GetRepeatSettings();

                    // Walks the old schedule from the routine start up to, but not including,
                    // applyDate. Each date without an occurrence row gets one and is then frozen
                    // like the existing earlier rows. Example: daily from day 1 with applyDate on
                    // day 4 and a row already on day 2 creates rows for days 1 and 3.
                    foreach (var (date, repeatCount) in repeatSettings.ToDateProvider(Routine.RepeatStartsOn, RoutineFinishSettings.None)
                                                                      .EnumerateDates()
                                                                      .TakeWhile(x => x.Item1 < applyDate))
                    {
                        var repeatOrder = repeatCount.ToRepeatOrder();

                        if (!siblings.Add(repeatOrder)) continue;

                        var anomalyRoutine = RoutineTask.CreateAnomaly(repeatOrder, updater);

                        var tempAnomalyRoutineData = updater.Repository.GetAnomalyRoutine(anomalyRoutine);
                        tempAnomalyRoutineData.StartDate = date;
                        // An override is stored only where the old routine differs from the edit.
                        // Example: the routine starts at 09:00 and the edit says 10:00, so the new
                        // row keeps 09:00. With equal times it stores null and follows the
                        // routine.
                        tempAnomalyRoutineData.IsAllDay = IsAllday != edited.IsAllday ? (bool?)routineTask.IsAllday : null;
                        tempAnomalyRoutineData.StartTime = routineTask.StartTime != startTimeTimeOfDay
                            ? routineTask.StartTime
                            : null;
                        tempAnomalyRoutineData.EndTime = routineTask.EndTime != endTimeTimeOfDay
                            ? routineTask.EndTime
                            : null;
                        tempAnomalyRoutineData.ClientUpdatedAt = updater.Now;

                        updater.Repository.Update(tempAnomalyRoutineData);

                        var tempAnomalyTaskData = updater.Repository.GetAnomalyTaskOrNull(tempAnomalyRoutineData.AnomalyRoutineId);

                        RoutineTask.FreezeAnomaly(userId, tempAnomalyRoutineData, tempAnomalyTaskData, routineTaskUpdateParameters, updater);
                    }

                    // Finishing marks this occurrence and every regular old-schedule date from
                    // applyDate through today. Unfinishing changes only this occurrence's status
                    // row, inserting an Incompleted row when none exists.
                    if (isFinishedChanged)
                    {
                        if (edited.HasFinished)
                        {
                            // StartWith adds this occurrence's repeat order even when its date is
                            // outside the window. Distinct drops it if the dates already include
                            // it.
                            foreach (var repeatOrder in
                                repeatSettings.ToDateProvider(Routine.RepeatStartsOn, RoutineFinishSettings.None).EnumerateDates()
                                              .TakeWhile(x => x.Item1 <= updater.Today)
                                              .Where(x => x.Item1 >= applyDate)
                                              .Select(x => x.Item2.ToRepeatOrder())
                                              .StartWith(AnomalyRoutineData.RepeatOrder).Distinct())
                            {
                                var routineTaskStatusData = updater.Repository.GetRoutineTaskStatusOrNull(
                                    RoutineId,
                                    repeatOrder);

                                if (routineTaskStatusData == null)
                                {
                                    routineTaskStatusData = new RoutineTaskStatusData
                                                            {
                                                                RoutineId = RoutineId,
                                                                RepeatOrder = repeatOrder,
                                                                IsActive = true,
                                                                Status = TaskStatus.Finished,
                                                                StatusChangedAt = updater.Now,
                                                                ClientCreatedAt = updater.Now,
                                                                ClientUpdatedAt = updater.Now,
                                                                ClientDeletedAt = null
                                                            };

                                    updater.Repository.Insert(routineTaskStatusData);
                                }
                                else if (!routineTaskStatusData.IsActive ||
                                         routineTaskStatusData.Status != TaskStatus.Finished)
                                {
                                    routineTaskStatusData.IsActive = true;
                                    routineTaskStatusData.Status = TaskStatus.Finished;
                                    routineTaskStatusData.StatusChangedAt = updater.Now;
                                    routineTaskStatusData.ClientUpdatedAt = updater.Now;

                                    updater.Repository.Update(routineTaskStatusData);
                                }
                            }
                        }
                        else
                        {
                            var routineTaskStatusData = updater.Repository.GetRoutineTaskStatusOrNull(RoutineId,
                                AnomalyRoutineData.RepeatOrder);

                            if (routineTaskStatusData == null)
                            {
                                routineTaskStatusData = new RoutineTaskStatusData
                                                        {
                                                            RoutineId = RoutineId,
                                                            RepeatOrder = AnomalyRoutineData.RepeatOrder,
                                                            IsActive = true,
                                                            Status = TaskStatus.Incompleted,
                                                            StatusChangedAt = updater.Now,
                                                            ClientCreatedAt = updater.Now,
                                                            ClientUpdatedAt = updater.Now,
                                                            ClientDeletedAt = null
                                                        };

                                updater.Repository.Insert(routineTaskStatusData);
                            }
                            else if (!routineTaskStatusData.IsActive ||
                                     routineTaskStatusData.Status != TaskStatus.Incompleted)
                            {
                                routineTaskStatusData.IsActive = true;
                                routineTaskStatusData.Status = TaskStatus.Incompleted;
                                routineTaskStatusData.StatusChangedAt = updater.Now;
                                routineTaskStatusData.ClientUpdatedAt = updater.Now;

                                updater.Repository.Update(routineTaskStatusData);
                            }
                        }
                    }

                    // The routine's own fields are updated last, after every occurrence has been
                    // sent the new values or frozen against the old ones.
                    RoutineTask.Update(userId, routineTaskUpdateParameters, updater);

                    // No new routine is created on this path, so the result carries a null id.
                    var result = LogicResult.Success<ClientRoutineId?>(null);

                    if (isFinishedChanged && !edited.HasFinished)
                        return result.WithMessage(RoutineTask.Messages.UnfinishCurrentTaskOnlyMessage);

                    return result;
                }
            }
        }

        /// <summary>
        /// Applies the edit to the whole series. A schedule change deletes the routine and
        /// recreates it from its original start date. Otherwise the changed fields are sent to
        /// every non-Independent occurrence and the routine is updated in place. The result message
        /// reports finishing or unfinishing.
        /// </summary>
        private LogicResult<ClientRoutineId?> UpdateAll(
            UserId userId, EditedTask edited, IHappySet<ICalendarRoutineRepository> updater)
        {
            if (RoutineTask == null)
                return LogicResult.Failure<ClientRoutineId?>();

            var routineTask = RoutineTask;
            updater.CalendarUpdater.MarkAsAffected(RoutineId);

            var attachmentFileEdit = AttachmentFileEdit.CreateInstance();

            // Name kept as declared. It becomes true whenever past occurrences are marked
            // finished, and then selects FinishPastTasksMessage.
            var unfinishCurrentTaskCanged = false;

            var startsAt = edited.StartsAt.Value;
            var startTimeTimeOfDay = !edited.IsAllday ? NullableEx.Cast<UserTime>(edited.StartsAt.Value.TimeOfDay) : null;
            var endTimeTimeOfDay = !edited.IsAllday ? NullableEx.Cast<UserTime>(edited.EndsAt.Value.TimeOfDay) : null;
            var isImageChanged = attachmentFileEdit.IsDirty(Images, edited.AttachmentFiles);
            var isLabelChanged = !GetLabels().Select(x => x.Id).IsSameSet(edited.LabelIds);
            var isReminderChanged = !StartReminders.IsSameSet(edited.StartReminders) ||
                                    !EndReminders.IsSameSet(edited.EndReminders);

            // Set ids already written during this call. Later steps skip them, so no set is
            // processed twice, and routineTask.Delete receives them. It may contain null.
            var locallyUpdatedAttachmentFileSetIds = new HashSet<ClientAttachmentFileSetId?>();

            var attachmentFileSetId = AttachmentFileSetId;

            // Runs before the schedule check, whether or not the images changed, so both branches
            // below can use its ResultId as the routine's set.
            var attachmentFileSetIdOfRoutine =
                attachmentFileEdit.CreateOrUpdateOrDelete(attachmentFileSetId, AttachmentTargetType.Task, edited.AttachmentFiles, updater.Now, updater.Repository);

            locallyUpdatedAttachmentFileSetIds.Add(attachmentFileSetId);
            locallyUpdatedAttachmentFileSetIds.Add(attachmentFileSetIdOfRoutine.ResultId);

            var oldRoutineParameters = GetRoutineParameters();

            if (Term.StartsAt.Date != startsAt.Date ||
                IsAllday != edited.IsAllday ||
                (!edited.IsAllday && StartTime != startTimeTimeOfDay) ||
                (!edited.IsAllday && EndTime != endTimeTimeOfDay) ||
                !oldRoutineParameters.IsSameParameters(edited.Routine))
            {
                // Deletes the old routine, passing the already handled set ids so the set the new
                // routine will use is among them.
                routineTask.Delete(locallyUpdatedAttachmentFileSetIds, updater, true);
                
                UserTaskFamilyPositionData position = null;

                if (Project.Id == edited.ProjectId)
                    position = updater.Repository.GetTaskFamilyPositionOrNull(TaskFamilyType.Routine, new AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId>(RoutineId));

                // The new routine keeps the old position when the project is unchanged, and its
                // repeats start on the original RepeatStartsOn, not on the edited date.
                var taskId = RoutineTask.Create(userId, position?.Position ??
                                                        updater.Repository.GetLastTaskPosition(edited.ProjectId) + 1,
                                                attachmentFileSetIdOfRoutine.ResultId,
                                                edited,
                                                Routine.RepeatStartsOn,
                                                updater);

                if (edited.HasFinished)
                {
                    var routineData = updater.Repository.GetRoutine(taskId);
                    var today = updater.Today;

                    // Builds the repeat settings from the stored row of the new routine. It marks
                    // finished every date up to the later of today and the edited start date,
                    // keeping those on or before today plus the edited start itself.
                    foreach (var repeatOrder in RepeatSettingsBase.FromRepeatSettings(routineData.Interval, routineData.RepeatType, routineData.RepeatParameter1, routineData.RepeatParameter2)
                                                                  .ToDateProvider(Routine.RepeatStartsOn, RoutineFinishSettings.None).EnumerateDates()
                                                                  .TakeWhile(x => x.Item1 <= DateTimeUtil.Later(today, edited.StartsAt.Value.Date))
                                                                  .Where(x => x.Item1 <= today || x.Item1 == edited.StartsAt.Value.Date)
                                                                  .Select(x => x.Item2.ToRepeatOrder()))
                    {
                        var routineTaskStatusData =
                            updater.Repository.GetRoutineTaskStatusOrNull(taskId, repeatOrder);

                        if (routineTaskStatusData == null)
                        {
                            routineTaskStatusData =
                                new RoutineTaskStatusData
                                {
                                    RoutineId = taskId,
                                    RepeatOrder = repeatOrder,
                                    IsActive = true,
                                    Status = TaskStatus.Finished,
                                    StatusChangedAt = updater.Now,
                                    ClientCreatedAt = updater.Now,
                                    ClientUpdatedAt = updater.Now,
                                    ClientDeletedAt = null
                                };

                            updater.Repository.Insert(routineTaskStatusData);
                        }
                        else if (!routineTaskStatusData.IsActive ||
                                 routineTaskStatusData.Status != TaskStatus.Finished)
                        {
                            routineTaskStatusData.IsActive = true;
                            routineTaskStatusData.Status = TaskStatus.Finished;
                            routineTaskStatusData.StatusChangedAt = updater.Now;
                            routineTaskStatusData.ClientUpdatedAt = updater.Now;

                            updater.Repository.Update(routineTaskStatusData);
                        }
                    }

                    unfinishCurrentTaskCanged = true;
                }

                return LogicResult.Success<ClientRoutineId?>(taskId)
                                  .WithMessage(unfinishCurrentTaskCanged
                                                   ? RoutineTask.Messages.FinishPastTasksMessage
                                                   : null);
            }
            else
            {
                var routineTaskUpdateParameters =
                    new RoutineTaskUpdateParameters(
                        new SelectiveUpdateValue<string>(edited.Title, edited.Title != Title),
                        new SelectiveUpdateValue<bool>(edited.IsStarred, edited.IsStarred != IsStarred),
                        new SelectiveUpdateValue<ClientProjectId>(
                            edited.ProjectId, edited.ProjectId != Project.Id),
                        new SelectiveUpdateValue<IReadOnlyCollection<ClientProjectGlobalLabelDefinitionId>>(
                            edited.LabelIds, isLabelChanged),
                        new SelectiveUpdateValue<string>(edited.Location, edited.Location != Location),
                        new SelectiveUpdateValue<string>(edited.Comment, edited.Comment != Comment),
                        new SelectiveUpdateValue<IReadOnlyCollection<MarginMinutes>>(
                            edited.StartReminders, isReminderChanged),
                        new SelectiveUpdateValue<IReadOnlyCollection<MarginMinutes>>(
                            edited.EndReminders, isReminderChanged),
                        new SelectiveUpdateValue<ClientAttachmentFileSetId?>(
                            attachmentFileSetIdOfRoutine.ResultId, isImageChanged));

                var anomalyRoutines = updater.Repository.GetAnomalyRoutines(RoutineId);

                foreach (var anomalyRoutineData in anomalyRoutines)
                {
                    // Independent occurrences keep their own values through a series-wide edit.
                    if (anomalyRoutineData.Attributes.HasFlag(AnomalyRoutineAttributes.Independent)) continue;

                    // Called for every non-Independent occurrence with its current task row, which
                    // may be null.
                    var cascadeAnomaly = RoutineTask.CascadeAnomaly(
                        anomalyRoutineData,
                        updater.Repository.GetAnomalyTaskOrNull(anomalyRoutineData.AnomalyRoutineId),
                        routineTaskUpdateParameters,
                        updater);

                    if (anomalyRoutineData.AnomalyRoutineType == AnomalyRoutineType.Task && cascadeAnomaly != null)
                    {
                        if (isImageChanged && cascadeAnomaly.Attributes.HasFlag(AnomalyTaskAttributes.OverrideAttachmentFile))
                        {
                            if (cascadeAnomaly.AttachmentFileSetId != null)
                            {
                                // The set is released only once, even when several occurrences
                                // share it. Sets already handled at the start of this method are
                                // skipped.
                                if (!locallyUpdatedAttachmentFileSetIds.Contains(cascadeAnomaly.AttachmentFileSetId.Value))
                                {
                                    attachmentFileEdit.CreateOrUpdateOrDelete(
                                        cascadeAnomaly.AttachmentFileSetId,
                                        AttachmentTargetType.Task,
                                        Array.Empty<IAttachmentFile>(),
                                        updater.Now,
                                        updater.Repository);

                                    locallyUpdatedAttachmentFileSetIds.Add(cascadeAnomaly.AttachmentFileSetId);
                                }

                                cascadeAnomaly.AttachmentFileSetId = null;
                                cascadeAnomaly.Attributes &= ~AnomalyTaskAttributes.OverrideAttachmentFile;
                                cascadeAnomaly.ClientUpdatedAt = updater.Now;

                                updater.Repository.Update(cascadeAnomaly);
                            }
                        }
                    }
                }

                // Unfinishing resets only this occurrence's existing row. If no row exists nothing
                // is written, since a missing row already reads as not finished.
                if (HasFinished && !edited.HasFinished)
                {
                    var routineTaskStatusData = updater.Repository.GetRoutineTaskStatusOrNull(RoutineId, RepeatOrder);

                    if (routineTaskStatusData != null)
                    {
                        routineTaskStatusData.IsActive = true;
                        routineTaskStatusData.Status = TaskStatus.Incompleted;
                        routineTaskStatusData.StatusChangedAt = updater.Now;
                        routineTaskStatusData.ClientUpdatedAt = updater.Now;

                        updater.Repository.Update(routineTaskStatusData);
                    }
                }

                if (!HasFinished && edited.HasFinished)
                {
                    var today = updater.Today;

                    // Repeat orders from the edited schedule up to today, plus this occurrence's
                    // own, with duplicates removed.
                    var repeatOrders = edited.Routine.GetRepeatSettings()
                                             .ToDateProvider(Routine.RepeatStartsOn, RoutineFinishSettings.None).EnumerateDates()
                                             .TakeWhile(x => x.Item1 <= today)
                                             .Select(x => x.Item2.ToRepeatOrder())
                                             .StartWith(AnomalyRoutineData.RepeatOrder)
                                             .Distinct();

                    // Adds Task occurrences dated on or before today by their stored StartDate,
                    // which catches occurrences moved off the regular schedule. The concatenation
                    // below is made distinct again.
                    var customRepeatOrders = anomalyRoutines
                                             .Where(x => x.AnomalyRoutineType == AnomalyRoutineType.Task)
                                             .Where(x => x.StartDate <= today)
                                             .Select(x => x.RepeatOrder);

                    foreach (var repeatOrder in repeatOrders.Concat(customRepeatOrders).Distinct())
                    {
                        var routineTaskStatusData = updater.Repository.GetRoutineTaskStatusOrNull(
                            RoutineId,
                            repeatOrder);

                        if (routineTaskStatusData == null)
                        {
                            routineTaskStatusData = new RoutineTaskStatusData
                                                    {
                                                        RoutineId = RoutineId,
                                                        RepeatOrder = repeatOrder,
                                                        IsActive = true,
                                                        Status = TaskStatus.Finished,
                                                        StatusChangedAt = updater.Now,
                                                        ClientCreatedAt = updater.Now,
                                                        ClientUpdatedAt = updater.Now,
                                                        ClientDeletedAt = null
                                                    };

                            updater.Repository.Insert(routineTaskStatusData);
                        }
                        else if (!routineTaskStatusData.IsActive ||
                                 routineTaskStatusData.Status != TaskStatus.Finished)
                        {
                            routineTaskStatusData.IsActive = true;
                            routineTaskStatusData.Status = TaskStatus.Finished;
                            routineTaskStatusData.StatusChangedAt = updater.Now;
                            routineTaskStatusData.ClientUpdatedAt = updater.Now;

                            updater.Repository.Update(routineTaskStatusData);
                        }
                    }

                    unfinishCurrentTaskCanged = true;
                }

                // Example: an occurrence without an override edits the routine's set S directly at
                // the start, so S is skipped here. An occurrence with its own set O leaves S
                // untouched at the start, so S is released here.
                if (isImageChanged && !locallyUpdatedAttachmentFileSetIds.Contains(routineTask.AttachmentFileSetId))
                {
                    attachmentFileEdit.CreateOrUpdateOrDelete(
                        routineTask.AttachmentFileSetId,
                        AttachmentTargetType.Task,
                        Array.Empty<IAttachmentFile>(),
                        updater.Now,
                        updater.Repository);

                    locallyUpdatedAttachmentFileSetIds.Add(routineTask.AttachmentFileSetId);
                }

                // Runs after the occurrences have been sent the new values and the statuses
                // written, all within the caller's transaction.
                routineTask.Update(userId, routineTaskUpdateParameters, updater);

                // FinishPastTasksMessage takes priority. UnfinishCurrentTaskOnlyMessage is shown
                // only when unfinishing. An unchanged status gives no message.
                var message = unfinishCurrentTaskCanged
                    ? RoutineTask.Messages.FinishPastTasksMessage
                    : HasFinished && !edited.HasFinished
                        ? RoutineTask.Messages.UnfinishCurrentTaskOnlyMessage
                        : null;

                return LogicResult.Success<ClientRoutineId?>(null).WithMessage(message);
            }
        }

        /// <summary>
        /// Writes changes to this occurrence only, spread over its routine row, task row, status
        /// row, preference row, label rows and reminder rows. Each row is written only when one of
        /// its fields actually changed.
        /// </summary>
        private LogicResult<ClientRoutineId?> UpdateOnly(
            UserId userId, EditedTask edited, IHappySet<ICalendarRoutineRepository> updater)
        {
            updater.CalendarUpdater.MarkAsAffected(RoutineId);

            var routineId = RoutineId;

            var attachmentFileEdit = AttachmentFileEdit.CreateInstance();

            var startsAt = edited.StartsAt.Value;
            var startTimeTimeOfDay = !edited.IsAllday ? NullableEx.Cast<UserTime>(edited.StartsAt.Value.TimeOfDay) : null;
            var endTimeTimeOfDay = !edited.IsAllday ? NullableEx.Cast<UserTime>(edited.EndsAt.Value.TimeOfDay) : null;
            var isImageChanged = attachmentFileEdit.IsDirty(Images, edited.AttachmentFiles);
            var isLabelChanged = !GetLabels().Select(x => x.Id).IsSameSet(edited.LabelIds);
            var isReminderChanged = !StartReminders.IsSameSet(edited.StartReminders) ||
                                    !EndReminders.IsSameSet(edited.EndReminders);

            // Edits build up on a copy and are written once at the end, and only when some field
            // changed.
            var anomalyRoutineData = AnomalyRoutineData.ShallowClone();

            var isAnomalyRoutineDataChanged = false;

            if (!anomalyRoutineData.IsActive)
            {
                anomalyRoutineData.IsActive = true;
                isAnomalyRoutineDataChanged = true;
            }

            // Any edit that applies to this occurrence alone turns it into a Task occurrence.
            if (anomalyRoutineData.AnomalyRoutineType != AnomalyRoutineType.Task)
            {
                anomalyRoutineData.AnomalyRoutineType = AnomalyRoutineType.Task;
                isAnomalyRoutineDataChanged = true;
            }

            if (Title != edited.Title)
            {
                anomalyRoutineData.Title = edited.Title;
                isAnomalyRoutineDataChanged = true;
            }

            // Moving the date only moves this occurrence's stored StartDate. The routine's
            // schedule stays the same.
            if (anomalyRoutineData.StartDate != startsAt.Date)
            {
                anomalyRoutineData.StartDate = startsAt.Date;
                isAnomalyRoutineDataChanged = true;
            }

            if (IsAllday != edited.IsAllday)
            {
                anomalyRoutineData.IsAllDay = edited.IsAllday;
                isAnomalyRoutineDataChanged = true;
            }

            // For an all-day edit the edited time is null. A stored time therefore counts as
            // changed and is cleared. Example: 09:00 becomes all-day, so StartTime is set to null.
            if (StartTime != startTimeTimeOfDay)
            {
                anomalyRoutineData.StartTime = edited.IsAllday ? null : startTimeTimeOfDay;
                isAnomalyRoutineDataChanged = true;
            }

            if (EndTime != endTimeTimeOfDay)
            {
                anomalyRoutineData.EndTime = edited.IsAllday ? null : endTimeTimeOfDay;
                isAnomalyRoutineDataChanged = true;
            }

            // The Independent flag is only ever added here, never removed, so a once-independent
            // occurrence stays independent.
            if (edited.RequireIndependent && !anomalyRoutineData.Attributes.HasFlag(AnomalyRoutineAttributes.Independent))
            {
                anomalyRoutineData.Attributes |= AnomalyRoutineAttributes.Independent;
                isAnomalyRoutineDataChanged = true;
            }

            if (isAnomalyRoutineDataChanged)
            {
                anomalyRoutineData.ClientUpdatedAt = updater.Now;
                updater.Repository.Update(anomalyRoutineData);
            }

            var anomalyTaskData = _anomalyTaskData.ShallowClone();
            var isAnomalyTaskDataChanged = false;

            if (isImageChanged)
            {
                // The occurrence always ends up with OverrideAttachmentFile set, so after an image
                // edit it no longer shows the parent's files.
                var attachmentIndependent = anomalyTaskData.Attributes.HasFlag(AnomalyTaskAttributes.OverrideAttachmentFile);

                if (!attachmentIndependent)
                {
                    anomalyTaskData.Attributes |= AnomalyTaskAttributes.OverrideAttachmentFile;
                    isAnomalyTaskDataChanged = true;
                }

                var anomalyAttachmentFileSetId = _anomalyTaskData.AttachmentFileSetId;

                // True only when no sibling occurrence's task row points at the same set, as in
                // the sibling checks elsewhere in this class.
                var hasReference = attachmentIndependent && anomalyAttachmentFileSetId != null &&
                                   updater.Repository.GetAnomalyRoutines(routineId)
                                          .Where(x => x.AnomalyRoutineId != AnomalyRoutineId)
                                          .All(x => updater.Repository.GetAnomalyTaskOrNull(x.AnomalyRoutineId)
                                                           ?.AttachmentFileSetId !=
                                                    anomalyAttachmentFileSetId);

                var attachmentFileSetId = (ClientAttachmentFileSetId?)null;

                // A set only this occurrence holds is edited in place. With no edited files and no
                // such set, the id stays null and the occurrence shows no attachment set.
                if (hasReference)
                {
                    var result = attachmentFileEdit.CreateOrUpdateOrDelete(
                        anomalyAttachmentFileSetId,
                        AttachmentTargetType.Task,
                        edited.AttachmentFiles,
                        updater.Now,
                        updater.Repository);

                    attachmentFileSetId = result.ResultId;
                }
                else if (edited.AttachmentFiles.Any())
                {
                    attachmentFileSetId = attachmentFileEdit.CloneAndUpdate(
                        AttachmentFileSetId,
                        AttachmentTargetType.Task,
                        edited.AttachmentFiles,
                        updater.Now,
                        updater.Repository);
                }

                // Only a different id marks the row as changed. In-place edits keep the same id
                // and need no row write for it.
                if (anomalyTaskData.AttachmentFileSetId != attachmentFileSetId)
                {
                    anomalyTaskData.AttachmentFileSetId = attachmentFileSetId;
                    isAnomalyTaskDataChanged = true;
                }
            }

            // Works on a copy of the loaded status row. Finishing without a row inserts one, any
            // existing row is updated, and unfinishing without a row writes nothing.
            if (HasFinished != edited.HasFinished)
            {
                var routineTaskStatusData = _routineTaskStatusData?.ShallowClone();

                if (routineTaskStatusData == null && edited.HasFinished)
                {
                    routineTaskStatusData = new RoutineTaskStatusData
                                            {
                                                RoutineId = RoutineId,
                                                RepeatOrder = anomalyRoutineData.RepeatOrder,
                                                IsActive = true,
                                                Status = TaskStatus.Finished,
                                                StatusChangedAt = updater.Now,
                                                ClientCreatedAt = updater.Now,
                                                ClientUpdatedAt = updater.Now,
                                                ClientDeletedAt = null
                                            };

                    updater.Repository.Insert(routineTaskStatusData);
                }
                else if (routineTaskStatusData != null)
                {
                    routineTaskStatusData.IsActive = true;
                    routineTaskStatusData.Status = edited.HasFinished ? TaskStatus.Finished : TaskStatus.Incompleted;
                    routineTaskStatusData.StatusChangedAt = updater.Now;
                    routineTaskStatusData.ClientUpdatedAt = updater.Now;

                    updater.Repository.Update(routineTaskStatusData);
                }
            }

            // Unlike SetStar, this inserts a preference row even when unstarring, so an explicit
            // false then overrides a starred parent.
            if (IsStarred != edited.IsStarred)
            {
                var preferenceData = AnomalyPreferenceData?.ShallowClone();

                if (preferenceData == null)
                {
                    preferenceData = new UserRoutineFamilyPreferenceData
                                     {
                                         UserId = userId,
                                         RoutineFamilyType = RoutineFamilyType.Anomaly,
                                         RoutineFamilyId = new AnyOfObjectId<ClientRoutineId, ClientAnomalyRoutineId>(anomalyRoutineData.AnomalyRoutineId),
                                         Color = null,
                                         IsStarred = edited.IsStarred,
                                         ClientCreatedAt = updater.Now,
                                         ClientUpdatedAt = updater.Now,
                                         ClientDeletedAt = null
                                     };

                    updater.Repository.Insert(preferenceData);
                }
                else
                {
                    preferenceData.IsStarred = edited.IsStarred;
                    preferenceData.ClientUpdatedAt = updater.Now;

                    updater.Repository.Update(preferenceData);
                }
            }

            // Example: active labels {A, B}, edited {B, C}. A is deactivated, B is left as is, and
            // C is reactivated if an inactive row exists or inserted otherwise. The rows are
            // assumed to hold at most one entry per definition id, since ToDictionary throws on
            // duplicates.
            if (isLabelChanged)
            {
                if (!anomalyTaskData.Attributes.HasFlag(AnomalyTaskAttributes.OverrideLabel))
                {
                    anomalyTaskData.Attributes |= AnomalyTaskAttributes.OverrideLabel;
                    isAnomalyTaskDataChanged = true;
                }

                var labelDict = updater.Repository
                                       .GetLabels(TaskFamilyType.Anomaly, new AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId>(AnomalyRoutineId))
                                       .ToDictionary(x => x.ProjectLabelDefinitionId);

                foreach (var x in labelDict.Where(x => x.Value.IsActive)
                                           .Select(x => x.Key)
                                           .Except(edited.LabelIds))
                {
                    var labelData = labelDict[x];
                    labelData.IsActive = false;
                    labelData.ClientUpdatedAt = updater.Now;

                    updater.Repository.Update(labelData);
                }

                foreach (var x in edited.LabelIds)
                {
                    var labelData = updater.Repository.GetLabelOrNull(AnomalyRoutineId, x);

                    if (labelData != null)
                    {
                        if (!labelData.IsActive)
                        {
                            labelData.IsActive = true;
                            labelData.ClientUpdatedAt = updater.Now;
                            
                            updater.Repository.Update(labelData);
                        }
                    }
                    else
                    {
                        updater.Repository.Insert(new TaskFamilyLabelData
                                                  {
                                                      TaskFamilyType = TaskFamilyType.Anomaly,
                                                      TaskFamilyId = new AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId>(AnomalyRoutineId),
                                                      LabelType = ProjectLabelType.Global,
                                                      ProjectLabelDefinitionId = x,
                                                      IsActive = true,
                                                      ClientCreatedAt = updater.Now,
                                                      ClientUpdatedAt = updater.Now,
                                                      ClientDeletedAt = null
                                                  });
                    }
                }
            }

            if (isReminderChanged)
            {
                // Setting OverrideReminder makes both reminder lists the occurrence's own, since
                // StartReminders and EndReminders share this flag.
                if (!anomalyTaskData.Attributes.HasFlag(AnomalyTaskAttributes.OverrideReminder))
                {
                    anomalyTaskData.Attributes |= AnomalyTaskAttributes.OverrideReminder;
                    isAnomalyTaskDataChanged = true;
                }

                // The stored start rows, the edited margins, a margin key, a row factory and
                // insert and delete callbacks are handed to CalendarItem.UpdateReminders. Deleted
                // rows are removed through the repository with the current timestamp.
                CalendarItem.UpdateReminders(
                    updater.Repository.GetReminders(AnomalyRoutineId, AnomalyRoutineReminderType.Start),
                    edited.StartReminders,
                    x => x.MarginMinutes,
                    x => new AnomalyRoutineReminderData
                         {
                             UserId = userId,
                             AnomalyRoutineId = AnomalyRoutineId,
                             AnomalyRoutineReminderType = AnomalyRoutineReminderType.Start,
                             MarginMinutes = x,
                             ClientCreatedAt = updater.Now,
                             ClientUpdatedAt = updater.Now,
                             ClientDeletedAt = null
                         },
                    x => updater.Repository.Insert(x),
                    x => updater.Repository.Delete(x.AnomalyRoutineReminderId, updater.Now));

                // The same call for end reminders, on the End rows of this occurrence with the
                // edited end margins.
                CalendarItem.UpdateReminders(
                    updater.Repository.GetReminders(AnomalyRoutineId, AnomalyRoutineReminderType.End),
                    edited.EndReminders,
                    x => x.MarginMinutes,
                    x => new AnomalyRoutineReminderData
                         {
                             UserId = userId,
                             AnomalyRoutineId = AnomalyRoutineId,
                             AnomalyRoutineReminderType = AnomalyRoutineReminderType.End,
                             MarginMinutes = x,
                             ClientCreatedAt = updater.Now,
                             ClientUpdatedAt = updater.Now,
                             ClientDeletedAt = null
                         },
                    x => updater.Repository.Insert(x),
                    x => updater.Repository.Delete(x.AnomalyRoutineReminderId, updater.Now));
            }

            // An inactive task row is reactivated so the values written here take effect.
            if (!anomalyTaskData.IsActive)
            {
                anomalyTaskData.IsActive = true;
                isAnomalyTaskDataChanged = true;
            }

            if (Comment != edited.Comment)
            {
                anomalyTaskData.Comment = edited.Comment;
                isAnomalyTaskDataChanged = true;
            }

            if (Location != edited.Location)
            {
                anomalyTaskData.Location = edited.Location;
                isAnomalyTaskDataChanged = true;
            }

            // The task row is written once, after the attachment, label, reminder, comment and
            // location changes have all set their flags.
            if (isAnomalyTaskDataChanged)
            {
                anomalyTaskData.ClientUpdatedAt = updater.Now;
                updater.Repository.Update(anomalyTaskData);
            }

            // Only this occurrence changed and no routine was created, so the result carries a
            // null id.
            return LogicResult.Success<ClientRoutineId?>(null);
        }
    }
}
