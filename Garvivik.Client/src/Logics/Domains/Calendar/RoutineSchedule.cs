/*
 * Wraps the stored rows of a repeating schedule on top of the base Routine: the schedule row, an
 * optional label link, the reminder rows and the attachment images. It also turns edits into
 * repository writes. Reads resolve the calendar and label against the application-wide calendar
 * set on each call. When a lookup fails, they log a warning and fall back to the Inbox calendar or
 * that calendar's Inbox label. Writes go through an IHappySet updater: Create inserts the routine,
 * schedule, label, optional stamp and reminders, Update rewrites only the parts whose
 * RequireUpdate is set, and Delete detaches attachment sets before deleting the routine.
 * CreateAnomaly, FreezeAnomaly and CascadeAnomaly manage the per-occurrence exception rows, and
 * every write is stamped with updater.Now.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using JetBrains.Annotations;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Logics;
using Garvivik.Shared.Media;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    /// <summary>
    /// An instance is a snapshot. Edits shallow-clone the held data objects and write the clones,
    /// so after Update or Delete this instance still shows the values it was built with.
    /// </summary>
    public class RoutineSchedule : Routine
    {
        /// <summary>
        /// Reminder rows given at construction. Update diffs the requested margins against this
        /// list, not against a fresh repository read.
        /// </summary>
        private readonly IReadOnlyList<RoutineReminderData> _reminderData;

        /// <summary>
        /// The schedule row. It supplies the calendar id, comment, location and attachment set id,
        /// and it is the source that Update clones.
        /// </summary>
        [NotNull]
        private readonly RoutineScheduleData _routineScheduleData;

        /// <summary>
        /// Can be null. GetLabel then falls back to the Inbox label, and Update inserts or
        /// reactivates a link when a label is set.
        /// </summary>
        private readonly ScheduleFamilyLabelData _scheduleLabelData;

        /// <summary>
        /// Cache behind Reminders; it stays null until the first read.
        /// </summary>
        private ImmutableSortedSet<MarginMinutes> _reminders;

        /// <inheritdoc />
        /// <summary>
        /// RoutineScheduleを作成する
        /// </summary>
        public RoutineSchedule(
            [NotNull] RoutineData routineData,
            UserRoutineFamilyPreferenceData routinePreferenceData,
            [NotNull] RoutineScheduleData routineScheduleData,
            ScheduleFamilyLabelData scheduleLabelData,
            [NotNull] IReadOnlyList<RoutineReminderData> reminders,
            [NotNull] IReadOnlyList<AttachmentFileData> images)
            : base(routineData, routinePreferenceData)
        {
            _routineScheduleData = routineScheduleData;
            _scheduleLabelData = scheduleLabelData;
            _reminderData = reminders;
            // The comment is normalised once with TextHelper.CorrectLineBreak, and a null result
            // becomes "", so Comment is never null.
            Comment = TextHelper.CorrectLineBreak(routineScheduleData.Comment) ?? "";
            // Images are wrapped and copied into an array here, so later changes to the passed
            // list do not show through.
            Images = images.Select(x => new AttachmentFile(x)).ToArray();
        }

        public string Comment { get; }

        /// <summary>
        /// A null location reads as "". FreezeAnomaly copies this value, so a frozen exception
        /// stores "" rather than null, and CascadeAnomaly then treats it as an override to clear.
        /// </summary>
        public string Location => _routineScheduleData.Location ?? "";

        /// <summary>
        /// Built on first access and then cached. ToImmutableSortedSet sorts again and drops
        /// duplicate margins, so rows with margins 10, 5 and 10 give the set {5, 10}.
        /// </summary>
        public ImmutableSortedSet<MarginMinutes> Reminders =>
            _reminders ?? (_reminders = _reminderData.Select(x => x.MarginMinutes).OrderBy(x => x).ToImmutableSortedSet());

        /// <summary>
        /// Null when the schedule has no attachment set. FreezeAnomaly copies this id onto an
        /// exception that takes an attachment override.
        /// </summary>
        internal ClientAttachmentFileSetId? AttachmentFileSetId => _routineScheduleData.AttachmentFileSetId;

        public IReadOnlyList<AttachmentFile> Images { get; }

        /// <summary>
        /// カレンダー情報を取得する
        /// ※ なお、カレンダー情報は保持しない
        /// </summary>
        /// <returns>カレンダー情報</returns>
        [NotNull]
        public GarvivikCalendarInfo GetCalendar()
        {
            // The lookup runs against GarvivikApplication.Current on every call, so the result
            // follows the current calendar set rather than a cached value.
            var calendarId = _routineScheduleData.CalendarId;
            var calendar = GarvivikApplication.Current.Calendar.CalendarSetItems.GarvivikCalendarInfos.GetValueOrDefault(calendarId);
            // An unknown calendar id is not fatal: it logs a warning and returns the Inbox
            // calendar, so the method never returns null.
            if (calendar == null)
            {
                Logger.Warn($"{nameof(RoutineScheduleItem)}({RoutineId.UnsafeGetValue()}, {Title}) のカレンダー({calendarId.UnsafeGetValue()}) が見つかりませんでした。)");
                return GetInboxCalendar();
            }

            return calendar;
        }

        /// <summary>
        /// ラベル情報を取得する
        /// ※ なお、ラベル情報は保持しない
        /// </summary>
        /// <returns>ラベル情報</returns>
        [NotNull]
        public CalendarLabel GetLabel()
        {
            // A missing label link logs a warning and falls back to the Inbox label of whichever
            // calendar GetCalendar resolves.
            if (_scheduleLabelData == null)
            {
                Logger.Warn($"{nameof(RoutineScheduleItem)}({RoutineId.UnsafeGetValue()}, {Title}) に有効な {nameof(ScheduleFamilyLabelData)} が見つかりませんでした。)");
                return GetInboxLabel();
            }

            var labelId = _scheduleLabelData.CalendarLabelDefinitionId;
            var label = GarvivikApplication.Current.Calendar.CalendarSetItems.CalendarLabels.GetValueOrDefault(labelId);
            // A label id that is absent from the calendar set takes the same Inbox fallback as a
            // missing link.
            if (label == null)
            {
                Logger.Warn($"{nameof(RoutineScheduleItem)}({RoutineId.UnsafeGetValue()}, {Title}) のラベル({labelId.UnsafeGetValue()}) が見つかりませんでした。)");
                return GetInboxLabel();
            }

            // The label must belong to the resolved calendar. Suppose the calendar fell back to
            // Inbox: a label of the original calendar then fails this check too, so the Inbox
            // calendar's Inbox label is used.
            if (label.CalendarId != GetCalendar().Id)
            {
                Logger.Warn(
                    $"{nameof(RoutineScheduleItem)}({RoutineId.UnsafeGetValue()}, {Title}) のラベル({labelId.UnsafeGetValue()}, {label.Name}) は異なるカレンダー({label.CalendarId.UnsafeGetValue()}) のラベルです。)");
                return GetInboxLabel();
            }

            return label;
        }

        /// <summary>
        /// Null when there is no preference row or when it sets no colour.
        /// </summary>
        internal Color? GetPreferenceColor() => RoutinePreferenceData?.Color;

        /// <summary>
        /// 色
        /// </summary>
        /// <returns>プリファレンス上書き指定があればそれを、なければscheduleの指定に従う</returns>
        public Color GetColor() => GetPreferenceColor() ?? GetLabel().Color;

        /// <summary>
        /// Inbox相当のカレンダーを取得する
        /// </summary>
        /// <returns>Inbox相当のカレンダー</returns>
        [NotNull]
        private GarvivikCalendarInfo GetInboxCalendar()
        {
            // The Inbox calendar id comes from the user context's special object ids.
            var obj = GarvivikApplication.Current.UserContext.SpecialObjectIds;
            // Uses the indexer rather than GetValueOrDefault, because the Inbox calendar is
            // expected to exist; no further fallback is tried.
            return GarvivikApplication.Current.Calendar.CalendarSetItems.GarvivikCalendarInfos[obj.InboxCalendarId];
        }

        /// <summary>
        /// Inbox相当のラベルを取得する
        /// </summary>
        /// <returns>Inbox相当のラベル</returns>
        [NotNull]
        private CalendarLabel GetInboxLabel()
        {
            // Resolves the calendar again, so a schedule whose calendar is missing gets the Inbox
            // label of the Inbox calendar.
            var calendarId = GetCalendar().Id;
            return GarvivikApplication.Current.Calendar.CalendarSetItems.InboxCalendarLabelByCalendarId[calendarId];
        }

        /// <summary>
        /// treatedAttachmentFiles lists the set ids that the caller has already handled. They are
        /// copied into a local HashSet, which means each set id reaches CreateOrUpdateOrDelete at
        /// most once in this call, and the caller's collection is left unchanged.
        /// </summary>
        internal override void Delete(IReadOnlyCollection<ClientAttachmentFileSetId?> treatedAttachmentFiles, IHappySet<ICalendarRoutineRepository> updater, bool clearAttachmentFileSetId = false)
        {
            updater.CalendarUpdater.MarkAsAffected(RoutineId);
            var schedule = _routineScheduleData;
            // With clearAttachmentFileSetId, the schedule row is first rewritten without its set
            // id. The write goes through a clone, so the held row keeps the id, and that id is
            // still used below.
            if (schedule.AttachmentFileSetId != null && clearAttachmentFileSetId)
            {
                var clearedSchedule = schedule.ShallowClone();
                clearedSchedule.AttachmentFileSetId = null;
                updater.Repository.Update(clearedSchedule);
            }

            var routineId = RoutineId;
            var attachmentFile = AttachmentFileEdit.CreateInstance();
            var treated = new HashSet<ClientAttachmentFileSetId?>(treatedAttachmentFiles);
            // HashSet.Add returns false for an id that is already in the set, which skips the
            // call. Otherwise the set is passed with an empty file list. A null id is treated like
            // any other value.
            if (treated.Add(schedule.AttachmentFileSetId))
            {
                attachmentFile.CreateOrUpdateOrDelete(schedule.AttachmentFileSetId, AttachmentTargetType.Schedule, new IAttachmentFile[0], updater.Now, updater.Repository);
                treated.Add(schedule.AttachmentFileSetId);
            }

            // Every non-cancelled exception of this routine that overrides attachments has its set
            // handled once and its override cleared before the routine is deleted.
            foreach (var anomaly in updater.Repository.GetAnomalyRoutines(routineId))
            {
                // Cancelled exceptions are skipped even when they carry an attachment override.
                if (anomaly.Attributes.HasFlag(AnomalyRoutineAttributes.Cancelled)) continue;
                switch (anomaly.AnomalyRoutineType)
                {
                    case AnomalyRoutineType.Schedule:
                    {
                        var anomalySchedule = updater.Repository.GetAnomalyScheduleOrNull(anomaly.AnomalyRoutineId);
                        // Inside this switch, continue moves on to the next anomaly in the
                        // foreach. An exception without a row, flag or id is left untouched.
                        if (anomalySchedule == null) continue;
                        if (!anomalySchedule.Attributes.HasFlag(AnomalyScheduleAttributes.OverrideAttachmentFile)) continue;
                        var anomalyAttachmentFileSetId = anomalySchedule.AttachmentFileSetId;
                        if (anomalyAttachmentFileSetId == null) continue;

                        // The set id may already be in treated, either from the caller, from the
                        // routine itself or from an earlier exception; the override is cleared
                        // either way.
                        if (treated.Add(anomalySchedule.AttachmentFileSetId))
                        {
                            attachmentFile.CreateOrUpdateOrDelete(anomalySchedule.AttachmentFileSetId, AttachmentTargetType.Schedule, new IAttachmentFile[0], updater.Now, updater.Repository);
                        }

                        // The id and the OverrideAttachmentFile flag are cleared together, so the
                        // row no longer claims an override.
                        anomalySchedule.AttachmentFileSetId = null;
                        anomalySchedule.Attributes &= ~AnomalyScheduleAttributes.OverrideAttachmentFile;
                        anomalySchedule.ClientUpdatedAt = updater.Now;
                        updater.Repository.Update(anomalySchedule);
                        break;
                    }
                    // Task exceptions follow the same steps, using AttachmentTargetType.Task and
                    // the task row's own attribute flags.
                    case AnomalyRoutineType.Task:
                    {
                        var anomalyTask = updater.Repository.GetAnomalyTaskOrNull(anomaly.AnomalyRoutineId);
                        if (anomalyTask == null) continue;
                        if (!anomalyTask.Attributes.HasFlag(AnomalyTaskAttributes.OverrideAttachmentFile)) continue;
                        var anomalyAttachmentFileSetId = anomalyTask.AttachmentFileSetId;
                        if (anomalyAttachmentFileSetId == null) continue;

                        if (treated.Add(anomalyTask.AttachmentFileSetId))
                        {
                            attachmentFile.CreateOrUpdateOrDelete(anomalyTask.AttachmentFileSetId, AttachmentTargetType.Task, new IAttachmentFile[0], updater.Now, updater.Repository);
                        }

                        anomalyTask.AttachmentFileSetId = null;
                        anomalyTask.Attributes &= ~AnomalyTaskAttributes.OverrideAttachmentFile;
                        anomalyTask.ClientUpdatedAt = updater.Now;
                        updater.Repository.Update(anomalyTask);
                        break;
                    }
                }
            }

            // The routine and its stamp are deleted last, after every exception row has been
            // rewritten. All of these writes share the same updater.Now.
            updater.Repository.Delete(routineId, updater.Now);
            updater.Repository.DeleteStamp(routineId, updater.Now);
        }

        /// <summary>
        /// For each field that the update parameters mark, this clears the exception's own value,
        /// so the occurrence follows the routine again. It is the reverse of FreezeAnomaly. The
        /// passed rows are shallow-cloned, while the label, reminder and stamp rows are fetched
        /// from the repository and written directly. It returns null for a non-Schedule exception
        /// or a missing schedule row.
        /// </summary>
        internal static AnomalyScheduleData CascadeAnomaly(AnomalyRoutineData anomalyRoutineData, AnomalyScheduleData anomalyScheduleData, RoutineScheduleUpdateParameters updateParameters, IHappySet<ICalendarRoutineRepository> updater)
        {
            var anomalyRoutineId = anomalyRoutineData.AnomalyRoutineId;

            var newAnomalyRoutineData = anomalyRoutineData.ShallowClone();
            // The title is reset before the type checks, so Task exceptions also lose their title
            // override even though the method then returns null.
            if (updateParameters.Title.RequireUpdate && newAnomalyRoutineData.Title != null)
            {
                newAnomalyRoutineData.Title = null;
                newAnomalyRoutineData.ClientUpdatedAt = updater.Now;
                updater.Repository.Update(newAnomalyRoutineData);
            }

            if (anomalyRoutineData.AnomalyRoutineType != AnomalyRoutineType.Schedule) return null;
            if (anomalyScheduleData == null) return null;

            var newAnomalyScheduleData = anomalyScheduleData.ShallowClone();
            // Collects the field changes so that the schedule exception row gets at most one
            // Update.
            var isUpdated = false;

            // Null is the state that CreateAnomaly gives a fresh exception. Setting a field back
            // to null removes the override, and fields that are already null are not rewritten.
            if (updateParameters.Comment.RequireUpdate && newAnomalyScheduleData.Comment != null)
            {
                newAnomalyScheduleData.Comment = null;
                isUpdated = true;
            }

            if (updateParameters.Location.RequireUpdate && newAnomalyScheduleData.Location != null)
            {
                newAnomalyScheduleData.Location = null;
                isUpdated = true;
            }

            // Label overrides live in separate ScheduleFamilyLabelData rows keyed by the exception
            // id. These rows are deactivated rather than deleted, and then the flag is cleared.
            if (updateParameters.LabelId.RequireUpdate && newAnomalyScheduleData.Attributes.HasFlag(AnomalyScheduleAttributes.OverrideLabel))
            {
                foreach (var label in updater.Repository.GetLabels(ScheduleFamilyType.Anomaly, new AnyOfObjectId<ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId>(anomalyRoutineId)))
                {
                    label.IsActive = false;
                    label.ClientUpdatedAt = updater.Now;
                    updater.Repository.Update(label);
                }

                newAnomalyScheduleData.Attributes &= ~AnomalyScheduleAttributes.OverrideLabel;
                isUpdated = true;
            }

            // Reminder overrides are the exception's Start reminder rows. Unlike labels, they are
            // deleted outright.
            if (updateParameters.Reminders.RequireUpdate && newAnomalyScheduleData.Attributes.HasFlag(AnomalyScheduleAttributes.OverrideReminder))
            {
                foreach (var reminder in updater.Repository.GetReminders(anomalyRoutineId, AnomalyRoutineReminderType.Start))
                {
                    updater.Repository.Delete(reminder.AnomalyRoutineReminderId, updater.Now);
                }

                newAnomalyScheduleData.Attributes &= ~AnomalyScheduleAttributes.OverrideReminder;
                isUpdated = true;
            }

            if (isUpdated)
            {
                newAnomalyScheduleData.ClientUpdatedAt = updater.Now;
                updater.Repository.Update(newAnomalyScheduleData);
            }

            // For stamps, only an active exception stamp is deactivated. No attribute flag tracks
            // this, and the returned row does not reflect it.
            if (updateParameters.Stamp.RequireUpdate)
            {
                var anomalyRoutineStamp = updater.Repository.GetAnomalyRoutineStampOrNull(newAnomalyRoutineData.AnomalyRoutineId);
                if (anomalyRoutineStamp?.IsActive == true)
                {
                    anomalyRoutineStamp.IsActive = false;
                    anomalyRoutineStamp.ClientUpdatedAt = updater.Now;
                    updater.Repository.Update(anomalyRoutineStamp);
                }
            }

            // The clone is returned even when nothing changed, in which case it equals the input
            // row.
            return newAnomalyScheduleData;
        }

        /// <summary>
        /// This runs before a routine-wide edit. For each field about to change that the exception
        /// does not yet override, it copies this routine's current value into the exception, so the
        /// occurrence keeps what it showed. Fields that are already overridden are left as they
        /// are. The values come from this instance's snapshot: Title, Comment, Location, GetLabel,
        /// Reminders, AttachmentFileSetId and the stored routine stamp.
        /// </summary>
        internal AnomalyScheduleData FreezeAnomaly(UserId userId, AnomalyRoutineData anomalyRoutineData, AnomalyScheduleData anomalyScheduleData, RoutineScheduleUpdateParameters updateParameters, IHappySet<ICalendarRoutineRepository> updater)
        {
            var anomalyRoutineId = anomalyRoutineData.AnomalyRoutineId;

            var newAnomalyRoutineData = anomalyRoutineData.ShallowClone();
            // A null title means there is no override, so the routine's title is copied in only in
            // that case.
            if (updateParameters.Title.RequireUpdate && newAnomalyRoutineData.Title == null)
            {
                newAnomalyRoutineData.Title = Title;
                newAnomalyRoutineData.ClientUpdatedAt = updater.Now;
                updater.Repository.Update(newAnomalyRoutineData);
            }

            if (anomalyRoutineData.AnomalyRoutineType != AnomalyRoutineType.Schedule) return null;
            if (anomalyScheduleData == null) return null;

            var newAnomalyScheduleData = anomalyScheduleData.ShallowClone();
            var isUpdated = false;

            // Comment is the non-null, line-break-corrected form. An empty routine comment
            // therefore becomes a "" override rather than staying null.
            if (updateParameters.Comment.RequireUpdate && newAnomalyScheduleData.Comment == null)
            {
                newAnomalyScheduleData.Comment = Comment;
                isUpdated = true;
            }

            if (updateParameters.Location.RequireUpdate && newAnomalyScheduleData.Location == null)
            {
                newAnomalyScheduleData.Location = Location;
                isUpdated = true;
            }

            if (updateParameters.LabelId.RequireUpdate && !newAnomalyScheduleData.Attributes.HasFlag(AnomalyScheduleAttributes.OverrideLabel))
            {
                // GetLabel may return an Inbox fallback, and that fallback's id is what gets
                // frozen.
                var labelDefId = GetLabel().Id;
                foreach (var label in updater.Repository.GetLabels(ScheduleFamilyType.Anomaly, new AnyOfObjectId<ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId>(anomalyRoutineId)))
                {
                    // Links to other labels are deactivated. A link to the frozen label is kept
                    // and reactivated below rather than duplicated.
                    if (label.CalendarLabelDefinitionId == labelDefId) continue;
                    label.IsActive = false;
                    label.ClientUpdatedAt = updater.Now;
                    updater.Repository.Update(label);
                }

                // Reuses an existing row for this exception and label; a row is inserted only when
                // none exists.
                var familyLabel = updater.Repository.GetLabelOrNull(anomalyRoutineId, labelDefId);
                if (familyLabel == null)
                {
                    familyLabel = new ScheduleFamilyLabelData
                    {
                        ScheduleFamilyType = ScheduleFamilyType.Anomaly,
                        ScheduleFamilyId = new AnyOfObjectId<ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId>(anomalyRoutineId),
                        CalendarLabelDefinitionId = labelDefId,
                        IsActive = true,
                        ClientCreatedAt = updater.Now,
                        ClientUpdatedAt = updater.Now,
                        ClientDeletedAt = null
                    };
                    updater.Repository.Insert(familyLabel);
                }
                else
                {
                    familyLabel.IsActive = true;
                    familyLabel.ClientUpdatedAt = updater.Now;
                    updater.Repository.Update(familyLabel);
                }

                newAnomalyScheduleData.Attributes |= AnomalyScheduleAttributes.OverrideLabel;
                isUpdated = true;
            }

            if (updateParameters.Reminders.RequireUpdate && !newAnomalyScheduleData.Attributes.HasFlag(AnomalyScheduleAttributes.OverrideReminder))
            {
                // CalendarItem.UpdateReminders receives the exception's current Start rows, the
                // routine's margins, a key selector and callbacks to build, insert and delete
                // rows. It brings the exception's reminders in line with the routine's reminders.
                CalendarItem.UpdateReminders(
                    updater.Repository.GetReminders(anomalyRoutineId, AnomalyRoutineReminderType.Start),
                    Reminders,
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
                    x => updater.Repository.Insert(x),
                    x => updater.Repository.Delete(x.AnomalyRoutineReminderId, updater.Now)
                );
                newAnomalyScheduleData.Attributes |= AnomalyScheduleAttributes.OverrideReminder;
                isUpdated = true;
            }

            // The set id is shared, not copied: the exception points at the routine's current
            // attachment set, which may be null. Delete later handles each such id once through
            // its treated set.
            if (updateParameters.AttachmentFileSetId.RequireUpdate && !newAnomalyScheduleData.Attributes.HasFlag(AnomalyScheduleAttributes.OverrideAttachmentFile))
            {
                newAnomalyScheduleData.AttachmentFileSetId = AttachmentFileSetId;
                newAnomalyScheduleData.Attributes |= AnomalyScheduleAttributes.OverrideAttachmentFile;
                isUpdated = true;
            }

            if (isUpdated)
            {
                newAnomalyScheduleData.ClientUpdatedAt = updater.Now;
                updater.Repository.Update(newAnomalyScheduleData);
            }

            // The routine stamp is read even when Stamp is not being updated. If the routine has
            // no stamp, there is nothing to freeze.
            var routineStamp = updater.Repository.GetRoutineStampOrNull(RoutineId);
            if (updateParameters.Stamp.RequireUpdate && routineStamp != null)
            {
                var anomalyRoutineStamp = updater.Repository.GetAnomalyRoutineStampOrNull(anomalyRoutineId);
                // A missing exception stamp is created from the routine stamp, and an inactive one
                // is revived and overwritten. An active one is already an override and is left
                // untouched.
                if (anomalyRoutineStamp == null)
                {
                    var s = new AnomalyRoutineStampData
                    {
                        AnomalyRoutineId = anomalyRoutineId,
                        IsActive = true,
                        StampId = routineStamp.StampId,
                        PositionX = routineStamp.PositionX,
                        PositionY = routineStamp.PositionY,
                        PlacedAt = routineStamp.PlacedAt,
                        ClientCreatedAt = updater.Now,
                        ClientUpdatedAt = updater.Now,
                        ClientDeletedAt = null
                    };
                    updater.Repository.Insert(s);
                }
                else if(!anomalyRoutineStamp.IsActive)
                {
                    anomalyRoutineStamp.IsActive = true;
                    anomalyRoutineStamp.StampId = routineStamp.StampId;
                    anomalyRoutineStamp.PositionX = routineStamp.PositionX;
                    anomalyRoutineStamp.PositionY = routineStamp.PositionY;
                    anomalyRoutineStamp.PlacedAt = routineStamp.PlacedAt;
                    anomalyRoutineStamp.ClientUpdatedAt = updater.Now;
                    updater.Repository.Update(anomalyRoutineStamp);
                }
            }

            return newAnomalyScheduleData;
        }

        /// <summary>
        /// Creates the exception row for one occurrence and returns its id. It reuses any row for
        /// the same routine and repeat order and resets it to a blank Schedule exception with no
        /// overrides.
        /// </summary>
        internal override ClientAnomalyRoutineId CreateAnomaly(RepeatOrder repeatOrder, IHappySet<ICalendarRoutineRepository> updater)
        {
            updater.CalendarUpdater.MarkAsAffected(RoutineId);

            // Throws when repeatOrder maps to no date of this routine. This happens before any
            // repository write, but after MarkAsAffected.
            var anomalyDate = GetDate(repeatOrder) ?? throw new ArgumentException($"RepeatOrder {repeatOrder} に該当する日付が存在しません。", nameof(repeatOrder));
            var anomalyRoutine = updater.Repository.GetAnomalyRoutineOrNull(RoutineId, repeatOrder);
            // Reactivation resets every field, including Attributes, so a previously cancelled or
            // edited exception for this occurrence comes back blank.
            if (anomalyRoutine != null)
            {
                anomalyRoutine.IsActive = true;
                anomalyRoutine.AnomalyRoutineType = AnomalyRoutineType.Schedule;
                anomalyRoutine.Attributes = AnomalyRoutineAttributes.None;
                anomalyRoutine.Title = null;
                anomalyRoutine.StartDate = anomalyDate;
                anomalyRoutine.StartTime = null;
                anomalyRoutine.EndTime = null;
                anomalyRoutine.IsAllDay = null;
                anomalyRoutine.ClientUpdatedAt = updater.Now;
                updater.Repository.Update(anomalyRoutine);
            }
            else
            {
                anomalyRoutine = new AnomalyRoutineData
                {
                    RoutineId = RoutineId,
                    RepeatOrder = repeatOrder,
                    IsActive = true,
                    AnomalyRoutineType = AnomalyRoutineType.Schedule,
                    Attributes = AnomalyRoutineAttributes.None,
                    Title = null,
                    StartDate = anomalyDate,
                    StartTime = null,
                    EndTime = null,
                    IsAllDay = null,
                    ClientCreatedAt = updater.Now,
                    ClientUpdatedAt = updater.Now,
                    ClientDeletedAt = null
                };
                // The id returned by Insert is stored on the object because the schedule part
                // below is keyed by it.
                anomalyRoutine.AnomalyRoutineId = updater.Repository.Insert(anomalyRoutine);
            }

            // The schedule part uses the same reuse-or-insert pattern, keyed by the exception id
            // obtained above.
            var anomalySchedule = updater.Repository.GetAnomalyScheduleOrNull(anomalyRoutine.AnomalyRoutineId);
            if (anomalySchedule != null)
            {
                anomalySchedule.IsActive = true;
                anomalySchedule.CalendarId = null;
                anomalySchedule.Color = null;
                anomalySchedule.Comment = null;
                anomalySchedule.Location = null;
                anomalySchedule.Attributes = AnomalyScheduleAttributes.None;
                anomalySchedule.StampVisibility = null;
                anomalySchedule.AttachmentFileSetId = null;
                anomalySchedule.ClientUpdatedAt = updater.Now;
                updater.Repository.Update(anomalySchedule);
            }
            else
            {
                updater.Repository.Insert(new AnomalyScheduleData
                {
                    AnomalyRoutineId = anomalyRoutine.AnomalyRoutineId,
                    IsActive = true,
                    CalendarId = null,
                    Color = null,
                    Comment = null,
                    Location = null,
                    Attributes = AnomalyScheduleAttributes.None,
                    StampVisibility = null,
                    AttachmentFileSetId = null,
                    ClientCreatedAt = updater.Now,
                    ClientUpdatedAt = updater.Now,
                    ClientDeletedAt = null
                });
            }

            return anomalyRoutine.AnomalyRoutineId;
        }

        /// <summary>
        /// Opens its own transaction and commits it. It stores the attachments first, so the
        /// routine can reference the resulting set id, then inserts the routine and consumes an
        /// optional standalone stamp. The using block disposes the HappySet, and if anything throws
        /// first, CompleteTransaction is never reached.
        /// </summary>
        internal static LogicResult<ClientRoutineId> Create([NotNull] EditedSchedule edited, StandaloneStamp sourceStamp)
        {
            var userId = GarvivikApplication.Current.UserContext.UserId;
            var attachmentFileEdit = AttachmentFileEdit.CreateInstance();
            using (var updater = HappySet.Create(() => DbRepositories.CalendarRoutineWithTransaction()))
            {
                // No existing set id is passed, and ResultId becomes the schedule's attachment set
                // id.
                var createdAttachmentFile = attachmentFileEdit.CreateOrUpdateOrDelete(null, AttachmentTargetType.Schedule, edited.AttachmentFiles, updater.Now, updater.Repository);
                // The repeat start is taken from the date part of the edited start.
                var routineId = Create(
                    userId,
                    createdAttachmentFile.ResultId,
                    edited,
                    edited.StartsAt.Date,
                    updater
                );
                // When the schedule was made from a standalone stamp, that stamp row is deleted.
                // Its calendar entry is removed only in an action that runs after the transaction
                // completes.
                if (sourceStamp != null)
                {
                    updater.Repository.DeleteStamp(sourceStamp.Id, updater.Now);
                    updater.Repository.RegisterAfterCompleteTransactionAction(() => updater.CalendarUpdater.Remove(new StampIdKey(sourceStamp.Id)));
                }
                updater.Repository.CompleteTransaction();
                return LogicResult.Success(routineId);
            }
        }

        /// <summary>
        /// Inserts the routine and its dependent rows inside the caller's transaction and returns
        /// the new routine id. It does not commit.
        /// </summary>
        internal static ClientRoutineId Create(
            UserId userId,
            ClientAttachmentFileSetId? attachmentFileSetId,
            EditedSchedule edited,
            UserDate repeatStartsOn,
            IHappySet<ICalendarItemCommonRepository> updater
        )
        {
            // The stored start is the first valid date that the repeat rule gives from
            // repeatStartsOn, not repeatStartsOn itself. If the rule gives no date, .Value fails
            // and nothing is inserted.
            var actualRepeatStartsOn = edited.Routine.GetRepeatSettings().ToDateProvider(repeatStartsOn, RoutineFinishSettings.None).FirstValidDate.Value.Item1;

            // All-day schedules store null start and end times. FinishType follows RepeatEndsOn: a
            // null end means Unlimited, otherwise Date, and RepeatCount stays null.
            var routine = new RoutineData
            {
                CreatorUserId = userId,
                RoutineType = RoutineType.Schedule,
                Title = edited.Title,
                StartTime = edited.IsAllday ? (UserTime?) null : edited.StartsAt.TimeOfDay,
                EndTime = edited.IsAllday ? (UserTime?) null : edited.EndsAt.TimeOfDay,
                IsAllDay = edited.IsAllday,
                TimeZone = GarvivikApplication.Current.Clock.TimeZone,
                Attributes = RoutineAttributes.None,
                Interval = edited.Routine.Interval,
                RepeatType = edited.Routine.RepeatType,
                RepeatParameter1 = edited.Routine.RepeatParameter1,
                RepeatParameter2 = edited.Routine.RepeatParameter2,
                RepeatStartsOn = actualRepeatStartsOn,

                FinishType = edited.Routine.RepeatEndsOn == null ? RepeatFinishType.Unlimited : RepeatFinishType.Date,
                RepeatCount = null,
                RepeatEndsOn = edited.Routine.RepeatEndsOn,
                ClientCreatedAt = updater.Now,
                ClientUpdatedAt = updater.Now,
                ClientDeletedAt = null
            };
            // The generated id is written back so the schedule, label, stamp and reminder rows
            // below can reference it.
            routine.RoutineId = updater.Repository.Insert(routine);
            updater.CalendarUpdater.MarkAsAffected(routine.RoutineId);

            var schedule = new RoutineScheduleData
            {
                RoutineId = routine.RoutineId,
                IsActive = true,
                CalendarId = edited.CalendarId,
                Attributes = RoutineScheduleAttributes.None,
                StampVisibility = true,
                Color = null,
                Comment = edited.Comment,
                Location = edited.Location,
                AttachmentFileSetId = attachmentFileSetId,
                ClientCreatedAt = updater.Now,
                ClientUpdatedAt = updater.Now,
                ClientDeletedAt = null
            };
            updater.Repository.Insert(schedule);

            // LabelId.Value must hold a label, and every routine created here gets one active
            // label link.
            var scheduleLabel = new ScheduleFamilyLabelData
            {
                ScheduleFamilyType = ScheduleFamilyType.Routine,
                ScheduleFamilyId = new AnyOfObjectId<ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId>(routine.RoutineId),
                CalendarLabelDefinitionId = edited.LabelId.Value,
                IsActive = true,
                ClientCreatedAt = updater.Now,
                ClientUpdatedAt = updater.Now,
                ClientDeletedAt = null
            };
            updater.Repository.Insert(scheduleLabel);

            if (edited.Stamp != null)
            {
                // PlacedAt keeps the original placement time unless the user moved the stamp, in
                // which case it becomes updater.Now.
                var stampData = new RoutineStampData
                {
                    RoutineId = routine.RoutineId,
                    StampId = edited.Stamp.StampId,
                    PositionX = edited.Stamp.Position.X,
                    PositionY = edited.Stamp.Position.Y,
                    PlacedAt = edited.Stamp.IsPositionChanged ? updater.Now : edited.Stamp.OriginalPlacedAt,
                    ClientCreatedAt = updater.Now,
                    ClientUpdatedAt = updater.Now,
                    ClientDeletedAt = null
                };
                updater.Repository.Insert(stampData);
            }

            // Each margin becomes one Start reminder row, so a margin listed twice is inserted
            // twice.
            var reminders = edited.Reminders
                .Select(x => new RoutineReminderData
                    {
                        UserId = userId,
                        RoutineId = routine.RoutineId,
                        RoutineReminderType = RoutineReminderType.Start,
                        MarginMinutes = x,
                        ClientCreatedAt = updater.Now,
                        ClientUpdatedAt = updater.Now,
                        ClientDeletedAt = null
                    }
                )
                .ToArray();
            if (reminders.Any())
            {
                foreach (var reminder in reminders)
                    updater.Repository.Insert(reminder);
            }

            return routine.RoutineId;
        }

        /// <summary>
        /// Writes only the parts whose RequireUpdate is set. It also repairs two things even
        /// without parameter changes: a routine whose type is not Schedule, and an inactive
        /// schedule row. Each row is cloned from the held snapshot and written at most once. Label
        /// and reminder changes are compared against the data held since construction, not re-read.
        /// </summary>
        internal void Update(
            UserId userId,
            RoutineScheduleUpdateParameters parameters,
            IHappySet<ICalendarRoutineRepository> updater
        )
        {
            updater.CalendarUpdater.MarkAsAffected(RoutineId);
            var routineId = RoutineId;

            bool isUpdated;

            isUpdated = false;
            var routine = RoutineData.ShallowClone();
            if (routine.RoutineType != RoutineType.Schedule)
            {
                routine.RoutineType = RoutineType.Schedule;
                isUpdated = true;
            }

            if (parameters.Title.RequireUpdate)
            {
                routine.Title = parameters.Title.Value;
                isUpdated = true;
            }

            if (isUpdated)
            {
                routine.ClientUpdatedAt = updater.Now;
                updater.Repository.Update(routine);
            }

            // isUpdated is reset here so that the routine-row decision above does not leak into
            // the schedule row.
            var schedule = _routineScheduleData.ShallowClone();
            isUpdated = false;
            if (!schedule.IsActive)
            {
                schedule.IsActive = true;
                isUpdated = true;
            }

            if (parameters.Comment.RequireUpdate)
            {
                schedule.Comment = parameters.Comment.Value;
                isUpdated = true;
            }

            if (parameters.Location.RequireUpdate)
            {
                schedule.Location = parameters.Location.Value;
                isUpdated = true;
            }

            if (parameters.AttachmentFileSetId.RequireUpdate)
            {
                schedule.AttachmentFileSetId = parameters.AttachmentFileSetId.Value;
                isUpdated = true;
            }

            if (isUpdated)
            {
                schedule.ClientUpdatedAt = updater.Now;
                updater.Repository.Update(schedule);
            }

            // The current link is deactivated only when it points at a different label, so
            // choosing the same label writes nothing.
            if (parameters.LabelId.RequireUpdate)
            {
                var scheduleLabel = _scheduleLabelData?.ShallowClone();
                if (scheduleLabel != null)
                {
                    if (scheduleLabel.CalendarLabelDefinitionId != parameters.LabelId.Value)
                    {
                        scheduleLabel.IsActive = false;
                        scheduleLabel.ClientUpdatedAt = updater.Now;
                        updater.Repository.Update(scheduleLabel);
                    }
                }

                // Runs when there was no link or the link was just deactivated, so the new label
                // ends up with an active row.
                if (scheduleLabel == null || scheduleLabel.CalendarLabelDefinitionId != parameters.LabelId.Value)
                {
                    // Reuses an older row for the requested label and reactivates it instead of
                    // adding another.
                    var newScheduleLabel = updater.Repository.GetLabelOrNull(routineId, parameters.LabelId.Value);
                    if (newScheduleLabel == null)
                    {
                        newScheduleLabel = new ScheduleFamilyLabelData
                        {
                            ScheduleFamilyType = ScheduleFamilyType.Routine,
                            ScheduleFamilyId = new AnyOfObjectId<ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId>(routineId),
                            CalendarLabelDefinitionId = parameters.LabelId.Value,
                            IsActive = true,
                            ClientCreatedAt = updater.Now,
                            ClientUpdatedAt = updater.Now,
                            ClientDeletedAt = null
                        };
                        updater.Repository.Insert(newScheduleLabel);
                    }
                    else
                    {
                        newScheduleLabel.IsActive = true;
                        newScheduleLabel.ClientUpdatedAt = updater.Now;
                        updater.Repository.Update(newScheduleLabel);
                    }
                }
            }

            if (parameters.Reminders.RequireUpdate)
            {
                // Same call shape as in FreezeAnomaly. The held reminder rows are diffed against
                // the requested margins, with insert and delete callbacks.
                CalendarItem.UpdateReminders(
                    _reminderData,
                    parameters.Reminders.Value,
                    x => x.MarginMinutes,
                    x => new RoutineReminderData
                    {
                        UserId = userId,
                        RoutineId = routineId,
                        RoutineReminderType = RoutineReminderType.Start,
                        MarginMinutes = x,
                        ClientCreatedAt = updater.Now,
                        ClientUpdatedAt = updater.Now,
                        ClientDeletedAt = null
                    },
                    x => updater.Repository.Insert(x),
                    x => updater.Repository.Delete(x.RoutineReminderId, updater.Now)
                );
            }

            // A new stamp overwrites the routine's stamp row, or inserts one if it has none. A
            // null stamp with no existing row writes nothing.
            if (parameters.Stamp.RequireUpdate)
            {
                var newStamp = parameters.Stamp.Value;
                var oldStamp = updater.Repository.GetRoutineStampOrNull(RoutineId);
                if (newStamp != null)
                {
                    if (oldStamp == null)
                    {
                        var stampData = new RoutineStampData
                        {
                            RoutineId = RoutineId,
                            StampId = newStamp.StampId,
                            PositionX = newStamp.Position.X,
                            PositionY = newStamp.Position.Y,
                            PlacedAt = newStamp.IsPositionChanged ? updater.Now : newStamp.OriginalPlacedAt,
                            ClientCreatedAt = updater.Now,
                            ClientUpdatedAt = updater.Now,
                            ClientDeletedAt = null
                        };
                        updater.Repository.Insert(stampData);
                    }
                    else
                    {
                        oldStamp.StampId = newStamp.StampId;
                        oldStamp.PositionX = newStamp.Position.X;
                        oldStamp.PositionY = newStamp.Position.Y;
                        // PlacedAt becomes updater.Now only when the stamp was moved; otherwise
                        // the original placement time is kept.
                        oldStamp.PlacedAt = newStamp.IsPositionChanged ? updater.Now : newStamp.OriginalPlacedAt;
                        oldStamp.ClientUpdatedAt = updater.Now;
                        updater.Repository.Update(oldStamp);
                    }
                }
                else if(oldStamp != null)
                {
                    // Removing an existing stamp through Update throws. This happens after the
                    // routine, schedule, label and reminder writes above have already been issued.
                    throw new NotSupportedException("スタンプを削除することはできません");
                }
            }
        }
    }
}
