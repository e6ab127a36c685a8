/*
 * Writes the user's defaults for creating calendar items: the default schedule and stamp
 * calendars, whether new schedules prefer all-day, and the default reminder margins. Each update
 * opens its own transactional repository, writes with the current client time and completes the
 * transaction. Only after that block closes does it refresh the cached preference objects the
 * change touches, so callers read the new value through the user context. The label lookup uses a
 * repository without a transaction.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Repositories;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Procedures.Miscellaneous
{
    public class CalendarItemCreationDefaults : ProcedureBase
    {
        /// <summary>
        /// This overload reloads two caches, the user preference and the default label definition
        /// preference, whereas the overload taking an external calendar key reloads only the user
        /// preference.
        /// </summary>
        public void UpdateDefaultScheduleCalendar(ClientCalendarLabelDefinitionId id)
        {
            using (var repo = DbRepositories.CalendarItemCreationDefaultsWithTransaction())
            {
                repo.UpdateDefaultScheduleCalendar(UserId, id,
                    GarvivikApplication.Current.Clock.Now().ClientDateTime);
                repo.CompleteTransaction();
            }
            GarvivikApplication.Current.UserContext.UserPreference.Refresh();
            GarvivikApplication.Current.UserContext.DefaultCalendarLabelDefinitionPreference.Refresh();
        }

        /// <summary>
        /// Identifies the default schedule calendar by an external key string instead of a local
        /// label definition id.
        /// </summary>
        public void UpdateDefaultScheduleCalendar(string externalCalendarKey)
        {
            using (var repo = DbRepositories.CalendarItemCreationDefaultsWithTransaction())
            {
                repo.UpdateDefaultScheduleCalendar(UserId, externalCalendarKey,
                    GarvivikApplication.Current.Clock.Now().ClientDateTime);
                repo.CompleteTransaction();
            }
            GarvivikApplication.Current.UserContext.UserPreference.Refresh();
        }

        /// <summary>
        /// The stamp default reloads only the default label definition preference, not the user
        /// preference.
        /// </summary>
        public void UpdateDefaultStampCalendar(ClientCalendarLabelDefinitionId id)
        {
            using (var repo = DbRepositories.CalendarItemCreationDefaultsWithTransaction())
            {
                repo.UpdateDefaultStampCalendar(UserId, id,
                    GarvivikApplication.Current.Clock.Now().ClientDateTime);
                repo.CompleteTransaction();
            }
            GarvivikApplication.Current.UserContext.DefaultCalendarLabelDefinitionPreference.Refresh();
        }

        public void UpdateDefaultScheduleType(bool preferAllday)
        {
            using (var repo = DbRepositories.CalendarItemCreationDefaultsWithTransaction())
            {
                repo.UpdateDefaultScheduleType(UserId, preferAllday,
                    GarvivikApplication.Current.Clock.Now().ClientDateTime);
                repo.CompleteTransaction();
            }
            GarvivikApplication.Current.UserContext.UserPreference.Refresh();
        }

        public void UpdateDefaultAlldayReminderPreference(IReadOnlyList<ReminderSelection> reminderSelections)
        {
            // Only selected entries count, and their margins are collected into an immutable set,
            // so two selections with the same margin are stored once. A list with nothing selected
            // passes an empty set. For example, selections of 10 (selected), 30 (not selected) and
            // 10 (selected) give the set {10}.
            var marginMinutesSelected = reminderSelections
                .Where(x => x.IsSelected)
                .Select(x => x.MarginMinutes)
                .ToImmutableHashSet();

            using (var repo = DbRepositories
                .CalendarItemCreationDefaultsWithTransaction())
            {
                repo.UpdateDefaultAlldayReminderPreference(UserId, marginMinutesSelected,
                    GarvivikApplication.Current.Clock.Now().ClientDateTime);
                repo.CompleteTransaction();
            }
            // Both reminder updates reload the same default reminders cache after their
            // transaction has completed.
            GarvivikApplication.Current.UserContext.DefaultReminders.Refresh();
        }

        public void UpdateDefaultScheduleReminderPreference(IReadOnlyList<ReminderSelection> reminderSelections)
        {
            // Same reduction as for all-day reminders: selected margins only, with duplicates
            // merged.
            var marginMinutesSelected = reminderSelections
                .Where(x => x.IsSelected)
                .Select(x => x.MarginMinutes)
                .ToImmutableHashSet();

            using (var repo = DbRepositories
                .CalendarItemCreationDefaultsWithTransaction())
            {
                repo.UpdateDefaultScheduleReminderPreference(UserId, marginMinutesSelected,
                    GarvivikApplication.Current.Clock.Now().ClientDateTime);
                repo.CompleteTransaction();
            }
            GarvivikApplication.Current.UserContext.DefaultReminders.Refresh();
        }

        public CalendarLabelDefinitionData GetLabelById(ClientCalendarLabelDefinitionId id)
        {
            using (var repo = DbRepositories
                .CalendarItemCreationDefaults())
            {
                return repo.GetLabelDefinitionById(id);
            }
        }
    }
}
