/*
 * Wraps one stored calendar schedule row, with its label link, reminders and attachment files, as
 * a domain object, and provides the static create, load and history helpers for such schedules.
 * Loading goes through GetOrNull or GetMany, which reuse objects from a CalendarObjectPool or
 * build new ones from repository rows. Display lookups such as GetCalendar, GetLabel and GetColor
 * resolve ids against the application's current calendar set and fall back to inbox entries. Each
 * mutating method first writes through a transactional repository, commits, and only then pushes
 * the new rows into the in-memory calendar updater, so the in-memory calendar does not show
 * uncommitted edits.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using JetBrains.Annotations;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Repositories;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Logics.Procedures.Calendar;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Media;

// ReSharper disable once CheckNamespace
namespace Garvivik.Client.Logics.Domains.Calendar
{
    /// <summary>
    /// Instances are built from data rows and do not change afterwards. Edits write cloned rows and
    /// push them to the calendar updater instead of mutating this object.
    /// </summary>
    public class Schedule : IGarvivikSchedule, IAttachmentEditable
    {
        [NotNull]
        protected ScheduleData ScheduleData { get; }
        /// <summary>
        /// Can be null when the schedule has no label link row; GetLabel then falls back to the
        /// inbox label.
        /// </summary>
        protected ScheduleFamilyLabelData ScheduleLabelData { get; }

        ScheduleFamilyId IGarvivikSchedule.Id => new ScheduleFamilyId(Id);
        public ClientScheduleId Id => ScheduleData.ScheduleId;

        public ScheduleTermBase Term { get; }
        public string Title => ScheduleData.Title;
        public string Comment { get; }
        public string Location => ScheduleData.Location ?? "";
        public bool IsAllday => Term is AlldayScheduleTerm;

        protected IReadOnlyList<ScheduleReminderData> ReminderData { get; }

        private ImmutableSortedSet<MarginMinutes> _reminders;
        /// <summary>
        /// Built on first access and cached. Reminder rows are reduced to their margins, so two
        /// rows with the same margin show up as a single entry.
        /// </summary>
        public ImmutableSortedSet<MarginMinutes> Reminders =>
            _reminders ?? (_reminders = ReminderData.Select(x => x.MarginMinutes).OrderBy(x => x).ToImmutableSortedSet());

        public bool HasReminder => Reminders.Any();
        public IReadOnlyList<AttachmentFile> Images { get; }
        UserTerm ICalendarItem.CalendarTerm => Term.Dates;
        ClientAttachmentFileSetId? IAttachmentEditable.AttachmentFileSetId => ScheduleData.AttachmentFileSetId;

        public Schedule(
            [NotNull] ScheduleData scheduleData,
            ScheduleFamilyLabelData scheduleLabelData,
            [NotNull] IReadOnlyList<ScheduleReminderData> reminders,
            [NotNull] IReadOnlyList<AttachmentFileData> images)
        {
            ScheduleData = scheduleData;
            ScheduleLabelData = scheduleLabelData;
            ReminderData = reminders;
            // Line breaks are normalised, and a null comment becomes an empty string.
            Comment = TextHelper.CorrectLineBreak(scheduleData.Comment) ?? "";
            Images = images.Select(x => new AttachmentFile(x)).ToArray();
            ScheduleTermBase term;
            if (!scheduleData.IsAllDay)
            {
                term = new ScheduleTerm(scheduleData.StartsAt, scheduleData.EndsAt);
            }
            else
            {
                // All-day terms keep only the date parts, so a stored 09:30 start becomes midnight
                // of the same day.
                term = new AlldayScheduleTerm(scheduleData.StartsAt.Date, scheduleData.EndsAt.Date);
            }
            Term = term;
        }

        [NotNull]
        public GarvivikCalendarInfo GetCalendar()
        {
            // An id that is missing from the current calendar set is logged and replaced by the
            // user's inbox calendar rather than causing a failure.
            var calendarId = ScheduleData.CalendarId;
            var garvivikCalendarInfo = GarvivikApplication.Current.Calendar.CalendarSetItems.GarvivikCalendarInfos
                .GetValueOrDefault(calendarId);
            if (garvivikCalendarInfo == null)
            {
                Logger.Warn(
                    $"{nameof(Schedule)}({ClientScheduleId.UnsafeGetValue(Id)}, {Title}) のカレンダー({ClientCalendarId.UnsafeGetValue(calendarId)}) が見つかりませんでした。)");
                return GetInboxCalendar();
            }
            return garvivikCalendarInfo;
        }

        public CalendarLabel GetLabel()
        {
            // There are three fallbacks to the inbox label: no label link, a label id missing from
            // the current set, or a label that belongs to a different calendar from the one
            // GetCalendar resolves.
            if (ScheduleLabelData == null)
            {
                Logger.Warn(
                    $"{nameof(Schedule)}({ClientScheduleId.UnsafeGetValue(Id)}, {Title}) に有効な {nameof(ScheduleFamilyLabelData)} が見つかりませんでした。)");
                return GetInboxLabel();
            }
            var labelId = ScheduleLabelData.CalendarLabelDefinitionId;
            var calendarLabel = GarvivikApplication.Current.Calendar.CalendarSetItems.CalendarLabels.GetValueOrDefault(labelId);
            if (calendarLabel == null)
            {
                Logger.Warn(
                    $"{nameof(Schedule)}({ClientScheduleId.UnsafeGetValue(Id)}, {Title}) のラベル({ClientCalendarLabelDefinitionId.UnsafeGetValue(labelId)}) が見つかりませんでした。)");
                return GetInboxLabel();
            }
            // The check is made against GetCalendar().Id, which may itself already be the inbox
            // fallback. In that case a label of the original calendar counts as a mismatch.
            if (calendarLabel.CalendarId != GetCalendar().Id)
            {
                Logger.Warn(
                    $"{nameof(Schedule)}({ClientScheduleId.UnsafeGetValue(Id)}, {Title}) のラベル({ClientCalendarLabelDefinitionId.UnsafeGetValue(labelId)}, {calendarLabel.Name}) は異なるカレンダー({ClientCalendarId.UnsafeGetValue(calendarLabel.CalendarId)}) のラベルです。)");
                return GetInboxLabel();
            }
            return calendarLabel;
        }

        /// <summary>
        /// The colour comes from the resolved label, so any label fallback also changes the colour.
        /// </summary>
        public Color GetColor() => GetLabel().Color;

        [NotNull]
        private GarvivikCalendarInfo GetInboxCalendar()
            => GarvivikApplication.Current.Calendar.CalendarSetItems.GarvivikCalendarInfos[
                GarvivikApplication.Current.UserContext.SpecialObjectIds.InboxCalendarId];

        [NotNull]
        private CalendarLabel GetInboxLabel()
            => GarvivikApplication.Current.Calendar.CalendarSetItems.InboxCalendarLabelByCalendarId[
                GetCalendar().Id];

        protected void UpdateCalendar(ScheduleData scheduleData, IReadOnlyList<AttachmentFileData> attachmentFiles)
        {
            // Keeps the current label and reminders and replaces only the schedule row and the
            // attachment list. This overload is used for attachment-only edits.
            UpdateCalendar(scheduleData, ScheduleLabelData, ReminderData, attachmentFiles);
        }

        protected virtual void UpdateCalendar(ScheduleData scheduleData, ScheduleFamilyLabelData label, [NotNull] IReadOnlyList<ScheduleReminderData> reminders,
            IReadOnlyList<AttachmentFileData> attachmentFiles)
        {
            using (var calendarUpdater = GarvivikApplication.Current.Calendar.BeginUpdate())
            {
                // The base version passes null as the final argument of AddOrUpdate. Disposing the
                // updater at the end of the using block is what ends the update.
                calendarUpdater.AddOrUpdate(scheduleData.ScheduleId, scheduleData, label, reminders, attachmentFiles, null);
            }
        }

        public bool IsOwn(ClientAttachmentFileSetId id)
            => ScheduleData.AttachmentFileSetId == id;

        /// <summary>
        /// The id is padded with zeros to 19 digits, so id 42 gives "Schedule:0000000000000000042".
        /// </summary>
        string ISchedule.GetKeyString() => $"{nameof(Schedule)}:{ClientScheduleId.UnsafeGetValue(Id):0000000000000000000}";

        public static Schedule GetOrNull([NotNull] ClientScheduleId id)
            => GetOrNull(id, GarvivikApplication.Current.Calendar.Objects);

        internal static Schedule GetOrNull(
            [NotNull] ClientScheduleId id,
            [NotNull] CalendarObjectPool pool,
            bool useCache = true)
        {
            // A pool hit is returned as it is. When useCache is false the pool is ignored and the
            // object is always rebuilt from the database.
            var schedule = useCache ? pool.Get(id) : null;
            if (schedule != null)
            {
                return schedule;
            }
            using (var repo = DbRepositories.CalendarSchedule())
            {
                var sources = repo.GetScheduleOrNull(id);
                if (sources == null) return null;
                // Goes through the shared builder with a predicate that always passes, so this
                // single lookup applies the same rules as a bulk load. It returns null when the
                // label definition is deleted, because the builder skips such schedules.
                var result = GetMany(new[] {sources}, predicate: _ => true, pool: pool, useCache: useCache, repo: repo);
                return result.IsEmpty() ? null: result[0];
            }
        }

        internal static IReadOnlyList<Schedule> GetMany(
            [NotNull] UserDate from, [NotNull] UserDate to,
            [NotNull] IReadOnlyCollection<ClientCalendarLabelDefinitionId> calendarLabelDefinitionIds,
            [NotNull] CalendarObjectPool pool, bool useCache = true, IProfilerSession profilerSession = null)
            => GetMany(
                from, to,
                predicate: schedule => calendarLabelDefinitionIds.Contains(schedule.GetLabel().Id),
                pool: pool,
                useCache: useCache,
                profilerSession: profilerSession);

        private static IReadOnlyList<Schedule> GetMany(
            [NotNull] UserDate from, [NotNull] UserDate to, Func<Schedule, bool> predicate,
            [NotNull] CalendarObjectPool pool, bool useCache, IProfilerSession profilerSession = null)
        {
            using (var repo = DbRepositories.CalendarSchedule())
            {
                // Ties the repository's queries to the caller's profiler session, which may be
                // null.
                repo.RegisterParentProfilerSession(profilerSession);
                var itemSource = repo.GetSchedules(from, to);
                return GetMany(itemSource, useCache: useCache, predicate: predicate, pool: pool, repo: repo);
            }
        }

        private static IReadOnlyList<Schedule> GetMany(
            IReadOnlyList<ScheduleData> sources, bool useCache,
            Func<Schedule, bool> predicate, CalendarObjectPool pool, ICalendarScheduleRepository repo)
        {
            // A single attachment editor is used to read the attachment sets of every schedule in
            // the batch.
            var edit = AttachmentFileEdit.CreateInstance();

            var result = new List<Schedule>();
            foreach (var scheduleData in sources)
            {
                var id = scheduleData.ScheduleId;
                var schedule = useCache ? pool.Get(id) : null;
                if (schedule != null)
                {
                    // Cached objects skip the database reads but must still pass the predicate.
                    if (predicate(schedule))
                        result.Add(schedule);
                    continue;
                }
                // Only the first label link is used. With no link, both label and definition are
                // null and the schedule is still built.
                var label = repo.GetLabels(id).FirstOrDefault();
                var definition = label == null ? null : repo.ForceGetLabelDefinitionOrNull(label.CalendarLabelDefinitionId);
                // A schedule whose label definition carries a deletion timestamp is left out
                // entirely. A missing definition does not exclude it.
                if (definition?.ClientDeletedAt != null)
                {
                    continue;
                }
                var reminders = repo.GetReminders(id);
                var attachmentFiles = edit.GetById(scheduleData.AttachmentFileSetId, repo);

                var stamp = repo.GetScheduleStampOrNull(id);
                // The presence of a stamp row decides the concrete type: with a stamp a
                // StampSchedule is built, otherwise a plain Schedule.
                if (stamp == null)
                {
                    schedule = new Schedule(scheduleData, label, reminders, attachmentFiles);
                }
                else
                {
                    schedule = new StampSchedule(scheduleData, label, reminders, attachmentFiles, stamp);
                }
                if (predicate(schedule))
                    result.Add(schedule);
            }

            return result;
        }

        public void Delete()
        {
            // The same client timestamp is stamped on every row touched by this deletion.
            var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;
            var edit = AttachmentFileEdit.CreateInstance();

            var id = Id;
            using (var repo = DbRepositories.CalendarScheduleWithTransaction())
            {
                // The schedule row, its stamp and its attachment set (emptied by passing no files)
                // are removed in one transaction before the in-memory calendar is touched.
                repo.Delete(Id, now);
                repo.DeleteStamp(Id, now);
                edit.CreateOrUpdateOrDelete(ScheduleData.AttachmentFileSetId, AttachmentTargetType.Schedule, Array.Empty<IAttachmentFile>(), now, repo);
                repo.CompleteTransaction();
            }

            using (var updater = GarvivikApplication.Current.Calendar.BeginUpdate())
            {
                // The removal is marked urgent and then applied to the in-memory calendar after
                // the database commit.
                updater.MarkAsUrgent();
                updater.Remove(id);
            }

            // Focus moves to the start date of the deleted schedule, which is read from this
            // object's Term.
            GarvivikApplication.Current.CalendarItemFocus.FromScheduleDeletion(Term.StartsAt.Date);
        }

        public void AppendAttachmentFiles([NotNull] IReadOnlyList<IAttachmentFile> attachmentFiles)
        {
            var edit = AttachmentFileEdit.CreateInstance();

            var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;
            using (var repo = DbRepositories.CalendarScheduleWithTransaction())
            {
                // The held ScheduleData is cloned so that this object keeps showing its original
                // row while the edited copy is written.
                var schedule = ScheduleData.ShallowClone();
                var result = edit.CreateOrAppend(schedule.AttachmentFileSetId, AttachmentTargetType.Schedule, attachmentFiles, now, repo);
                // The schedule row is rewritten only when the set id changed. An example is a
                // schedule with no attachments, where CreateOrAppend returns a newly created set
                // id.
                if (schedule.AttachmentFileSetId != result.ResultId)
                {
                    schedule.AttachmentFileSetId = result.ResultId;
                    schedule.ClientUpdatedAt = now;
                    repo.Update(schedule);
                }
                repo.CompleteTransaction();
                // Runs after CompleteTransaction, so the calendar only receives the new attachment
                // list once it is committed.
                UpdateCalendar(schedule, result.ResultFiles);
            }

            // Focus uses this object's existing term and label, since the edit does not change
            // them.
            GarvivikApplication.Current.CalendarItemFocus.FromScheduleEditing(Id, Term.StartsAt.Date, GetLabel());
        }

        public void DeleteAttachmentFile(ClientAttachmentFileId attachmentFileId)
        {
            var edit = AttachmentFileEdit.CreateInstance();

            var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;
            using (var repo = DbRepositories.CalendarScheduleWithTransaction())
            {
                var schedule = ScheduleData.ShallowClone();
                // Without an attachment set there is nothing to delete. The method returns before
                // the commit, and the calendar and focus stay unchanged.
                if (schedule.AttachmentFileSetId == null)
                {
                    return;
                }
                // The set id stays the same, so only the attachment rows change and the schedule
                // row is not rewritten.
                var result = edit.DeleteAttachmentFile(schedule.AttachmentFileSetId.Value, attachmentFileId, now, repo);
                repo.CompleteTransaction();
                UpdateCalendar(schedule, result.ResultFiles);
            }

            GarvivikApplication.Current.CalendarItemFocus.FromScheduleEditing(Id, Term.StartsAt.Date, GetLabel());
        }

        internal LogicResult Update(EditedSchedule edited)
        {
            var userId = GarvivikApplication.Current.UserContext.UserId;
            var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;

            ScheduleData schedule;
            using (var repo = DbRepositories.CalendarScheduleWithTransaction())
            {
                var edit = AttachmentFileEdit.CreateInstance();

                // Attachments are processed first because their resulting set id must be stored on
                // the schedule row written below.
                var attachments =
                    edit.CreateOrUpdateOrDelete(
                        ScheduleData.AttachmentFileSetId, AttachmentTargetType.Schedule, edited.AttachmentFiles,
                        now, repo);
                schedule = ScheduleData.ShallowClone();
                schedule.Title = edited.Title;
                schedule.StartsAt = edited.StartsAt;
                schedule.EndsAt = edited.EndsAt;
                schedule.IsAllDay = edited.IsAllday;
                // The row is saved with the client clock's current time zone, not with the zone it
                // was originally saved in.
                schedule.TimeZone = GarvivikApplication.Current.Clock.TimeZone;
                schedule.Location = edited.Location;
                schedule.Comment = edited.Comment;
                schedule.AttachmentFileSetId = attachments.ResultId;
                schedule.ClientUpdatedAt = now;
                repo.Update(schedule);

                // The label row is cloned so that deactivating it does not change
                // ScheduleLabelData on this object. If the label does not change, the clone is
                // reported as the result.
                var label = ScheduleLabelData?.ShallowClone();
                var resultLabel = label;
                // On a label change the old link is deactivated before the new one is set. For
                // example, moving from label A to B leaves A inactive and B active.
                if (label != null && label.CalendarLabelDefinitionId != edited.LabelId)
                {
                    label.IsActive = false;
                    label.ClientUpdatedAt = now;
                    repo.Update(label);
                }
                // A schedule with no label link also takes this path. edited.LabelId must have a
                // value, because reading .Value on a null label id throws.
                if (label == null || label.CalendarLabelDefinitionId != edited.LabelId)
                {
                    // An earlier link to the same definition is reused by reactivating it, so
                    // switching back from B to A does not insert a duplicate link row.
                    var existingLabel = repo.GetLabelOrNull(schedule.ScheduleId, edited.LabelId!.Value);
                    if (existingLabel == null)
                    {
                        var newLabel = new ScheduleFamilyLabelData
                        {
                            ScheduleFamilyType = ScheduleFamilyType.Normal,
                            ScheduleFamilyId = new AnyOfObjectId<ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId>(Id),
                            CalendarLabelDefinitionId = edited.LabelId!.Value,
                            IsActive = true,
                            ClientCreatedAt = now,
                            ClientUpdatedAt = now,
                            ClientDeletedAt = null,
                        };
                        existingLabel = newLabel;
                        repo.Insert(newLabel);
                    }
                    else
                    {
                        existingLabel.IsActive = true;
                        existingLabel.ClientUpdatedAt = now;
                        repo.Update(existingLabel);
                    }
                    resultLabel = existingLabel;
                }

                // CalendarItem.UpdateReminders receives the current reminders, the edited margins,
                // the margin as the key, a factory for new rows, and insert and delete callbacks.
                // The reminders it returns become the ones shown in the calendar.
                var resultReminders = CalendarItem.UpdateReminders(
                    ReminderData,
                    edited.Reminders,
                    x => x.MarginMinutes,
                    x => new ScheduleReminderData
                    {
                        UserId = userId,
                        ScheduleId = schedule.ScheduleId,
                        MarginMinutes = x,
                        ClientCreatedAt = now,
                        ClientUpdatedAt = now,
                        ClientDeletedAt = null,
                    },
                    x => repo.Insert(x),
                    x => repo.Delete(x.ScheduleReminderId, now)).ToArray();

                // History is recorded only for schedules that are not stamp schedules.
                if (!(this is IStampSchedule))
                {
                    CreateOrUpdateHistory(schedule.CalendarId, schedule.ScheduleId, repo, now);
                }

                repo.CompleteTransaction();

                // The in-memory calendar is updated after the commit, using the edited row, the
                // resulting label and the resulting reminders.
                UpdateCalendar(schedule, resultLabel, resultReminders, attachments.ResultFiles);
            }

            return LogicResult.Success();
        }

        internal LogicResult<ClientRoutineId?> ConvertToRoutine(EditedSchedule edited)
        {
            var userId = GarvivikApplication.Current.UserContext.UserId;

            // The HappySet supplies the transactional repository, a shared Now and a calendar
            // updater that are used for the whole conversion.
            using (var updater = HappySet.Create(() => DbRepositories.CalendarScheduleWithTransaction()))
            {
                // This is non-null only when this object is a stamp schedule. It is used below to
                // decide whether a stamp row must be deleted as well.
                var stamp = (this as IStampSchedule)?.Stamp;

                var edit = AttachmentFileEdit.CreateInstance();

                // The files are copied into a new set for the routine before the original set is
                // emptied. Doing it the other way round would leave nothing to copy.
                var newAttachmentFileId = edit.CloneAndUpdate(
                    ScheduleData.AttachmentFileSetId, AttachmentTargetType.Schedule, edited.AttachmentFiles,
                    updater.Now, updater.Repository);
                edit.CreateOrUpdateOrDelete(
                    ScheduleData.AttachmentFileSetId, AttachmentTargetType.Schedule, Array.Empty<IAttachmentFile>(),
                    updater.Now, updater.Repository);
                updater.Repository.Delete(Id, updater.Now);

                if (stamp != null)
                {
                    updater.Repository.DeleteStamp(Id, updater.Now);
                }

                // The new routine starts on the date of the edited start time.
                var id = RoutineSchedule.Create(userId, newAttachmentFileId, edited, edited.StartsAt.Date, updater);
                updater.Repository.CompleteTransaction();

                // The old schedule is removed from the calendar updater only after the commit has
                // succeeded.
                updater.CalendarUpdater.Remove(Id);

                return LogicResult.Success<ClientRoutineId?>(id);
            }
        }

        internal static LogicResult<ClientScheduleId> Create(
            [NotNull] EditedSchedule edited, [CanBeNull] Stamp sourceStamp)
        {
            var userId = GarvivikApplication.Current.UserContext.UserId;

            var edit = AttachmentFileEdit.CreateInstance();

            using (var updater = HappySet.Create(() => DbRepositories.CalendarScheduleWithTransaction()))
            {
                // Passing null as the existing set id makes a new attachment set from the edited
                // files.
                var attachments =
                    edit.CreateOrUpdateOrDelete(
                        null, AttachmentTargetType.Schedule, edited.AttachmentFiles, updater.Now,
                        updater.Repository);
                var id = Create(userId, attachments.ResultId, edited, sourceStamp, updater);
                // A standalone source stamp is used up by creating the schedule. Its row is
                // deleted, and its calendar entry is removed only after the commit, through the
                // registered action.
                if (sourceStamp is StandaloneStamp standaloneSourceStamp)
                {
                    updater.Repository.DeleteStamp(standaloneSourceStamp.Id, updater.Now);
                    updater.Repository.RegisterAfterCompleteTransactionAction(() =>
                    {
                        updater.CalendarUpdater.Remove(new StampIdKey(standaloneSourceStamp.Id));
                    });
                }
                else if (sourceStamp == null)
                {
                    // History is written only when there is no source stamp at all. A source stamp
                    // that is not standalone gets neither deletion nor history.
                    CreateOrUpdateHistory(edited.CalendarId, id, updater.Repository, updater.Now);
                }
                updater.Repository.CompleteTransaction();
                return LogicResult.Success(id);
            }
        }

        internal static ClientScheduleId Create(
            UserId userId, ClientAttachmentFileSetId? attachmentFileSetId,
            [NotNull] EditedSchedule edited, Stamp stamp, [NotNull]
            IHappySet<ICalendarItemCommonRepository> updater)
        {
            var edit = AttachmentFileEdit.CreateInstance();

            // New rows start with no colour, no attributes and a visible stamp, and use the client
            // clock's time zone.
            var schedule = new ScheduleData
            {
                CalendarId = edited.CalendarId,
                CreatorUserId = userId,
                Title = edited.Title,
                StartsAt = edited.StartsAt,
                EndsAt = edited.EndsAt,
                IsAllDay = edited.IsAllday,
                TimeZone = GarvivikApplication.Current.Clock.TimeZone,
                Color = null,
                Comment = edited.Comment,
                Location = edited.Location,
                Attributes = ScheduleAttributes.None,
                AttachmentFileSetId = attachmentFileSetId,
                StampVisibility = true,
                ClientCreatedAt = updater.Now,
                ClientUpdatedAt = updater.Now,
                ClientDeletedAt = null,
            };
            // The repository's Insert returns the new id, which every dependent row below needs.
            // The schedule row must therefore be inserted first.
            schedule.ScheduleId = updater.Repository.Insert(schedule);

            var label = new ScheduleFamilyLabelData
            {
                ScheduleFamilyType = ScheduleFamilyType.Normal,
                ScheduleFamilyId = new AnyOfObjectId<ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId>(schedule.ScheduleId),
                CalendarLabelDefinitionId = edited.LabelId!.Value,
                IsActive = true,
                ClientCreatedAt = updater.Now,
                ClientUpdatedAt = updater.Now,
                ClientDeletedAt = null,
            };
            updater.Repository.Insert(label);

            // ReSharper disable once TooWideLocalVariableScope
            ScheduleStampData newStamp = null;
            if (stamp != null)
            {
                // The stamp's placement is copied into a schedule stamp row that is bound to the
                // new schedule and its calendar.
                newStamp = new ScheduleStampData
                {
                    ScheduleId = schedule.ScheduleId,
                    CalendarId = schedule.CalendarId,
                    StampId = stamp.StampId,
                    PositionX = stamp.Position.X,
                    PositionY = stamp.Position.Y,
                    PlacedAt = stamp.PlacedAt,
                    ClientCreatedAt = updater.Now,
                    ClientUpdatedAt = updater.Now,
                    ClientDeletedAt = null,
                };
                updater.Repository.Insert(newStamp);
            }

            // One reminder row is made for each edited margin, with no merging of equal margins.
            var resultReminders = edited.Reminders.Select(x => new ScheduleReminderData
            {
                UserId = userId,
                ScheduleId = schedule.ScheduleId,
                MarginMinutes = x,
                ClientCreatedAt = updater.Now,
                ClientUpdatedAt = updater.Now,
                ClientDeletedAt = null,
            }).ToArray();
            if (resultReminders.Any())
            {
                foreach (var reminder in resultReminders)
                {
                    updater.Repository.Insert(reminder);
                }
            }

            var attachmentFileData = edit.GetById(attachmentFileSetId, updater.Repository);
            // Adding the schedule to the in-memory calendar is deferred until the commit, so a
            // failed transaction never shows up in the calendar.
            updater.Repository.RegisterAfterCompleteTransactionAction(() =>
            {
                updater.CalendarUpdater.AddOrUpdate(
                    schedule.ScheduleId, schedule, label, resultReminders, attachmentFileData, newStamp);
            });

            return schedule.ScheduleId;
        }

        private static void CreateOrUpdateHistory(
            ClientCalendarId calendarId, ClientScheduleId scheduleId, ICalendarScheduleRepository repo,
            JstClientDateTime now)
        {
            // Each schedule has at most one history row. A new schedule inserts a row, and an
            // existing row only has its update time refreshed.
            var history = repo.GetHistoryByScheduleIdOrNull(scheduleId);
            if (history == null)
            {
                repo.Insert(new UserScheduleHistoryData
                {
                    UserId = GarvivikApplication.Current.UserContext.UserId,
                    CalendarId = calendarId,
                    ScheduleId = scheduleId,
                    ClientCreatedAt = now,
                    ClientUpdatedAt = now,
                    ClientDeletedAt = null,
                });
            }
            else
            {
                history.ClientUpdatedAt = now;
                repo.Update(history);
            }

            // History is capped at 20 entries. Every entry after the first 20, in the order
            // GetHistories returns them, is deleted with the current timestamp. For example, with
            // 21 entries the last one is deleted.
            foreach (var overflow in repo.GetHistories().Skip(20))
            {
                repo.Delete(overflow.UserScheduleHistoryId, now);
            }
        }
    }
}
