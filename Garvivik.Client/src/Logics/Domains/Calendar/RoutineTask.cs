/*
 * Wraps the stored rows of one repeating task: the routine row held by the base class, plus its
 * task row, label rows, start and end reminder rows and attachment rows, which the constructor
 * receives. The rest of the code writes changes through an IHappySet updater, whose Repository
 * persists rows and whose Now stamps every created and updated time. Create inserts every row of a
 * new routine task, Update writes only the parameters flagged RequireUpdate, and Delete empties
 * attachment sets before deleting the routine. CreateAnomaly, FreezeAnomaly and CascadeAnomaly
 * manage the exception rows of single occurrences, and CompleteIfNeeded re-derives the task's
 * Completed flag from the stored task statuses.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using JetBrains.Annotations;
using Garvivik.Client.Collections;
using Garvivik.Client.Data;
using Garvivik.Client.Logics.Domains.ToDo;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Logics;
using Garvivik.Shared.Media;

namespace Garvivik.Client.Logics.Domains.Calendar {
    /// <summary>
    ///     定常タスク。
    /// </summary>
    public class RoutineTask : Routine {
        /// <summary>
        /// Raw start reminder rows given to the constructor; StartReminders is derived from them,
        /// and Update compares against them when it rewrites the start reminders.
        /// </summary>
        private readonly IReadOnlyList<RoutineReminderData> _startReminderData;
        /// <summary>
        /// Raw end reminder rows; they feed EndReminders and are the existing set that Update
        /// compares against when it rewrites the end reminders.
        /// </summary>
        private readonly IReadOnlyList<RoutineReminderData> _endReminderData;

        /// <summary>
        /// Task row as loaded; Update and Delete write shallow clones of it, so this instance keeps
        /// the loaded values after those writes.
        /// </summary>
        [NotNull]
        private readonly RoutineTaskData _routineTaskData;

        /// <summary>
        /// Label rows of the routine, which can include inactive ones; GetLabels resolves them to
        /// ProjectLabel objects, and Update keys them by label definition id to find labels to
        /// deactivate.
        /// </summary>
        [NotNull]
        private readonly IReadOnlyList<TaskFamilyLabelData> _taskFamilyLabelsData;

        /// <summary>
        /// Caches that stay null until StartReminders or EndReminders is first read and are reused
        /// after that; the getters sort the margins, so duplicate margins in the rows collapse to
        /// one entry.
        /// </summary>
        private ImmutableSortedSet<MarginMinutes> _startReminders;
        private ImmutableSortedSet<MarginMinutes> _endReminders;

        /// <summary>
        ///     プロジェクト。Garvivik既定タスクの場合はInbox。
        /// </summary>
        [NotNull]
        public GarvivikProjectInfo Project => GarvivikApplication.Current.Calendar.CalendarSetItems.GarvivikProjectInfos.GetValueOrDefault(_routineTaskData.ProjectId) ??
                                              GarvivikApplication.Current.Calendar.CalendarSetItems.InboxProject;

        /// <summary>
        ///     コメント。
        /// </summary>
        public string Comment { get; }

        /// <summary>
        ///     場所。
        /// </summary>
        public string Location => _routineTaskData.Location ?? "";

        /// <summary>
        ///     星付き。
        /// </summary>
        public bool IsStarred => RoutinePreferenceData?.IsStarred == true;

        /// <summary>
        ///     事前リマインダの時間のリスト。
        /// </summary>
        public ImmutableSortedSet<MarginMinutes> StartReminders =>
            _startReminders ?? (_startReminders = _startReminderData.Select(x => x.MarginMinutes).OrderBy(x => x).ToImmutableSortedSet());

        /// <summary>
        ///     事後リマインダの時間のリスト。
        /// </summary>
        public ImmutableSortedSet<MarginMinutes> EndReminders =>
            _endReminders ?? (_endReminders = _endReminderData.Select(x => x.MarginMinutes).OrderBy(x => x).ToImmutableSortedSet());

        /// <summary>
        /// Attachment set id of the task row; FreezeAnomaly copies this same id into an exception,
        /// so the routine and the exception then point at one set.
        /// </summary>
        internal ClientAttachmentFileSetId? AttachmentFileSetId => _routineTaskData.AttachmentFileSetId;

        /// <summary>
        ///     添付ファイルのリスト。
        /// </summary>
        public IReadOnlyList<AttachmentFile> Images { get; }

        /// <summary>
        ///     カレンダーでの色。
        /// </summary>
        public Color Color => RoutinePreferenceData?.Color ?? _routineTaskData.CalendarColor ?? Project.Color;

        /// <summary>
        /// routinePreferenceData may be null; then IsStarred is false and Color falls back to the
        /// task row's calendar color, and then to the project's color.
        /// </summary>
        public RoutineTask([NotNull] RoutineData routineData,
            UserRoutineFamilyPreferenceData routinePreferenceData,
            [NotNull] RoutineTaskData routineTaskData,
            [NotNull] IReadOnlyList<TaskFamilyLabelData> taskFamilyLabelsData,
            [NotNull] IReadOnlyList<RoutineReminderData> startReminders,
            [NotNull] IReadOnlyList<RoutineReminderData> endReminders,
            [NotNull] IReadOnlyList<AttachmentFileData> images) : base(routineData, routinePreferenceData) {
            _routineTaskData = routineTaskData;
            _taskFamilyLabelsData = taskFamilyLabelsData;
            _startReminderData = startReminders;
            _endReminderData = endReminders;
            // If CorrectLineBreak yields null, Comment becomes an empty string, so the property
            // never holds null.
            Comment = TextHelper.CorrectLineBreak(routineTaskData.Comment) ?? "";
            // ToArray builds the AttachmentFile wrappers once, so every read of Images returns the
            // same objects.
            Images = images.Select(x => new AttachmentFile(x)).ToArray();
        }

        /// <summary>
        ///     ラベルをすべて列挙する。
        /// </summary>
        /// <returns>ラベルのシーケンス。</returns>
        public IReadOnlyList<ProjectLabel> GetLabels() => _taskFamilyLabelsData.Select(x => x.ProjectLabelDefinitionId)
            .Select(x => GarvivikApplication.Current.Calendar.CalendarSetItems.ProjectLabels.GetValueOrDefault(x)).WhereNotNull().OrderBy(x => x.Name).ToArray();

        /// <summary>
        ///     new 専用メソッドでは完了フラグが正しく同期されず稀に不整合が発生するので、修正処理を別途呼ぶ必要があります。
        /// </summary>
        internal static void CompleteIfNeeded(ClientRoutineId routineId, [NotNull] IHappySet<ICalendarRoutineRepository> updater) {
            // The routine is read fresh from the repository by id, so the check uses stored data
            // and not any RoutineTask instance in memory.
            var routine = updater.Repository.GetRoutineOrNull(routineId);
            // A routine that is missing or not a task returns here; a null routine gives a null
            // RoutineType, which also differs from Task.
            if (routine?.RoutineType != RoutineType.Task) return;
            var routineTask = updater.Repository.GetRoutineTaskOrNull(routineId);
            if (routineTask == null) return;
            // Inactive task rows are left untouched, so their Completed flag is not recomputed.
            if (!routineTask.IsActive) return;
            // Example: a routine that ends after three dates, with occurrences 1 and 3 finished,
            // gives false; once occurrence 2 is finished too, it gives true.
            var shouldComplete = IsCompleted(routine, updater.Repository);
            // When the stored flag already matches, nothing is written, and the routine is not
            // marked affected.
            if (routineTask.Attributes.HasFlag(RoutineTaskAttributes.Completed) == shouldComplete) return; // 修正不要
            if (shouldComplete) {
                routineTask.Attributes |= RoutineTaskAttributes.Completed;
            } else {
                routineTask.Attributes &= ~RoutineTaskAttributes.Completed;
            }
            // The task row is only stamped and updated when the flag actually changes, and the
            // routine is marked affected right after that.
            routineTask.ClientUpdatedAt = updater.Now;
            updater.Repository.Update(routineTask);
            updater.CalendarUpdater.MarkAsAffected(routine.RoutineId);
        }

        /// <summary>
        /// Returns true only when the routine has an end date and every occurrence that counts has
        /// a Finished status. Exception rows are judged first, and then the regular dates, with
        /// each repeat order judged at most once.
        /// </summary>
        private static bool IsCompleted(RoutineData routine, ICalendarRoutineRepository repo) {
            var routineDateProvider = routine.ToRoutineDateProvider();
            // A routine with no end date never reaches completion, however many of its occurrences
            // are finished.
            if (routineDateProvider.FinishSettings.RepeatEndsOn == null) return false; // 永久なので常に未完了
            // Repeat orders that have a Finished status; an order with no status row counts as
            // unfinished.
            var completedRepeats = repo.GetTaskStatuses(routine.RoutineId).Where(x => x.Status == TaskStatus.Finished).Select(x => x.RepeatOrder)
                .ToHashSet();
            // Holds the repeat orders already judged. An exception claims its order before the
            // regular date loop sees it, and a second exception with the same order is skipped.
            var considered = new HashSet<RepeatOrder>();
            foreach (var anomalyRoutine in repo.GetAnomalyRoutines(routine.RoutineId)) {
                // The order is added before the cancelled and type checks. So a cancelled or
                // non-task exception also removes its date from the loop below, and a deleted
                // occurrence never blocks completion.
                if (!considered.Add(anomalyRoutine.RepeatOrder)) continue;
                if (anomalyRoutine.Attributes.HasFlag(AnomalyRoutineAttributes.Cancelled)) continue; // 削除済み
                if (anomalyRoutine.AnomalyRoutineType != AnomalyRoutineType.Task) continue; // 対象外
                if (!completedRepeats.Contains(anomalyRoutine.RepeatOrder)) return false; // 変則日付にタスクが存在＝未完了が残っている
            }
            // Example: dates with counts 1, 2 and 3, a cancelled exception at 2, and finished
            // orders {1, 3} give true, because order 2 is already in considered.
            foreach (var repeatOrder in routineDateProvider.EnumerateDates().Select(x => x.Count.ToRepeatOrder())) {
                if (!considered.Add(repeatOrder)) continue;
                // The first regular date with no Finished status ends the check with false.
                if (!completedRepeats.Contains(repeatOrder)) return false; // 見つからないということは、作られていない＝そもそも未完了ということになる
            }
            return true;
        }

        /// <summary>
        /// Marks the routine affected and can clear the task row's attachment id. It empties the
        /// routine's attachment set and the sets owned by overriding exceptions, resets those
        /// exceptions, and then deletes the routine by id.
        /// </summary>
        internal override void Delete(IReadOnlyCollection<ClientAttachmentFileSetId?> treatedAttachmentFiles,
            IHappySet<ICalendarRoutineRepository> updater, bool clearAttachmentFileSetId = false) {
            updater.CalendarUpdater.MarkAsAffected(RoutineId);
            var routineTaskData = _routineTaskData;
            // The id is cleared on a clone, so _routineTaskData still holds the old id, and that
            // id is used below to empty the set.
            if (routineTaskData.AttachmentFileSetId != null && clearAttachmentFileSetId) {
                var old = routineTaskData.ShallowClone();
                old.AttachmentFileSetId = null;
                updater.Repository.Update(old);
            }
            var routineId = RoutineId;
            var attachmentFileEdit = AttachmentFileEdit.CreateInstance();
            // タスクの添付ファイルを削除する
            var treated = new HashSet<ClientAttachmentFileSetId?>(treatedAttachmentFiles); // 重複処理回避する
            // Add returns false when this id was already handled, so a set is not emptied twice.
            // The existing comment states that passing an empty file list removes the task's
            // attachments.
            if (treated.Add(routineTaskData.AttachmentFileSetId)) {
                attachmentFileEdit.CreateOrUpdateOrDelete(routineTaskData.AttachmentFileSetId, AttachmentTargetType.Task, new IAttachmentFile[0],
                    updater.Now, updater.Repository);
                treated.Add(routineTaskData.AttachmentFileSetId);
            }
            // Exception rows are read by routine id, so this has to run before the routine is
            // deleted at the end.
            foreach (var anomaly in updater.Repository.GetAnomalyRoutines(routineId)) {
                // Cancelled exceptions are skipped even if they still hold an attachment id.
                if (anomaly.Attributes.HasFlag(AnomalyRoutineAttributes.Cancelled)) continue; // 削除済み・無視
                AnomalyScheduleData anomalyScheduleData;
                // Only Schedule and Task exceptions are handled; any other type is left unchanged.
                switch (anomaly.AnomalyRoutineType) {
                    case AnomalyRoutineType.Schedule:
                        anomalyScheduleData = updater.Repository.GetAnomalyScheduleOrNull(anomaly.AnomalyRoutineId);
                        // An exception without the OverrideAttachmentFile flag uses the routine's data, so it
                        // has no attachment of its own to remove.
                        if (anomalyScheduleData == null || !anomalyScheduleData.Attributes.HasFlag(AnomalyScheduleAttributes.OverrideAttachmentFile))
                            continue; // 本体の情報を使用する＝カスタマイズされていない
                        if (anomalyScheduleData.AttachmentFileSetId == null) continue; // 添付なし（発生しない）
                        // treated is shared with the routine's own set. A set that FreezeAnomaly
                        // shared with the routine is emptied only once, but every exception still
                        // gets its id cleared below.
                        if (treated.Add(anomalyScheduleData.AttachmentFileSetId)) {
                            // Schedule exceptions are emptied with AttachmentTargetType.Schedule,
                            // while the routine and task exceptions use Task.
                            attachmentFileEdit.CreateOrUpdateOrDelete(anomalyScheduleData.AttachmentFileSetId, AttachmentTargetType.Schedule,
                                new IAttachmentFile[0], updater.Now, updater.Repository);
                        }
                        // 変則日付を編集モードに変更して添付ファイルを無効化する
                        anomalyScheduleData.AttachmentFileSetId = null;
                        // Clearing OverrideAttachmentFile together with the attachment id makes the exception
                        // fall back to the routine's data again.
                        anomalyScheduleData.Attributes &= ~AnomalyScheduleAttributes.OverrideAttachmentFile;
                        // The schedule exception is rewritten even when its set was already
                        // emptied by an earlier step.
                        anomalyScheduleData.ClientUpdatedAt = updater.Now;
                        updater.Repository.Update(anomalyScheduleData);
                        break;
                    case AnomalyRoutineType.Task:
                        var anomalyTask = updater.Repository.GetAnomalyTaskOrNull(anomaly.AnomalyRoutineId);
                        // Only task exceptions flagged with OverrideAttachmentFile own a set; others show the
                        // routine's attachments.
                        if (anomalyTask == null || !anomalyTask.Attributes.HasFlag(AnomalyTaskAttributes.OverrideAttachmentFile)) continue; // 本体の情報を使用する＝カスタマイズされていない
                        if (anomalyTask.AttachmentFileSetId == null) continue; // 添付なし（発生しない）
                        // Same once-only rule as the schedule case, using the shared treated set.
                        if (treated.Add(anomalyTask.AttachmentFileSetId)) {
                            attachmentFileEdit.CreateOrUpdateOrDelete(anomalyTask.AttachmentFileSetId, AttachmentTargetType.Task,
                                new IAttachmentFile[0], updater.Now, updater.Repository);
                        }
                        // 変則日付を編集モードに変更して添付ファイルを無効化する
                        anomalyTask.AttachmentFileSetId = null;
                        // Clearing the OverrideAttachmentFile flag keeps flag and id consistent, so the
                        // exception no longer claims its own attachments.
                        anomalyTask.Attributes &= ~AnomalyTaskAttributes.OverrideAttachmentFile;
                        // Stamped and saved so the cleared id and flag are stored before the
                        // routine row is deleted.
                        anomalyTask.ClientUpdatedAt = updater.Now;
                        updater.Repository.Update(anomalyTask);
                        break;
                }
            }
            // The routine row is deleted last, after all exception rows it owns have been read and
            // rewritten.
            updater.Repository.Delete(routineId, updater.Now);
        }

        /// <summary>
        ///     固定された変則日付の情報を更新する。
        /// </summary>
        /// <param name="anomalyRoutineData">影響を受ける変則日付。</param>
        /// <param name="anomalyTaskData">影響を受ける変則日付。</param>
        /// <param name="updateParameters">更新内容。</param>
        /// <param name="updater">更新を行う feed。</param>
        /// <returns>固定された変則日付のタスク。</returns>
        internal static AnomalyTaskData CascadeAnomaly(AnomalyRoutineData anomalyRoutineData, AnomalyTaskData anomalyTaskData,
            RoutineTaskUpdateParameters updateParameters, IHappySet<ICalendarRoutineRepository> updater) {
            // Drops an exception's own values for each field that the routine update changes, so
            // the occurrence takes the routine's new value. The title is handled before the type
            // check, so non-task exceptions also lose their title override.
            var ar = anomalyRoutineData.ShallowClone();
            // A null Title on the exception means the routine's title is used; it is written only
            // when an override existed.
            if (updateParameters.Title.RequireUpdate) {
                if (ar.Title != null) {
                    ar.Title = null;
                    ar.ClientUpdatedAt = updater.Now;
                    updater.Repository.Update(ar);
                }
            }
            // Non-task exceptions, and task exceptions without a task row, return null after the
            // title step.
            if (anomalyRoutineData.AnomalyRoutineType != AnomalyRoutineType.Task) return null;
            if (anomalyTaskData == null) return null;
            // Changes collect on a clone, and the clone is written at most once at the end.
            var at = anomalyTaskData.ShallowClone();
            var updated = false;
            if (updateParameters.Comment.RequireUpdate && at.Comment != null) {
                at.Comment = null;
                updated = true;
            }
            if (updateParameters.Location.RequireUpdate && at.Location != null) {
                at.Location = null;
                updated = true;
            }
            // The exception's preference row is changed in place; setting IsStarred to null means
            // the routine's star is used.
            if (updateParameters.IsStarred.RequireUpdate) {
                var ip = updater.Repository.GetPreferenceOrNull(RoutineFamilyType.Anomaly, new AnyOfObjectId<ClientRoutineId, ClientAnomalyRoutineId>(ar.AnomalyRoutineId));
                if (ip != null && ip.IsStarred != null) {
                    ip.IsStarred = null;
                    ip.ClientUpdatedAt = updater.Now;
                    updater.Repository.Update(ip);
                }
            }
            // Labels are reset only when the exception overrides them: all of its label rows are
            // deactivated and the override flag is cleared.
            if (updateParameters.LabelIds.RequireUpdate) {
                if (at.Attributes.HasFlag(AnomalyTaskAttributes.OverrideLabel)) {
                    foreach (var label in updater.Repository.GetLabels(TaskFamilyType.Anomaly, new AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId>(ar.AnomalyRoutineId))) {
                        label.IsActive = false;
                        label.ClientUpdatedAt = updater.Now;
                        updater.Repository.Update(label);
                    }
                    at.Attributes &= ~AnomalyTaskAttributes.OverrideLabel;
                    updated = true;
                }
            }
            // A single OverrideReminder flag covers both lists, so a change to either the start or
            // the end reminders deletes all of the exception's start and end reminder rows.
            if (updateParameters.StartReminders.RequireUpdate || updateParameters.EndReminders.RequireUpdate) {
                if (at.Attributes.HasFlag(AnomalyTaskAttributes.OverrideReminder)) {
                    foreach (var r in updater.Repository.GetReminders(ar.AnomalyRoutineId, AnomalyRoutineReminderType.Start))
                        updater.Repository.Delete(r.AnomalyRoutineReminderId, updater.Now);
                    foreach (var r in updater.Repository.GetReminders(ar.AnomalyRoutineId, AnomalyRoutineReminderType.End))
                        updater.Repository.Delete(r.AnomalyRoutineReminderId, updater.Now);
                    at.Attributes &= ~AnomalyTaskAttributes.OverrideReminder;
                    updated = true;
                }
            }
            // The task exception is written only if something changed, but the clone is returned
            // either way.
            if (updated) {
                at.ClientUpdatedAt = updater.Now;
                updater.Repository.Update(at);
            }
            return at;
        }

        /// <summary>
        ///     固定されていない変則日付の情報を固定化する。
        /// </summary>
        /// <param name="userId">操作するユーザ識別子。</param>
        /// <param name="anomalyRoutineData">影響を受ける変則日付。</param>
        /// <param name="anomalyTaskData">影響を受ける変則日付。</param>
        /// <param name="updateParameters">更新内容。</param>
        /// <param name="updater">更新を行う feed。</param>
        /// <returns>固定された変則日付のタスク。</returns>
        internal AnomalyTaskData FreezeAnomaly(UserId userId, AnomalyRoutineData anomalyRoutineData, AnomalyTaskData anomalyTaskData,
            RoutineTaskUpdateParameters updateParameters, IHappySet<ICalendarRoutineRepository> updater) {
            // Before the routine changes, copies the routine's current values into the exception
            // for each field being updated, so this occurrence keeps what it shows now. Fields the
            // exception already overrides are kept as they are.
            var anomalyRoutineId = anomalyRoutineData.AnomalyRoutineId;
            var ar = anomalyRoutineData.ShallowClone();
            if (updateParameters.Title.RequireUpdate) {
                // A title is copied only when the exception has none, so an existing override
                // stays.
                if (ar.Title == null) {
                    ar.Title = Title;
                    ar.ClientUpdatedAt = updater.Now;
                    updater.Repository.Update(ar);
                }
            }
            // As in CascadeAnomaly, the title step runs for every exception type, and only task
            // exceptions with a task row go on.
            if (anomalyRoutineData.AnomalyRoutineType != AnomalyRoutineType.Task) return null;
            if (anomalyTaskData == null) return null;
            var at = anomalyTaskData.ShallowClone();
            var updated = false;
            if (updateParameters.Comment.RequireUpdate) {
                // A null comment means the routine's comment is used, so the current Comment is
                // frozen into the exception.
                if (at.Comment == null) {
                    at.Comment = Comment;
                    updated = true;
                }
            }
            if (updateParameters.Location.RequireUpdate) {
                if (at.Location == null) {
                    at.Location = Location;
                    updated = true;
                }
            }
            // A missing preference row is inserted. An existing row gets the routine's IsStarred
            // even if it already held a value, unlike comment and location.
            if (updateParameters.IsStarred.RequireUpdate) {
                var ip = updater.Repository.GetPreferenceOrNull(RoutineFamilyType.Anomaly, new AnyOfObjectId<ClientRoutineId, ClientAnomalyRoutineId>(ar.AnomalyRoutineId));
                if (ip == null) {
                    ip = new UserRoutineFamilyPreferenceData {
                        UserId = userId,
                        RoutineFamilyType = RoutineFamilyType.Anomaly,
                        RoutineFamilyId = new AnyOfObjectId<ClientRoutineId, ClientAnomalyRoutineId>(ar.AnomalyRoutineId),
                        Color = null,
                        IsStarred = IsStarred,
                        ClientCreatedAt = updater.Now,
                        ClientUpdatedAt = updater.Now,
                        ClientDeletedAt = null
                    };
                    updater.Repository.Insert(ip);
                } else {
                    ip.IsStarred = IsStarred;
                    ip.ClientUpdatedAt = updater.Now;
                    updater.Repository.Update(ip);
                }
            }
            // Labels are frozen only if the exception does not already override them.
            if (updateParameters.LabelIds.RequireUpdate) {
                if (!at.Attributes.HasFlag(AnomalyTaskAttributes.OverrideLabel)) {
                    // Built from GetLabels, so only label ids that resolve to a known ProjectLabel
                    // are frozen; unresolved ids are dropped.
                    var labelIds = GetLabels().Select(x => x.Id).ToHashSet();
                    // Exception label rows not in the frozen set are deactivated, and rows in the
                    // set are left for the loop below.
                    foreach (var taskFamilyLabels in updater.Repository.GetLabels(TaskFamilyType.Anomaly, new AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId>(anomalyRoutineId))) {
                        if (!labelIds.Contains(taskFamilyLabels.ProjectLabelDefinitionId)) {
                            taskFamilyLabels.IsActive = false;
                            taskFamilyLabels.ClientUpdatedAt = updater.Now;
                            updater.Repository.Update(taskFamilyLabels);
                        }
                    }
                    // Each frozen label gets an active row, either by reactivating a stored row or
                    // by inserting a new one; afterwards the exception's active labels equal
                    // labelIds.
                    foreach (var labelId in labelIds) {
                        var tfl = updater.Repository.GetLabelOrNull(anomalyRoutineId, labelId);
                        if (tfl == null) {
                            tfl = new TaskFamilyLabelData {
                                TaskFamilyType = TaskFamilyType.Anomaly,
                                TaskFamilyId = new AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId>(anomalyRoutineId),
                                LabelType = ProjectLabelType.Global,
                                ProjectLabelDefinitionId = labelId,
                                IsActive = true,
                                ClientCreatedAt = updater.Now,
                                ClientUpdatedAt = updater.Now,
                                ClientDeletedAt = null
                            };
                            updater.Repository.Insert(tfl);
                        } else {
                            tfl.IsActive = true;
                            tfl.ClientUpdatedAt = updater.Now;
                            updater.Repository.Update(tfl);
                        }
                    }
                    at.Attributes |= AnomalyTaskAttributes.OverrideLabel;
                    updated = true;
                }
            }
            // 事前・事後リマインダ
            if (updateParameters.StartReminders.RequireUpdate || updateParameters.EndReminders.RequireUpdate) {
                if (!at.Attributes.HasFlag(AnomalyTaskAttributes.OverrideReminder)) {
                    // Local factory for exception reminder rows; it captures userId, the exception
                    // id and the updater's time.
                    AnomalyRoutineReminderData Create(MarginMinutes x, AnomalyRoutineReminderType y) => new AnomalyRoutineReminderData {
                        UserId = userId,
                        AnomalyRoutineId = anomalyRoutineId,
                        AnomalyRoutineReminderType = y,
                        MarginMinutes = x,
                        ClientCreatedAt = updater.Now,
                        ClientUpdatedAt = updater.Now,
                        ClientDeletedAt = null
                    };
                    // Passes the exception's current start reminder rows and the routine's
                    // StartReminders, keyed by MarginMinutes, with callbacks to create, insert and
                    // delete rows.
                    CalendarItem.UpdateReminders(updater.Repository.GetReminders(anomalyRoutineId, AnomalyRoutineReminderType.Start),
                        StartReminders, x => x.MarginMinutes,
                        x => Create(x, AnomalyRoutineReminderType.Start),
                        x => updater.Repository.Insert(x), x => updater.Repository.Delete(x.AnomalyRoutineReminderId, updater.Now));
                    // Same for end reminders, using the routine's EndReminders as the target
                    // margins.
                    CalendarItem.UpdateReminders(updater.Repository.GetReminders(anomalyRoutineId, AnomalyRoutineReminderType.End),
                        EndReminders, x => x.MarginMinutes,
                        x => Create(x, AnomalyRoutineReminderType.End),
                        x => updater.Repository.Insert(x), x => updater.Repository.Delete(x.AnomalyRoutineReminderId, updater.Now));
                    at.Attributes |= AnomalyTaskAttributes.OverrideReminder;
                    updated = true;
                }
            }
            // The exception takes the routine's attachment set id itself and not a copy, so both
            // then refer to one set; Delete's treated set handles this sharing.
            if (updateParameters.AttachmentFileSetId.RequireUpdate) {
                if (!at.Attributes.HasFlag(AnomalyTaskAttributes.OverrideAttachmentFile)) {
                    at.AttachmentFileSetId = AttachmentFileSetId;
                    at.Attributes |= AnomalyTaskAttributes.OverrideAttachmentFile;
                    updated = true;
                }
            }
            // Written once, after all frozen fields and flags are set on the clone.
            if (updated) {
                at.ClientUpdatedAt = updater.Now;
                updater.Repository.Update(at);
            }
            return at;
        }

        /// <summary>
        /// Creates an exception for one occurrence, or reuses a stored one, with every override
        /// reset, so the occurrence starts out using all of the routine's values. Returns the
        /// exception id.
        /// </summary>
        internal override ClientAnomalyRoutineId CreateAnomaly(RepeatOrder repeatOrder, IHappySet<ICalendarRoutineRepository> updater) {
            updater.CalendarUpdater.MarkAsAffected(RoutineId);
            // The routine is already marked affected when an order with no date throws here.
            var date = GetDate(repeatOrder) ??
                       throw new ArgumentException($"RepeatOrder {repeatOrder} に該当する日付が存在しません。", nameof(repeatOrder));
            // A stored row for the same occurrence, such as a cancelled one, is reused and reset
            // instead of adding a second row.
            var anomalyRoutine = updater.Repository.GetAnomalyRoutineOrNull(RoutineId, repeatOrder);
            if (anomalyRoutine != null) {
                anomalyRoutine.IsActive = true;
                anomalyRoutine.AnomalyRoutineType = AnomalyRoutineType.Task;
                // Zero clears every flag, including Cancelled, so a deleted occurrence shows
                // again.
                anomalyRoutine.Attributes = 0;
                anomalyRoutine.Title = null;
                // The start date comes from the routine's date for this order, and null times and
                // all-day mean the routine's values are used.
                anomalyRoutine.StartDate = date;
                anomalyRoutine.StartTime = null;
                anomalyRoutine.EndTime = null;
                anomalyRoutine.IsAllDay = null;
                anomalyRoutine.ClientUpdatedAt = updater.Now;
                updater.Repository.Update(anomalyRoutine);
            } else {
                anomalyRoutine = new AnomalyRoutineData {
                    RoutineId = RoutineId,
                    RepeatOrder = repeatOrder,
                    IsActive = true,
                    AnomalyRoutineType = AnomalyRoutineType.Task,
                    Attributes = 0,
                    Title = null,
                    StartDate = date,
                    StartTime = null,
                    EndTime = null,
                    IsAllDay = null,
                    ClientCreatedAt = updater.Now,
                    ClientUpdatedAt = updater.Now,
                    ClientDeletedAt = null
                };
                // Insert returns the new id; it is stored on the row because the task row below is
                // keyed by it.
                anomalyRoutine.AnomalyRoutineId = updater.Repository.Insert(anomalyRoutine);
            }
            // All nulls and zero attributes mean the task exception uses every routine value, with
            // no project, color, comment, location, label, reminder or attachment override.
            var anomalyTask = updater.Repository.GetAnomalyTaskOrNull(anomalyRoutine.AnomalyRoutineId);
            if (anomalyTask != null) {
                anomalyTask.IsActive = true;
                anomalyTask.ProjectId = null;
                anomalyTask.CalendarColor = null;
                anomalyTask.Comment = null;
                anomalyTask.Location = null;
                anomalyTask.Attributes = 0;
                anomalyTask.AttachmentFileSetId = null;
                anomalyTask.ClientUpdatedAt = updater.Now;
                updater.Repository.Update(anomalyTask);
            } else {
                updater.Repository.Insert(new AnomalyTaskData {
                    AnomalyRoutineId = anomalyRoutine.AnomalyRoutineId,
                    IsActive = true,
                    ProjectId = null,
                    CalendarColor = null,
                    Comment = null,
                    Location = null,
                    Attributes = 0,
                    AttachmentFileSetId = null,
                    ClientCreatedAt = updater.Now,
                    ClientUpdatedAt = updater.Now,
                    ClientDeletedAt = null
                });
            }
            // The id belongs to either the reused or the inserted exception row.
            return anomalyRoutine.AnomalyRoutineId;
        }

        /// <summary>
        /// Fixed user-facing message texts for finishing past tasks and for un-finishing only the
        /// current task.
        /// </summary>
        public static class Messages {
            public static string FinishPastTasksMessage { get; } = "今日以前のタスクを完了しました。";
            public static string UnfinishCurrentTaskOnlyMessage { get; } = "未完了への変更はこのタスクのみ適用されました。";
        }

        /// <summary>
        /// A disabled repeat or a missing start or end returns a failure with a null id before
        /// anything is written.
        /// </summary>
        internal static LogicResult<ClientRoutineId?> Create(EditedTask edited) {
            if (!edited.Routine.IsEnabled) return LogicResult.Failure<ClientRoutineId?>(null, null);
            if (edited.StartsAt == null) return LogicResult.Failure<ClientRoutineId?>(null, null);
            if (edited.EndsAt == null) return LogicResult.Failure<ClientRoutineId?>(null, null);

            var userId = GarvivikApplication.Current.UserContext.UserId;
            var attachmentFileEdit = AttachmentFileEdit.CreateInstance();
            // Everything runs in one transaction: the attachment set is created first, then the
            // routine rows reference its id.
            using (var updater = HappySet.Create(() => DbRepositories.CalendarRoutineWithTransaction())) {
                // A null id asks for a new set; its result id becomes the task row's attachment
                // set id.
                var r = attachmentFileEdit.CreateOrUpdateOrDelete(null, AttachmentTargetType.Task, edited.AttachmentFiles, updater.Now, updater.Repository);
                var position = updater.Repository.GetLastTaskPosition(edited.ProjectId);
                // Only the date part of StartsAt is passed as the repeat start.
                var res = Create(userId, position, r.ResultId, edited, edited.StartsAt.Value.Date, updater);
                // Reached only if every insert succeeded; an exception skips CompleteTransaction,
                // and the using block disposes the updater.
                updater.Repository.CompleteTransaction();
                return LogicResult.Success<ClientRoutineId?>(res);
            }
        }

        internal static ClientRoutineId Create(UserId userId, int position, ClientAttachmentFileSetId? attachmentFileSetId, EditedTask edited,
            UserDate repeatStartsOn, IHappySet<ICalendarItemCommonRepository> updater) {
            // The stored RepeatStartsOn is the first valid date the repeat rule yields from
            // repeatStartsOn, with no finish setting; the `!` assumes such a date exists.
            var repeatStartsOnDate = edited.Routine.GetRepeatSettings().ToDateProvider(repeatStartsOn, RoutineFinishSettings.None).FirstValidDate!.Value.Date;
            // All-day tasks store null times. FinishType is Date when an end date is given and
            // Unlimited otherwise, and RepeatCount stays null.
            var routine = new RoutineData {
                CreatorUserId = userId,
                RoutineType = RoutineType.Task,
                Title = edited.Title,
                StartTime = edited.IsAllday ? null : edited.StartsAt?.TimeOfDay,
                EndTime = edited.IsAllday ? null : edited.EndsAt?.TimeOfDay,
                IsAllDay = edited.IsAllday,
                TimeZone = GarvivikApplication.Current.Clock.TimeZone,
                Attributes = 0,
                Interval = edited.Routine.Interval,
                RepeatType = edited.Routine.RepeatType,
                RepeatParameter1 = edited.Routine.RepeatParameter1,
                RepeatParameter2 = edited.Routine.RepeatParameter2,
                RepeatStartsOn = repeatStartsOnDate,
                FinishType = edited.Routine.RepeatEndsOn == null ? RepeatFinishType.Unlimited : RepeatFinishType.Date,
                RepeatCount = null,
                RepeatEndsOn = edited.Routine.RepeatEndsOn,
                ClientCreatedAt = updater.Now,
                ClientUpdatedAt = updater.Now,
                ClientDeletedAt = null
            };
            // The id returned by Insert keys every row inserted after it.
            routine.RoutineId = updater.Repository.Insert(routine);
            updater.CalendarUpdater.MarkAsAffected(routine.RoutineId);
            var routineTask = new RoutineTaskData {
                RoutineId = routine.RoutineId,
                IsActive = true,
                ProjectId = edited.ProjectId,
                Attributes = 0,
                CalendarColor = null,
                Comment = edited.Comment,
                Location = edited.Location,
                AttachmentFileSetId = attachmentFileSetId,
                ClientCreatedAt = updater.Now,
                ClientUpdatedAt = updater.Now,
                ClientDeletedAt = null
            };
            updater.Repository.Insert(routineTask);
            // One active global label row is inserted for each edited label id.
            foreach (var taskFamilyLabel in edited.LabelIds.Select(x => new TaskFamilyLabelData {
                TaskFamilyType = TaskFamilyType.Routine,
                TaskFamilyId = new AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId>(routine.RoutineId),
                LabelType = ProjectLabelType.Global,
                ProjectLabelDefinitionId = x,
                IsActive = true,
                ClientCreatedAt = updater.Now,
                ClientUpdatedAt = updater.Now,
                ClientDeletedAt = null
            }).ToArray()) updater.Repository.Insert(taskFamilyLabel);
            // A preference row is always inserted, with no color and the edited star state.
            var userRoutineFamilyPreference = new UserRoutineFamilyPreferenceData {
                UserId = userId,
                RoutineFamilyType = RoutineFamilyType.Routine,
                RoutineFamilyId = new AnyOfObjectId<ClientRoutineId, ClientAnomalyRoutineId>(routine.RoutineId),
                Color = null,
                IsStarred = edited.IsStarred,
                ClientCreatedAt = updater.Now,
                ClientUpdatedAt = updater.Now,
                ClientDeletedAt = null
            };
            updater.Repository.Insert(userRoutineFamilyPreference);
            // Stores the position read from GetLastTaskPosition as the task's position in its
            // project.
            var uptfp = new UserTaskFamilyPositionData {
                UserId = userId,
                ProjectId = edited.ProjectId,
                Position = position,
                TaskFamilyType = TaskFamilyType.Routine,
                TaskFamilyId = new AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId>(routine.RoutineId),
                ClientCreatedAt = updater.Now,
                ClientUpdatedAt = updater.Now,
                ClientDeletedAt = null
            };
            updater.Repository.Insert(uptfp);
            // Start and end reminders become one array of rows that differ only in
            // RoutineReminderType.
            var reminders = EnumerableEx.Concat(new IEnumerable<RoutineReminderData>[] {
                edited.StartReminders.Select(x => new RoutineReminderData {
                    UserId = userId,
                    RoutineId = routine.RoutineId,
                    RoutineReminderType = RoutineReminderType.Start,
                    MarginMinutes = x,
                    ClientCreatedAt = updater.Now,
                    ClientUpdatedAt = updater.Now,
                    ClientDeletedAt = null
                }),
                edited.EndReminders.Select(x => new RoutineReminderData {
                    UserId = userId,
                    RoutineId = routine.RoutineId,
                    RoutineReminderType = RoutineReminderType.End,
                    MarginMinutes = x,
                    ClientCreatedAt = updater.Now,
                    ClientUpdatedAt = updater.Now,
                    ClientDeletedAt = null
                })
            }).ToArray();
            if (reminders.Any())
                foreach (var reminder in reminders) updater.Repository.Insert(reminder);
            // Returns the routine id; the caller commits the transaction.
            return routine.RoutineId;
        }

        /// <summary>
        /// Writes only the parts whose parameters have RequireUpdate set. All writes go to clones
        /// or fresh rows, so this instance keeps showing the old values afterwards.
        /// </summary>
        internal void Update(UserId userId, RoutineTaskUpdateParameters parameters, IHappySet<ICalendarRoutineRepository> updater) {
            var routineId = RoutineId;
            updater.CalendarUpdater.MarkAsAffected(routineId);
            // 定常情報
            var routineUpdated = false;
            var routineData = RoutineData.ShallowClone();
            // The routine row is forced back to Task type; this is written even when no title
            // update is asked for.
            if (routineData.RoutineType != RoutineType.Task) {
                routineData.RoutineType = RoutineType.Task;
                routineUpdated = true;
            }
            if (parameters.Title.RequireUpdate) {
                routineData.Title = parameters.Title.Value;
                routineUpdated = true;
            }
            if (routineUpdated) {
                routineData.ClientUpdatedAt = updater.Now;
                updater.Repository.Update(routineData);
            }
            // 定常タスク
            var routineTaskUpdated = false;
            var routineTaskData = _routineTaskData.ShallowClone();
            // A task row marked inactive is reactivated by any update.
            if (!routineTaskData.IsActive) { // 物理削除済みである
                routineTaskData.IsActive = true;
                routineTaskUpdated = true;
            }
            if (parameters.ProjectId.RequireUpdate) {
                routineTaskData.ProjectId = parameters.ProjectId.Value;
                routineTaskUpdated = true;
            }
            if (parameters.Comment.RequireUpdate) {
                routineTaskData.Comment = parameters.Comment.Value;
                routineTaskUpdated = true;
            }
            if (parameters.Location.RequireUpdate) {
                routineTaskData.Location = parameters.Location.Value;
                routineTaskUpdated = true;
            }
            if (parameters.AttachmentFileSetId.RequireUpdate) {
                routineTaskData.AttachmentFileSetId = parameters.AttachmentFileSetId.Value;
                routineTaskUpdated = true;
            }
            if (routineTaskUpdated) {
                routineTaskData.ClientUpdatedAt = updater.Now;
                updater.Repository.Update(routineTaskData);
            }
            // ラベルID
            if (parameters.LabelIds.RequireUpdate) {
                // Keyed by label definition id, including inactive rows; ToDictionary throws if
                // two rows share one id.
                var existing = _taskFamilyLabelsData.ToDictionary(x => x.ProjectLabelDefinitionId);
                // Example: active labels {A, B} and new ids {B, C}: A is deactivated here, B is
                // found active below and left as is, and C is reactivated or inserted.
                foreach (var old in existing.Where(x => x.Value.IsActive).Select(x => x.Key).Except(parameters.LabelIds.Value)) {
                    var newData = existing[old].ShallowClone();
                    newData.IsActive = false;
                    newData.ClientUpdatedAt = updater.Now;
                    updater.Repository.Update(newData);
                }
                foreach (var newId in parameters.LabelIds.Value) {
                    // Read from the repository and not from _taskFamilyLabelsData, so an inactive
                    // stored row is reused instead of a duplicate being inserted.
                    var newData = updater.Repository.GetLabelOrNull(routineId, newId);
                    if (newData != null) {
                        if (!newData.IsActive) {
                            newData.IsActive = true;
                            newData.ClientUpdatedAt = updater.Now;
                            updater.Repository.Update(newData);
                        }
                    } else {
                        updater.Repository.Insert(new TaskFamilyLabelData {
                            TaskFamilyType = TaskFamilyType.Routine,
                            TaskFamilyId = new AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId>(routineId),
                            LabelType = ProjectLabelType.Global,
                            ProjectLabelDefinitionId = newId,
                            IsActive = true,
                            ClientCreatedAt = updater.Now,
                            ClientUpdatedAt = updater.Now,
                            ClientDeletedAt = null
                        });
                    }
                }
            }
            // 事前リマインダ
            if (parameters.StartReminders.RequireUpdate) {
                // Compares against the reminder rows from construction time, with callbacks that
                // insert new rows and delete rows by reminder id.
                CalendarItem.UpdateReminders(_startReminderData, parameters.StartReminders.Value, x => x.MarginMinutes,
                    x => new RoutineReminderData {
                        UserId = userId,
                        RoutineId = routineId,
                        RoutineReminderType = RoutineReminderType.Start,
                        MarginMinutes = x,
                        ClientCreatedAt = updater.Now,
                        ClientUpdatedAt = updater.Now,
                        ClientDeletedAt = null
                    }, x => updater.Repository.Insert(x), x => updater.Repository.Delete(x.RoutineReminderId, updater.Now));
            }
            // 事後リマインダ
            if (parameters.EndReminders.RequireUpdate) {
                // Same as the start reminders, with End type rows.
                CalendarItem.UpdateReminders(_endReminderData, parameters.EndReminders.Value, x => x.MarginMinutes,
                    x => new RoutineReminderData {
                        UserId = userId,
                        RoutineId = routineId,
                        RoutineReminderType = RoutineReminderType.End,
                        MarginMinutes = x,
                        ClientCreatedAt = updater.Now,
                        ClientUpdatedAt = updater.Now,
                        ClientDeletedAt = null
                    }, x => updater.Repository.Insert(x), x => updater.Repository.Delete(x.RoutineReminderId, updater.Now));
            }
            // お気に入り
            if (parameters.IsStarred.RequireUpdate) {
                // Cloned so the instance's preference data is unchanged; a routine without a
                // preference row gets one inserted.
                var routineFamilyPreference = RoutinePreferenceData?.ShallowClone();
                if (routineFamilyPreference == null) {
                    routineFamilyPreference = new UserRoutineFamilyPreferenceData {
                        UserId = userId,
                        RoutineFamilyType = RoutineFamilyType.Routine,
                        RoutineFamilyId = new AnyOfObjectId<ClientRoutineId, ClientAnomalyRoutineId>(routineId),
                        Color = null,
                        IsStarred = parameters.IsStarred.Value,
                        ClientCreatedAt = updater.Now,
                        ClientUpdatedAt = updater.Now,
                        ClientDeletedAt = null
                    };
                    updater.Repository.Insert(routineFamilyPreference);
                } else {
                    routineFamilyPreference.IsStarred = parameters.IsStarred.Value;
                    routineFamilyPreference.ClientUpdatedAt = updater.Now;
                    updater.Repository.Update(routineFamilyPreference);
                }
            }
        }
    }
}
