/*
 * Represents one occurrence of a repeating task, identified by routine id and repeat order, and
 * applies edits to it in one of three scopes: this occurrence only, this and later occurrences, or
 * all of them. Read-only members mostly forward to the underlying RoutineTask, while the finished
 * flag comes from a per-occurrence status row. Each public mutating method opens a transactional
 * updater with HappySet.Create, marks the routine as affected on the calendar updater, and writes
 * through the repository. Most of them then call RoutineTask.CompleteIfNeeded and commit with
 * CompleteTransaction. Per-occurrence changes are stored as anomaly records from CreateAnomaly,
 * with fields set only where they differ from the routine. The After scope splits the routine at
 * an apply date.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using JetBrains.Annotations;
using Garvivik.Client.Logics.Domains.ToDo;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Logics;
using Garvivik.Shared.Media;
using Mio;
using Nito.AsyncEx;
using TaskStatus = Garvivik.Shared.TaskStatus;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    /// <inheritdoc cref="ITermedTask" />
    public class RoutineTaskItem : NormalRoutineItemBase, ITermedTask, IAttachmentEditable
    {
        /// <summary>
        /// Status row for this occurrence, passed in at construction and never reassigned. It may
        /// be null, meaning no status record exists, and HasFinished then reads as false.
        /// </summary>
        private readonly RoutineTaskStatusData _routineTaskStatusData;

        /// <summary>
        /// Set only at the end of SetStatus, after the transaction commits. HasFinished then shows
        /// the new value even though _routineTaskStatusData still holds the row loaded earlier.
        /// Null means no override, so the status row decides.
        /// </summary>
        private bool? _overriddenHasFinished;

        /// <summary>
        /// The routine this item is an occurrence of. Title-like data such as comment, location,
        /// reminders, labels, images, color and project are read from it rather than from any
        /// anomaly record.
        /// </summary>
        [NotNull]
        public RoutineTask RoutineTask { get; }

        public string Comment => RoutineTask.Comment;

        public string Location => RoutineTask.Location;

        public override RoutineItemType Type => RoutineItemType.NormalTask;

        /// <inheritdoc />
        TaskFamilyId ITask.Id => new TaskFamilyId(RoutineId, RepeatOrder);

        /// <inheritdoc />
        public bool HasFinished => _overriddenHasFinished ?? _routineTaskStatusData?.Status == TaskStatus.Finished;

        /// <inheritdoc />
        public bool HasProjectFinished => RoutineTask.Project.HasFinished;

        /// <inheritdoc />
        public bool IsStarred => RoutineTask.IsStarred;

        /// <inheritdoc />
        public ImmutableSortedSet<MarginMinutes> StartReminders => RoutineTask.StartReminders;

        /// <inheritdoc />
        public ImmutableSortedSet<MarginMinutes> EndReminders => RoutineTask.EndReminders;

        /// <inheritdoc />
        public bool HasReminder => StartReminders.Any() || EndReminders.Any();

        /// <inheritdoc />
        public IReadOnlyList<AttachmentFile> Images => RoutineTask.Images;

        /// <inheritdoc />
        public GarvivikProjectInfo Project => RoutineTask.Project;

        /// <inheritdoc />
        public Color Color => RoutineTask.Color;

        /// <inheritdoc />
        ClientAttachmentFileSetId? IAttachmentEditable.AttachmentFileSetId => RoutineTask.AttachmentFileSetId;

        /// <summary>
        /// Builds an occurrence from its routine and repeat order. routineTaskStatusData may be
        /// null when no status row exists for this repeat order.
        /// </summary>
        public RoutineTaskItem([NotNull] RoutineTask routineTask, RepeatOrder repeatOrder,
            RoutineTaskStatusData routineTaskStatusData) : base(routineTask, repeatOrder)
        {
            // The same instance is passed to the base constructor and kept here, so Routine
            // members in the base and RoutineTask refer to one object.
            RoutineTask = routineTask;
            _routineTaskStatusData = routineTaskStatusData;
        }

        /// <summary>
        /// Same as the other constructor, but it forwards an explicit startDate to the base
        /// constructor together with the routine and repeat order.
        /// </summary>
        public RoutineTaskItem([NotNull] RoutineTask routineTask, RepeatOrder repeatOrder,
            RoutineTaskStatusData routineTaskStatusData, UserDate startDate) : base(routineTask, repeatOrder, startDate)
        {
            RoutineTask = routineTask;
            _routineTaskStatusData = routineTaskStatusData;
        }

        /// <inheritdoc />
        public IReadOnlyList<ProjectLabel> GetLabels() => RoutineTask.GetLabels();

        /// <inheritdoc />
        public ITask GetParentTask() => null;

        /// <see cref="ITask.GetEarliestFinishedAtInAncestors" />
        public JstClientDateTime? GetEarliestFinishedAtInAncestors()
        {
            // An unfinished occurrence has no finish time. When HasFinished is true only because
            // of _overriddenHasFinished and no status row was passed in, the next line still
            // yields null.
            if (!HasFinished) return null;

            return _routineTaskStatusData?.StatusChangedAt;
        }

        public bool IsOwn(ClientAttachmentFileSetId id)
        {
            // Compares a nullable set id with a value using lifted equality. A routine without an
            // attachment set therefore never owns any id.
            return RoutineTask.AttachmentFileSetId == id;
        }

        /// <summary>
        /// Turns this occurrence, or the whole routine or its tail depending on scope, into an
        /// ordinary task built from edited. The project check runs before any transaction is
        /// opened, so a rejected request writes nothing. On success the result carries the id
        /// returned by TaskBase.Create.
        /// </summary>
        internal LogicResult<ClientTaskId?> ConvertToTask(RoutineApplicableScope scope, EditedTask edited)
        {
            // Read once and passed to the scope helper, which hands it to TaskBase.Create as the
            // owner of the new task.
            var userId = GarvivikApplication.Current.UserContext.UserId;

            // 全ての行動＆リストが変更されている、というのは許容しない
            if (Project.Id != edited.ProjectId && scope != RoutineApplicableScope.All)
                return LogicResult.Failure<ClientTaskId?>("リストを変更するには「全ての行動」を選択してください。");

            // Everything inside this using shares one updater. Its Repository, Now, Today and
            // CalendarUpdater give all writes in the call one transaction and one timestamp.
            using (var updater = HappySet.Create(() => DbRepositories.CalendarRoutineWithTransaction()))
            {
                ClientTaskId? createdId;
                // Each branch both removes or limits the routine and creates the task. An unknown
                // scope throws ArgumentOutOfRangeException before anything is committed.
                switch (scope)
                {
                    case RoutineApplicableScope.All:
                        createdId = ConvertToTaskAll(userId, edited, updater);
                        break;
                    case RoutineApplicableScope.Only:
                        createdId = ConvertToTaskOnly(userId, edited, updater);
                        break;
                    case RoutineApplicableScope.After:
                        createdId = ConvertToTaskAfter(userId, edited, updater);
                        break;
                    default: throw new ArgumentOutOfRangeException(nameof(scope), scope, null);
                }

                // 必要であれば完了処理を走らせる
                RoutineTask.CompleteIfNeeded(RoutineId, updater);

                // Committed after CompleteIfNeeded, so its writes are part of the same transaction
                // as the conversion.
                updater.Repository.CompleteTransaction();

                return LogicResult.Success<ClientTaskId?>(createdId);
            }
        }

        /// <summary>
        /// Replaces the whole routine with a single task. The attachment set is cloned before
        /// RoutineTask.Delete runs, while the routine still references it, and the delete is given
        /// an empty list of set ids to keep. When the project is unchanged, the task takes over the
        /// routine's list position; otherwise it goes after the project's last task.
        /// </summary>
        private ClientTaskId ConvertToTaskAll(UserId userId, EditedTask edited,
            IHappySet<ICalendarRoutineRepository> updater)
        {
            // Each scope helper marks the routine itself, in addition to the caller, so the helper
            // does not depend on who calls it.
            updater.CalendarUpdater.MarkAsAffected(RoutineId);

            // 添付ファイルのクローン作成なり修正なり
            var attachmentFileEdit = AttachmentFileEdit.CreateInstance();
            // CloneAndUpdate copies the routine's set and applies edited.AttachmentFiles to the
            // copy. The returned id becomes the new task's attachment set, independent of the
            // routine's set that is about to be deleted.
            var attachmentFileSetId =
                attachmentFileEdit.CloneAndUpdate(RoutineTask.AttachmentFileSetId, AttachmentTargetType.Task,
                    edited.AttachmentFiles, updater.Now, updater.Repository);

            // 既存の行動は削除
            RoutineTask.Delete(Array.Empty<ClientAttachmentFileSetId?>(), updater, false);

            // 該当行動がListタブに表示されるか否かでその後の処理が変わる
            UserTaskFamilyPositionData positionData = null;

            // リスト自体は変更されない場合、既存行動廃止後に同じポジションに新しい行動を設定したい
            if (Project.Id == edited.ProjectId)
                positionData = updater.Repository.GetTaskFamilyPositionOrNull(TaskFamilyType.Routine,
                    new AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId>(RoutineId));

            // ない場合は最後に設定する
            var position = positionData?.Position ?? updater.Repository.GetLastTaskPosition(edited.ProjectId) + 1;

            // 新規作成で登録する
            return TaskBase.Create(userId, position, attachmentFileSetId, edited, updater);
        }

        /// <summary>
        /// Cancels only this occurrence and creates a separate task for it; the rest of the routine
        /// keeps repeating. The cancellation goes through the internal Delete with scope Only,
        /// which leaves a Cancelled anomaly for this repeat order.
        /// </summary>
        private ClientTaskId ConvertToTaskOnly(UserId userId, EditedTask edited,
            IHappySet<ICalendarRoutineRepository> updater)
        {
            // The internal Delete below marks the same routine again; both happen inside the
            // caller's transaction.
            updater.CalendarUpdater.MarkAsAffected(RoutineId);

            // Created before the delete but used only after it. The clone is taken from
            // RoutineTask.AttachmentFileSetId, which the Only deletion does not touch.
            var attachmentFileEdit = AttachmentFileEdit.CreateInstance();

            // 対応アノマリを作り、無効化する
            Delete(RoutineApplicableScope.Only, updater);

            // リストは末尾に追加する
            var attachmentFileSetId =
                attachmentFileEdit.CloneAndUpdate(RoutineTask.AttachmentFileSetId, AttachmentTargetType.Task,
                    edited.AttachmentFiles, updater.Now, updater.Repository);
            // Uses the value from GetLastTaskPosition as is, whereas the All path and the After
            // path of UpdateAfter add one to it.
            var position = updater.Repository.GetLastTaskPosition(edited.ProjectId);

            // 新規作成で登録する
            return TaskBase.Create(userId, position, attachmentFileSetId, edited, updater);
        }

        /// <summary>
        /// Ends the routine at the edited start date and creates a task for this occurrence. If
        /// edited.StartsAt is null, CalendarTerm.Start is used as the cut-off date instead.
        /// </summary>
        private ClientTaskId ConvertToTaskAfter(UserId userId, EditedTask edited,
            IHappySet<ICalendarRoutineRepository> updater)
        {
            // Marks the routine before Terminate changes its range, within the caller's
            // transaction.
            updater.CalendarUpdater.MarkAsAffected(RoutineId);

            // The clone further down reads RoutineTask.AttachmentFileSetId after Terminate, so the
            // terminated routine keeps its own set.
            var attachmentFileEdit = AttachmentFileEdit.CreateInstance();

            // この日を起点にして終了する
            var date = edited.StartsAt?.Date ?? CalendarTerm.Start;
            // Terminate receives both the cut-off date and this occurrence's repeat order. The
            // earlier part of the routine stays as it was.
            RoutineTask.Terminate(date, RepeatOrder, updater);

            // リストは末尾に追加する
            var attachmentFileSetId =
                attachmentFileEdit.CloneAndUpdate(RoutineTask.AttachmentFileSetId, AttachmentTargetType.Task,
                    edited.AttachmentFiles, updater.Now, updater.Repository);
            // The converted task is placed using the last position of the edited project, as in
            // the Only path.
            var position = updater.Repository.GetLastTaskPosition(edited.ProjectId);

            // 新規作成で登録する
            return TaskBase.Create(userId, position, attachmentFileSetId, edited, updater);
        }

        /// <summary>
        /// Public entry for deletion. It wraps the internal overload in its own transaction and
        /// runs CompleteIfNeeded before committing, just as ConvertToTask and Update do.
        /// </summary>
        public void Delete(RoutineApplicableScope scope)
        {
            using (var updater = HappySet.Create(() => DbRepositories.CalendarRoutineWithTransaction()))
            {
                // The internal Delete marks the routine again; marking is done here as well so it
                // happens before any scope-specific work.
                updater.CalendarUpdater.MarkAsAffected(RoutineId);

                // Passes the same updater, so all scope-specific writes join this transaction.
                Delete(scope, updater);

                // 必要であれば完了処理を走らせる
                RoutineTask.CompleteIfNeeded(RoutineId, updater);

                // Nothing is persisted until this commit; an exception from an unknown scope
                // leaves it unreached.
                updater.Repository.CompleteTransaction();
            }
        }

        /// <inheritdoc />
        public void SetStatus(bool hasFinished)
        {
            // Sets the finished flag of this single occurrence. Only the status row for RoutineId
            // and RepeatOrder changes; the routine and other occurrences are not modified.
            using (var updater = HappySet.Create(() => DbRepositories.CalendarRoutineWithTransaction()))
            {
                // いますぐこの行動だけに影響しうる
                updater.CalendarUpdater.MarkAsUrgent();
                // MarkAsUrgent is paired here with MarkAsAffected. Other methods in this class
                // mark the routine as affected without marking it urgent.
                updater.CalendarUpdater.MarkAsAffected(RoutineId);

                // Three cases are possible. If a row exists, it is overwritten in either
                // direction. If no row exists and the task is being finished, one is inserted. If
                // no row exists and the task is being unfinished, nothing is written, because a
                // missing row already reads as unfinished.
                var statusData = updater.Repository.GetRoutineTaskStatusOrNull(RoutineId, RepeatOrder);
                if (statusData != null)
                {
                    // A row that was Finished can be turned back to Incompleted here, which is the
                    // only path in this method that writes an unfinished status.
                    statusData.Status = hasFinished ? TaskStatus.Finished : TaskStatus.Incompleted;
                    // Forcing IsActive to true revives a row that had been deactivated, so the new
                    // status takes effect.
                    statusData.IsActive = true;
                    statusData.StatusChangedAt = updater.Now;
                    statusData.ClientUpdatedAt = updater.Now;

                    updater.Repository.Update(statusData);
                }
                else if (hasFinished)
                {
                    // ClientDeletedAt is explicitly null and all timestamps share updater.Now,
                    // matching the status rows inserted elsewhere in this class.
                    statusData = new RoutineTaskStatusData
                    {
                        RoutineId = RoutineId,
                        RepeatOrder = RepeatOrder,
                        IsActive = true,
                        Status = TaskStatus.Finished,
                        StatusChangedAt = updater.Now,
                        ClientCreatedAt = updater.Now,
                        ClientUpdatedAt = updater.Now,
                        ClientDeletedAt = null,
                    };

                    // Insert runs only when hasFinished is true; unfinishing an occurrence that
                    // never had a row writes no record.
                    updater.Repository.Insert(statusData);
                }

                // 必要であれば完了処理を走らせる
                RoutineTask.CompleteIfNeeded(RoutineId, updater);

                // _overriddenHasFinished is assigned after this using block ends, so it is set
                // only when the transaction was committed without an exception.
                updater.Repository.CompleteTransaction();
            }

            // 表示を正しく上書きする
            _overriddenHasFinished = hasFinished;
        }

        /// <summary>
        /// Stars or unstars only this occurrence. An anomaly is created for RepeatOrder, and the
        /// star is stored in a preference row keyed by that anomaly id with
        /// RoutineFamilyType.Anomaly. The anomaly id is returned to the caller.
        /// </summary>
        public ClientAnomalyRoutineId SetStar(bool isStarred)
        {
            ClientAnomalyRoutineId anomalyRoutineId;
            // The anomaly and its preference row are written in one transaction. This method does
            // not call CompleteIfNeeded, unlike the status and update paths.
            using (var updater = HappySet.Create(() => DbRepositories.CalendarRoutineWithTransaction()))
            {
                updater.CalendarUpdater.MarkAsAffected(RoutineId);

                // アノマリを作成する
                anomalyRoutineId = RoutineTask.CreateAnomaly(RepeatOrder, updater);

                // Looks up a preference row for the anomaly id, so calling SetStar twice on the
                // same occurrence updates the row from the first call instead of inserting
                // another.
                var set = updater.Repository.GetPreferenceOrNull(RoutineFamilyType.Anomaly,
                    new AnyOfObjectId<ClientRoutineId, ClientAnomalyRoutineId>(anomalyRoutineId));
                // When no row exists, a new one is created for the current user with this anomaly
                // as its family id.
                if (set == null)
                {
                    // Color is left null, so only the star is set by this row.
                    set = new UserRoutineFamilyPreferenceData
                    {
                        UserId = GarvivikApplication.Current.UserContext.UserId,
                        RoutineFamilyType = RoutineFamilyType.Anomaly,
                        RoutineFamilyId = new AnyOfObjectId<ClientRoutineId, ClientAnomalyRoutineId>(anomalyRoutineId),
                        Color = null,
                        IsStarred = isStarred,
                        ClientCreatedAt = updater.Now,
                        ClientUpdatedAt = updater.Now,
                        ClientDeletedAt = null,
                    };

                    updater.Repository.Insert(set);
                }
                else
                {
                    // Only IsStarred and ClientUpdatedAt change, so any color already stored in
                    // the row is kept.
                    set.IsStarred = isStarred;
                    set.ClientUpdatedAt = updater.Now;

                    updater.Repository.Update(set);
                }

                updater.Repository.CompleteTransaction();
            }

            return anomalyRoutineId;
        }

        /// <summary>
        /// Adds files to this occurrence only. It clones the routine's attachment set, appends the
        /// files to the clone, and attaches the clone to this occurrence's anomaly task. The
        /// routine's own set and every other occurrence keep their files.
        /// </summary>
        public ClientAnomalyRoutineId AppendAttachmentFiles(
            [NotNull] IReadOnlyList<IAttachmentFile> attachmentFiles)
        {
            // Assigned inside the transaction and returned after it, so callers get the anomaly
            // that now owns the appended set.
            ClientAnomalyRoutineId anomalyRoutineId;

            // One AttachmentFileEdit instance serves both the Clone and the CreateOrAppend step.
            var attachmentFileEdit = AttachmentFileEdit.CreateInstance();

            // The clone, the append and the anomaly update commit together.
            using (var updater = HappySet.Create(() => DbRepositories.CalendarRoutineWithTransaction()))
            {
                // The occurrence's displayed attachments change, so the routine is marked even
                // though the routine record itself is not edited.
                updater.CalendarUpdater.MarkAsAffected(RoutineId);

                // 一度カレンダーアイテムから添付ファイルのセットの複製を作成する
                var clone = attachmentFileEdit.Clone(RoutineTask.AttachmentFileSetId, updater.Now, updater.Repository);

                // 得られた添付ファイルのセットに、指定されたファイルを追加する
                ClientAttachmentFileSetId? attachmentFileSetId = clone?.ResultId;
                // If the routine had no set, clone is null and attachmentFileSetId stays null.
                // CreateOrAppend is then called with a null id and its ResultId is used as the set
                // id.
                var appended =
                    attachmentFileEdit.CreateOrAppend(attachmentFileSetId, AttachmentTargetType.Task, attachmentFiles,
                        updater.Now, updater.Repository);
                // From here on the variable holds the set that the anomaly task will reference.
                attachmentFileSetId = appended.ResultId;

                // アノマリを作成する
                anomalyRoutineId = RoutineTask.CreateAnomaly(RepeatOrder, updater);

                // アノマリに新しい添付ファイルセットを紐づける
                var anomalyTaskData = updater.Repository.GetAnomalyTaskOrNull(anomalyRoutineId);
                // The anomaly task row returned by GetAnomalyTaskOrNull is used without a null
                // check, so the code requires that CreateAnomaly has produced one for this repeat
                // order.
                anomalyTaskData.AttachmentFileSetId = attachmentFileSetId;
                // Assigned rather than combined with other flags, so after this call the anomaly
                // task carries OverrideAttachmentFile as its only attribute.
                anomalyTaskData.Attributes = AnomalyTaskAttributes.OverrideAttachmentFile;

                // Updated and committed directly; CompleteIfNeeded is not run on this path.
                updater.Repository.Update(anomalyTaskData);
                updater.Repository.CompleteTransaction();
            }

            return anomalyRoutineId;
        }

        /// <summary>
        /// The interface version discards the anomaly id returned by the public overload.
        /// </summary>
        void IAttachmentEditable.DeleteAttachmentFile(ClientAttachmentFileId attachmentFileId)
        {
            DeleteAttachmentFile(attachmentFileId);
        }

        /// <summary>
        /// Removes one file from this occurrence only, through a cloned set linked to its anomaly
        /// task. It returns null without opening a transaction when the id is not among Images.
        /// </summary>
        public ClientAnomalyRoutineId? DeleteAttachmentFile(ClientAttachmentFileId attachmentFileId)
        {
            // Declared as a non-nullable id and converted to the nullable return type when
            // returned.
            ClientAnomalyRoutineId anomalyRoutineId;

            // The edit helper is created before the membership check below, so it is built even
            // when the method returns early.
            var attachmentFileEdit = AttachmentFileEdit.CreateInstance();

            // Images comes from the routine. A file id that is present only in an anomaly-specific
            // set therefore counts as not found here.
            if (Images.All(x => x.Id != attachmentFileId))
                return default;

            // The clone with the deletion and the anomaly update share one transaction.
            using (var updater = HappySet.Create(() => DbRepositories.CalendarRoutineWithTransaction()))
            {
                // Marked so the calendar reflects the changed attachment list for this occurrence.
                updater.CalendarUpdater.MarkAsAffected(RoutineId);

                // 添付ファイルのセットを編集する
                var attachmentFileSetId =
                    attachmentFileEdit.CloneAndDelete(RoutineTask.AttachmentFileSetId, attachmentFileId,
                        updater.Now, updater.Repository);

                // アノマリを作成する
                anomalyRoutineId = RoutineTask.CreateAnomaly(RepeatOrder, updater);

                // アノマリに紐づけられた添付ファイルセットを変更する
                var anomalyTaskData = updater.Repository.GetAnomalyTaskOrNull(anomalyRoutineId);
                // CloneAndDelete returns the set id itself, unlike Clone, whose result is read
                // through ResultId.
                anomalyTaskData.AttachmentFileSetId = attachmentFileSetId;
                // As in AppendAttachmentFiles, this replaces the anomaly task's attributes with
                // the single OverrideAttachmentFile flag.
                anomalyTaskData.Attributes = AnomalyTaskAttributes.OverrideAttachmentFile;

                // The routine's own set is left untouched, so other occurrences still show the
                // removed file.
                updater.Repository.Update(anomalyTaskData);
                // Commits without running CompleteIfNeeded.
                updater.Repository.CompleteTransaction();
            }

            return anomalyRoutineId;
        }

        /// <summary>
        /// Performs the scope-specific deletion within a caller's transaction and moves the
        /// calendar focus to a date tied to the deletion. All removes the routine. After ends the
        /// routine at CalendarTerm.Start for this repeat order. Only is described below.
        /// </summary>
        internal void Delete(RoutineApplicableScope scope, IHappySet<ICalendarRoutineRepository> updater)
        {
            // The id and repeat order are read once into locals and reused by every branch.
            var routineId = RoutineId;
            var repeatOrder = RepeatOrder;

            // Public Delete marks the routine as well; this call keeps the internal overload
            // correct when it is called directly, as ConvertToTaskOnly does.
            updater.CalendarUpdater.MarkAsAffected(routineId);

            // An unrecognized scope throws ArgumentOutOfRangeException before any write.
            switch (scope)
            {
                // The routine is deleted with an empty list of attachment set ids to keep, and
                // focus moves to the routine's first repeat date.
                case RoutineApplicableScope.All:
                    // The last argument is false here and in ConvertToTaskAll, but true in
                    // UpdateAll, where attachment sets are passed to be kept.
                    RoutineTask.Delete(Array.Empty<ClientAttachmentFileSetId?>(), updater, false);
                    // Focus uses RepeatStartsOn read from RoutineTask after the delete call.
                    GarvivikApplication.Current.CalendarItemFocus.FromTaskDeletion(RoutineTask.RepeatStartsOn);
                    break;
                case RoutineApplicableScope.Only:
                    {
                        // Scope Only keeps the occurrence as an anomaly flagged Cancelled instead of
                        // removing it, so the repeat still skips it. The update loops skip Cancelled
                        // anomalies.
                        var anomalyRoutineId = Routine.CreateAnomaly(repeatOrder, updater);
                        // GetAnomalyRoutine is used without a null check, so the anomaly created
                        // on the previous line is expected to be readable here.
                        var anomalyRoutineData = updater.Repository.GetAnomalyRoutine(anomalyRoutineId);
                        // Combining with |= keeps any flags the anomaly already had, such as
                        // Independent.
                        anomalyRoutineData.Attributes |= AnomalyRoutineAttributes.Cancelled;
                        updater.Repository.Update(anomalyRoutineData);
                        // Focus goes to the anomaly's own StartDate, which can differ from the
                        // routine's pattern if the occurrence had been moved earlier.
                        GarvivikApplication.Current.CalendarItemFocus.FromTaskDeletion(anomalyRoutineData.StartDate);
                        break;
                    }
                // The routine stops from CalendarTerm.Start onward for this repeat order, and
                // focus moves to that same date.
                case RoutineApplicableScope.After:
                    {
                        // The cut-off date is read from CalendarTerm rather than from any edited
                        // value, since no edit is supplied to a deletion.
                        var startDate = CalendarTerm.Start;
                        Routine.Terminate(startDate, repeatOrder, updater);
                        GarvivikApplication.Current.CalendarItemFocus.FromTaskDeletion(startDate);
                        break;
                    }
                // Thrown inside the caller's transaction, so nothing of the deletion is committed
                // by the caller.
                default: throw new ArgumentOutOfRangeException(nameof(scope), scope, null);
            }
        }

        /// <summary>
        /// Validates the edit against the chosen scope, may narrow the scope, then applies it in
        /// one transaction. Missing start or end fails with a null message. Changing RepeatEndsOn
        /// requires After. Moving the start date on or past the edited end date forces Only, and
        /// moving it within the range rejects All. A project change requires All, checked after the
        /// narrowing: with the end on day 10 and the start moved to day 12, scope becomes Only, so
        /// a project change fails even if All was chosen.
        /// </summary>
        internal LogicResult<TaskFamilyId> Update(RoutineApplicableScope scope, EditedTask edited)
        {
            // Captured before validation and passed to whichever scope helper runs.
            var userId = GarvivikApplication.Current.UserContext.UserId;

            // バリデーション
            if (edited.StartsAt == null || edited.EndsAt == null)
                return LogicResult.Failure(default(string), new TaskFamilyId(RoutineId, RepeatOrder));

            // 終了日を変更した場合は、「以降の行動」のみ許可する
            if (GetRoutineParameters().RepeatEndsOn != edited.Routine.RepeatEndsOn)
            {
                // Only After can carry a new end date; the two other scopes return a failure
                // tagged with this occurrence's id.
                if (scope != RoutineApplicableScope.After)
                    return LogicResult.Failure("終了日を変更した場合は、以降の行動のみ選択できます",
                        new TaskFamilyId(RoutineId, RepeatOrder));
            }

            // 開始日を変更した場合、終了日以降への変更は「この行動のみ」とし、
            // 終了日より前の範囲内での変更では「全ての行動」を許可しない
            else if (Term.StartsAt.Date != edited.StartsAt.Value.Date)
            {
                // A new start date on or after the edited end date cannot stay inside the series,
                // so scope silently becomes Only. With no end date set, only All is refused.
                if (edited.Routine.RepeatEndsOn != null &&
                    edited.StartsAt.Value.Date >= edited.Routine.RepeatEndsOn.Value)
                    scope = RoutineApplicableScope.Only;
                else if (scope == RoutineApplicableScope.All)
                    return LogicResult.Failure("日付を終了日より過去の範囲内で変更した場合は、この行動のみもしくは以降の行動のみ選択できます",
                        new TaskFamilyId(RoutineId, RepeatOrder));
            }

            // 全ての行動＆リストが変更されている、というのは許容しない
            if (Project.Id != edited.ProjectId && scope != RoutineApplicableScope.All)
                return LogicResult.Failure("リストを変更するには、「全ての行動」を選択してください。",
                    new TaskFamilyId(RoutineId, RepeatOrder));

            // Assigned in every switch branch; the default branch throws instead.
            LogicResult<TaskFamilyId> result;
            // The validation above runs outside the transaction, so failures never open one.
            using (var updater = HappySet.Create(() => DbRepositories.CalendarRoutineWithTransaction()))
            {
                // The helper may return a message along with success, such as a note about
                // finished or unfinished occurrences.
                switch (scope)
                {
                    case RoutineApplicableScope.All:
                        result = UpdateAll(userId, edited, updater);
                        break;
                    case RoutineApplicableScope.Only:
                        result = UpdateOnly(userId, edited, updater);
                        break;
                    case RoutineApplicableScope.After:
                        result = UpdateAfter(userId, edited, updater);
                        break;
                    default: throw new ArgumentOutOfRangeException(nameof(scope), scope, null);
                }

                // 必要であれば完了処理を走らせる
                RoutineTask.CompleteIfNeeded(RoutineId, updater);

                // Commits after CompleteIfNeeded, so completion updates are saved with the edit.
                updater.Repository.CompleteTransaction();
            }

            return result;
        }

        /// <summary>
        /// Applies the edit from edited.StartsAt's date onward. If the date, all-day flag, times or
        /// repeat parameters differ, the tail becomes a new routine and the original is terminated
        /// at that date. Otherwise the routine is updated in place. Earlier occurrences are first
        /// frozen as anomalies so they keep their current values, and later anomalies receive the
        /// shared changes.
        /// </summary>
        private LogicResult<TaskFamilyId> UpdateAfter(UserId userId, EditedTask edited,
            IHappySet<ICalendarRoutineRepository> updater)
        {
            updater.CalendarUpdater.MarkAsAffected(RoutineId);

            // Used for both the change check and any attachment cloning below.
            var attachmentFileEdit = AttachmentFileEdit.CreateInstance();

            // 反映対象の日付
            var applyDate = edited.StartsAt.Value.Date;

            // Label ids of the routine as a set, compared with edited.LabelIds regardless of
            // order.
            var core = GetLabels().Select(x => x.Id).ToHashSet();

            // True when the edited finished flag differs from the current one, in either
            // direction; edited.HasFinished tells which way.
            bool hasFinished = HasFinished != edited.HasFinished;
            // These change flags decide which fields are marked as changed in the
            // SelectiveUpdateValue wrappers further down.
            bool hasChangedAttachmentFiles = attachmentFileEdit.IsDirty(Images, edited.AttachmentFiles);
            bool hasChangedLabels = !core.IsSameSet(edited.LabelIds);
            // A change in either the start or the end reminders marks both reminder lists as
            // changed.
            bool hasChangedReminders = !StartReminders.IsSameSet(edited.StartReminders) ||
                !EndReminders.IsSameSet(edited.EndReminders);

            // For all-day edits both times are null, and the time comparisons below are skipped.
            var startTime = edited.IsAllday ? default(UserTime?) : edited.StartsAt.Value.TimeOfDay;
            var endTime = edited.IsAllday ? default(UserTime?) : edited.EndsAt.Value.TimeOfDay;
            // The routine's repeat parameters before the edit, used both for the split check and
            // for enumerating past occurrences.
            var parameters = GetRoutineParameters();
            // 開始日、開始時刻、終了時刻、繰り返し条件のいずれかが変更された場合は、適用日以降を新しいルーティンとして作り直す
            if (Term.StartsAt.Date != edited.StartsAt.Value.Date ||
                IsAllday != edited.IsAllday ||
                (!edited.IsAllday && StartTime != startTime) ||
                (!edited.IsAllday && EndTime != endTime) ||
                !parameters.IsSameParameters(edited.Routine))
            {
                // The new routine gets its own copy of the attachment set, so the terminated
                // original keeps its files.
                var clonedAttachmentFileSetId =
                    attachmentFileEdit.CloneAndUpdate(RoutineTask.AttachmentFileSetId, AttachmentTargetType.Task,
                        edited.AttachmentFiles, updater.Now, updater.Repository);

                // リストの末尾に設定する
                var position = updater.Repository.GetLastTaskPosition(edited.ProjectId) + 1;

                // The new routine starts at applyDate and is placed one past the last position in
                // the edited project.
                var routineId = RoutineTask.Create(userId, position, clonedAttachmentFileSetId, edited, applyDate, updater);

                // 元のルーティンは適用日で終了させる
                RoutineTask.Terminate(applyDate, RepeatOrder, updater);

                // 完了にした場合は、適用日と今日までの行動も完了にしておく
                if (edited.HasFinished)
                {
                    // Dates of the new routine are enumerated from applyDate up to the later of
                    // today and applyDate, keeping those up to today plus applyDate itself. For a
                    // daily routine with applyDate five days ago, that gives six dates. With
                    // applyDate in the future, it gives only applyDate.
                    var routineItem = edited.Routine.GetRepeatSettings()
                        .ToDateProvider(applyDate, RoutineFinishSettings.None)
                        .EnumerateDates()
                        .TakeWhile(x => x.Item1 <= DateTimeUtil.Later(updater.Today, applyDate))
                        .Where(x => x.Item1 <= updater.Today || x.Item1 == applyDate)
                        .Select(x => x.Item2.ToRepeatOrder());

                    // Each selected repeat order of the new routine gets a Finished row; rows that
                    // already exist are changed only when inactive or not Finished.
                    foreach (var repeatOrder in routineItem)
                    {
                        var statusData = updater.Repository.GetRoutineTaskStatusOrNull(routineId, repeatOrder);
                        // New routine ids normally have no rows, but the lookup still guards
                        // against duplicates.
                        if (statusData == null)
                        {
                            statusData = new RoutineTaskStatusData
                            {
                                RoutineId = routineId,
                                RepeatOrder = repeatOrder,
                                IsActive = true,
                                Status = TaskStatus.Finished,
                                StatusChangedAt = updater.Now,
                                ClientCreatedAt = updater.Now,
                                ClientUpdatedAt = updater.Now,
                                ClientDeletedAt = null,
                            };
                            updater.Repository.Insert(statusData);
                        }
                        else if (!statusData.IsActive || statusData.Status != TaskStatus.Finished)
                        {
                            statusData.IsActive = true;
                            statusData.Status = TaskStatus.Finished;
                            statusData.StatusChangedAt = updater.Now;
                            statusData.ClientUpdatedAt = updater.Now;

                            updater.Repository.Update(statusData);
                        }
                    }
                }

                // The new routine's first occurrence, repeat order 0, is returned. The unfinish
                // message is attached when the flag changed to unfinished, because this branch
                // writes no Incompleted row.
                return LogicResult.Success(new TaskFamilyId(routineId, new RepeatOrder(0)))
                    .WithMessage(hasFinished && !edited.HasFinished
                        ? RoutineTask.Messages.UnfinishCurrentTaskOnlyMessage
                        : default);
            }

            // バカ正直に全ての適用対象についての差分処理をしてたら遅すぎるので、ルーティンの情報から対象を決める
            var allInstances = updater.Repository.GetAnomalyRoutines(RoutineId)
                .Select(x => (Routine: x,
                    Schedule: updater.Repository.GetAnomalyScheduleOrNull(x.AnomalyRoutineId),
                    Task: updater.Repository.GetAnomalyTaskOrNull(x.AnomalyRoutineId)))
                .ToArray();

            // 添付ファイルセットごとに、それを参照しているアノマリをまとめておく
            var attachmentFileGroups = allInstances
                .Where(x => x.Task?.AttachmentFileSetId != null)
                .GroupBy(x => x.Task.AttachmentFileSetId.Value)
                .ToDictionary(x => x.Key, x => x.Select(y => y.Routine.AnomalyRoutineId).ToHashSet());

            // 添付ファイルの削除、追加を行う。（ルーティンに直接付与されている添付ファイルを編集）
            var attachmentFileSetId = RoutineTask.AttachmentFileSetId;
            // When attachments are unchanged, the routine keeps its set and the flag passed to
            // SelectiveUpdateValue is false.
            if (hasChangedAttachmentFiles)
            {
                // The routine's set is cloned with the edits applied, and the clone's id is the
                // value given to the shared parameters.
                attachmentFileSetId =
                    attachmentFileEdit.CloneAndUpdate(RoutineTask.AttachmentFileSetId, AttachmentTargetType.Task,
                        edited.AttachmentFiles, updater.Now, updater.Repository);
            }

            // Every field pairs the edited value with a changed flag. The same object is given to
            // CascadeAnomaly, FreezeAnomaly and RoutineTask.Update.
            var sharedRoutineParameters = new RoutineTaskUpdateParameters(
                title: new SelectiveUpdateValue<string>(edited.Title, edited.Title != Title),
                isStarred: new SelectiveUpdateValue<bool>(edited.IsStarred, edited.IsStarred != IsStarred),
                projectId: new SelectiveUpdateValue<ClientProjectId>(edited.ProjectId, edited.ProjectId != Project.Id),
                labelIds: new SelectiveUpdateValue<IReadOnlyCollection<ClientProjectGlobalLabelDefinitionId>>(
                    edited.LabelIds, hasChangedLabels),
                location: new SelectiveUpdateValue<string>(edited.Location, edited.Location != Location),
                comment: new SelectiveUpdateValue<string>(edited.Comment, edited.Comment != Comment),
                startReminders: new SelectiveUpdateValue<IReadOnlyCollection<MarginMinutes>>(edited.StartReminders,
                    hasChangedReminders),
                endReminders: new SelectiveUpdateValue<IReadOnlyCollection<MarginMinutes>>(edited.EndReminders,
                    hasChangedReminders),
                attachmentFileSetId: new SelectiveUpdateValue<ClientAttachmentFileSetId?>(attachmentFileSetId,
                    hasChangedAttachmentFiles));

            // Each non-cancelled anomaly is handled by its date. Those on or after applyDate
            // receive the shared changes, while earlier ones are frozen with their current values.
            foreach (var routineItems in allInstances)
            {
                // Kept for removing this anomaly from attachmentFileGroups when its override is
                // cleared.
                var anomalyRoutineId = routineItems.Routine.AnomalyRoutineId;

                // この場合は適用対象外です
                if (routineItems.Routine.Attributes.HasFlag(AnomalyRoutineAttributes.Cancelled))
                    continue;

                // The comparison uses the anomaly's own StartDate, so an occurrence moved across
                // applyDate is classified by its current date.
                if (routineItems.Routine.StartDate >= applyDate)
                {
                    // CascadeAnomaly may return null; the attachment handling below checks for
                    // that.
                    var cascadedTask =
                        RoutineTask.CascadeAnomaly(routineItems.Routine, routineItems.Task,
                            sharedRoutineParameters, updater);

                    // Only task-type anomalies carry an attachment override to clear.
                    if (routineItems.Routine.AnomalyRoutineType == AnomalyRoutineType.Task)
                    {
                        // 削除指示つきなら、添付ファイルセットを空にする
                        if (hasChangedAttachmentFiles && cascadedTask != null &&
                            cascadedTask.Attributes.HasFlag(AnomalyTaskAttributes.OverrideAttachmentFile))
                        {
                            // The anomaly's set is removed from the grouping before the anomaly
                            // stops referencing it.
                            if (cascadedTask.AttachmentFileSetId.HasValue)
                                attachmentFileGroups[cascadedTask.AttachmentFileSetId.Value].Remove(anomalyRoutineId);
                            // After clearing the id and the flag, the occurrence shows the
                            // routine's updated set again.
                            cascadedTask.AttachmentFileSetId = null;
                            cascadedTask.Attributes &= ~AnomalyTaskAttributes.OverrideAttachmentFile;
                            cascadedTask.ClientUpdatedAt = updater.Now;
                            updater.Repository.Update(cascadedTask);
                        }
                    }
                }

                // 適用日より前のアノマリは現状のまま固定する
                else
                    this.RoutineTask.FreezeAnomaly(userId, routineItems.Routine, routineItems.Task,
                        sharedRoutineParameters, updater);
            }

            // 適用日より前で、まだアノマリのない行動も現状のまま固定する
            var repeatSettings = parameters.GetRepeatSettings();
            // Repeat orders that already have an anomaly. HashSet.Add returns false for them, so
            // the loop below skips them.
            var reservedOrders = allInstances.Select(x => x.Routine.RepeatOrder).ToHashSet();
            // Past occurrences are enumerated with the pre-edit parameters from RepeatStartsOn up
            // to, but not including, applyDate.
            var newRoutineItems = repeatSettings
                .ToDateProvider(Routine.RepeatStartsOn, RoutineFinishSettings.None)
                .EnumerateDates()
                .TakeWhile(x => x.Item1 < applyDate);
            // For repeat orders 0 to 4 before applyDate, where order 2 already has an anomaly,
            // anomalies are created only for 0, 1, 3 and 4.
            foreach (var item in newRoutineItems)
            {
                // The second part of each enumerated pair is converted to a repeat order.
                var repeatOrder = item.Item2.ToRepeatOrder();
                // A repeat order that is already reserved is skipped here and is not frozen a
                // second time.
                if (!reservedOrders.Add(repeatOrder))
                    continue;

                // まだアノマリがなければ作る
                var anomalyRoutineId = this.RoutineTask.CreateAnomaly(repeatOrder, updater);
                // The anomaly is created through RoutineTask and then loaded so its schedule
                // fields can be filled in.
                var newRoutine = updater.Repository.GetAnomalyRoutine(anomalyRoutineId);
                // The enumerated date is stored as the anomaly's StartDate.
                newRoutine.StartDate = item.Item1;

                // 開始終了時刻、終日は補完されていないので、念のため再設定する
                newRoutine.IsAllDay = IsAllday != edited.IsAllday ? IsAllday : default(bool?);
                newRoutine.StartTime = StartTime == startTime ? default : StartTime;
                newRoutine.EndTime = EndTime == endTime ? default : EndTime;

                // The schedule fields set above are saved before the anomaly task is frozen.
                newRoutine.ClientUpdatedAt = updater.Now;
                // Saved before GetAnomalyTaskOrNull below, which reads the task side of the same
                // anomaly.
                updater.Repository.Update(newRoutine);

                // 新規作成したアノマリを現状のまま固定する
                var routineTask = updater.Repository.GetAnomalyTaskOrNull(newRoutine.AnomalyRoutineId);
                // The task row may be null here; FreezeAnomaly receives it as is.
                this.RoutineTask.FreezeAnomaly(userId, newRoutine, routineTask, sharedRoutineParameters, updater);
            }

            // 完了にした場合は、適用日から今日までの行動も完了にしておく
            if (hasFinished)
            {
                // When finishing, rows are written for the current repeat order and for every
                // occurrence from applyDate through today. When unfinishing, only the current
                // occurrence's row is set to Incompleted, and a row is inserted if none exists.
                if (edited.HasFinished)
                {
                    // StartWith includes the current occurrence even if its date is after today,
                    // and Distinct removes it if the enumeration also produced it.
                    var orders = repeatSettings.ToDateProvider(Routine.RepeatStartsOn, RoutineFinishSettings.None)
                        .EnumerateDates()
                        .TakeWhile(x => x.Item1 <= updater.Today)
                        .Where(x => x.Item1 >= applyDate)
                        .Select(x => x.Item2.ToRepeatOrder())
                        .StartWith(RepeatOrder)
                        .Distinct();

                    // Rows that are already active and Finished are left untouched, so their
                    // StatusChangedAt is kept.
                    foreach (var repeatOrder in orders)
                    {
                        var statusData = updater.Repository.GetRoutineTaskStatusOrNull(RoutineId, repeatOrder);
                        if (statusData == null)
                        {
                            statusData = new RoutineTaskStatusData
                            {
                                RoutineId = RoutineId,
                                RepeatOrder = repeatOrder,
                                IsActive = true,
                                Status = TaskStatus.Finished,
                                StatusChangedAt = updater.Now,
                                ClientCreatedAt = updater.Now,
                                ClientUpdatedAt = updater.Now,
                                ClientDeletedAt = null,
                            };
                            updater.Repository.Insert(statusData);
                        }
                        else if (!statusData.IsActive || statusData.Status != TaskStatus.Finished)
                        {
                            statusData.IsActive = true;
                            statusData.Status = TaskStatus.Finished;
                            statusData.StatusChangedAt = updater.Now;
                            statusData.ClientUpdatedAt = updater.Now;

                            updater.Repository.Update(statusData);
                        }
                    }
                }
                else
                {
                    // Here the previous finish is undone for this occurrence only; other finished
                    // occurrences keep their rows, which is what the returned message reports.
                    var statusData = updater.Repository.GetRoutineTaskStatusOrNull(RoutineId, RepeatOrder);
                    if (statusData == null)
                    {
                        statusData = new RoutineTaskStatusData
                        {
                            RoutineId = RoutineId,
                            RepeatOrder = RepeatOrder,
                            IsActive = true,
                            Status = TaskStatus.Incompleted,
                            StatusChangedAt = updater.Now,
                            ClientCreatedAt = updater.Now,
                            ClientUpdatedAt = updater.Now,
                            ClientDeletedAt = null,
                        };
                        updater.Repository.Insert(statusData);
                    }
                    else if (!statusData.IsActive || statusData.Status != TaskStatus.Incompleted)
                    {
                        statusData.IsActive = true;
                        statusData.Status = TaskStatus.Incompleted;
                        statusData.StatusChangedAt = updater.Now;
                        statusData.ClientUpdatedAt = updater.Now;

                        updater.Repository.Update(statusData);
                    }
                }
            }

            // ルーティンも編集しておく
            this.RoutineTask.Update(userId, sharedRoutineParameters, updater);

            // The id keeps this routine and repeat order because the routine was updated in place
            // rather than recreated.
            return LogicResult.Success(new TaskFamilyId(RoutineId, RepeatOrder))
                .WithMessage(hasFinished && !edited.HasFinished
                    ? RoutineTask.Messages.UnfinishCurrentTaskOnlyMessage
                    : default);
        }

        /// <summary>
        /// Applies the edit to every occurrence. If the date, all-day flag, times or repeat
        /// parameters differ, the routine is deleted and recreated from its original start at the
        /// same list position. Otherwise the shared changes are cascaded to non-cancelled
        /// anomalies, the status rows are adjusted and the routine is updated.
        /// </summary>
        private LogicResult<TaskFamilyId> UpdateAll(UserId userId, EditedTask edited,
            IHappySet<ICalendarRoutineRepository> updater)
        {
            // Set only when past occurrences were marked finished; it selects the message returned
            // by either branch.
            bool showFinishPastTasksMessage = false;

            // Both branches below modify or replace this routine.
            updater.CalendarUpdater.MarkAsAffected(RoutineId);

            // Used for the dirty check, the routine's own set and any anomaly sets emptied later.
            var attachmentFileEdit = AttachmentFileEdit.CreateInstance();

            // Compares current images with edited.AttachmentFiles to decide whether anomaly
            // overrides must be cleared.
            var hasChangedAttachmentFiles = attachmentFileEdit.IsDirty(Images, edited.AttachmentFiles);
            var hasChangedLabels = !GetLabels().Select(x => x.Id).IsSameSet(edited.LabelIds);
            // As in UpdateAfter, all-day edits give null times, and those times are then not
            // compared.
            var startTime = edited.IsAllday ? default(UserTime?) : edited.StartsAt.Value.TimeOfDay;
            var endTime = edited.IsAllday ? default(UserTime?) : edited.EndsAt.Value.TimeOfDay;
            var hasChangedReminders = !StartReminders.IsSameSet(edited.StartReminders) ||
                !EndReminders.IsSameSet(edited.EndReminders);

            // Holds set ids that must survive: given to RoutineTask.Delete, and used below so that
            // shared anomaly sets are emptied only once.
            var attachmentFileSetIds = new HashSet<ClientAttachmentFileSetId?>();

            var attachmentFileSet = RoutineTask.AttachmentFileSetId;
            // Unlike the After path, the routine's own set is edited directly instead of cloned;
            // ResultId may differ from the original id.
            var attachmentFileResult = attachmentFileEdit.CreateOrUpdateOrDelete(attachmentFileSet,
                AttachmentTargetType.Task, edited.AttachmentFiles, updater.Now, updater.Repository);
            // Both the old and the resulting id are recorded; either may be null.
            attachmentFileSetIds.Add(attachmentFileSet);
            attachmentFileSetIds.Add(attachmentFileResult.ResultId);

            var parameters = GetRoutineParameters();
            // Same split test as in UpdateAfter, with the time comparison combined into one
            // clause.
            var hasChangedParameters = Term.StartsAt.Date != edited.StartsAt.Value.Date
                || IsAllday != edited.IsAllday
                || (!edited.IsAllday && (StartTime != startTime || EndTime != endTime))
                || !parameters.IsSameParameters(edited.Routine);
            if (hasChangedParameters)
            {
                // The attachment set ids in attachmentFileSetIds are passed to Delete, together
                // with true as the last argument.
                RoutineTask.Delete(attachmentFileSetIds, updater, true);

                // 該当行動がListタブに表示されるか否かでその後の処理が変わる
                UserTaskFamilyPositionData positionData = null;

                // リスト自体は変更されない場合、既存行動廃止後に同じポジションに新しい行動を設定したい
                if (Project.Id == edited.ProjectId)
                    positionData = updater.Repository.GetTaskFamilyPositionOrNull(TaskFamilyType.Routine,
                        new AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId>(RoutineId));

                // ない場合は最後に設定する
                var position = positionData?.Position ?? updater.Repository.GetLastTaskPosition(edited.ProjectId) + 1;

                // The replacement starts at the old routine's RepeatStartsOn, so the series keeps
                // its original first date.
                var routineId = RoutineTask.Create(userId, position, attachmentFileResult.ResultId, edited,
                    Routine.RepeatStartsOn, updater);

                // 完了にした場合は、開始日と今日までの行動も完了にしておく
                if (edited.HasFinished)
                {
                    var today = updater.Today;
                    // Dates come from the newly stored routine, up to the later of today and the
                    // edited start date, keeping dates up to today plus the start date. A weekly
                    // routine starting three weeks ago thus marks four occurrences finished.
                    var routineItem = RoutineHelper.ToRoutineDateProvider(updater.Repository.GetRoutine(routineId))
                        .EnumerateDates()
                        .TakeWhile(x => x.Item1 <= DateTimeUtil.Later(today, edited.StartsAt.Value.Date))
                        .Where(x => x.Item1 <= today || x.Item1 == edited.StartsAt.Value.Date)
                        .Select(x => x.Item2.ToRepeatOrder());
                    foreach (var repeatOrder in routineItem)
                    {
                        var statusData = updater.Repository.GetRoutineTaskStatusOrNull(routineId, repeatOrder);
                        if (statusData == null)
                        {
                            statusData = new RoutineTaskStatusData
                            {
                                RoutineId = routineId,
                                RepeatOrder = repeatOrder,
                                IsActive = true,
                                Status = TaskStatus.Finished,
                                StatusChangedAt = updater.Now,
                                ClientCreatedAt = updater.Now,
                                ClientUpdatedAt = updater.Now,
                                ClientDeletedAt = null,
                            };
                            updater.Repository.Insert(statusData);
                        }
                        else if (!statusData.IsActive || statusData.Status != TaskStatus.Finished)
                        {
                            statusData.IsActive = true;
                            statusData.Status = TaskStatus.Finished;
                            statusData.StatusChangedAt = updater.Now;
                            statusData.ClientUpdatedAt = updater.Now;

                            updater.Repository.Update(statusData);
                        }
                    }

                    // The message tells the user that past occurrences were also finished.
                    showFinishPastTasksMessage = true;
                }

                // The new routine and its first repeat order are returned.
                return LogicResult.Success(new TaskFamilyId(routineId, new RepeatOrder(0)))
                    .WithMessage(showFinishPastTasksMessage
                        ? RoutineTask.Messages.FinishPastTasksMessage
                        : default);
            }

            // Built only in the in-place branch; the attachment value is the result of
            // CreateOrUpdateOrDelete above.
            var sharedRoutineParameters = new RoutineTaskUpdateParameters(
                title: new SelectiveUpdateValue<string>(edited.Title, edited.Title != Title),
                isStarred: new SelectiveUpdateValue<bool>(edited.IsStarred, edited.IsStarred != IsStarred),
                projectId: new SelectiveUpdateValue<ClientProjectId>(edited.ProjectId, edited.ProjectId != Project.Id),
                labelIds: new SelectiveUpdateValue<IReadOnlyCollection<ClientProjectGlobalLabelDefinitionId>>(
                    edited.LabelIds, hasChangedLabels),
                location: new SelectiveUpdateValue<string>(edited.Location, edited.Location != Location),
                comment: new SelectiveUpdateValue<string>(edited.Comment, edited.Comment != Comment),
                startReminders: new SelectiveUpdateValue<IReadOnlyCollection<MarginMinutes>>(edited.StartReminders,
                    hasChangedReminders),
                endReminders: new SelectiveUpdateValue<IReadOnlyCollection<MarginMinutes>>(edited.EndReminders,
                    hasChangedReminders),
                attachmentFileSetId: new SelectiveUpdateValue<ClientAttachmentFileSetId?>(attachmentFileResult.ResultId,
                    hasChangedAttachmentFiles));

            // Loaded once and reused by the cascade loop and by the finishing step below.
            var routines = updater.Repository.GetAnomalyRoutines(RoutineId);

            // 作成済みのアノマリに更新を反映する
            foreach (var routine in routines)
            {
                // 反映対象外です
                if (routine.Attributes.HasFlag(AnomalyRoutineAttributes.Cancelled))
                    continue;

                // The task row may be null, and CascadeAnomaly receives it as is.
                var task = updater.Repository.GetAnomalyTaskOrNull(routine.AnomalyRoutineId);
                // A null result means there is no task row whose attachment override could be
                // cleared.
                var cascadedTask = RoutineTask.CascadeAnomaly(routine, task, sharedRoutineParameters, updater);

                // Only task-type anomalies have attachment overrides.
                if (routine.AnomalyRoutineType == AnomalyRoutineType.Task)
                {
                    // 添付ファイルを変更した場合は、アノマリ固有の添付ファイルセットを空にして紐づけを外す
                    if (hasChangedAttachmentFiles && cascadedTask != null &&
                        cascadedTask.Attributes.HasFlag(AnomalyTaskAttributes.OverrideAttachmentFile))
                    {
                        // Also serves as the set of processed sets: a set shared by several
                        // anomalies is emptied once, and the routine's own old and new sets are
                        // never emptied here.
                        if (!attachmentFileSetIds.Contains(cascadedTask.AttachmentFileSetId.Value))
                        {
                            // Passing an empty file list clears the anomaly's set.
                            attachmentFileEdit.CreateOrUpdateOrDelete(cascadedTask.AttachmentFileSetId,
                                AttachmentTargetType.Task, Array.Empty<IAttachmentFile>(), updater.Now,
                                updater.Repository);
                            attachmentFileSetIds.Add(cascadedTask.AttachmentFileSetId);
                        }

                        cascadedTask.AttachmentFileSetId = null;
                        cascadedTask.Attributes &= ~AnomalyTaskAttributes.OverrideAttachmentFile;
                        cascadedTask.ClientUpdatedAt = updater.Now;
                        updater.Repository.Update(cascadedTask);
                    }
                }
            }

            // 完了済みだったものを未完了に戻した場合
            if (HasFinished && !edited.HasFinished)
            {
                // ステータスを単純に更新する
                var statusData = updater.Repository.GetRoutineTaskStatusOrNull(RoutineId, RepeatOrder);
                // Only the current occurrence is unfinished; a missing row already reads as
                // unfinished, so nothing is inserted.
                if (statusData != null)
                {
                    statusData.IsActive = true;
                    statusData.Status = TaskStatus.Incompleted;
                    statusData.StatusChangedAt = updater.Now;
                    statusData.ClientUpdatedAt = updater.Now;

                    updater.Repository.Update(statusData);
                }
            }
            // 未完了だったものを完了にした場合
            if (!HasFinished && edited.HasFinished)
            {
                // 今日以前の行動のステータスレコードを断りなく完了にする
                var today = updater.Today;
                // Under the edited repeat settings, every occurrence from RepeatStartsOn through
                // today is finished, plus the current repeat order even if it lies in the future.
                var orders = edited.Routine.GetRepeatSettings()
                    .ToDateProvider(this.Routine.RepeatStartsOn, RoutineFinishSettings.None)
                    .EnumerateDates()
                    .TakeWhile(x => x.Item1 <= today)
                    .Select(x => x.Item2.ToRepeatOrder())
                    .StartWith(RepeatOrder);

                // 今日以前に開始する行動アノマリも対象にする
                var reservedOrders = routines
                    .Where(x => x.AnomalyRoutineType == AnomalyRoutineType.Task)
                    .Where(x => x.StartDate <= today)
                    .Select(x => x.RepeatOrder);

                // Orders of task anomalies starting on or before today are added, covering
                // occurrences moved into the past. Distinct merges overlapping orders.
                foreach (var repeatOrder in orders.Concat(reservedOrders).Distinct())
                {
                    var statusData = updater.Repository.GetRoutineTaskStatusOrNull(RoutineId, repeatOrder);
                    if (statusData == null)
                    {
                        statusData = new RoutineTaskStatusData
                        {
                            RoutineId = RoutineId,
                            RepeatOrder = repeatOrder,
                            IsActive = true,
                            Status = TaskStatus.Finished,
                            StatusChangedAt = updater.Now,
                            ClientCreatedAt = updater.Now,
                            ClientUpdatedAt = updater.Now,
                            ClientDeletedAt = null,
                        };
                        updater.Repository.Insert(statusData);
                    }
                    else if (!statusData.IsActive || statusData.Status != TaskStatus.Finished)
                    {
                        statusData.IsActive = true;
                        statusData.Status = TaskStatus.Finished;
                        statusData.StatusChangedAt = updater.Now;
                        statusData.ClientUpdatedAt = updater.Now;

                        updater.Repository.Update(statusData);
                    }
                }

                showFinishPastTasksMessage = true;
            }

            // The routine record itself is updated after its anomalies and status rows.
            this.RoutineTask.Update(userId, sharedRoutineParameters, updater);

            // The two messages cannot both apply, because one requires going from unfinished to
            // finished and the other the reverse.
            return LogicResult.Success(new TaskFamilyId(RoutineId, RepeatOrder))
                .WithMessage(showFinishPastTasksMessage
                    ? RoutineTask.Messages.FinishPastTasksMessage
                    : HasFinished && !edited.HasFinished
                        ? RoutineTask.Messages.UnfinishCurrentTaskOnlyMessage
                        : default);
        }

        /// <summary>
        /// Records the edit as an anomaly for this repeat order. Each field is stored only where it
        /// differs from the routine, and null means inherit. The result identifies the anomaly
        /// alone.
        /// </summary>
        private LogicResult<TaskFamilyId> UpdateOnly(UserId userId, EditedTask edited,
            IHappySet<ICalendarRoutineRepository> updater)
        {
            // Only an anomaly and related rows are written; the routine record is not updated
            // here.
            updater.CalendarUpdater.MarkAsAffected(RoutineId);

            // Used for the dirty check and for the cloned set if attachments changed.
            var attachmentFileEdit = AttachmentFileEdit.CreateInstance();

            // Times are null for all-day edits, which makes the time fields below null.
            var startTime = edited.IsAllday ? default(UserTime?) : edited.StartsAt.Value.TimeOfDay;
            var endTime = edited.IsAllday ? default(UserTime?) : edited.EndsAt.Value.TimeOfDay;

            // The change flags below decide which override attributes and rows are written for the
            // anomaly.
            var hasChangedAttachmentFiles = attachmentFileEdit.IsDirty(Images, edited.AttachmentFiles);
            var hasChangedLabels = !GetLabels().Select(x => x.Id).IsSameSet(edited.LabelIds);
            var hasChangedReminders = !StartReminders.IsSameSet(edited.StartReminders) ||
                !EndReminders.IsSameSet(edited.EndReminders);

            // The anomaly id is used for the schedule, task, preference, label and reminder rows
            // below.
            var anomalyRoutineId = RoutineTask.CreateAnomaly(RepeatOrder, updater);
            var anomalyRoutineData = updater.Repository.GetAnomalyRoutine(anomalyRoutineId);
            // IsActive is forced true in case the anomaly had been deactivated.
            anomalyRoutineData.IsActive = true;
            anomalyRoutineData.AnomalyRoutineType = AnomalyRoutineType.Task;
            // An unchanged title stores null, so the occurrence keeps showing the routine title
            // even if that title is edited later.
            anomalyRoutineData.Title = Title != edited.Title ? edited.Title : default;
            // StartDate is always written, even when the date did not change.
            anomalyRoutineData.StartDate = edited.StartsAt.Value.Date;
            anomalyRoutineData.IsAllDay = IsAllday != edited.IsAllday ? edited.IsAllday : default(bool?);
            // With a routine starting at 09:00, an edited 09:00 stores null (inherit) and 10:00
            // stores 10:00. An all-day edit stores null.
            anomalyRoutineData.StartTime = edited.IsAllday || Term.StartsAt.TimeOfDay == startTime ? null : startTime;
            anomalyRoutineData.EndTime = edited.IsAllday || Term.EndsAt.TimeOfDay == endTime ? null : endTime;

            // The Independent flag is only added here and never removed.
            if (edited.RequireIndependent)
            {
                anomalyRoutineData.Attributes |= AnomalyRoutineAttributes.Independent;
            }

            anomalyRoutineData.ClientUpdatedAt = updater.Now;
            updater.Repository.Update(anomalyRoutineData);

            // Null unless attachments changed; it is written to the anomaly task at the end.
            ClientAttachmentFileSetId? attachmentFileSetId = null;
            // Override flags collect from each changed area and replace the anomaly task's
            // attributes as a whole.
            var attributes = default(AnomalyTaskAttributes);

            if (hasChangedAttachmentFiles)
            {
                attributes |= AnomalyTaskAttributes.OverrideAttachmentFile;
                // The routine's set is cloned with the edits, so other occurrences keep the
                // original files.
                attachmentFileSetId =
                    attachmentFileEdit.CloneAndUpdate(RoutineTask.AttachmentFileSetId, AttachmentTargetType.Task,
                        edited.AttachmentFiles, updater.Now, updater.Repository);
            }

            // The status row is keyed by routine and repeat order, not by the anomaly.
            if (HasFinished != edited.HasFinished)
            {
                var statusData = updater.Repository.GetRoutineTaskStatusOrNull(RoutineId, RepeatOrder);
                if (statusData == null && edited.HasFinished)
                {
                    statusData = new RoutineTaskStatusData
                    {
                        RoutineId = RoutineId,
                        RepeatOrder = RepeatOrder,
                        IsActive = true,
                        Status = TaskStatus.Finished,
                        StatusChangedAt = updater.Now,
                        ClientCreatedAt = updater.Now,
                        ClientUpdatedAt = updater.Now,
                        ClientDeletedAt = null,
                    };

                    updater.Repository.Insert(statusData);
                }
                else if (statusData != null)
                {
                    statusData.IsActive = true;
                    statusData.Status = edited.HasFinished ? TaskStatus.Finished : TaskStatus.Incompleted;
                    statusData.StatusChangedAt = updater.Now;
                    statusData.ClientUpdatedAt = updater.Now;

                    updater.Repository.Update(statusData);
                }
                // ifなし - 未実行を未実行にするアノマリはノーカンだよ
            }

            // The star is stored in a preference row keyed by the anomaly, as in SetStar.
            if (IsStarred != edited.IsStarred)
            {
                var set = updater.Repository.GetPreferenceOrNull(RoutineFamilyType.Anomaly,
                    new AnyOfObjectId<ClientRoutineId, ClientAnomalyRoutineId>(anomalyRoutineId));
                if (set == null)
                {
                    // Color stays null; only the star is stored.
                    set = new UserRoutineFamilyPreferenceData
                    {
                        UserId = userId,
                        RoutineFamilyType = RoutineFamilyType.Anomaly,
                        RoutineFamilyId = new AnyOfObjectId<ClientRoutineId, ClientAnomalyRoutineId>(anomalyRoutineId),
                        Color = null,
                        IsStarred = edited.IsStarred,
                        ClientCreatedAt = updater.Now,
                        ClientUpdatedAt = updater.Now,
                        ClientDeletedAt = null,
                    };

                    updater.Repository.Insert(set);
                }
                else
                {
                    set.IsStarred = edited.IsStarred;
                    set.ClientUpdatedAt = updater.Now;

                    updater.Repository.Update(set);
                }
            }

            // Sets the anomaly's labels to exactly edited.LabelIds: active rows missing from it
            // are deactivated, and each id in it is revived or inserted. With labels A and B
            // edited to B and C, A is deactivated, B is kept and C is inserted.
            if (hasChangedLabels)
            {
                attributes |= AnomalyTaskAttributes.OverrideLabel;

                // ラベル割り当て情報の更新
                var rels = updater.Repository.GetLabels(TaskFamilyType.Anomaly,
                        new AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId>(anomalyRoutineId))
                    .ToDictionary(x => x.ProjectLabelDefinitionId);
                // Inactive rows are excluded, so only currently active labels are deactivated.
                var deletions = rels.Where(x => x.Value.IsActive).Select(x => x.Key).Except(edited.LabelIds);
                foreach (var id in deletions)
                {
                    var item = rels[id];
                    item.IsActive = false;
                    item.ClientUpdatedAt = updater.Now;

                    updater.Repository.Update(item);
                }

                foreach (var id in edited.LabelIds)
                {
                    // Looked up per id, so a previously deactivated row is revived instead of a
                    // duplicate being inserted.
                    var item = updater.Repository.GetLabelOrNull(anomalyRoutineId, id);
                    if (item != null)
                    {
                        if (!item.IsActive)
                        {
                            item.IsActive = true;
                            item.ClientUpdatedAt = updater.Now;

                            updater.Repository.Update(item);
                        }
                    }
                    else
                    {
                        // New rows use the Global label type, matching the ids typed as global
                        // label definitions.
                        updater.Repository.Insert(new TaskFamilyLabelData
                        {
                            TaskFamilyType = TaskFamilyType.Anomaly,
                            TaskFamilyId = new AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId>(
                                anomalyRoutineId),
                            LabelType = ProjectLabelType.Global,
                            ProjectLabelDefinitionId = id,
                            IsActive = true,
                            ClientCreatedAt = updater.Now,
                            ClientUpdatedAt = updater.Now,
                            ClientDeletedAt = null,
                        });
                    }
                }
            }

            // The start and end reminder lists are both rewritten, even if only one changed.
            if (hasChangedReminders)
            {
                attributes |= AnomalyTaskAttributes.OverrideReminder;

                // Receives the anomaly's existing start reminders, the desired margins, a key
                // selector, a factory for new rows, and insert and delete callbacks; deletions are
                // stamped with updater.Now.
                CalendarItem.UpdateReminders(
                    updater.Repository.GetReminders(anomalyRoutineId, AnomalyRoutineReminderType.Start),
                    edited.StartReminders,
                    x => x.MarginMinutes,
                    x => new AnomalyRoutineReminderData
                    {
                        UserId = userId,
                        AnomalyRoutineId = anomalyRoutineId,
                        AnomalyRoutineReminderType = AnomalyRoutineReminderType.Start,
                        MarginMinutes = x,
                        ClientCreatedAt = updater.Now,
                        ClientUpdatedAt = updater.Now,
                        ClientDeletedAt = null,
                    },
                    x => updater.Repository.Insert(x),
                    x => updater.Repository.Delete(x.AnomalyRoutineReminderId, updater.Now));

                // Same as above for end reminders.
                CalendarItem.UpdateReminders(
                    updater.Repository.GetReminders(anomalyRoutineId, AnomalyRoutineReminderType.End),
                    edited.EndReminders,
                    x => x.MarginMinutes,
                    x => new AnomalyRoutineReminderData
                    {
                        UserId = userId,
                        AnomalyRoutineId = anomalyRoutineId,
                        AnomalyRoutineReminderType = AnomalyRoutineReminderType.End,
                        MarginMinutes = x,
                        ClientCreatedAt = updater.Now,
                        ClientUpdatedAt = updater.Now,
                        ClientDeletedAt = null,
                    },
                    x => updater.Repository.Insert(x),
                    x => updater.Repository.Delete(x.AnomalyRoutineReminderId, updater.Now));
            }

            // The anomaly task row is used without a null check, so CreateAnomaly must have
            // produced it.
            var data = updater.Repository.GetAnomalyTaskOrNull(anomalyRoutineData.AnomalyRoutineId);
            data.IsActive = true;
            data.Attributes = attributes;
            // An unchanged comment or location stores null, so the routine's value is inherited.
            data.Comment = Comment != edited.Comment ? edited.Comment : default;
            data.Location = Location != edited.Location ? edited.Location : default;
            // Null when attachments are unchanged, which together with the missing override flag
            // restores the routine's set.
            data.AttachmentFileSetId = attachmentFileSetId;
            data.ClientUpdatedAt = updater.Now;
            updater.Repository.Update(data);

            // The returned TaskFamilyId is built from the anomaly id alone, so callers address the
            // edited occurrence by its anomaly id from now on.
            return LogicResult.Success(new TaskFamilyId(anomalyRoutineId));
        }
    }
}
