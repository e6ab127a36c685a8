/*
 * Models one occurrence of a repeating schedule that carries its own overrides on top of the
 * routine it belongs to. Each displayed value (comment, location, images, reminders, calendar,
 * label, color) comes from the occurrence's own data first, then from the routine, then from a
 * default or the inbox. The edit entry points open a transactional repository set, mark the
 * routine as affected or urgent, dispatch on RoutineApplicableScope to an All, Only or After
 * variant, and call CompleteTransaction last. An attachment set is edited in place only when this
 * occurrence alone references it; otherwise it is cloned first. Update decides whether a change
 * splits or replaces the routine or cascades a selective delta to the other occurrences.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using JetBrains.Annotations;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Media;
using AttachmentFileEditFactory = Garvivik.Client.Logics.Procedures.Attachment.AttachmentFileEdit;

#nullable enable

namespace Garvivik.Client.Logics.Domains.Calendar
{
    /// <summary>
    /// コンクリート行動定義情報からその日、その時点で最新の定義情報を取得
    /// </summary>
    public class AnomalySchedule : AnomalyRoutineItemBase, IGarvivikSchedule, IAttachmentEditable
    {
        /// <summary>
        /// Per-occurrence schedule row. Its Attributes flags decide whether the attachment set and
        /// the reminders come from here or from the routine, and its CalendarId drives GetCalendar.
        /// </summary>
        [NotNull] private readonly AnomalyScheduleData _anomalyScheduleData;
        /// <summary>
        /// Label row for this occurrence. When null, GetLabel falls back to the routine schedule's
        /// label, or to the inbox label when there is no routine schedule.
        /// </summary>
        private readonly ScheduleFamilyLabelData? _anomalyLabelData;
        /// <summary>
        /// Reminder rows for this occurrence. They are read only by Reminders, and only while the
        /// OverrideReminder flag is set; otherwise they are ignored even when present.
        /// </summary>
        private readonly IReadOnlyList<AnomalyRoutineReminderData>? _anomalyReminderData;
        /// <summary>
        /// The schedule-family id is built from the occurrence id, not the routine id, so through
        /// this interface the item identifies this single occurrence.
        /// </summary>
        ScheduleFamilyId IGarvivikSchedule.Id => new(AnomalyRoutineId);

        /// <summary>
        /// Null whenever the routine is not a RoutineSchedule; most fallbacks below then drop to an
        /// empty value, a failure result or the inbox.
        /// </summary>
        public RoutineSchedule? RoutineSchedule => Routine as RoutineSchedule;
        public override RoutineItemType Type => RoutineItemType.AnomalySchedule;
        public string? Comment { get; }

        /// <summary>
        /// Own location wins, then the routine's, then an empty string, so the result is never
        /// null. A null own location means inherit, while an own empty string overrides the routine
        /// with an empty value.
        /// </summary>
        public string? Location => _anomalyScheduleData.Location ?? RoutineSchedule?.Location ?? "";

        /// <summary>
        /// True only when the cast to RoutineSchedule succeeds.
        /// </summary>
        protected override bool HasSameTypeRoutine => RoutineSchedule != null;
        /// <summary>
        /// The occurrence uses its own set only while OverrideAttachmentFile is set; its own id may
        /// be null, meaning no attachments, and does not fall back to the routine.
        /// </summary>
        protected ClientAttachmentFileSetId? AttachmentFileSetId => _anomalyScheduleData.Attributes.HasFlag(AnomalyScheduleAttributes.OverrideAttachmentFile)
            ? _anomalyScheduleData.AttachmentFileSetId
            : RoutineSchedule?.AttachmentFileSetId;

        /// <summary>
        /// The explicit implementation exposes the same flag-based resolution to attachment-editing
        /// callers.
        /// </summary>
        ClientAttachmentFileSetId? IAttachmentEditable.AttachmentFileSetId => AttachmentFileSetId;

        /// <summary>
        /// Cache for Reminders; it stays null until the first read and is never reset, so it
        /// reflects the data given to the constructor.
        /// </summary>
        private ImmutableSortedSet<MarginMinutes>? _reminders;

        /// <summary>
        /// Built once and cached; own reminders are used only with OverrideReminder set, otherwise
        /// the routine's, and an empty set when neither has any.
        /// </summary>
        public ImmutableSortedSet<MarginMinutes> Reminders => _reminders ??=
            (_anomalyScheduleData.Attributes.HasFlag(AnomalyScheduleAttributes.OverrideReminder)
                ? _anomalyReminderData?.Select(x => x.MarginMinutes).OrderBy(x => x).ToImmutableSortedSet()
                : RoutineSchedule?.Reminders)
            ?? ImmutableSortedSet.Create<MarginMinutes>();

        /// <summary>
        /// The first call fills the Reminders cache as a side effect.
        /// </summary>
        public bool HasReminder => Reminders.Any();

        /// <summary>
        /// Resolved once in the constructor and not refreshed by the edit methods below.
        /// </summary>
        public IReadOnlyList<AttachmentFile> Images { get; }

        /// <summary>
        /// The base constructor receives the routine first, so RoutineSchedule is already usable
        /// when Comment and Images are resolved at the end of this body.
        /// </summary>
        public AnomalySchedule([NotNull] Routine routine, [NotNull] AnomalyRoutineData anomalyRoutineData,
            UserRoutineFamilyPreferenceData? anomalyPreferenceData, [NotNull] AnomalyScheduleData anomalyScheduleData, ScheduleFamilyLabelData? anomalyLabelData,
            IReadOnlyList<AnomalyRoutineReminderData>? anomalyReminders, IReadOnlyList<AttachmentFileData>? anomalyImages)
            : base(routine, anomalyRoutineData, anomalyPreferenceData)
        {
            _anomalyScheduleData = anomalyScheduleData;
            _anomalyLabelData = anomalyLabelData;
            _anomalyReminderData = anomalyReminders;

            // Precedence: corrected own comment, then the routine's comment, then an empty string.
            // For example, with no own comment and a routine comment of "Bring notes", the result
            // is "Bring notes".
            Comment = TextHelper.CorrectLineBreak(_anomalyScheduleData.Comment) ?? RoutineSchedule?.Comment ?? "";
            // Own images are used whenever a list is passed in, even an empty one, which then
            // yields no images rather than the routine's images. The choice depends only on
            // whether the list is non-null, not on the attribute flags.
            Images = anomalyImages?.Select(x => new AttachmentFile(x)).ToArray() ?? RoutineSchedule?.Images ?? Array.Empty<AttachmentFile>();
        }

        /// <summary>
        /// その時点での所属カレンダーを取得する
        /// </summary>
        /// <returns>有効な所属カレンダーが見つからない場合は「受信箱」</returns>
        [NotNull]
        public GarvivikCalendarInfo GetCalendar()
        {
            // With no own calendar, the routine schedule's calendar is used. The inbox is
            // returned, with a warning, only when there is no routine schedule either.
            if (_anomalyScheduleData.CalendarId == null)
            {
                // 下位データは無いはず

                if (RoutineSchedule != null)
                {
                    return RoutineSchedule.GetCalendar();
                }

                // unexpected
                Logger.Warn($"{nameof(AnomalySchedule)}({AnomalyRoutineId.UnsafeGetValue()}, {Title}) に有効な {nameof(_anomalyScheduleData.CalendarId)} が見つかりませんでした。)");
                return GetInboxCalendar();
            }

            // The cast is made after the null check above, so the value is present here.
            var calendarId = (ClientCalendarId)_anomalyScheduleData.CalendarId;
            // GetValueOrDefault yields null for an id missing from the current calendar set, so an
            // unknown calendar is handled below instead of throwing here.
            var info = GarvivikApplication.Current.Calendar.CalendarSetItems.GarvivikCalendarInfos.GetValueOrDefault(calendarId);

            // A calendar id that no longer resolves falls back to the inbox calendar after a
            // warning.
            if (info == null)
            {
                Logger.Warn(
                    $"{nameof(RoutineScheduleItem)}({RoutineId.UnsafeGetValue()}, {Title}) のカレンダー({calendarId.UnsafeGetValue()}) が見つかりませんでした。)");
                return GetInboxCalendar();
            }

            return info;
        }

        /// <summary>
        /// その時点でのラベルを取得する
        /// </summary>
        /// <returns>有効なラベルが見つからない場合は「受信箱」</returns>
        public CalendarLabel GetLabel()
        {
            // Mirrors GetCalendar: with no own label row, the routine schedule decides, and the
            // inbox label is the last resort.
            if (_anomalyLabelData == null)
            {
                // 下位データは無いはず

                if (RoutineSchedule != null)
                {
                    return RoutineSchedule.GetLabel();
                }

                // unexpected
                Logger.Warn($"{nameof(AnomalySchedule)}({AnomalyRoutineId.UnsafeGetValue()}, {Title}) に有効な {nameof(ScheduleFamilyLabelData)} が見つかりませんでした。)");
                return GetInboxLabel();
            }

            var labelId = _anomalyLabelData.CalendarLabelDefinitionId;
            // The label definition is looked up in the current calendar set; an unknown id gives
            // null.
            var info = GarvivikApplication.Current.Calendar.CalendarSetItems.CalendarLabels.GetValueOrDefault(labelId);

            if (info == null)
            {
                Logger.Warn($"{nameof(AnomalySchedule)}({AnomalyRoutineId.UnsafeGetValue()}, {Title}) のラベル({labelId.UnsafeGetValue()}) が見つかりませんでした。)");
                return GetInboxLabel();
            }

            // The label must belong to the calendar this occurrence resolves to. For example, a
            // label of calendar A on an occurrence resolved to calendar B returns B's inbox label.
            // GetCalendar runs again here and may log its own warnings.
            if (info.CalendarId != GetCalendar().Id)
            {
                Logger.Warn(
                    $"{nameof(AnomalySchedule)}({AnomalyRoutineId.UnsafeGetValue()}, {Title}) のラベル({labelId.UnsafeGetValue()}, {info.Name}) は異なるカレンダー({info.CalendarId.UnsafeGetValue()}) のラベルです。)");
                return GetInboxLabel();
            }

            return info;
        }

        /// <summary>
        /// Color precedence: the occurrence's preference color, then the routine's preference
        /// color, then the resolved label's color, which may be an inbox label.
        /// </summary>
        public Color GetColor()
        {
            return AnomalyPreferenceData?.Color
                   ?? RoutineSchedule?.GetPreferenceColor()
                   ?? GetLabel().Color;
        }

        /// <summary>
        /// The dictionary indexer is used rather than GetValueOrDefault, so the inbox calendar id
        /// is required to be present in the current calendar set.
        /// </summary>
        [NotNull]
        private GarvivikCalendarInfo GetInboxCalendar()
        {
            // 動いているときには必ずあるはず
            var inbox = GarvivikApplication.Current.Calendar.CalendarSetItems.GarvivikCalendarInfos[GarvivikApplication.Current.UserContext.SpecialObjectIds.InboxCalendarId];
            return inbox;
        }

        [NotNull]
        private CalendarLabel GetInboxLabel()
        {
            // 動いているときには必ずあるはず
            var inbox = GarvivikApplication.Current.Calendar.CalendarSetItems.InboxCalendarLabelByCalendarId[GetCalendar().Id];
            return inbox;
        }

        /// <summary>
        /// Compares against the resolved set id, so while OverrideAttachmentFile is off, the
        /// routine's set also counts as this occurrence's own.
        /// </summary>
        public bool IsOwn(ClientAttachmentFileSetId id) =>
            AttachmentFileSetId == id;

        /// <summary>
        /// Zero-padded to 19 digits so keys have a fixed width. For example, id 42 gives
        /// "AnomalyRoutine:0000000000000000042".
        /// </summary>
        string ISchedule.GetKeyString() => $"AnomalyRoutine:{AnomalyRoutineId.UnsafeGetValue():0000000000000000000}";

        #region About Create, Update And Delete

        /// <summary>
        /// Turns this occurrence into a standalone schedule inside one transaction and returns the
        /// new schedule id on success.
        /// </summary>
        internal LogicResult<ClientScheduleId?> ConvertToSchedule(RoutineApplicableScope scope, EditedSchedule edited)
        {
            var userId = GarvivikApplication.Current.UserContext.UserId;
            // An independent occurrence can be converted only when its edited start and end fall
            // on different dates. A same-day edit fails with no message and writes nothing,
            // because the transaction has not been opened yet.
            if (IsIndependent && edited.StartsAt.Date == edited.EndsAt.Date)
            {
                return LogicResult.Failure<ClientScheduleId?>(null, null);
            }

            if (IsIndependent)
            {
                // An independent occurrence has no series to apply to, so any requested scope is
                // narrowed to this occurrence only.
                scope = RoutineApplicableScope.Only;
            }

            LogicResult<ClientScheduleId?> result;
            // If a branch throws, CompleteTransaction is skipped and the updater is disposed with
            // the transaction uncompleted.
            using (var updater = HappySet.Create<ICalendarRoutineRepository>(DbRepositories.CalendarRoutineWithTransaction))
            {
                switch (scope)
                {
                    case RoutineApplicableScope.All:
                        result = ConvertToScheduleAll(userId, edited, updater);
                        break;
                    case RoutineApplicableScope.Only:
                        result = ConvertToScheduleOnly(userId, edited, updater);
                        break;
                    case RoutineApplicableScope.After:
                        result = ConvertToScheduleAfter(userId, edited, updater);
                        break;
                    default:
                        // An unknown enum value throws inside the using block, so nothing is
                        // completed.
                        throw new ArgumentOutOfRangeException(nameof(scope), scope, null);
                }

                // Completion follows the chosen branch even when that branch returned a failure
                // result.
                updater.Repository.CompleteTransaction();
            }

            return result;
        }

        /// <summary>
        /// Replaces the whole series with one schedule: the routine's attachments are carried over,
        /// the routine is deleted, and a new schedule is created.
        /// </summary>
        private LogicResult<ClientScheduleId?> ConvertToScheduleAll(UserId userId, EditedSchedule edited,
            IHappySet<ICalendarRoutineRepository> updater)
        {
            // Fails with no message when the routine is not a schedule; the caller still completes
            // the transaction.
            if (RoutineSchedule == null)
            {
                return LogicResult.Failure<ClientScheduleId?>(null, null);
            }

            // The routine's own set, not this occurrence's override, is cloned with the edited
            // files. This happens before the routine is deleted, because the delete call passes an
            // empty id list.
            var routineSchedule = RoutineSchedule;

            // 他要素にも更新があるので更新を委ねる
            updater.CalendarUpdater.MarkAsAffected(RoutineId);

            // 添付ファイルに変更があれば差し替える
            var attachmentFileSetId = AttachmentFileEditFactory.CreateInstance()
                .CloneAndUpdate(RoutineSchedule.AttachmentFileSetId, AttachmentTargetType.Schedule, edited.AttachmentFiles, updater.Now, updater.Repository);

            // 反映後に元の定義が不要になるので削除する
            routineSchedule.Delete(Array.Empty<ClientAttachmentFileSetId?>(), updater, false);

            // A stamp is carried over only when this instance also implements IStampSchedule;
            // otherwise null is passed.
            var stamp = (this as IStampSchedule)?.Stamp;
            var scheduleId = Schedule.Create(userId, attachmentFileSetId, edited, stamp, updater);
            return LogicResult.Success<ClientScheduleId?>(scheduleId);
        }

        /// <summary>
        /// Keeps the series intact, retires this occurrence, and creates a standalone schedule in
        /// its place.
        /// </summary>
        private LogicResult<ClientScheduleId?> ConvertToScheduleOnly(UserId userId, EditedSchedule edited,
            IHappySet<ICalendarRoutineRepository> updater)
        {
            // 本体は更新しない

            updater.CalendarUpdater.MarkAsAffected(RoutineId); // 他要素にも更新があるので更新を委ねる

            // The routine stays as it is; this occurrence is detached and cancelled, so later
            // cascades leave it alone and the new standalone schedule takes its place on the
            // calendar with a cloned set.
            var anomalyRoutine = AnomalyRoutineData.ShallowClone(); // update にするので Id は取る
            // OR-ing keeps any flags already set on the row while adding Independent and
            // Cancelled.
            anomalyRoutine.Attributes |= AnomalyRoutineAttributes.Independent | AnomalyRoutineAttributes.Cancelled;
            // The shallow clone keeps the row id, so Update rewrites the existing row rather than
            // inserting a new one.
            anomalyRoutine.ClientUpdatedAt = updater.Now;
            updater.Repository.Update(anomalyRoutine);

            // 添付ファイルに変更があれば差し替える
            var attachmentFileSetId = AttachmentFileEditFactory.CreateInstance()
                .CloneAndUpdate(AttachmentFileSetId, AttachmentTargetType.Schedule, edited.AttachmentFiles, updater.Now, updater.Repository);

            var stamp = (this as IStampSchedule)?.Stamp;
            var scheduleId = Schedule.Create(userId, attachmentFileSetId, edited, stamp, updater);
            return LogicResult.Success<ClientScheduleId?>(scheduleId);
        }

        /// <summary>
        /// Ends the series at the edited start date and creates a standalone schedule from the
        /// edited values.
        /// </summary>
        private LogicResult<ClientScheduleId?> ConvertToScheduleAfter(UserId userId, EditedSchedule edited,
            IHappySet<ICalendarRoutineRepository> updater)
        {
            if (RoutineSchedule == null)
            {
                // Unlike the All variant, a non-schedule routine throws here instead of returning
                // a failure result.
                throw new InvalidOperationException();
            }

            var routineSchedule = RoutineSchedule;

            // 他要素にも更新があるので更新を委ねる
            updater.CalendarUpdater.MarkAsAffected(RoutineId);

            var fileEdit = AttachmentFileEditFactory.CreateInstance();
            // Terminate receives the edited date and this occurrence's RepeatOrder. The clone
            // below still uses the set id resolved from data loaded before the termination.
            routineSchedule.Terminate(edited.StartsAt.Date, RepeatOrder, updater);

            // 添付ファイルに変更があれば差し替える
            var attachmentFileSetId = fileEdit
                .CloneAndUpdate(AttachmentFileSetId, AttachmentTargetType.Schedule, edited.AttachmentFiles, updater.Now, updater.Repository);

            var stamp = (this as IStampSchedule)?.Stamp;
            var scheduleId = Schedule.Create(userId, attachmentFileSetId, edited, stamp, updater);
            return LogicResult.Success<ClientScheduleId?>(scheduleId);
        }

        /// <summary>
        /// Opens its own transaction and marks the update urgent. The internal overload does the
        /// work so that callers with an existing transaction can reuse it.
        /// </summary>
        public void Delete(RoutineApplicableScope scope)
        {
            using var updater = HappySet.Create<ICalendarRoutineRepository>(DbRepositories.CalendarRoutineWithTransaction);

            updater.CalendarUpdater.MarkAsUrgent();

            Delete(scope, updater);

            updater.Repository.CompleteTransaction();
        }

        /// <summary>
        /// Adds files to this occurrence's attachments, either in place or by first taking over a
        /// copy of the current set as its own.
        /// </summary>
        public void AppendAttachmentFiles([NotNull] IReadOnlyList<IAttachmentFile> attachmentFiles)
        {
            var fileEdit = AttachmentFileEditFactory.CreateInstance();

            using var updater = HappySet.Create<ICalendarRoutineRepository>(DbRepositories.CalendarRoutineWithTransaction);
            updater.CalendarUpdater.MarkAsAffected(RoutineId);

            // The routine id is used to list sibling occurrences, which are checked for references
            // to the same set.
            var editingSetId = RoutineId;
            var fileSetId = _anomalyScheduleData.AttachmentFileSetId;

            // Appends in place only when the occurrence owns a set and no sibling's schedule row
            // points to it. For example, if occurrences 3 and 5 both hold set S, appending on 3
            // takes the clone path so that 5 keeps the old files.
            if (fileSetId != null
                && _anomalyScheduleData.Attributes.HasFlag(AnomalyScheduleAttributes.OverrideAttachmentFile)
                && updater.Repository.GetAnomalyRoutines(editingSetId)
                    .Where(x => x.AnomalyRoutineId != AnomalyRoutineId)
                    .All(x => updater.Repository.GetAnomalyScheduleOrNull(x.AnomalyRoutineId)?.AttachmentFileSetId != _anomalyScheduleData.AttachmentFileSetId))
            {
                // With the flag set, AttachmentFileSetId resolves to the occurrence's own set, the
                // same one checked above.
                fileEdit.CreateOrAppend(AttachmentFileSetId, AttachmentTargetType.Schedule, attachmentFiles, updater.Now, updater.Repository);
            }
            else
            {
                // Clones the resolved set, which is the routine's set when the flag is off. If
                // Clone returns null, the null ResultId is passed on to CreateOrAppend.
                var cloned = fileEdit.Clone(AttachmentFileSetId, updater.Now, updater.Repository);
                var createResult = fileEdit.CreateOrAppend(cloned?.ResultId, AttachmentTargetType.Schedule, attachmentFiles, updater.Now, updater.Repository);
                fileSetId = createResult.ResultId;

                // The row now points to the new set with the override flag set, so later reads
                // resolve to it instead of the routine's set.
                var data = _anomalyScheduleData.ShallowClone(); // update にするので Id は取る
                data.Attributes |= AnomalyScheduleAttributes.OverrideAttachmentFile;
                data.AttachmentFileSetId = fileSetId;
                data.ClientUpdatedAt = updater.Now;
                updater.Repository.Update(data);
            }

            // This is reached on both branches; only the in-place branch leaves the schedule row
            // untouched.
            updater.Repository.CompleteTransaction();
        }

        /// <summary>
        /// Removes one file from the attachments this occurrence shows, editing in place or via a
        /// clone depending on ownership.
        /// </summary>
        public void DeleteAttachmentFile(ClientAttachmentFileId attachmentFileId)
        {
            var fileEdit = AttachmentFileEditFactory.CreateInstance();

            // An id that is not among the resolved Images returns before any transaction is
            // opened.
            if (Images.All(x => x.Id != attachmentFileId))
            {
                return;
            }

            using var updater = HappySet.Create<ICalendarRoutineRepository>(DbRepositories.CalendarRoutineWithTransaction);
            updater.CalendarUpdater.MarkAsAffected(RoutineId);

            // Ownership is decided by the flag alone; the owned set id may still be null.
            var fileOwn = _anomalyScheduleData.Attributes.HasFlag(AnomalyScheduleAttributes.OverrideAttachmentFile);
            // True only when the occurrence owns a non-null set that no sibling's schedule row
            // also references, that is, when this occurrence is its sole holder.
            var shared = fileOwn && _anomalyScheduleData.AttachmentFileSetId != null
                                 && updater.Repository.GetAnomalyRoutines(RoutineId)
                                     .Where(x => x.AnomalyRoutineId != AnomalyRoutineId)
                                     .All(x => updater.Repository.GetAnomalyScheduleOrNull(x.AnomalyRoutineId)?.AttachmentFileSetId
                                               != _anomalyScheduleData.AttachmentFileSetId);
            if (shared)
            {
                // The sole holder edits its set directly; the null-forgiving operator is backed by
                // the non-null check in the condition.
                fileEdit.DeleteAttachmentFile(_anomalyScheduleData.AttachmentFileSetId!.Value, attachmentFileId, updater.Now, updater.Repository);
            }
            else
            {
                // The source is the own set when the flag is on (possibly null), otherwise the
                // routine's set.
                var fileSetId = fileOwn ? _anomalyScheduleData.AttachmentFileSetId : RoutineSchedule?.AttachmentFileSetId;
                // Copies the source without the removed file. The row keeps the returned id; the
                // existing note says it is null when the set ends up deleted.
                var cloned = fileEdit.CloneAndDelete(fileSetId, attachmentFileId, updater.Now, updater.Repository);
                var data = _anomalyScheduleData.ShallowClone(); // update にするので Id は取る
                // The flag is set even if it was already on, so the occurrence stops inheriting
                // the routine's set from now on.
                data.Attributes |= AnomalyScheduleAttributes.OverrideAttachmentFile;
                data.AttachmentFileSetId = cloned; // deleted の場合 null になる
                data.ClientUpdatedAt = updater.Now;
                updater.Repository.Update(data);
            }

            updater.Repository.CompleteTransaction();
        }

        // NOTE: 直接呼び出し元は ScheduleEdit のみ
        internal void Delete(RoutineApplicableScope scope, IHappySet<ICalendarRoutineRepository> updater)
        {
            // 他要素にも更新があるので更新を委ねる
            updater.CalendarUpdater.MarkAsAffected(RoutineId);

            // One editor instance serves the whole switch; only the Only branch uses it.
            var fileEdit = AttachmentFileEditFactory.CreateInstance();

            // Ids are copied into locals for use inside the LINQ lambdas below.
            var anomalyRoutineId = AnomalyRoutineId;
            var editingSetId = RoutineId;
            switch (scope)
            {
                // Deletes the entire routine and moves calendar focus to the series start.
                case RoutineApplicableScope.All:
                    Routine.Delete(Array.Empty<ClientAttachmentFileSetId?>(), updater, false);
                    GarvivikApplication.Current.CalendarItemFocus.FromScheduleDeletion(Routine.RepeatStartsOn);
                    break;
                case RoutineApplicableScope.Only:
                    // Note: この行動のみにチェックが入る条件は更新の場合と同じ
                    if (_anomalyScheduleData.AttachmentFileSetId != null
                        && _anomalyScheduleData.Attributes.HasFlag(AnomalyScheduleAttributes.OverrideAttachmentFile)
                        && updater.Repository.GetAnomalyRoutines(editingSetId)
                            .Where(x => x.AnomalyRoutineId != anomalyRoutineId)
                            .All(x => updater.Repository.GetAnomalyScheduleOrNull(x.AnomalyRoutineId)?.AttachmentFileSetId
                                      != _anomalyScheduleData.AttachmentFileSetId))
                    {
                        // Passing an empty file list to CreateOrUpdateOrDelete clears the set.
                        // This happens only when this occurrence is the set's sole holder, as in
                        // AppendAttachmentFiles.
                        fileEdit.CreateOrUpdateOrDelete(_anomalyScheduleData.AttachmentFileSetId, AttachmentTargetType.Schedule, Array.Empty<IAttachmentFile>(), updater.Now,
                            updater.Repository);
                    }

                    // The occurrence row is kept and flagged rather than deleted.
                    var anomalyRoutine = AnomalyRoutineData.ShallowClone(); // update にするので Id は取る
                    // The occurrence is not removed; it is marked cancelled so the regular schedule
                    // does not regenerate it, and its attachment reference is cleared below.
                    anomalyRoutine.Attributes |= AnomalyRoutineAttributes.Cancelled;
                    anomalyRoutine.ClientUpdatedAt = updater.Now;
                    updater.Repository.Update(anomalyRoutine);

                    // The schedule row drops both the set reference and the override flag, so it
                    // no longer points to a set that may have just been emptied.
                    var anomalySchedule = _anomalyScheduleData.ShallowClone(); // update にするので Id は取る
                    anomalySchedule.AttachmentFileSetId = null;
                    anomalySchedule.Attributes &= ~AnomalyScheduleAttributes.OverrideAttachmentFile;
                    anomalySchedule.ClientUpdatedAt = updater.Now;
                    updater.Repository.Update(anomalySchedule);

                    // Focus moves to the cancelled occurrence's own date, not the series start.
                    GarvivikApplication.Current.CalendarItemFocus.FromScheduleDeletion(anomalyRoutine.StartDate);
                    break;
                case RoutineApplicableScope.After:
                    // 以下の途中を終了させる
                    var before = CalendarTerm.Start; // 以下の処理で Term.Start が変わるとデッドループになるので退避しておく
                    // This occurrence's RepeatOrder is handed to Terminate together with the saved
                    // start so that the series ends here.
                    var repeatOrder = RepeatOrder;
                    Routine.Terminate(before, repeatOrder, updater);
                    // The saved start is reused for focus, since CalendarTerm.Start may differ
                    // after Terminate.
                    GarvivikApplication.Current.CalendarItemFocus.FromScheduleDeletion(before);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(scope), scope, null);
            }
        }

        /// <summary>
        /// Validates the requested scope against what changed, may narrow it, then applies the
        /// edit. Returns the id of a recreated routine, or null when the routine is kept.
        /// </summary>
        internal LogicResult<ClientRoutineId?> Update(RoutineApplicableScope scope, EditedSchedule edited)
        {
            var userId = GarvivikApplication.Current.UserContext.UserId;

            ClientRoutineId? recreatedRoutineId = null;

            using (var updater = HappySet.Create<ICalendarRoutineRepository>(DbRepositories.CalendarRoutineWithTransaction))
            {
                updater.CalendarUpdater.MarkAsUrgent();

                // 全ての日付に適用される More Attribute をチェックし必要に応じて分離
                if (IsIndependent)
                {
                    // An independent occurrence is always edited alone, whatever scope was
                    // requested.
                    scope = RoutineApplicableScope.Only;
                }
                else
                {
                    // A changed end date is allowed only with the After scope. For example, moving
                    // the end from the 30th to the 20th with scope Only fails with a message
                    // before anything is written.
                    var currentEndsOn = GetRoutineParameters().RepeatEndsOn;
                    var editedEndsOn = edited.Routine.RepeatEndsOn;
                    if (currentEndsOn != editedEndsOn)
                    {
                        // 終了日を変更した場合は以降の行動が適用範囲
                        if (scope != RoutineApplicableScope.After)
                        {
                            return LogicResult.Failure<ClientRoutineId?>("終了日を変更した場合は、以降の行動のみ選択できます", null);
                        }
                    }
                    else if (Term.StartsAt.Date != edited.StartsAt.Date)
                    {
                        // The date moved but not past the end date (or there is no end date), so
                        // All is rejected. If it moved on or past the end date, the scope is
                        // forced to Only. For example, with the series ending on the 10th and the
                        // occurrence moved to the 12th, only this occurrence changes.
                        if (edited.Routine.RepeatEndsOn == null || edited.StartsAt.Date < edited.Routine.RepeatEndsOn)
                        {
                            // 終了日がない場合と終了日より過去の範囲内で変更された
                            if (scope == RoutineApplicableScope.All)
                            {
                                return LogicResult.Failure<ClientRoutineId?>("日付を終了日より過去の範囲内で変更した場合は、この行動のみもしくは以降の行動のみ選択できます", null);
                            }
                        }
                        else
                        {
                            scope = RoutineApplicableScope.Only;
                        }
                    }
                }

                // Returning a failure above leaves the using block without CompleteTransaction, so
                // earlier marks on the updater are not committed.
                switch (scope)
                {
                    case RoutineApplicableScope.All:
                        recreatedRoutineId = UpdateAll(userId, edited, updater);
                        break;
                    case RoutineApplicableScope.Only:
                        // このパターンでは常に置き換えない
                        UpdateOnly(userId, edited, updater);
                        break;
                    case RoutineApplicableScope.After:
                        recreatedRoutineId = UpdateAfter(userId, edited, updater);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(scope), scope, null);
                }

                updater.Repository.CompleteTransaction();
            }

            // Success carries null whenever the routine was kept rather than recreated.
            return LogicResult.Success(recreatedRoutineId);
        }

        /// <summary>
        /// Applies an edit from this occurrence onward. It either splits the series, or updates it
        /// while freezing earlier occurrences with their old values.
        /// </summary>
        private ClientRoutineId? UpdateAfter(UserId userId, EditedSchedule edited, IHappySet<ICalendarRoutineRepository> updater)
        {
            if (RoutineSchedule == null)
            {
                // Returns null silently, so Update still reports success with nothing changed.
                return null;
            }

            var routineSchedule = RoutineSchedule;

            updater.CalendarUpdater.MarkAsAffected(RoutineId); // 他要素にも更新があるので更新を委ねる

            var editingSetId = RoutineId;
            var fileEdit = AttachmentFileEditFactory.CreateInstance();
            var beforeLabelId = GetLabel().Id;
            // Each flag below marks one field of the delta as needing change; unflagged fields
            // keep their current values on every target.
            var attributesNeedsCloneAttachmentFileSetId = fileEdit.IsDirty(Images, edited.AttachmentFiles);
            // The null-forgiving operator only silences analysis; the comparison runs on the
            // nullable id.
            var attributesNeedsUpdateLabelId = beforeLabelId != edited.LabelId!;
            var attributesNeedsChangeReminders = !Reminders.IsSameSet(edited.Reminders);
            // A stamp counts as changed only when its position changed; an unchanged position
            // leaves stamps untouched.
            var attributesNeedsChangeStamp = edited.Stamp?.IsPositionChanged == true;

            var applyDate = edited.StartsAt.Date;
            // All-day edits carry no times, so both are null and later compare equal to an all-day
            // occurrence's null times.
            UserTime? startTime = edited.IsAllday ? null : edited.StartsAt.TimeOfDay;
            UserTime? endTime = edited.IsAllday ? null : edited.EndsAt.TimeOfDay;
            // All sibling rows and their schedule and task rows are read once, before any writes,
            // so the loops below work from a pre-edit snapshot.
            var allAnomalyRoutines = updater.Repository.GetAnomalyRoutines(editingSetId)
                .Select(x => (x, updater.Repository.GetAnomalyScheduleOrNull(x.AnomalyRoutineId), updater.Repository.GetAnomalyTaskOrNull(x.AnomalyRoutineId))).ToArray();
            // This occurrence is excluded here because it is cascaded separately after the loop.
            var targetAnomalyRoutines = allAnomalyRoutines
                .Where(x => x.Item1.AnomalyRoutineId != AnomalyRoutineId).ToArray(); // 自身は行動が完全に分離されるので除外

            // A change of date, all-day state, times or repeat parameters splits the series at the
            // edited date; otherwise the series is updated in place below.
            var parameters = GetRoutineParameters();

            // Note: 日付や時刻、繰り返し条件が異なる場合は分割する
            if (Term.StartsAt.Date != applyDate
                || IsAllday != edited.IsAllday
                || (!edited.IsAllday && (StartTime != startTime || EndTime != endTime))
                || !parameters.IsSameParameters(edited.Routine))
            {
                // 自分が映り込んでいる付属ファイルがあれば片付ける
                ClientAttachmentFileSetId? fileSetId = null;
                // If this occurrence solely owns a set, the row drops it and that same set is
                // rewritten with the edited files for the new series. Otherwise the resolved set
                // is cloned only when files were edited, so an empty edit gives the new series no
                // set.
                if (_anomalyScheduleData.AttachmentFileSetId != null && _anomalyScheduleData.Attributes.HasFlag(AnomalyScheduleAttributes.OverrideAttachmentFile)
                    && targetAnomalyRoutines.All(x => x.Item2?.AttachmentFileSetId != _anomalyScheduleData.AttachmentFileSetId))
                {
                    var data = _anomalyScheduleData.ShallowClone(); // update にするので Id は取る
                    data.Attributes &= ~AnomalyScheduleAttributes.OverrideAttachmentFile;
                    data.AttachmentFileSetId = null;
                    data.ClientUpdatedAt = updater.Now;
                    updater.Repository.Update(data);

                    var createResult =
                        fileEdit.CreateOrUpdateOrDelete(_anomalyScheduleData.AttachmentFileSetId, AttachmentTargetType.Schedule, edited.AttachmentFiles, updater.Now,
                            updater.Repository);
                    fileSetId = createResult.ResultId;
                }
                else if (edited.AttachmentFiles.Any())
                {
                    fileSetId = fileEdit.CloneAndUpdate(AttachmentFileSetId, AttachmentTargetType.Schedule, edited.AttachmentFiles, updater.Now, updater.Repository);
                }

                // The old series ends at the apply date and a new one starts there; its id is
                // returned as the recreated routine.
                routineSchedule.Terminate(applyDate, RepeatOrder, updater);
                return RoutineSchedule.Create(userId, fileSetId, edited, edited.StartsAt.Date, updater);
            }

            // 以降も置き換えない道に入れば“可能な限り置き換えない”

            var groups = allAnomalyRoutines.Where(x => x.Item2?.AttachmentFileSetId != null)
                .GroupBy(x => x.Item2!.AttachmentFileSetId!.Value, x => x.Item1.AnomalyRoutineId)
                .ToDictionary(g => g.Key, g => g.ToHashSet());

            // Start from the routine's set; a copy with the edited files replaces it only when the
            // files changed. The groups map built above uses the snapshot including this
            // occurrence, mapping each set id to the occurrences that hold it, so a set can be
            // emptied when its last holder lets go.
            var routineFileSetId = routineSchedule.AttachmentFileSetId;
            if (attributesNeedsCloneAttachmentFileSetId)
            {
                routineFileSetId = fileEdit.CloneAndUpdate(AttachmentFileSetId, AttachmentTargetType.Schedule, edited.AttachmentFiles, updater.Now, updater.Repository);
            }

            // Each SelectiveUpdateValue pairs a new value with whether to apply it, so a cascade
            // rewrites only the fields that actually changed.
            var parameterDelta = new RoutineScheduleUpdateParameters(
                new SelectiveUpdateValue<string>(edited.Title, edited.Title != Title),
                new SelectiveUpdateValue<ClientCalendarLabelDefinitionId>(edited.LabelId!.Value, attributesNeedsUpdateLabelId),
                new SelectiveUpdateValue<string>(edited.Location, edited.Location != Location), new SelectiveUpdateValue<string>(edited.Comment, edited.Comment != Comment),
                new SelectiveUpdateValue<IReadOnlyList<MarginMinutes>>(edited.Reminders, attributesNeedsChangeReminders),
                new SelectiveUpdateValue<ClientAttachmentFileSetId?>(routineFileSetId, attributesNeedsCloneAttachmentFileSetId),
                new SelectiveUpdateValue<EditedStamp?>(edited.Stamp, attributesNeedsChangeStamp));

            // Siblings are processed first, then this occurrence, then uncovered past dates, and
            // the routine itself last.
            foreach (var item in targetAnomalyRoutines)
            {
                var committed = item.Item1.AnomalyRoutineId;
                // Independent occurrences keep their values regardless of series edits.
                if (item.Item1.Attributes.HasFlag(AnomalyRoutineAttributes.Independent))
                {
                    // 独立しているものは除外
                    continue;
                }

                // Occurrences on or after the apply date receive the delta; earlier ones are
                // frozen at their pre-edit values.
                if (item.Item1.StartDate >= applyDate)
                {
                    // 更新対象
                    var cloned = RoutineSchedule.CascadeAnomaly(item.Item1, item.Item2, parameterDelta, updater);

                    if (item.Item1.AnomalyRoutineType == AnomalyRoutineType.Schedule && cloned != null)
                    {
                        // 最後に自分が映り込んでいる付属ファイルがなくなる場合は片付ける
                        if (attributesNeedsCloneAttachmentFileSetId && cloned.Attributes.HasFlag(AnomalyScheduleAttributes.OverrideAttachmentFile))
                        {
                            if (cloned.AttachmentFileSetId != null)
                            {
                                groups[cloned.AttachmentFileSetId.Value].Remove(committed);
                                if (groups[cloned.AttachmentFileSetId.Value].IsEmpty())
                                {
                                    fileEdit.CreateOrUpdateOrDelete(cloned.AttachmentFileSetId, AttachmentTargetType.Schedule, Array.Empty<IAttachmentFile>(), updater.Now,
                                        updater.Repository);
                                }
                            }

                            // The copy then inherits the routine's new set instead of its old
                            // override.
                            cloned.AttachmentFileSetId = null;
                            cloned.Attributes &= ~AnomalyScheduleAttributes.OverrideAttachmentFile;
                            cloned.ClientUpdatedAt = updater.Now;
                            updater.Repository.Update(cloned);
                        }
                    }
                }
                else
                {
                    // 過去は変更前の内容で固定する
                    routineSchedule.FreezeAnomaly(userId, item.Item1, item.Item2, parameterDelta, updater);
                }
            }

            // Repeat orders that already have an occurrence row; past dates with these orders are
            // skipped below.
            var inducedReplacements = targetAnomalyRoutines.Select(x => x.Item1.RepeatOrder).ToHashSet();

            // This occurrence is cascaded with the same delta and releases its set by the same
            // group rule.
            var ownCloned = RoutineSchedule.CascadeAnomaly(AnomalyRoutineData, _anomalyScheduleData, parameterDelta, updater);
            if (attributesNeedsCloneAttachmentFileSetId && ownCloned != null && ownCloned.Attributes.HasFlag(AnomalyScheduleAttributes.OverrideAttachmentFile))
            {
                if (ownCloned.AttachmentFileSetId != null)
                {
                    groups[ownCloned.AttachmentFileSetId.Value].Remove(AnomalyRoutineId);
                    if (groups[ownCloned.AttachmentFileSetId.Value].IsEmpty())
                    {
                        fileEdit.CreateOrUpdateOrDelete(ownCloned.AttachmentFileSetId, AttachmentTargetType.Schedule, Array.Empty<IAttachmentFile>(), updater.Now,
                            updater.Repository);
                    }
                }

                ownCloned.AttachmentFileSetId = null;
                ownCloned.Attributes &= ~AnomalyScheduleAttributes.OverrideAttachmentFile;
                ownCloned.ClientUpdatedAt = updater.Now;
                updater.Repository.Update(ownCloned);
            }

            // Adding its own order prevents a second row being created for this occurrence's slot.
            inducedReplacements.Add(AnomalyRoutineData.RepeatOrder);

            // 適用日より前の日付は変更前の内容で固定する
            foreach (var (date, count) in routineSchedule.DateProvider.EnumerateDates().TakeWhile(x => x.Item1 < applyDate))
            {
                // Each generated date before the apply date that has no occurrence row yet gets a
                // new row that is frozen with the old values, so the routine update below does not
                // alter the past.
                var method = count.ToRepeatOrder();
                // Add returns false for an order already covered, which skips both existing rows
                // and repeated orders.
                if (!inducedReplacements.Add(method))
                {
                    continue;
                }

                var anomalyRoutineId = routineSchedule.CreateAnomaly(method, updater);
                var anomalyRoutine = updater.Repository.GetAnomalyRoutine(anomalyRoutineId);

                anomalyRoutine.StartDate = date;
                // A value is pinned only where the old routine differs from the edit. For example,
                // if the routine starts at 9:00 and the edit moves it to 10:00, StartTime stores
                // 9:00; if both are 9:00, null keeps it inherited.
                anomalyRoutine.IsAllDay = IsAllday == edited.IsAllday ? null : routineSchedule.IsAllday; // null is unchanged
                anomalyRoutine.StartTime = routineSchedule.StartTime == startTime ? null : routineSchedule.StartTime;
                anomalyRoutine.EndTime = routineSchedule.EndTime == endTime ? null : routineSchedule.EndTime;

                anomalyRoutine.ClientUpdatedAt = updater.Now;
                updater.Repository.Update(anomalyRoutine);

                var anomalySchedule = updater.Repository.GetAnomalyScheduleOrNull(anomalyRoutine.AnomalyRoutineId);
                routineSchedule.FreezeAnomaly(userId, anomalyRoutine, anomalySchedule, parameterDelta, updater);
            }

            // The routine is updated last, after every earlier occurrence is frozen or cascaded.
            RoutineSchedule.Update(userId, parameterDelta, updater);

            // The routine is kept, so no recreated id is returned.
            return null;
        }

        /// <summary>
        /// Applies an edit to the whole series, replacing the routine when its timing or repeat
        /// rule changed.
        /// </summary>
        private ClientRoutineId? UpdateAll(UserId userId, EditedSchedule edited, IHappySet<ICalendarRoutineRepository> updater)
        {
            if (RoutineSchedule == null)
            {
                return null;
            }

            var routineSchedule = RoutineSchedule;

            // 他要素にも更新があるので更新を委ねる
            updater.CalendarUpdater.MarkAsAffected(RoutineId);

            var fileEdit = AttachmentFileEditFactory.CreateInstance();
            var attributesNeedsCloneAttachmentFileSetId = fileEdit.IsDirty(Images, edited.AttachmentFiles);
            var attributesNeedsUpdateLabelId = GetLabel().Id != edited.LabelId!;
            var attributesNeedsChangeReminders = !Reminders.IsSameSet(edited.Reminders);
            var attributesNeedsChangeStamp = edited.Stamp?.IsPositionChanged == true;

            UserTime? startTime = edited.IsAllday ? null : edited.StartsAt.TimeOfDay;
            UserTime? endTime = edited.IsAllday ? null : edited.EndsAt.TimeOfDay;

            // Tracks set ids that are already handled, so no set is emptied twice and the new set
            // is never emptied.
            var allReplacementAttachmentFileSetIds = new HashSet<ClientAttachmentFileSetId?>();

            var fileSetId = AttachmentFileSetId;

            // The resolved set is rewritten with the edited files before the replacement decision,
            // so both paths can use ResultId. Both the old and the resulting id are recorded as
            // handled.
            var fileUpdate = fileEdit.CreateOrUpdateOrDelete(fileSetId, AttachmentTargetType.Schedule, edited.AttachmentFiles, updater.Now, updater.Repository);
            allReplacementAttachmentFileSetIds.Add(fileSetId);
            allReplacementAttachmentFileSetIds.Add(fileUpdate.ResultId);

            var parameters = GetRoutineParameters();

            // Note: 日付や時刻、繰り返し条件が異なる場合は置き換える
            var needsReplacement = Term.StartsAt.Date != edited.StartsAt.Date
                                   || IsAllday != edited.IsAllday
                                   || (!edited.IsAllday && (StartTime != startTime || EndTime != endTime))
                                   || !parameters.IsSameParameters(edited.Routine);
            // A change of date, all-day state, times or repeat parameters replaces the routine;
            // otherwise its fields are updated selectively.
            if (needsReplacement)
            {
                // The new routine keeps the old RepeatStartsOn, so the series starts on the same
                // day even if this occurrence moved.
                routineSchedule.Delete(allReplacementAttachmentFileSetIds, updater, true);
                return RoutineSchedule.Create(userId, fileUpdate.ResultId, edited, RoutineSchedule.RepeatStartsOn, updater);
            }

            // 以降も置き換えない道に入れば“可能な限り置き換えない”

            var parameterDelta = new RoutineScheduleUpdateParameters(
                new SelectiveUpdateValue<string>(edited.Title, edited.Title != Title),
                new SelectiveUpdateValue<ClientCalendarLabelDefinitionId>(edited.LabelId!.Value, attributesNeedsUpdateLabelId),
                new SelectiveUpdateValue<string>(edited.Location, edited.Location != Location), new SelectiveUpdateValue<string>(edited.Comment, edited.Comment != Comment),
                new SelectiveUpdateValue<IReadOnlyList<MarginMinutes>>(edited.Reminders, attributesNeedsChangeReminders),
                new SelectiveUpdateValue<ClientAttachmentFileSetId?>(fileUpdate.ResultId, attributesNeedsCloneAttachmentFileSetId),
                new SelectiveUpdateValue<EditedStamp?>(edited.Stamp, attributesNeedsChangeStamp));

            // Unlike UpdateAfter, every occurrence is cascaded, including this one, and no dates
            // are frozen.
            foreach (var item in updater.Repository.GetAnomalyRoutines(RoutineId))
            {
                if (item.Attributes.HasFlag(AnomalyRoutineAttributes.Independent))
                {
                    // 独立しているものは除外
                    continue;
                }

                var cloned = RoutineSchedule.CascadeAnomaly(item, updater.Repository.GetAnomalyScheduleOrNull(item.AnomalyRoutineId), parameterDelta, updater);

                if (item.AnomalyRoutineType == AnomalyRoutineType.Schedule && cloned != null)
                {
                    // 最後に自分が映り込んでいる付属ファイルがなくなる場合は片付ける
                    if (attributesNeedsCloneAttachmentFileSetId && cloned.Attributes.HasFlag(AnomalyScheduleAttributes.OverrideAttachmentFile))
                    {
                        // A set not yet handled is cleared once and then recorded, so a second
                        // holder of the same set skips the clearing.
                        if (!allReplacementAttachmentFileSetIds.Contains(cloned.AttachmentFileSetId))
                        {
                            fileEdit.CreateOrUpdateOrDelete(cloned.AttachmentFileSetId, AttachmentTargetType.Schedule, Array.Empty<IAttachmentFile>(), updater.Now,
                                updater.Repository);
                            allReplacementAttachmentFileSetIds.Add(cloned.AttachmentFileSetId);
                        }

                        // The occurrence drops its override and inherits the routine's updated
                        // set.
                        cloned.AttachmentFileSetId = null;
                        cloned.Attributes &= ~AnomalyScheduleAttributes.OverrideAttachmentFile;
                        cloned.ClientUpdatedAt = updater.Now;
                        updater.Repository.Update(cloned);
                    }
                }
            }

            // The routine's previous set is cleared when files changed, unless it was already
            // handled as the resolved set or as a sibling's.
            if (attributesNeedsCloneAttachmentFileSetId && !allReplacementAttachmentFileSetIds.Contains(routineSchedule.AttachmentFileSetId))
            {
                fileEdit.CreateOrUpdateOrDelete(routineSchedule.AttachmentFileSetId, AttachmentTargetType.Schedule, Array.Empty<IAttachmentFile>(), updater.Now,
                    updater.Repository);
                allReplacementAttachmentFileSetIds.Add(routineSchedule.AttachmentFileSetId);
            }

            // Only the flagged fields of the delta are written to the routine.
            routineSchedule.Update(userId, parameterDelta, updater);

            return null;
        }

        /// <summary>
        /// Writes this occurrence's changes into its own rows. The series is never touched, and
        /// each row is saved only if a field actually changed.
        /// </summary>
        private void UpdateOnly(UserId userId, EditedSchedule edited, IHappySet<ICalendarRoutineRepository> updater)
        {
            // 他要素にも更新があるので更新を委ねる
            updater.CalendarUpdater.MarkAsAffected(RoutineId);

            // このパターンでは常に置き換えない

            var editingSetId = RoutineId;
            var fileEdit = AttachmentFileEditFactory.CreateInstance();
            var attributesNeedsCloneAttachmentFileSetId = fileEdit.IsDirty(Images, edited.AttachmentFiles);
            var attributesNeedsUpdateLabelId = GetLabel().Id != edited.LabelId!;
            var attributesNeedsChangeReminders = !Reminders.IsSameSet(edited.Reminders);
            var attributesNeedsChangeStamp = edited.Stamp?.IsPositionChanged == true;

            UserTime? startTime = edited.IsAllday ? null : edited.StartsAt.TimeOfDay;
            UserTime? endTime = edited.IsAllday ? null : edited.EndsAt.TimeOfDay;

            // The clone keeps the row id; routineUpdated gates a single Update call at the end.
            var anomalyRoutine = AnomalyRoutineData.ShallowClone();
            var routineUpdated = false;
            // Editing reactivates an inactive occurrence row.
            if (!anomalyRoutine.IsActive)
            {
                anomalyRoutine.IsActive = true;
                routineUpdated = true;
            }

            // A non-schedule occurrence is turned into a schedule occurrence.
            if (anomalyRoutine.AnomalyRoutineType != AnomalyRoutineType.Schedule)
            {
                anomalyRoutine.AnomalyRoutineType = AnomalyRoutineType.Schedule;
                routineUpdated = true;
            }

            if (Title != edited.Title)
            {
                anomalyRoutine.Title = edited.Title;
                routineUpdated = true;
            }

            // The stored date is compared, not the resolved Term, so a write happens only when the
            // row's own date differs.
            if (anomalyRoutine.StartDate != edited.StartsAt.Date)
            {
                anomalyRoutine.StartDate = edited.StartsAt.Date;
                routineUpdated = true;
            }

            if (IsAllday != edited.IsAllday)
            {
                // Resolved and edited values are compared, then the explicit value is written,
                // which pins it on this occurrence.
                anomalyRoutine.IsAllDay = edited.IsAllday;
                routineUpdated = true;
            }

            if (StartTime != startTime)
            {
                // For all-day edits startTime is null, which clears a previously stored time when
                // the resolved time differs.
                anomalyRoutine.StartTime = startTime;
                routineUpdated = true;
            }

            if (EndTime != endTime)
            {
                anomalyRoutine.EndTime = endTime;
                routineUpdated = true;
            }

            // RequireIndependent can set the flag but never clears it.
            if (edited.RequireIndependent && !anomalyRoutine.Attributes.HasFlag(AnomalyRoutineAttributes.Independent))
            {
                anomalyRoutine.Attributes |= AnomalyRoutineAttributes.Independent;
                routineUpdated = true;
            }

            // With nothing changed, the row and its ClientUpdatedAt stay untouched.
            if (routineUpdated)
            {
                anomalyRoutine.ClientUpdatedAt = updater.Now;
                updater.Repository.Update(anomalyRoutine);
            }

            var anomalySchedule = _anomalyScheduleData.ShallowClone();
            var scheduleUpdated = false;

            // Runs only when the edited files differ from the resolved Images. It always leaves
            // the schedule owning its set via the override flag.
            if (attributesNeedsCloneAttachmentFileSetId)
            {
                var ownedFile = anomalySchedule.Attributes.HasFlag(AnomalyScheduleAttributes.OverrideAttachmentFile);
                if (!ownedFile)
                {
                    anomalySchedule.Attributes |= AnomalyScheduleAttributes.OverrideAttachmentFile;
                    scheduleUpdated = true;
                }

                var anomalyAttachmentFileSetId = _anomalyScheduleData.AttachmentFileSetId;
                // True when the occurrence already owns a non-null set that no sibling references,
                // in which case that set is rewritten in place.
                var needsClone = ownedFile && anomalyAttachmentFileSetId != null && updater.Repository.GetAnomalyRoutines(editingSetId)
                    .Where(x => x.AnomalyRoutineId != AnomalyRoutineId)
                    .All(x => updater.Repository.GetAnomalyScheduleOrNull(x.AnomalyRoutineId)?.AttachmentFileSetId != anomalyAttachmentFileSetId);

                ClientAttachmentFileSetId? fileSetId = null;
                if (needsClone)
                {
                    // Rewrites the sole-held set with the edited files; an empty edit may leave
                    // ResultId null.
                    var unchanged = fileEdit.CreateOrUpdateOrDelete(anomalyAttachmentFileSetId, AttachmentTargetType.Schedule, edited.AttachmentFiles, updater.Now,
                        updater.Repository);
                    fileSetId = unchanged.ResultId;
                }
                else if (edited.AttachmentFiles.Any())
                {
                    // Otherwise the resolved set is cloned only when files remain. An empty edit
                    // stores null with the flag on, meaning this occurrence shows no attachments.
                    fileSetId = fileEdit.CloneAndUpdate(AttachmentFileSetId, AttachmentTargetType.Schedule, edited.AttachmentFiles, updater.Now, updater.Repository);
                }

                // The set id is written only when it differs from the row's current value.
                if (anomalySchedule.AttachmentFileSetId != fileSetId)
                {
                    anomalySchedule.AttachmentFileSetId = fileSetId;
                    scheduleUpdated = true;
                }
            }

            // Label rows live outside the schedule row; only the OverrideLabel flag change sets
            // scheduleUpdated.
            if (attributesNeedsUpdateLabelId)
            {
                if (!anomalySchedule.Attributes.HasFlag(AnomalyScheduleAttributes.OverrideLabel))
                {
                    anomalySchedule.Attributes |= AnomalyScheduleAttributes.OverrideLabel;
                    scheduleUpdated = true;
                }

                // Every other label row of this occurrence is deactivated, so at most the chosen
                // label stays active.
                foreach (var otherLabel in updater.Repository.GetLabels(ScheduleFamilyType.Anomaly,
                             new AnyOfObjectId<ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId>(AnomalyRoutineId)))
                {
                    var otherLabelId = otherLabel.CalendarLabelDefinitionId;
                    if (otherLabelId != edited.LabelId!)
                    {
                        otherLabel.IsActive = false;
                        otherLabel.ClientUpdatedAt = updater.Now;
                        updater.Repository.Update(otherLabel);
                    }
                }

                // An existing row for the chosen label is reactivated rather than duplicated;
                // otherwise a new active row is inserted.
                var newFamilyLabel = updater.Repository.GetLabelOrNull(AnomalyRoutineId, edited.LabelId!.Value);
                if (newFamilyLabel == null)
                {
                    newFamilyLabel = new ScheduleFamilyLabelData
                    {
                        ScheduleFamilyType = ScheduleFamilyType.Anomaly,
                        ScheduleFamilyId = new AnyOfObjectId<ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId>(AnomalyRoutineId),
                        CalendarLabelDefinitionId = edited.LabelId!.Value,
                        IsActive = true,
                        ClientCreatedAt = updater.Now,
                        ClientUpdatedAt = updater.Now,
                        ClientDeletedAt = null
                    };

                    updater.Repository.Insert(newFamilyLabel);
                }
                else
                {
                    newFamilyLabel.IsActive = true;
                    newFamilyLabel.ClientUpdatedAt = updater.Now;
                    updater.Repository.Update(newFamilyLabel);
                }
            }

            // Marks reminders as overridden. UpdateReminders then compares the stored Start
            // reminders with the edited margins by MarginMinutes, inserting missing ones and
            // deleting extra ones through the callbacks.
            if (attributesNeedsChangeReminders)
            {
                if (!anomalySchedule.Attributes.HasFlag(AnomalyScheduleAttributes.OverrideReminder))
                {
                    anomalySchedule.Attributes |= AnomalyScheduleAttributes.OverrideReminder;
                    scheduleUpdated = true;
                }

                CalendarItem.UpdateReminders(updater.Repository.GetReminders(AnomalyRoutineId, AnomalyRoutineReminderType.Start), edited.Reminders, x => x.MarginMinutes,
                    x => new AnomalyRoutineReminderData
                    {
                        UserId = userId,
                        AnomalyRoutineId = AnomalyRoutineId,
                        AnomalyRoutineReminderType = AnomalyRoutineReminderType.Start,
                        MarginMinutes = x,
                        ClientCreatedAt = updater.Now,
                        ClientUpdatedAt = updater.Now,
                        ClientDeletedAt = null
                    }, x => updater.Repository.Insert(x), x => updater.Repository.Delete(x.AnomalyRoutineReminderId, updater.Now));
            }

            // Editing reactivates an inactive schedule row.
            if (!anomalySchedule.IsActive)
            {
                anomalySchedule.IsActive = true;
                scheduleUpdated = true;
            }

            // Compared with the resolved Comment, so saving text equal to the routine's inherited
            // comment writes no override.
            if (Comment != edited.Comment)
            {
                anomalySchedule.Comment = edited.Comment;
                scheduleUpdated = true;
            }

            // Same rule for Location, which resolves to an empty string when no value exists
            // anywhere.
            if (Location != edited.Location)
            {
                anomalySchedule.Location = edited.Location;
                scheduleUpdated = true;
            }

            // One write covers all schedule-row changes above, including the flag changes.
            if (scheduleUpdated)
            {
                anomalySchedule.ClientUpdatedAt = updater.Now;
                updater.Repository.Update(anomalySchedule);
            }

            // Runs only when the stamp position changed, and the null-forgiving access relies on
            // that implying a non-null stamp.
            if (attributesNeedsChangeStamp)
            {
                // One stamp row per occurrence is either created here or reactivated and
                // overwritten.
                var anomalyStamp = updater.Repository.GetAnomalyRoutineStampOrNull(AnomalyRoutineId);
                if (anomalyStamp == null)
                {
                    // Insert
                    var newData = new AnomalyRoutineStampData
                    {
                        AnomalyRoutineId = AnomalyRoutineId,
                        IsActive = true,
                        StampId = edited.Stamp!.StampId,
                        PositionX = edited.Stamp.Position.X,
                        PositionY = edited.Stamp.Position.Y,
                        PlacedAt = edited.Stamp.IsPositionChanged ? updater.Now : edited.Stamp.OriginalPlacedAt, // 現在の日付で配置
                        ClientCreatedAt = updater.Now,
                        ClientUpdatedAt = updater.Now,
                        ClientDeletedAt = null
                    };

                    // The new stamp row starts active with the edited stamp and position.
                    updater.Repository.Insert(newData);
                }
                else
                {
                    // Update
                    anomalyStamp.IsActive = true;
                    // Reactivation and overwrite reuse the existing row instead of inserting a
                    // second one.
                    anomalyStamp.StampId = edited.Stamp!.StampId;
                    anomalyStamp.PositionX = edited.Stamp.Position.X;
                    anomalyStamp.PositionY = edited.Stamp.Position.Y;
                    // Because this block runs only when IsPositionChanged is true, PlacedAt is
                    // always set to updater.Now here, and the same holds for the insert above.
                    anomalyStamp.PlacedAt = edited.Stamp.IsPositionChanged ? updater.Now : edited.Stamp.OriginalPlacedAt; // 現在の日付で配置
                    anomalyStamp.ClientUpdatedAt = updater.Now;

                    updater.Repository.Update(anomalyStamp);
                }
            }
        }

        #endregion
    }
}
