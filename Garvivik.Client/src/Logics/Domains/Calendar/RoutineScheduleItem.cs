/*
 * Represents one occurrence of a repeating routine, identified by the routine id plus its repeat
 * order, and reads its comment, location, reminders, images, calendar, label and color from the
 * shared RoutineSchedule. Changes are made through a scope: All rewrites or replaces the whole
 * routine, Only writes a per-occurrence anomaly row that overrides this occurrence, and After
 * either splits the series at a date or updates it while anomalies keep the occurrences before
 * that date. Each writing entry point opens a repository set with a transaction and marks the
 * routine as affected. It then does its work through private helpers that share that set and calls
 * CompleteTransaction last, so a thrown exception leaves the transaction uncompleted. Attachment
 * sets are cloned before they are changed on every path except UpdateAll, which edits the
 * routine's set in place.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using JetBrains.Annotations;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Collections;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Logics;
using Garvivik.Shared.Media;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    /// <summary>
    /// ルーティンの繰り返しのうちの1つ。
    /// とはいえ、アプリ上ではルーティン=スケジュールです。
    /// </summary>
    public class RoutineScheduleItem
        : NormalRoutineItemBase
          , IGarvivikSchedule
          , IAttachmentEditable
    {
        #region IGarvivikSchedule

        /// <summary>
        /// The schedule identity is the pair of routine id and repeat order, so two occurrences of
        /// one routine differ only by RepeatOrder.
        /// </summary>
        ScheduleFamilyId IGarvivikSchedule.Id => new ScheduleFamilyId(RoutineId, RepeatOrder);

        /// <summary>
        /// ルーティン本体を返す
        /// </summary>
        public RoutineSchedule RoutineSchedule { get; }

        #endregion

        public override RoutineItemType Type => RoutineItemType.NormalSchedule;

        public string? Comment => this.RoutineSchedule.Comment;

        public string? Location => this.RoutineSchedule.Location;

        public ImmutableSortedSet<MarginMinutes> Reminders => this.RoutineSchedule.Reminders;

        /// <summary>
        /// True when the routine has at least one reminder margin; an empty set gives false.
        /// </summary>
        public bool HasReminder => Reminders.Any();

        /// <summary>
        /// The images come from the routine's attachment set; DeleteAttachmentFile checks file ids
        /// against this list before touching storage.
        /// </summary>
        public IReadOnlyList<AttachmentFile> Images => this.RoutineSchedule.Images;

        ClientAttachmentFileSetId? IAttachmentEditable.AttachmentFileSetId
            => this.RoutineSchedule.AttachmentFileSetId;

        public RoutineScheduleItem(
            [NotNull] RoutineSchedule routineSchedule,
            RepeatOrder repeatOrder)
            : base(routineSchedule, repeatOrder)
        {
            // The same routine object the base class receives is kept here, so the delegating
            // members and the update methods below can call into it directly.
            RoutineSchedule = routineSchedule;
        }

        /// <summary>
        /// Same as the constructor above, but also hands startDate to the base class.
        /// </summary>
        public RoutineScheduleItem(
            [NotNull] RoutineSchedule routineSchedule,
            RepeatOrder repeatOrder,
            UserDate startDate)
            : base(routineSchedule, repeatOrder, startDate)
        {
            RoutineSchedule = routineSchedule;
        }

        #region ICalendarItem

        /// <see cref="NormalRoutineItemBase.GetCalendar" />
        [NotNull]
        public GarvivikCalendarInfo GetCalendar()
        {
            // Calendar, label and color belong to the routine, so every occurrence of it returns
            // the same values.
            return RoutineSchedule.GetCalendar();
        }

        /// <see cref="CalendarItem.GetLabel" />
        public CalendarLabel GetLabel()
        {
            return RoutineSchedule.GetLabel();
        }

        /// <see cref="CalendarItem.GetColor" />
        public Color GetColor()
        {
            return RoutineSchedule.GetColor();
        }

        string ISchedule.GetKeyString()
        {
            // The key joins a fixed prefix, the routine id zero-padded to a fixed width, and the
            // repeat order; for example, routine id 42 gives "Routine:" followed by 42 padded with
            // leading zeros, a colon and the order's text.
            return $"Routine:{ClientRoutineId.UnsafeGetValue(RoutineId):0000000000000000000}:{RepeatOrder}";
        }

        #endregion

        /// <summary>
        /// True when the given set id equals the routine's own attachment set id; sets held only by
        /// anomalies are not matched.
        /// </summary>
        public bool IsOwn(ClientAttachmentFileSetId id)
            => this.RoutineSchedule.AttachmentFileSetId == id;

        /// <returns>予定取得可能な範囲内で変更した場合は新しいアイテムのID</returns>
        internal LogicResult<ClientScheduleId?> ConvertToSchedule(
            RoutineApplicableScope scope,
            EditedSchedule edited)
        {
            // The user id from the current application context is passed to each helper and then
            // to Schedule.Create.
            var app = GarvivikApplication.Current;
            var userId = app.UserContext.UserId;

            ClientScheduleId? id;
            // All three helpers run inside one transaction set; the default branch throws before
            // CompleteTransaction, so an unknown scope never completes the transaction.
            using (var updater =
                HappySet.Create(() => DbRepositories.CalendarRoutineWithTransaction()))
            {
                switch (scope)
                {
                    case RoutineApplicableScope.All:
                    {
                        id = ConvertToScheduleAll(userId, edited, updater);
                        break;
                    }
                    case RoutineApplicableScope.Only:
                    {
                        id = ConvertToScheduleOnly(userId, edited, updater);
                        break;
                    }
                    case RoutineApplicableScope.After:
                    {
                        id = ConvertToScheduleAfter(userId, edited, updater);
                        break;
                    }
                    default:
                    {
                        throw new ArgumentOutOfRangeException(nameof(scope), scope, null);
                    }
                }

                updater.Repository.CompleteTransaction();
            }

            // Every helper returns a non-null schedule id, so the nullable result always holds a
            // value on this path.
            return LogicResult.Success<ClientScheduleId?>(id);
        }

        private ClientScheduleId ConvertToScheduleAll(
            UserId userId,
            EditedSchedule edited,
            IHappySet<ICalendarRoutineRepository> updater)
        {
            updater.CalendarUpdater.MarkAsAffected(RoutineId);

            var attachmentFileEditor = AttachmentFileEdit.CreateInstance();

            // The routine's set is cloned with the edited files before the routine is deleted, so
            // the new schedule gets its own copy instead of the routine's set.
            var attachmentFileSetId = attachmentFileEditor.CloneAndUpdate(
                RoutineSchedule.AttachmentFileSetId,
                AttachmentTargetType.Schedule,
                edited.AttachmentFiles,
                updater.Now,
                updater.Repository);

            // The whole routine is deleted with no attachment set ids and false, unlike UpdateAll,
            // which passes the ids it still uses and true.
            RoutineSchedule.Delete(Array.Empty<ClientAttachmentFileSetId?>(), updater, false);

            // The cast yields a stamp only when the runtime type also implements IStampSchedule;
            // otherwise null is passed to Schedule.Create.
            var stamp = (this as IStampSchedule)?.Stamp;
            // The edited values become a standalone schedule, whose id is returned to
            // ConvertToSchedule.
            return Schedule.Create(userId, attachmentFileSetId, edited, stamp, updater);
        }

        private ClientScheduleId ConvertToScheduleOnly(
            UserId userId,
            EditedSchedule edited,
            IHappySet<ICalendarRoutineRepository> updater)
        {
            updater.CalendarUpdater.MarkAsAffected(RoutineId);

            var attachmentFileEditor = AttachmentFileEdit.CreateInstance();

            // Only this occurrence is deleted, through an anomaly with Cancelled; the rest of the
            // series stays, and the edited occurrence comes back as a separate schedule.
            Delete(RoutineApplicableScope.Only, updater);

            // Cloning happens after the cancel anomaly is written, while the routine and its set
            // still exist, so the new schedule gets a copy and the routine keeps the original set.
            var attachmentFileSetId = attachmentFileEditor.CloneAndUpdate(
                RoutineSchedule.AttachmentFileSetId,
                AttachmentTargetType.Schedule,
                edited.AttachmentFiles,
                updater.Now,
                updater.Repository);

            var stamp = (this as IStampSchedule)?.Stamp;
            return Schedule.Create(userId, attachmentFileSetId, edited, stamp, updater);
        }

        private ClientScheduleId ConvertToScheduleAfter(
            UserId userId,
            EditedSchedule edited,
            IHappySet<ICalendarRoutineRepository> updater)
        {
            updater.CalendarUpdater.MarkAsAffected(RoutineId);

            var attachmentFileEditor = AttachmentFileEdit.CreateInstance();

            // The split date is the edited start date, not this occurrence's date; Delete with
            // After uses CalendarTerm.Start instead.
            var applyDate = edited.StartsAt.Date;

            // The series is terminated at applyDate before the clone; the clone still reads the
            // routine's set id and copies it for the new schedule.
            RoutineSchedule.Terminate(applyDate, RepeatOrder, updater);
            var attachmentFileSetId = attachmentFileEditor.CloneAndUpdate(
                RoutineSchedule.AttachmentFileSetId,
                AttachmentTargetType.Schedule,
                edited.AttachmentFiles,
                updater.Now,
                updater.Repository);

            var stamp = (this as IStampSchedule)?.Stamp;
            return Schedule.Create(userId, attachmentFileSetId, edited, stamp, updater);
        }

        /// <summary>
        /// このアイテムのデータを削除する
        /// </summary>
        /// <param name="scope">削除範囲</param>
        public void Delete(RoutineApplicableScope scope)
        {
            using var updater = HappySet.Create(() => DbRepositories.CalendarRoutineWithTransaction());
            // This path marks the calendar update as urgent, as Update does and ConvertToSchedule
            // does not.
            updater.CalendarUpdater.MarkAsUrgent();

            updater.CalendarUpdater.MarkAsAffected(RoutineId);

            // The shared overload does the scope-specific work and marks the routine affected
            // again; the transaction completes only if it returns without throwing.
            Delete(scope, updater);

            updater.Repository.CompleteTransaction();
        }

        public ClientAnomalyRoutineId AppendAttachmentFiles(
            [NotNull] IReadOnlyList<IAttachmentFile> attachmentFiles)
        {
            var attachmentFileEditor = AttachmentFileEdit.CreateInstance();

            using var updater = HappySet.Create(() => DbRepositories.CalendarRoutineWithTransaction());
            updater.CalendarUpdater.MarkAsAffected(RoutineId);

            // Cloning first leaves the routine's own set untouched; when the clone result is null,
            // CreateOrAppend receives a null set id.
            var cloneResult = attachmentFileEditor.Clone(
                RoutineSchedule.AttachmentFileSetId,
                updater.Now,
                updater.Repository);
            var attachmentFileSetId = cloneResult?.ResultId;

            var result = attachmentFileEditor.CreateOrAppend(
                attachmentFileSetId,
                AttachmentTargetType.Schedule,
                attachmentFiles,
                updater.Now,
                updater.Repository);

            // The id after appending replaces the clone's id and is the one stored on the anomaly.
            attachmentFileSetId = result.ResultId;

            // An anomaly for this repeat order is created, and its schedule row is pointed at the
            // new set with OverrideAttachmentFile, so the change is limited to this occurrence.
            var anomalyId = RoutineSchedule.CreateAnomaly(RepeatOrder, updater);

            var data = updater.Repository.GetAnomalyScheduleOrNull(anomalyId);
            data.AttachmentFileSetId = attachmentFileSetId;
            data.Attributes = AnomalyScheduleAttributes.OverrideAttachmentFile;
            updater.Repository.Update(data);

            updater.Repository.CompleteTransaction();

            // The anomaly id is returned so the caller can refer to the overridden occurrence.
            return anomalyId;
        }

        void IAttachmentEditable.DeleteAttachmentFile(
            ClientAttachmentFileId attachmentFileId)
        {
            // The interface version discards the returned anomaly id.
            DeleteAttachmentFile(attachmentFileId);
        }

        public ClientAnomalyRoutineId? DeleteAttachmentFile(ClientAttachmentFileId attachmentFileId)
        {
            var attachmentFileEditor = AttachmentFileEdit.CreateInstance();

            // A file id not among this occurrence's images returns null before any transaction is
            // opened, so nothing is written.
            if (Images.All(x => x.Id != attachmentFileId))
            {
                return null;
            }

            using var updater = HappySet.Create(() => DbRepositories.CalendarRoutineWithTransaction());
            updater.CalendarUpdater.MarkAsAffected(RoutineId);

            // CloneAndDelete copies the routine's set without the given file; the routine's own
            // set is left as it was.
            var result = attachmentFileEditor.CloneAndDelete(
                RoutineSchedule.AttachmentFileSetId,
                attachmentFileId,
                updater.Now,
                updater.Repository);
            var attachmentFileSetId = result;

            // As in AppendAttachmentFiles, the change is confined to this occurrence through an
            // anomaly that overrides its attachment set.
            var anomalyId = RoutineSchedule.CreateAnomaly(RepeatOrder, updater);

            var data = updater.Repository.GetAnomalyScheduleOrNull(anomalyId);
            data.AttachmentFileSetId = attachmentFileSetId;
            data.Attributes = AnomalyScheduleAttributes.OverrideAttachmentFile;
            updater.Repository.Update(data);

            updater.Repository.CompleteTransaction();

            return anomalyId;
        }

        internal void Delete(RoutineApplicableScope scope,
            IHappySet<ICalendarRoutineRepository> updater)
        {
            // Shared by the public Delete and ConvertToScheduleOnly; the caller owns the
            // transaction and must call CompleteTransaction afterwards.
            updater.CalendarUpdater.MarkAsAffected(RoutineId);

            var repeatOrder = RepeatOrder;

            switch (scope)
            {
                case RoutineApplicableScope.All:
                {
                    // All removes the whole routine and moves the calendar focus to the date the
                    // series began.
                    RoutineSchedule.Delete(Array.Empty<ClientAttachmentFileSetId?>(), updater, false);

                    GarvivikApplication.Current.CalendarItemFocus
                        .FromScheduleDeletion(RoutineSchedule.RepeatStartsOn);
                    break;
                }
                case RoutineApplicableScope.Only:
                {
                    // Only keeps the series and adds an anomaly for this repeat order flagged
                    // Cancelled; the flag is ORed in, so attributes already on that anomaly stay,
                    // and the focus moves to the anomaly's start date.
                    var anomalyId =
                        Routine.CreateAnomaly(repeatOrder, updater);
                    var anomaly = updater.Repository.GetAnomalyRoutine(anomalyId);
                    anomaly.Attributes |= AnomalyRoutineAttributes.Cancelled;
                    updater.Repository.Update(anomaly);

                    GarvivikApplication.Current.CalendarItemFocus
                        .FromScheduleDeletion(anomaly.StartDate);
                    break;
                }
                case RoutineApplicableScope.After:
                {
                    // After terminates the routine at this occurrence's own start date and focuses
                    // the calendar there.
                    var applyDate = CalendarTerm.Start;
                    Routine.Terminate(applyDate, repeatOrder, updater);

                    GarvivikApplication.Current.CalendarItemFocus
                        .FromScheduleDeletion(applyDate);
                    break;
                }
                default:
                {
                    throw new ArgumentOutOfRangeException(nameof(scope), scope, null);
                }
            }
        }

        internal LogicResult<ScheduleFamilyId> Update(
            RoutineApplicableScope scope,
            EditedSchedule edited)
        {
            var app = GarvivikApplication.Current;
            var userId = app.UserContext.UserId;

            // 日付設定周りを修正する場合はこのアイテムの変更のみを許可する
            if (GetRoutineParameters().RepeatEndsOn !=
                edited.Routine.RepeatEndsOn)
            {
                // 終了日を変えた場合はこのアイテム以降のみ
                if (scope != RoutineApplicableScope.After)
                {
                    // Changing the end date is accepted only with the After scope; any other scope
                    // fails, and the failure carries this occurrence's id.
                    return LogicResult.Failure(
                        "終了日を変更した場合は、以降の行動のみ選択できます",
                        new ScheduleFamilyId(RoutineId, RepeatOrder));
                }
            }
            else if (Term.StartsAt.Date != edited.StartsAt.Date)
            {
                // 終了日以降の日付に変更した場合はこのアイテムのみ変更する
                // そうでない場合はすべての変更を許可しない
                if (edited.Routine.RepeatEndsOn.HasValue
                    && !(edited.StartsAt.Date < edited.Routine.RepeatEndsOn))
                {
                    // When the moved date is on or after the edited end date, the scope is forced
                    // to Only whatever was requested. Example: with the end on the 31st, moving
                    // the 10th to the 31st is not before the end, so only this occurrence changes.
                    scope = RoutineApplicableScope.Only;
                }
                else
                {
                    // A date moved to before the end date, or with no end date at all, still
                    // allows Only or After, but All fails. Example: moving the 10th to the 20th
                    // with the end on the 31st and scope All returns this failure.
                    if (scope == RoutineApplicableScope.All)
                    {
                        return LogicResult.Failure(
                            "日付を終了日より過去の範囲内で変更した場合は、この行動のみもしくは以降の行動のみ選択できます",
                            new ScheduleFamilyId(RoutineId, RepeatOrder));
                    }
                }
            }

            // Validation returns before this point, so a rejected edit opens no transaction.
            using var updater =
                HappySet.Create(() => DbRepositories.CalendarRoutineWithTransaction());
            updater.CalendarUpdater.MarkAsUrgent();

            ScheduleFamilyId id;
            switch (scope)
            {
                case RoutineApplicableScope.All:
                {
                    // UpdateAll returns either the same routine id or a new one when the routine
                    // was replaced; both are addressed from repeat order 0.
                    var routineId = UpdateAll(userId, edited, updater);
                    id = new ScheduleFamilyId(routineId, new RepeatOrder(0));
                    break;
                }
                case RoutineApplicableScope.Only:
                {
                    // The per-occurrence change is identified by its anomaly id alone.
                    var anomalyRoutineId = UpdateOnly(userId, edited, updater);
                    id = new ScheduleFamilyId(anomalyRoutineId);
                    break;
                }
                case RoutineApplicableScope.After:
                {
                    var afterId = UpdateAfter(userId, edited, updater);

                    // UpdateAfter returns a routine id only when it split the series; otherwise
                    // the result points back at this occurrence.
                    id = afterId.HasValue
                        ? new ScheduleFamilyId(afterId.Value, new RepeatOrder(0))
                        : new ScheduleFamilyId(RoutineId, RepeatOrder);
                    break;
                }
                default:
                {
                    throw new ArgumentOutOfRangeException(nameof(scope), scope, null);
                }
            }

            // Reached only when the chosen helper returns, so an exception leaves the transaction
            // uncompleted.
            updater.Repository.CompleteTransaction();

            return LogicResult.Success(id);
        }

        /// <summary>
        /// 以降のみ変更する
        /// </summary>
        /// <returns>予定取得可能な範囲で変更した場合は新しいアイテムのID</returns>
        private ClientRoutineId? UpdateAfter(UserId userId, EditedSchedule edited,
            IHappySet<ICalendarRoutineRepository> updater)
        {
            updater.CalendarUpdater.MarkAsAffected(RoutineId);

            var attachmentFileEditor = AttachmentFileEdit.CreateInstance();

            // applyDate is the edited start date; anomalies and occurrences before it are frozen,
            // and those on or after it follow the edit.
            var applyDate = edited.StartsAt.Date;

            // 付属ファイルの変更を取得
            var isDirtyAttachmentFiles = attachmentFileEditor.IsDirty(Images, edited.AttachmentFiles);
            // ラベルを変更するか
            var isDirtyLabels =
                GetLabel().Id != edited.LabelId;
            // 通知を変更するか
            var isDirtyReminder = !Reminders.IsSameSet(edited.Reminders);
            // ルーティンの配置が変更されているかどうか
            var isPositionChanged = edited.Stamp?.IsPositionChanged == true;

            // Times are null for an all-day edit, so the comparisons with StartTime and EndTime
            // below treat all-day as having no time.
            var editedStartTime = edited.IsAllday
                ? default(UserTime?)
                : NullableEx.Cast<UserTime>(edited.StartsAt.TimeOfDay);
            var editedEndTime = edited.IsAllday
                ? default(UserTime?)
                : NullableEx.Cast<UserTime>(edited.EndsAt.TimeOfDay);

            var routineParameters = GetRoutineParameters();

            // A change to the date, all-day flag, times or repeat parameters is handled by a split
            // rather than in place: a new routine starting at applyDate gets the edit and a cloned
            // set, and the old one is terminated at that date.
            if (Term.StartsAt.Date != edited.StartsAt.Date
                || IsAllday != edited.IsAllday
                || !edited.IsAllday && StartTime != editedStartTime
                || !edited.IsAllday && EndTime != editedEndTime
                || !routineParameters.IsSameParameters(edited.Routine))
            {
                // 日付設定に関わるものが変わった場合は順序を保ちながら単に置き換える

                var clonedAttachmentFileSetId = attachmentFileEditor.CloneAndUpdate(
                    RoutineSchedule.AttachmentFileSetId,
                    AttachmentTargetType.Schedule,
                    edited.AttachmentFiles,
                    updater.Now,
                    updater.Repository);

                // The new routine is created before the old one is terminated; its id is what
                // Update returns for After.
                var edit = RoutineSchedule.Create(userId, clonedAttachmentFileSetId, edited, applyDate, updater);

                // 以前をすべて終了する
                RoutineSchedule.Terminate(applyDate, RepeatOrder, updater);

                return edit;
            }

            // Each routine anomaly is paired with its schedule row and task row, either of which
            // may be null; they are read once into an array so both loops below see the same rows.
            var anomalies = updater.Repository.GetAnomalyRoutines(RoutineId)
                .Select(x => (a: x,
                    b: updater.Repository.GetAnomalyScheduleOrNull(x.AnomalyRoutineId),
                    c: updater.Repository.GetAnomalyTaskOrNull(x.AnomalyRoutineId))
                )
                .ToArray();

            // Maps each attachment set held by an anomaly schedule to the anomaly ids pointing at
            // it, used as a reference count. Example: set S shared by anomalies 5 and 7; releasing
            // 5 leaves {7}, and only releasing 7 as well empties S.
            var attachmentFileSetToAnomalyRoutines = anomalies
                .Where(x => x.b != null && x.b.AttachmentFileSetId.HasValue)
                .GroupBy(x => x.b.AttachmentFileSetId.Value)
                .ToDictionary(g => g.Key,
                    g => g.Select(x => x.a.AnomalyRoutineId).ToHashSet());

            // Without an attachment change, the routine keeps its own set id; with one, a clone
            // carrying the edited files is used.
            var attachmentFileSetId = RoutineSchedule.AttachmentFileSetId;
            if (isDirtyAttachmentFiles)
            {
                attachmentFileSetId = attachmentFileEditor.CloneAndUpdate(
                    RoutineSchedule.AttachmentFileSetId,
                    AttachmentTargetType.Schedule,
                    edited.AttachmentFiles,
                    updater.Now,
                    updater.Repository);
            }

            // 変更内容を作成する
            RoutineScheduleUpdateParameters parameters =
                new RoutineScheduleUpdateParameters(
                    new SelectiveUpdateValue<string>(
                        edited.Title, edited.Title != Title),
                    new SelectiveUpdateValue<ClientCalendarLabelDefinitionId>(
                        edited.LabelId.Value, isDirtyLabels),
                    new SelectiveUpdateValue<string?>(
                        edited.Location, edited.Location != Location),
                    new SelectiveUpdateValue<string?>(
                        edited.Comment, edited.Comment != Comment),
                    new SelectiveUpdateValue<IReadOnlyList<MarginMinutes>>(
                        edited.Reminders, isDirtyReminder),
                    new SelectiveUpdateValue<ClientAttachmentFileSetId?>(
                        attachmentFileSetId, isDirtyAttachmentFiles),
                    new SelectiveUpdateValue<EditedStamp?>(
                        edited.Stamp, isPositionChanged));

            // Each SelectiveUpdateValue pairs an edited value with a flag saying whether it
            // changed; the same parameters cascade into later anomalies, freeze earlier ones and
            // update the routine itself. Cancelled anomalies are skipped.
            foreach (var anomaly in anomalies)
            {
                var anomalyId = anomaly.a.AnomalyRoutineId;

                if (anomaly.a.Attributes.HasFlag(AnomalyRoutineAttributes.Cancelled))
                {
                    continue;
                }

                // Anomalies dated on or after applyDate take the cascaded changes.
                if (anomaly.a.StartDate >= applyDate)
                {
                    // 以降の繰り返しは上書きする

                    var editedAnomaly = RoutineSchedule.CascadeAnomaly(
                        anomaly.a, anomaly.b, parameters, updater);

                    // When attachments changed, a schedule anomaly that overrode them drops its
                    // own set so it follows the routine's new set; that set is emptied once no
                    // other anomaly still holds it.
                    if (anomaly.a.AnomalyRoutineType == AnomalyRoutineType.Schedule
                        && editedAnomaly != null)
                    {
                        if (isDirtyAttachmentFiles)
                        {
                            if (editedAnomaly.Attributes
                                .HasFlag(AnomalyScheduleAttributes.OverrideAttachmentFile))
                            {
                                if (editedAnomaly.AttachmentFileSetId.HasValue)
                                {
                                    // 整理
                                    var set = attachmentFileSetToAnomalyRoutines[
                                        editedAnomaly.AttachmentFileSetId.Value];
                                    // This anomaly is removed from the set's holders; when none
                                    // remain, the set is handed an empty file list.
                                    set.Remove(anomalyId);
                                    if (set.IsEmpty())
                                    {
                                        attachmentFileEditor
                                            .CreateOrUpdateOrDelete(
                                                editedAnomaly.AttachmentFileSetId,
                                                AttachmentTargetType.Schedule,
                                                Array.Empty<IAttachmentFile>(),
                                                updater.Now,
                                                updater.Repository);
                                    }
                                }

                                // Clearing the id and the override flag makes the occurrence fall
                                // back to the routine's attachments.
                                editedAnomaly.AttachmentFileSetId = null;
                                editedAnomaly.Attributes &= ~AnomalyScheduleAttributes.OverrideAttachmentFile;

                                editedAnomaly.ClientUpdatedAt = updater.Now;
                                updater.Repository.Update(editedAnomaly);
                            }
                        }
                    }
                }
                else
                {
                    // 古いやつは凍結する
                    RoutineSchedule.FreezeAnomaly(
                        userId, anomaly.a, anomaly.b, parameters, updater);
                }
            }

            // Repeat orders that already have an anomaly are collected so the loop below only
            // creates anomalies for untouched past occurrences; Add returning false also stops one
            // repeat order being handled twice.
            var alreadyAppliedRepeatOrders = anomalies
                .Select(x => x.a.RepeatOrder)
                .ToHashSet();

            // 途中で面倒な設定をされているものが
            // 関連していないなら
            // 新しく作る
            foreach (var x in routineParameters.GetRepeatSettings()
                         .ToDateProvider(
                             Routine.RepeatStartsOn,
                             RoutineFinishSettings.None)
                         .EnumerateDates()
                         .TakeWhile(d => d.Item1 < applyDate))
            {
                // The loop walks the routine's dates from RepeatStartsOn with no finish setting
                // and stops at the first date not before applyDate. Example: weekly from the 1st
                // with applyDate the 15th yields the 1st and 8th; if the 8th already has an
                // anomaly, only the 1st gets a new one.
                var (appliedDate, repeatCount) = x;
                var repeatOrder = repeatCount.ToRepeatOrder();

                if (!alreadyAppliedRepeatOrders.Add(repeatOrder))
                {
                    continue;
                }

                // The new anomaly records this occurrence's date before it is frozen.
                var addedId =
                    RoutineSchedule.CreateAnomaly(repeatOrder, updater);

                var added = updater.Repository.GetAnomalyRoutine(addedId);
                added.StartDate = appliedDate;
                // All-day and time fields hold the old value only where it differs from the edit,
                // and null otherwise.
                added.IsAllDay = IsAllday != edited.IsAllday
                    ? IsAllday
                    : default(bool?);
                added.StartTime = StartTime != editedStartTime
                    ? StartTime
                    : default;
                added.EndTime = EndTime != editedEndTime
                    ? EndTime
                    : default;
                added.ClientUpdatedAt = updater.Now;
                updater.Repository.Update(added);

                var addedSchedule = updater.Repository.GetAnomalyScheduleOrNull(added.AnomalyRoutineId);

                RoutineSchedule.FreezeAnomaly(
                    userId, added, addedSchedule, parameters, updater);
            }

            // The routine itself is updated last, after every anomaly has been cascaded or frozen.
            RoutineSchedule.Update(userId, parameters, updater);

            // Null tells Update the series was not split, so its result reuses this occurrence's
            // id.
            return null;
        }

        /// <summary>
        /// このルーティンを変更する
        /// </summary>
        private ClientRoutineId UpdateAll(UserId userId, EditedSchedule edited,
            IHappySet<ICalendarRoutineRepository> updater)
        {
            updater.CalendarUpdater.MarkAsAffected(RoutineId);

            var attachmentFileEditor = AttachmentFileEdit.CreateInstance();

            var isDirtyAttachmentFiles = attachmentFileEditor.IsDirty(Images, edited.AttachmentFiles);

            var isDirtyLabels =
                GetLabel().Id != edited.LabelId;
            var isDirtyReminder = !Reminders.IsSameSet(edited.Reminders);
            // ルーティンの配置が変更されているかどうか
            var isPositionChanged = edited.Stamp?.IsPositionChanged == true;

            var editedStartTime = edited.IsAllday
                ? default(UserTime?)
                : NullableEx.Cast<UserTime>(edited.StartsAt.TimeOfDay);
            var editedEndTime = edited.IsAllday
                ? default(UserTime?)
                : NullableEx.Cast<UserTime>(edited.EndsAt.TimeOfDay);

            var attachmentFileSetIds = new HashSet<ClientAttachmentFileSetId?>();

            // Unlike the other paths, the routine's own attachment set is edited in place rather
            // than cloned.
            var attachmentFileResult = attachmentFileEditor.CreateOrUpdateOrDelete(
                RoutineSchedule.AttachmentFileSetId,
                AttachmentTargetType.Schedule,
                edited.AttachmentFiles,
                updater.Now,
                updater.Repository);
            // Both the original and the resulting set ids are recorded as in use, so neither is
            // emptied below; a null id may be among them.
            attachmentFileSetIds.Add(RoutineSchedule.AttachmentFileSetId);
            attachmentFileSetIds.Add(attachmentFileResult.ResultId);

            var routineParameters = GetRoutineParameters();
            // Date, all-day, time or repeat-parameter changes replace the routine: the old one is
            // deleted with the recorded set ids passed along, and a new one starts from the
            // original RepeatStartsOn with the updated set.
            if (Term.StartsAt.Date != edited.StartsAt.Date
                || IsAllday != edited.IsAllday
                || !edited.IsAllday && StartTime != editedStartTime
                || !edited.IsAllday && EndTime != editedEndTime
                || !routineParameters.IsSameParameters(edited.Routine))
            {
                // 日付設定に関わるものが変わった場合は順序を保ちながら単に置き換える

                RoutineSchedule.Delete(attachmentFileSetIds, updater, true);

                return RoutineSchedule.Create(userId, attachmentFileResult.ResultId, edited,
                    Routine.RepeatStartsOn, updater);
            }
            else
            {
                RoutineScheduleUpdateParameters parameters =
                    new RoutineScheduleUpdateParameters(
                        new SelectiveUpdateValue<string>(
                            edited.Title, edited.Title != Title),
                        new SelectiveUpdateValue<ClientCalendarLabelDefinitionId>(
                            edited.LabelId.Value, isDirtyLabels),
                        new SelectiveUpdateValue<string?>(
                            edited.Location, edited.Location != Location),
                        new SelectiveUpdateValue<string?>(
                            edited.Comment, edited.Comment != Comment),
                        new SelectiveUpdateValue<IReadOnlyList<MarginMinutes>>(
                            edited.Reminders, isDirtyReminder),
                        new SelectiveUpdateValue<ClientAttachmentFileSetId?>(
                            attachmentFileResult.ResultId, isDirtyAttachmentFiles),
                        new SelectiveUpdateValue<EditedStamp?>(
                            edited.Stamp, isPositionChanged));

                // Otherwise, every non-cancelled anomaly takes the cascaded changes before the
                // routine itself is updated.
                foreach (var anomalyRoutine in updater.Repository.GetAnomalyRoutines(RoutineId))
                {
                    if (anomalyRoutine.Attributes.HasFlag(AnomalyRoutineAttributes.Cancelled))
                    {
                        continue;
                    }

                    var editedAnomaly = RoutineSchedule.CascadeAnomaly(
                        anomalyRoutine,
                        updater.Repository.GetAnomalyScheduleOrNull(anomalyRoutine.AnomalyRoutineId),
                        parameters, updater);

                    if (anomalyRoutine.AnomalyRoutineType == AnomalyRoutineType.Schedule
                        && editedAnomaly != null)
                    {
                        if (isDirtyAttachmentFiles)
                        {
                            if (editedAnomaly.Attributes
                                .HasFlag(AnomalyScheduleAttributes.OverrideAttachmentFile))
                            {
                                // The id set also records sets already handled, so a set shared by
                                // several anomalies is emptied once. Example: anomalies 3 and 4
                                // both on set T; 3 empties T and adds it, and 4 finds T and skips
                                // the call.
                                if (!attachmentFileSetIds.Contains(
                                    editedAnomaly.AttachmentFileSetId))
                                {
                                    attachmentFileEditor
                                        .CreateOrUpdateOrDelete(editedAnomaly.AttachmentFileSetId,
                                            AttachmentTargetType.Schedule,
                                            Array.Empty<IAttachmentFile>(),
                                            updater.Now,
                                            updater.Repository);
                                    attachmentFileSetIds.Add(editedAnomaly.AttachmentFileSetId);
                                }

                                // Either way, the anomaly stops overriding attachments and follows
                                // the routine's set.
                                editedAnomaly.AttachmentFileSetId = null;
                                editedAnomaly.Attributes &= ~AnomalyScheduleAttributes.OverrideAttachmentFile;

                                editedAnomaly.ClientUpdatedAt = updater.Now;
                                updater.Repository.Update(editedAnomaly);
                            }
                        }
                    }
                }

                RoutineSchedule.Update(userId, parameters, updater);

                // The routine keeps its id on this path, so Update points at repeat order 0 of the
                // same routine.
                return RoutineId;
            }
        }

        /// <summary>
        /// この行動のみ変更する
        /// </summary>
        /// <returns>予定取得可能な範囲内で変更した場合は新しいアイテムのID</returns>
        private ClientAnomalyRoutineId UpdateOnly(UserId userId, EditedSchedule edited,
            IHappySet<ICalendarRoutineRepository> updater)
        {
            updater.CalendarUpdater.MarkAsAffected(RoutineId);

            // The current label id is read before any change, so it can be compared against the
            // edit.
            var currentLabelId = GetLabel().Id;

            var attachmentFileEditor = AttachmentFileEdit.CreateInstance();

            var isDirtyAttachmentFiles = attachmentFileEditor.IsDirty(Images, edited.AttachmentFiles);

            var isDirtyLabels =
                currentLabelId != edited.LabelId;
            var isDirtyReminder = !Reminders.IsSameSet(edited.Reminders);
            // ルーティンの配置が変更されているかどうか
            var isPositionChanged = edited.Stamp?.IsPositionChanged == true;

            var editedStartTime = edited.IsAllday
                ? default(UserTime?)
                : NullableEx.Cast<UserTime>(edited.StartsAt.TimeOfDay);
            var editedEndTime = edited.IsAllday
                ? default(UserTime?)
                : NullableEx.Cast<UserTime>(edited.EndsAt.TimeOfDay);

            // One anomaly row for this repeat order carries every per-occurrence change; each
            // field stores the edited value only where it differs from the routine, and null means
            // the routine's value is used.
            var anomalyRoutineId = RoutineSchedule.CreateAnomaly(RepeatOrder, updater);

            var anomalyRoutine = updater.Repository.GetAnomalyRoutine(anomalyRoutineId);
            anomalyRoutine.IsActive = true;
            anomalyRoutine.AnomalyRoutineType = AnomalyRoutineType.Schedule;
            anomalyRoutine.Title = Title != edited.Title ? edited.Title : null;
            // The start date is always written, even when unchanged.
            anomalyRoutine.StartDate = edited.StartsAt.Date;
            anomalyRoutine.IsAllDay = IsAllday != edited.IsAllday
                ? edited.IsAllday
                : default(bool?);
            anomalyRoutine.StartTime = StartTime != editedStartTime
                ? editedStartTime
                : null;
            anomalyRoutine.EndTime = EndTime != editedEndTime
                ? editedEndTime
                : null;
            // The Independent flag is ORed in only on request and is never removed here.
            if (edited.RequireIndependent)
            {
                anomalyRoutine.Attributes |= AnomalyRoutineAttributes.Independent;
            }

            anomalyRoutine.ClientUpdatedAt = updater.Now;

            updater.Repository.Update(anomalyRoutine);

            // attr collects one override flag per changed area and replaces the schedule row's
            // attributes at the end.
            ClientAttachmentFileSetId? fileDataSetId = null;
            var attr = AnomalyScheduleAttributes.None;
            if (isDirtyAttachmentFiles)
            {
                attr |= AnomalyScheduleAttributes.OverrideAttachmentFile;
                // The clone leaves the routine's own set unchanged.
                fileDataSetId = attachmentFileEditor.CloneAndUpdate(
                    RoutineSchedule.AttachmentFileSetId,
                    AttachmentTargetType.Schedule,
                    edited.AttachmentFiles,
                    updater.Now,
                    updater.Repository);
            }

            if (isDirtyLabels)
            {
                attr |= AnomalyScheduleAttributes.OverrideLabel;
                // Label rows for this anomaly that name a different label are deactivated rather
                // than deleted.
                foreach (var label in updater.Repository.GetLabels(
                    ScheduleFamilyType.Anomaly,
                    new AnyOfObjectId<ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId>(anomalyRoutineId)))
                {
                    if (label.CalendarLabelDefinitionId != edited.LabelId)
                    {
                        label.IsActive = false;
                        label.ClientUpdatedAt = updater.Now;
                        updater.Repository.Update(label);
                    }
                }

                // The lookup is by the edited label id. A row found there is reactivated;
                // otherwise a row with the edited label is inserted.
                var labelData =
                    updater.Repository.GetLabelOrNull(anomalyRoutineId, edited.LabelId.Value);
                if (labelData == null)
                {
                    // With no row for the edited label yet, a new active one is inserted through
                    // the common repository interface.
                    labelData = new ScheduleFamilyLabelData
                    {
                        ScheduleFamilyType = ScheduleFamilyType.Anomaly,
                        ScheduleFamilyId =
                            new AnyOfObjectId<ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId>(anomalyRoutineId),
                        CalendarLabelDefinitionId = edited.LabelId.Value,
                        IsActive = true,
                        ClientCreatedAt = updater.Now,
                        ClientUpdatedAt = updater.Now,
                        ClientDeletedAt = null
                    };
                    ((ICalendarItemCommonRepository)updater.Repository).Insert(labelData);
                }
                else
                {
                    // An existing row for the edited label is reactivated in place.
                    labelData.IsActive = true;
                    labelData.ClientUpdatedAt = updater.Now;
                    updater.Repository.Update(labelData);
                }
            }

            if (isDirtyReminder)
            {
                attr |= AnomalyScheduleAttributes.OverrideReminder;

                // The anomaly's current start reminders are matched with the edited margins by
                // MarginMinutes; new rows are built by the factory and inserted, and the delete
                // callback removes rows by id with the current time.
                CalendarItem.UpdateReminders(
                    updater.Repository.GetReminders(anomalyRoutineId, AnomalyRoutineReminderType.Start),
                    edited.Reminders,
                    x => x.MarginMinutes,
                    x => new AnomalyRoutineReminderData
                    {
                        UserId = userId,
                        AnomalyRoutineId = anomalyRoutineId,
                        AnomalyRoutineReminderType = AnomalyRoutineReminderType.Start,
                        MarginMinutes = x,
                        ClientCreatedAt = updater.Now,
                        ClientUpdatedAt = updater.Now,
                        ClientDeletedAt = null
                    },
                    x => ((ICalendarItemCommonRepository)updater.Repository).Insert(x),
                    x => ((ICalendarItemCommonRepository)updater.Repository).Delete(x.AnomalyRoutineReminderId, updater.Now)
                );
            }

            if (isPositionChanged)
            {
                // The stamp row is written only when the position changed; it is reactivated and
                // updated if it exists and inserted otherwise.
                var data = updater.Repository.GetAnomalyRoutineStampOrNull(anomalyRoutineId);
                if (data == null)
                {
                    data = new AnomalyRoutineStampData
                    {
                        AnomalyRoutineId = anomalyRoutineId,
                        IsActive = true,
                        StampId = edited.Stamp!.StampId,
                        PositionX = edited.Stamp!.Position.X,
                        PositionY = edited.Stamp!.Position.Y,
                        PlacedAt = edited.Stamp.IsPositionChanged
                            ? updater.Now
                            : edited.Stamp.OriginalPlacedAt,
                        ClientCreatedAt = updater.Now,
                        ClientUpdatedAt = updater.Now,
                        ClientDeletedAt = null
                    };
                    updater.Repository.Insert(data);
                }
                else
                {
                    data.IsActive = true;
                    data.StampId = edited.Stamp!.StampId;
                    data.PositionX = edited.Stamp!.Position.X;
                    data.PositionY = edited.Stamp!.Position.Y;
                    // Inside this branch IsPositionChanged is true, so PlacedAt takes updater.Now.
                    data.PlacedAt = edited.Stamp.IsPositionChanged
                        ? updater.Now
                        : edited.Stamp.OriginalPlacedAt;
                    data.ClientUpdatedAt = updater.Now;
                    updater.Repository.Update(data);
                }
            }

            // The schedule row gets the collected flags, the comment and location only where they
            // changed, and the cloned set id, which stays null without an attachment change.
            var anomaly = updater.Repository.GetAnomalyScheduleOrNull(anomalyRoutineId);
            anomaly.IsActive = true;
            anomaly.Attributes = attr;
            anomaly.Comment =
                Comment != edited.Comment ? edited.Comment : null;
            anomaly.Location =
                Location != edited.Location ? edited.Location : null;
            anomaly.AttachmentFileSetId = fileDataSetId;
            anomaly.ClientUpdatedAt = updater.Now;
            updater.Repository.Update(anomaly);

            // The anomaly id becomes the result of Update for the Only scope.
            return anomalyRoutineId;
        }
    }
}
