/*
 * Adds editing and deletion to a read-only calendar-provider schedule, working against the Android
 * calendar provider. The public Delete and Update methods branch on whether the schedule repeats
 * (IsRoutine). For a repeating schedule a RoutineApplicableScope then picks the whole series, this
 * occurrence only, or this occurrence and later; non-repeating schedules take a plain path. Field
 * edits go through UpdateCore, which copies only changed values onto the wrapped event, rewrites
 * reminders and saves through the repository. The series-wide and from-here paths either delete
 * and recreate the series through the writable calendar, or apply changed text and reminders to
 * the series body and its exceptions via UpdateCore.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using JetBrains.Annotations;
using Garvivik.Client.Logics;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Logics;

namespace Garvivik.Client.Droid.Interop
{
	/// <summary>
	/// Wraps one occurrence together with its own event, its instance and the root event of its
	/// series; the operations below reach these through CalendarProviderEvent,
	/// CalendarProviderInstance and RootCalendarProviderEvent.
	/// </summary>
	public class WritableCalendarProviderSchedule : ReadableCalendarProviderSchedule
	{
		/// <summary>
		/// True only for a repeating event that is not an exception and whose SyncId is null or
		/// empty; a non-repeating event or an exception yields false whatever its SyncId.
		/// </summary>
		public bool IsSyncUnfinished
		{
			get
			{
				if (null == CalendarProviderEvent.RecurrenceRule)
				{
					return false;
				}

				if (CalendarProviderEvent.IsException)
				{
					return false;
				}

				return string.IsNullOrEmpty(CalendarProviderEvent.SyncId);
			}
		}

		public WritableCalendarProviderSchedule([NotNull] CpEvent cpEvent, [NotNull] CpInstance cpInstance, [NotNull] CpEvent rootEvent)
			: base(cpEvent, cpInstance, rootEvent)
		{
		}

		/// <summary>
		/// Hides the base method and yields null when the base calendar is not a
		/// WritableCalendarProviderCalendar, so every create call below made through it also yields
		/// null in that case.
		/// </summary>
		public new WritableCalendarProviderCalendar? GetCalendar()
		{
			return base.GetCalendar() as WritableCalendarProviderCalendar;
		}

		/// <summary>
		/// Opens its own repositories around the overload below; now is read once, before any work,
		/// so any history deletion uses that single timestamp.
		/// </summary>
		public bool Delete(RoutineApplicableScope scope)
		{
			var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;

			// When a content observer exists, its BeginUpdate scope wraps the deletion; a null
			// observer makes that using a no-op.
			using (var calendarProviderRepo = PlatformGarvivikApplication.Current.CalendarProviderCalendarService.CreateRepository())
			using (var externalScheduleRepo = DbRepositories.CalendarExternalScheduleWithTransaction())
			using (PlatformGarvivikApplication.Current.CalendarProviderCalendarService.ContentObserver?.BeginUpdate())
			{
				// On a false result the external-schedule transaction is never completed.
				if (false == Delete(scope, calendarProviderRepo, externalScheduleRepo, now))
				{
					return false;
				}

				externalScheduleRepo.CompleteTransaction();
			}

			// Runs only after the repositories are disposed, moving calendar focus to the date of
			// the deleted occurrence.
			GarvivikApplication.Current.CalendarItemFocus.FromScheduleDeletion(Term.StartsAt.Date);

			return true;
		}

		/// <summary>
		/// Deletes with caller-supplied repositories and completes no transaction itself. As shown,
		/// every handled path returns true and an unknown scope throws.
		/// </summary>
		public bool Delete(RoutineApplicableScope scope, ICalendarProviderRepository calendarProviderRepo, ICalendarExternalScheduleRepository externalScheduleRepo, JstClientDateTime now)
		{
			if (IsRoutine)
			{
				switch (scope)
				{
					case RoutineApplicableScope.All:
						// Removes the whole series by its root event id; the external-schedule
						// history for the Android calendar is then dropped when the calendar is
						// writable and a history entry exists.
						calendarProviderRepo.DeleteAll(RootCalendarProviderEvent.Id);

						var calendar1 = GetCalendar();
						if (null != calendar1)
						{
							var history1 = externalScheduleRepo.GetHistoryOrNull(ExternalCalendarType.Android, calendar1.Id, HistoryIdentifier);
							if (null != history1)
							{
								externalScheduleRepo.Delete(history1.UserExternalScheduleHistoryId, now);
							}
						}

						return true;
					case RoutineApplicableScope.Only:
						// Only the current occurrence goes; the history record stays because the
						// rest of the series remains.
						calendarProviderRepo.DeleteSingle(CalendarProviderEvent, CalendarProviderInstance, RootCalendarProviderEvent);
						return true;
					case RoutineApplicableScope.After:
						// If the series begins at or after this occurrence, "this and later"
						// covers the whole series and falls back to All, which also removes the
						// history. Example: root starts on the 1st and the chosen instance begins
						// on the 1st, so All runs.
						if (RootCalendarProviderEvent.Start >= CalendarProviderInstance.Begin)
						{
							return Delete(RoutineApplicableScope.All, calendarProviderRepo, externalScheduleRepo, now);
						}

						// When the occurrence's date is past the series' RepeatEndsOn, the rule
						// itself is not cut back; only exceptions from this instance onward are
						// removed.
						if(null != RoutineParameters.RepeatEndsOn && Term.StartsAt.Date > RoutineParameters.RepeatEndsOn)
						{
							calendarProviderRepo.DeleteAfterExceptions(CalendarProviderInstance, RootCalendarProviderEvent);
							return true;
						}

						calendarProviderRepo.DeleteAfter(CalendarProviderEvent, CalendarProviderInstance, RootCalendarProviderEvent);
						return true;
					default:
						throw new ArgumentOutOfRangeException(nameof(scope), scope, null);
				}
			}

			// Non-repeating schedule: delete by Identifier, then the same history cleanup as the
			// All case.
			calendarProviderRepo.DeleteNormal(Identifier);

			var calendar = GetCalendar();
			if (null != calendar)
			{
				var history = externalScheduleRepo.GetHistoryOrNull(ExternalCalendarType.Android, calendar.Id, HistoryIdentifier);
				if (null != history)
				{
					externalScheduleRepo.Delete(history.UserExternalScheduleHistoryId, now);
				}
			}

			return true;
		}


		/// <summary>
		/// Returns the edited schedule, a newly created one, or null. Null comes when the calendar
		/// is not writable or the repeat rule yields no first date.
		/// </summary>
		public WritableCalendarProviderSchedule? Update(string title, bool isAllday, UserDateTime startsAt, UserDateTime endsAt, string location, string comment, RoutineParameters routineParameters, ImmutableSortedSet<MarginMinutes> reminderMarginMinutes, RoutineApplicableScope scope, ICalendarProviderRepository repo)
		{
			var thisEvent = CalendarProviderEvent;

			if (IsRoutine)
			{
				switch (scope)
				{
					case RoutineApplicableScope.All:
						return UpdateRoutineAll(title, isAllday, startsAt, endsAt, location, comment, routineParameters, reminderMarginMinutes, repo);
					case RoutineApplicableScope.Only:
						// Editing just this occurrence stores the edit without repetition.
						routineParameters = new RoutineParameters { IsEnabled = false };

						// An existing exception is already its own event, so it is edited in
						// place.
						if (thisEvent.IsException)
						{
							return UpdateCore(title, isAllday, startsAt, endsAt, location, comment, routineParameters, reminderMarginMinutes, repo);
						}

						var targetEvent = thisEvent.Id;
						// Otherwise a new exception is created, tied to this event's id and the
						// occurrence's original start. The original IsAllday, not the edited flag,
						// shapes that date so it matches the occurrence being replaced.
						var targetDate = GetDateTimeOffset(Term.StartsAt, false, IsAllday);

						return GetCalendar()?.CreateExceptionSchedule(title, isAllday, startsAt, endsAt, location, comment, routineParameters, reminderMarginMinutes, repo, targetEvent, targetDate, IsAllday);
					case RoutineApplicableScope.After:
						return UpdateRoutineAfter(title, isAllday, startsAt, endsAt, location, comment, routineParameters, reminderMarginMinutes, repo);
					default:
						throw new ArgumentOutOfRangeException(nameof(scope), scope, null);
				}
			}

			return UpdateCore(title, isAllday, startsAt, endsAt, location, comment, routineParameters, reminderMarginMinutes, repo);
		}

		/// <summary>
		/// Returns this unchanged when nothing differs, or null when a repeating start has no valid
		/// first date. willUpdate marks any change; updateShouldEndAndDuration marks a timing
		/// change, which also resets the timezone.
		/// </summary>
		private WritableCalendarProviderSchedule? UpdateCore(string title, bool isAllday, UserDateTime startsAt, UserDateTime endsAt, string location, string comment, RoutineParameters routineParameters, ImmutableSortedSet<MarginMinutes> reminderMarginMinutes, ICalendarProviderRepository repo)
		{
			var originalTitle = Title;
			var originalIsAllday = IsAllday;
			var originalStartsAt = Term.StartsAt;
			var originalEndsAt = Term.EndsAt;
			var originalLocation = Location;
			var originalComment = Comment;
			var originalReminders = Reminders;
			var originalRoutineParameters = RoutineParameters;

			var cpEvent = CalendarProviderEvent;

			var willUpdate = false;
			var updateShouldEndAndDuration = false;

			if (originalTitle != title)
			{
				cpEvent.Title = title;
				willUpdate = true;
			}

			if (originalIsAllday != isAllday)
			{
				cpEvent.AllDay = isAllday;
				willUpdate = updateShouldEndAndDuration = true;
			}

			if (originalLocation != location)
			{
				cpEvent.EventLocation = location;
				willUpdate = true;
			}

			if (originalComment != comment)
			{
				cpEvent.Description = comment;
				willUpdate = true;
			}

			// Reminders are replaced wholesale in the repository as soon as the set differs, apart
			// from the final event update.
			if (false == originalReminders.IsSameSet(reminderMarginMinutes))
			{
				repo.DeleteReminders(cpEvent.Id);

				foreach (var reminder in reminderMarginMinutes)
				{
					repo.Insert(CalendarProviderBridge.CreateReminder(cpEvent.Id, reminder, isAllday));
				}

				willUpdate = true;
			}

			if (originalRoutineParameters.IsSameParameters(routineParameters))
			{
				//繰り返しの設定が変更されていない

				if (routineParameters.IsEnabled && originalStartsAt.Date != startsAt.Date)
				{
					//日時のみが変わっている場合は、開始日に反映される
					var calcStartsAt = routineParameters.GetRepeatSettings().ToDateProvider(startsAt.Date, RoutineFinishSettings.None).FirstValidDate?.Date;
					// With repetition on and the date moved, the start snaps to the first date,
					// from the new start date on, that the repeat rule accepts; if there is none
					// the edit stops with null.
					if (null == calcStartsAt)
					{
						Logger.Warn("繰り返しの初日が定まらない");
						return null;
					}

					// The edited time of day is kept on the snapped date.
					var calcStartsAtTime = calcStartsAt.Value.Add(startsAt.TimeOfDay);

					cpEvent.Start = GetDateTimeOffset(calcStartsAtTime, false, isAllday);
					cpEvent.End = null;
					// A repeating provider event takes a duration instead of an end. All-day
					// durations count days inclusively, so a start on the 10th and end on the 12th
					// gives 3 days; timed durations are end minus start.
					cpEvent.Duration = isAllday ? TimeSpan.FromDays((int)(endsAt.Date - startsAt.Date + 1)) : endsAt - startsAt;

					willUpdate = updateShouldEndAndDuration = true;
				}
				else if (originalStartsAt != startsAt || originalEndsAt != endsAt)
				{
					//日時が変わっている
					cpEvent.Start = GetDateTimeOffset(startsAt, false, isAllday);

					if (routineParameters.IsEnabled)
					{
						//繰り返しがあるときは期間を設定
						cpEvent.End = null;
						cpEvent.Duration = isAllday ? TimeSpan.FromDays((int)(endsAt.Date - startsAt.Date + 1)) : endsAt - startsAt;
					}
					else
					{
						// A non-repeating event stores an end and clears the duration, the reverse
						// of the repeating case.
						cpEvent.End = GetDateTimeOffset(endsAt, true, isAllday);
						cpEvent.Duration = null;
					}

					willUpdate = updateShouldEndAndDuration = true;
				}
			}
			else
			{
				//繰り返しの設定が変更されている

				if (routineParameters.IsEnabled)
				{
					//繰り返しは有効

					//繰り返しルールを設定
					cpEvent.RecurrenceRule = RecurrenceRuleMapper.GetRecurrenceRule(routineParameters);

					//開始日と時刻をもとに、繰り返しルールが適用される最初の日付を取得
					var calcStartsAt = routineParameters.GetRepeatSettings().ToDateProvider(startsAt.Date, RoutineFinishSettings.None).FirstValidDate?.Date;
					// Same snapping as above, now against the newly set rule.
					if (null == calcStartsAt)
					{
						Logger.Warn("繰り返しの初日が定まらない");
						return null;
					}

					var calcStartsAtTime = calcStartsAt.Value.Add(startsAt.TimeOfDay);

					cpEvent.Start = GetDateTimeOffset(calcStartsAtTime, false, isAllday);
					cpEvent.End = null;
					cpEvent.Duration = isAllday ? TimeSpan.FromDays((int)(endsAt.Date - startsAt.Date + 1)) : endsAt - startsAt;
				}
				else
				{
					// Turning repetition off clears the rule and returns to an explicit end with
					// no duration.
					cpEvent.RecurrenceRule = null;
					cpEvent.Start = GetDateTimeOffset(startsAt, false, isAllday);
					cpEvent.End = GetDateTimeOffset(endsAt, true, isAllday);
					cpEvent.Duration = null;
				}

				willUpdate = updateShouldEndAndDuration = true;
			}

			if (!willUpdate)
			{
				return this;
			}

			if (updateShouldEndAndDuration)
			{
				// A timing change resets the timezone: UTC for all-day events, matching the
				// midnight-UTC values from GetDateTimeOffset, and the device's local zone
				// otherwise.
				cpEvent.EventTimezone = isAllday ? TimeZoneInfo.Utc.Id : TimeZoneInfo.Local.Id;
			}

			repo.Update(cpEvent);

			// Cached readable properties are cleared so they are recomputed from the changed
			// event.
			ClearCachedProperties();

			return this;
		}

		/// <summary>
		/// Timed values go through UserDateTime.ToDateTimeOffset. All-day values become midnight
		/// UTC of the date, and an end moves one day later: an all-day end on the 12th becomes the
		/// 13th at 00:00 UTC.
		/// </summary>
		private DateTimeOffset GetDateTimeOffset(UserDateTime date, bool isEnd, bool allDay)
		{
			if (false == allDay)
			{
				return UserDateTime.ToDateTimeOffset(date);
			}

			if (isEnd)
			{
				date = date.Add(TimeSpan.FromDays(1));
			}

			return new(date.Year, date.Month, date.Day, 0, 0, 0, TimeSpan.Zero);
		}

		/// <summary>
		/// A change of start, end, all-day flag or repeat settings deletes the series and recreates
		/// it. Otherwise only title, location, comment and reminders spread to the series body and
		/// its exceptions.
		/// </summary>
		private WritableCalendarProviderSchedule? UpdateRoutineAll(string title, bool isAllday, UserDateTime startsAt, UserDateTime endsAt, string location, string comment, RoutineParameters routineParameters, ImmutableSortedSet<MarginMinutes> reminderMarginMinutes, ICalendarProviderRepository repo)
		{
			var originalTitle = Title;
			var originalIsAllday = IsAllday;
			var originalStartsAt = Term.StartsAt;
			var originalEndsAt = Term.EndsAt;
			var originalLocation = Location;
			var originalComment = Comment;
			var originalReminders = Reminders;
			var originalRoutineParameters = RoutineParameters;

			bool isChanged = originalStartsAt != startsAt || originalIsAllday != isAllday || originalEndsAt != endsAt || false == originalRoutineParameters.IsSameParameters(routineParameters);

			if (isChanged)
			{
				repo.DeleteAll(RootCalendarProviderEvent.Id);

				var rootEvent = RootCalendarProviderEvent;

				// The recreated series keeps the root event's original local start date and takes
				// the edited time of day from startsAt and endsAt.
				var originalDate = rootEvent.Start.ToLocalTime().Date;
				var calcStartsAt = isAllday ? originalDate : new DateTime(originalDate.Year, originalDate.Month, originalDate.Day, startsAt.Hour, startsAt.Minute, startsAt.Second);
				var calcEndsAt = isAllday ? calcStartsAt : new DateTime(calcStartsAt.Year, calcStartsAt.Month, calcStartsAt.Day, endsAt.Hour, endsAt.Minute, endsAt.Second);

				// Timed events keep the full edited length from calcStartsAt; all-day spans add the
				// whole-day part. Example: a 2-day all-day range adds 2 days to calcEndsAt.
				var definitiveEndsAt = isAllday ? calcEndsAt.AddDays((endsAt - startsAt).Days) : calcStartsAt.Add(endsAt - startsAt);

				// Returns the newly created schedule, not this one, or null when the calendar is
				// not writable.
				return GetCalendar()?.CreateSchedule(title, isAllday, new(calcStartsAt), new(definitiveEndsAt), location, comment, routineParameters, reminderMarginMinutes, repo);
			}

			var bundles = repo.GetSchedulesByEventId(RootCalendarProviderEvent.Id).Select(x => new WritableCalendarProviderSchedule(x.Event, x.Instance, RootCalendarProviderEvent)).ToArray();

			// Only fields changed in this edit overwrite an occurrence; unchanged ones keep each
			// occurrence's own value, so an exception's separate title survives an edit that only
			// touches the comment.
			var isTitleModified = originalTitle != title;
			var isLocationModified = originalLocation != location;
			var isCommentModified = originalComment != comment;
			var isReminderModified = false == originalReminders.IsSameSet(reminderMarginMinutes);

			//例外に加えて、繰り返し本体を更新する
			var routineBody = CalendarProviderEvent.IsException ? bundles.FirstOrDefault(x => false == x.CalendarProviderEvent.IsException) : this;
			// When editing from an exception, the series body is the first non-exception
			// occurrence; if none is found, only exceptions are updated.
			var cpEvents = null == routineBody ?
				bundles.Where(x => x.CalendarProviderEvent.IsException) :
				bundles.Where(x => x.CalendarProviderEvent.IsException).Concat(new[] { routineBody });

			foreach (var bundle in cpEvents)
			{
				var bTitle = isTitleModified ? title : bundle.Title;
				var bLocation = isLocationModified ? location : bundle.Location;
				var bComment = isCommentModified ? comment : bundle.Comment;
				var bReminders = isReminderModified ? reminderMarginMinutes : bundle.Reminders;

				// Each target keeps its own timing, all-day flag and repeat settings, so
				// UpdateCore sees no timing change for it.
				bundle.UpdateCore(bTitle, bundle.IsAllday, bundle.Term.StartsAt, bundle.Term.EndsAt, bLocation, bComment, bundle.RoutineParameters, bReminders, repo);
			}

			return this;
		}

		private WritableCalendarProviderSchedule? UpdateRoutineAfter(string title, bool isAllday, UserDateTime startsAt, UserDateTime endsAt, string location, string comment, RoutineParameters routineParameters, ImmutableSortedSet<MarginMinutes> reminderMarginMinutes, ICalendarProviderRepository repo)
		{
			// Timed instances compare their local begin with apply; all-day instances compare the
			// date part of the stored begin without converting to local time.
			bool IsBeforeDate(WritableCalendarProviderSchedule writableSchedule, DateTime apply)
			{
				if (false == writableSchedule.IsAllday)
				{
					return writableSchedule.CalendarProviderInstance.Begin.LocalDateTime < apply;
				}

				return writableSchedule.CalendarProviderInstance.Begin.DateTime.Date < apply;
			}

			var originalTitle = Title;
			var originalIsAllday = IsAllday;
			var originalStartsAt = Term.StartsAt;
			var originalEndsAt = Term.EndsAt;
			var originalLocation = Location;
			var originalComment = Comment;
			var originalReminders = Reminders;
			var originalRoutineParameters = RoutineParameters;

			// True when the given occurrence does not start at this occurrence's original start;
			// the second parameter is not read.
			bool IsDifferentStart(CpEventInstanceBundle targetBundle, UserDateTime targetStartTime)
			{
				if (false == targetBundle.Event.AllDay)
				{
					return new UserDateTime(targetBundle.Instance.Begin.LocalDateTime) != originalStartsAt;
				}

				return new UserDateTime(targetBundle.Instance.Begin.DateTime.Date) != originalStartsAt;
			}

			// Timing or repeat changes split or replace the series; otherwise text and reminder
			// changes are spread from targetTime on.
			var willUpdate = originalStartsAt != startsAt || originalIsAllday != isAllday || originalEndsAt != endsAt || false == originalRoutineParameters.IsSameParameters(routineParameters);

			if (willUpdate)
			{
				var firstInstance = repo.GetFirstScheduleByEventId(CalendarProviderEvent.Id);

				// When the edited occurrence is not the series' first, the old series is cut short
				// and a new one starts from the edited values.
				if (null != firstInstance && IsDifferentStart(firstInstance, originalStartsAt))
				{
					var rootCalendarProviderEvent = RootCalendarProviderEvent;
					var newRoutineParameters = RoutineParameters.Clone();
					// The old series is cut to end the day before the edited occurrence's original
					// date, so the recreated series takes over from there. Example: an original
					// start of the 10th gives RepeatEndsOn of the 9th.
					newRoutineParameters.RepeatEndsOn = originalStartsAt.Add(TimeSpan.FromDays(-1)).Date;

					// The update event carries the root id and only the shortened recurrence rule.
					var newRootEvent = new CpEvent(new(), rootCalendarProviderEvent.Id) { RecurrenceRule = RecurrenceRuleMapper.GetRecurrenceRule(newRoutineParameters) };

					repo.Update(newRootEvent);
					// Exceptions from this instance onward are removed, since the new series takes
					// their place.
					repo.DeleteAfterExceptions(CalendarProviderInstance, RootCalendarProviderEvent);

					return GetCalendar()?.CreateSchedule(title, isAllday, startsAt, endsAt, location, comment, routineParameters, reminderMarginMinutes, repo);
				}

				// Editing from the first occurrence, or finding no first occurrence, replaces the
				// whole series.
				repo.DeleteAll(RootCalendarProviderEvent.Id);

				return GetCalendar()?.CreateSchedule(title, isAllday, startsAt, endsAt, location, comment, routineParameters, reminderMarginMinutes, repo);
			}

			// A lazy sequence, enumerated once by the loop below.
			var bundles = repo.GetSchedulesByEventId(RootCalendarProviderEvent.Id).Select(x => new WritableCalendarProviderSchedule(x.Event, x.Instance, RootCalendarProviderEvent));

			// Occurrences starting before targetTime keep their current values. For all-day edits
			// the cut is midnight of the start date; otherwise the start to the second.
			var targetTime = isAllday ? new DateTime(startsAt.Year, startsAt.Month, startsAt.Day, 0, 0, 0) : new DateTime(startsAt.Year, startsAt.Month, startsAt.Day, startsAt.Hour, startsAt.Minute, startsAt.Second);

			var isNormalDataModified = false;
			var isTitleModified = originalTitle != title;
			var isLocationModified = originalLocation != location;
			var isCommentModified = originalComment != comment;
			var isReminderModified = false == originalReminders.IsSameSet(reminderMarginMinutes);

			foreach (var cpEvent in bundles)
			{
				if (IsBeforeDate(cpEvent, targetTime))
				{
					//更新対象の後に出現する項目以外は、繰り返しのみを更新する。

					if (false == cpEvent.CalendarProviderEvent.IsException)
					{
						// Each earlier regular occurrence becomes an exception holding its current
						// values via the Only scope, so the later series-body update leaves it
						// unchanged. Earlier exceptions are skipped.
						cpEvent.Update(cpEvent.Title, cpEvent.IsAllday, cpEvent.Term.StartsAt, cpEvent.Term.EndsAt, cpEvent.Location, cpEvent.Comment, cpEvent.RoutineParameters, cpEvent.Reminders, RoutineApplicableScope.Only, repo);
					}

					continue;
				}

				if (cpEvent.CalendarProviderEvent.IsException)
				{
					//その他の例外は、変更可能なものはすべて更新する。
					//※ 例外を元に繰り返しの設定を変更する場合だけで、この処理は行われない。

					var bTitle = isTitleModified ? title : cpEvent.Title;
					var bLocation = isLocationModified ? location : cpEvent.Location;
					var bComment = isCommentModified ? comment : cpEvent.Comment;
					var bReminders = isReminderModified ? reminderMarginMinutes : cpEvent.Reminders;

					cpEvent.UpdateCore(bTitle, cpEvent.IsAllday, cpEvent.Term.StartsAt, cpEvent.Term.EndsAt, bLocation, bComment, cpEvent.RoutineParameters, bReminders, repo);

					continue;
				}

				// The flag restricts the series-body update to the first regular occurrence at or
				// after targetTime.
				if (false == isNormalDataModified)
				{
					//上記条件に含まれない繰り返し本体は、一度だけ処理する。

					var bTitle = isTitleModified ? title : cpEvent.Title;
					var bLocation = isLocationModified ? location : cpEvent.Location;
					var bComment = isCommentModified ? comment : cpEvent.Comment;
					var bReminders = isReminderModified ? reminderMarginMinutes : cpEvent.Reminders;

					cpEvent.UpdateCore(bTitle, cpEvent.IsAllday, cpEvent.Term.StartsAt, cpEvent.Term.EndsAt, bLocation, bComment, cpEvent.RoutineParameters, bReminders, repo);

					isNormalDataModified = true;
				}
			}

			// Returns this even after occurrences were converted or edited; a null from any single
			// update is not passed on.
			return this;
		}
	}
}
