/*
 * Edits one writable calendar-provider schedule through the edit status held by the base class.
 * Initialize copies the schedule into Status, and IsScheduleDirty and SelectableScopes compare
 * Status against the schedule, so Initialize has to run before them. Save writes Status back and
 * updates the event in place when its calendar is unchanged. Otherwise Save deletes the event and
 * recreates it in the chosen calendar, then records it in a history table trimmed to twenty
 * entries. Every failure path in Save returns the same shared failure result.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Linq;

namespace Garvivik.Client.Droid.Interop
{
    public class CalendarProviderScheduleEditor : CalendarProviderScheduleEditingBase, IExternalScheduleEditor
    {
        [NotNull]
        private readonly WritableCalendarProviderSchedule _schedule;

        /// <summary>
        /// One failure result instance is shared by every failed path in Save.
        /// </summary>
        private static readonly LogicResult<ExternalScheduleSaveResult> _updateFailureResult =
            LogicResult.Failure("保存に失敗しました。", new ExternalScheduleSaveResult(null, false, true));

        /// <summary>
        /// Scope choices exist only for repeating schedules; all others get NoSelection.
        /// </summary>
        public RoutineApplicableScopeOptions SelectableScopes => _schedule.IsRoutine
            ? GetRoutineScheduleOptions()
            : RoutineApplicableScopeOptions.NoSelection;

        private RoutineApplicableScopeOptions GetRoutineScheduleOptions()
        {
            // When the edited start date differs from the schedule's start date, All is withheld
            // and only Only and After are offered.
            if (_schedule.Term.StartsAt.Date != Status.DateTimes.Value.StartsAt.Date)
            {
                return new RoutineApplicableScopeOptions(RoutineApplicableScope.Only,
                    RoutineApplicableScope.After);
            }

            return new RoutineApplicableScopeOptions(RoutineApplicableScope.Only,
                RoutineApplicableScope.After, RoutineApplicableScope.All);
        }

        public bool IsScheduleDirty
        {
            get
            {
                // Fields are compared in a fixed order, and the first difference returns true.
                if (_schedule.Title != Status.Title.Value)
                {
                    return true;
                }

                if (_schedule.Location != Status.Location.Value)
                {
                    return true;
                }

                if (_schedule.Comment != Status.Comment.Value)
                {
                    return true;
                }

                var startsAt = Status.DateTimes.Value.StartsAt;
                var endsAt = Status.DateTimes.Value.EndsAt;
                var isAllday = Status.IsAllday.Value;

                // For all-day edits only the dates are compared, so the placeholder hours set by
                // Initialize don't count as a change. For timed edits the full date-time must
                // match.
                if (_schedule.Term.StartsAt.Date != startsAt.Date || (!isAllday && _schedule.Term.StartsAt != startsAt))
                {
                    return true;
                }

                if (_schedule.Term.EndsAt.Date != endsAt.Date || (!isAllday && _schedule.Term.EndsAt != endsAt))
                {
                    return true;
                }

                if (_schedule.IsAllday != isAllday)
                {
                    return true;
                }

                // Only selected reminders take part, by their margins, checked against the
                // schedule's reminders with IsSameSet.
                if (!Status.Reminders.Value.Where(x => x.IsSelected).Select(x => x.MarginMinutes)
                    .IsSameSet(_schedule.Reminders))
                {
                    return true;
                }

                if (!Status.Routine.Value.IsSameParameters(_schedule.RoutineParameters))
                {
                    return true;
                }

                var writableCalendarProviderCalendar = _schedule.GetCalendar();
                // A Status calendar that isn't a calendar-provider calendar counts as changed, and
                // so does a schedule whose calendar can't be found. Otherwise the calendar ids
                // decide.
                if (!(Status.Calendar.Value is CalendarProviderCalendarInfo editingCalendarDetail))
                {
                    return true;
                }

                if (writableCalendarProviderCalendar == null)
                {
                    return true;
                }

                if (writableCalendarProviderCalendar.Id != editingCalendarDetail.Id)
                {
                    return true;
                }

                return false;
            }
        }

        public bool IsAttachmentDirty
        {
            get
            {
                // Attachments aren't edited here, so this is always false.
                return false;
            }
        }

        public CalendarProviderScheduleEditor([NotNull] WritableCalendarProviderSchedule schedule)
        {
            _schedule = schedule;
        }

        public override void Initialize(ScheduleEditStatus status)
        {
            base.Initialize(status);

            (UserDateTime startsAt, UserDateTime endsAt) t = (_schedule.Term.StartsAt, _schedule.Term.EndsAt);
            // All-day schedules get an hour slot on their own dates from NextHourInDay and the
            // current user time, so turning all-day off in the editor shows concrete times.
            if (_schedule.IsAllday)
            {
                var now = GarvivikApplication.Current.Clock.Now().UserTime;
                t = DateTimeUtil.NextHourInDay(t.startsAt.Date, t.endsAt.Date, now);
            }

            // The null-forgiving operator asserts that the schedule's calendar exists; it is not
            // checked here.
            Status.Calendar.Value = _schedule.GetCalendar()!;
            // Label and stamp are cleared, while the other fields mirror the schedule.
            Status.Label.Value = null;
            Status.Title.Value = _schedule.Title;
            Status.DateTimes.Value = new EditorScheduleTerm(t.startsAt, t.endsAt);
            Status.IsAllday.Value = _schedule.IsAllday;
            Status.Location.Value = _schedule.Location;
            Status.Comment.Value = _schedule.Comment;
            Status.UpdateReminders(_schedule.Reminders);
            Status.Stamp.Value = null;
            // Status gets the result of Clone rather than the schedule's own RoutineParameters
            // instance.
            Status.Routine.Value = _schedule.RoutineParameters.Clone();
        }

        public LogicResult GetCanChangeCalendar()
        {
            // Calendar changes are always allowed; Save handles a different calendar by moving the
            // schedule.
            return LogicResult.Success();
        }

        public LogicResult ValidateUpdateCalendar(ClientExternalCalendarId calendarId)
        {
            // Succeeds only when the id resolves to a writable external calendar in the current
            // calendar set.
            return GarvivikApplication.Current.Calendar.CalendarSetItems.TryGetExternalCalendar<IWritableExternalCalendar>(calendarId)
                != null
                ? LogicResult.Success()
                : LogicResult.Failure();
        }

        public LogicResult<ExternalScheduleSaveResult> Save(RoutineApplicableScope scope)
        {
            // Both the target calendar in Status and the schedule's own calendar must be resolved
            // before anything is written.
            if (!(Status.Calendar.Value is WritableCalendarProviderCalendar statusCalendar))
                return _updateFailureResult;

            if (_schedule.GetCalendar() is not { } scheduleCalendar)
                return _updateFailureResult;

            var isAllDay = Status.IsAllday.Value;
            var startsAt = Status.DateTimes.Value.StartsAt;
            var endsAt = Status.DateTimes.Value.EndsAt;
            // When scopes are offered, the requested one must be among them. When none are
            // offered, any scope passes this check.
            if (SelectableScopes.SelectableScopes.Any() && (SelectableScopes.SelectableScopes.Contains(scope) == false))
            {
                return _updateFailureResult;
            }

            // All-day terms are cut to midnight of their dates before saving.
            if (isAllDay)
            {
                startsAt = startsAt.Date.ToUserDateTime();
                endsAt = endsAt.Date.ToUserDateTime();
            }

            var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;

            ExternalItemKey? key;

            // The provider repository, the database repository with its transaction and the
            // content observer's update block stay open for the whole save. When the observer is
            // null, no update block is opened.
            using (var repository = PlatformGarvivikApplication.Current.CalendarProviderCalendarService.CreateRepository())
            using (var calendarExternalScheduleRepository = Repositories.DbRepositories.CalendarExternalScheduleWithTransaction())
            using (PlatformGarvivikApplication.Current.CalendarProviderCalendarService.ContentObserver?.BeginUpdate())
            {
                // Same calendar: the provider event is updated in place for the given scope, and a
                // null result means failure.
                if (scheduleCalendar.Id == statusCalendar.Id)
                {
                    var editedSchedule = _schedule.Update(
                        Status.Title.Value,
                        isAllDay,
                        startsAt,
                        endsAt,
                        Status.Location.Value,
                        Status.Comment.Value,
                        Status.Routine.Value,
                        EditorHelper.ToMarginMinutes(Status.Reminders.Value),
                        scope,
                        repository
                    );

                    if (editedSchedule == null)
                    {
                        return _updateFailureResult;
                    }

                    key = editedSchedule.Key;
                }
                else
                {
                    var routine = Status.Routine.Value;
                    // Moving only one occurrence of a repeating schedule disables repetition, so
                    // the copy in the new calendar is a single event. After and All keep the
                    // routine from Status. An undefined scope throws before anything is deleted.
                    switch (scope)
                    {
                        case RoutineApplicableScope.Only:
                            if (_schedule.IsRoutine)
                                routine = RoutineParameters.Disable;
                            break;
                        case RoutineApplicableScope.After:
                        case RoutineApplicableScope.All:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException(nameof(scope), scope, null);
                    }

                    // 元のスケジュールを削除
                    var deleteResult = _schedule.Delete(scope, repository, calendarExternalScheduleRepository, now);
                    if (!deleteResult)
                    {
                        return _updateFailureResult;
                    }

                    // 同じものを、新しいカレンダーで作る
                    var dst = statusCalendar.CreateSchedule(
                        Status.Title.Value,
                        isAllDay,
                        startsAt,
                        endsAt,
                        Status.Location.Value,
                        Status.Comment.Value,
                        routine,
                        EditorHelper.ToMarginMinutes(Status.Reminders.Value),
                        repository
                    );

                    if (dst is null)
                    {
                        return _updateFailureResult;
                    }

                    // If the target calendar has no history row for the new schedule, one is
                    // inserted with now as both created and updated time. An existing row only has
                    // its updated time set to now.
                    var data = calendarExternalScheduleRepository.GetHistoryOrNull(statusCalendar.ExternalCalendarType, statusCalendar.Id, dst.HistoryIdentifier);
                    if (data == null)
                    {
                        calendarExternalScheduleRepository.Insert(new UserExternalScheduleHistoryData
                        {
                            UserId = GarvivikApplication.Current.UserContext.UserId,
                            CalendarType = statusCalendar.ExternalCalendarType,
                            ExternalCalendarId = statusCalendar.Id,
                            ScheduleIdentifier = dst.HistoryIdentifier,
                            ClientCreatedAt = now,
                            ClientUpdatedAt = now,
                            ClientDeletedAt = null,
                        });
                    }
                    else
                    {
                        data.ClientUpdatedAt = now;
                        calendarExternalScheduleRepository.Update(data);
                    }

                    // Every history after the first twenty returned by GetHistories is deleted
                    // with now as its deletion time.
                    var remove = calendarExternalScheduleRepository.GetHistories().Skip(20);
                    foreach (var userExternalScheduleHistoryData in remove)
                    {
                        calendarExternalScheduleRepository.Delete(userExternalScheduleHistoryData.UserExternalScheduleHistoryId, now);
                    }

                    key = dst.Key;
                }

                // Reached only after every step succeeded; early returns leave the block without
                // calling CompleteTransaction.
                calendarExternalScheduleRepository.CompleteTransaction();
            }

            // Visibility comes from the calendar the schedule ends up in, not the one it came
            // from.
            var isVisible = statusCalendar.Settings.IsVisible;

            return LogicResult.Success(new ExternalScheduleSaveResult(key, isVisible, true));
        }
    }
}
