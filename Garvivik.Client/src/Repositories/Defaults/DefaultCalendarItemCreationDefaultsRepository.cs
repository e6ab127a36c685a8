/*
 * Keeps the defaults used when a user creates calendar items: which calendar new schedules and
 * stamps go to, whether new schedules are all-day, and which reminder offsets come preset. The
 * chosen calendar label is stored as per-target rows, one per label definition, and the label
 * setters leave only the chosen row active. The schedule setters also switch the preference
 * record's calendar type between the app's own labels and an external calendar key. Reminder
 * presets are synced as sets, by deleting rows missing from the new set and inserting new values.
 * Each write stamps ClientUpdatedAt with the caller's now.
 */
using System.Collections.Immutable;
using System.Linq;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal class DefaultCalendarItemCreationDefaultsRepository : DefaultDbRepositoryBase, ICalendarItemCreationDefaultsRepository
    {
        public DefaultCalendarItemCreationDefaultsRepository(DefaultDbRepositoryConstructionArgs args) : base(args)
        {
        }

        // 予定のデフォルトのカレンダーを更新する
        public void UpdateDefaultScheduleCalendar(UserId userId, ClientCalendarLabelDefinitionId id, JstClientDateTime now)
        {
            // The query predicate compares each stored row's UserId and target against plain
            // values, so the wrapper and the enum are unwrapped first.
            var rawUserId = UserId.UnsafeGetValue(userId);

            var preferenceData = GetUserPreferenceDataOrNull(userId, true);

            // All schedule-target rows of this user are loaded once into an array, because both
            // the early-exit check and the loop below use them.
            var calendars = EnumerateUserDefaultCalendarLabelDefinitionPreferenceData(
                    x => x.UserId == rawUserId && x.DefaultCalendarLabelTarget == (int) DefaultCalendarLabelTarget.Schedule, 
                    null, OrderMode.Ascending)
                .ToArray();

            // Null when the chosen label has no row yet; in that case a row is created at the end.
            var currentCalendar = calendars
                .FirstOrDefault(x => x.CalendarLabelDefinitionId == id);

            // デフォルトのカレンダーがとっくの昔に作成したカレンダーのままだった場合セーブする必要はない
            if (preferenceData == null || 
                (preferenceData.DefaultCalendarType == CalendarType.Garvivik &&
                 currentCalendar?.IsActive == true))
            {
                // Nothing to save when there is no preference record, or when the type is already
                // Garvivik and the chosen label's row is active. Example: type External with label
                // B already active still falls through and rewrites the type.
                return;
            }

            // DefaultExternalCalendarKey is left as it was; only the type changes.
            preferenceData.DefaultCalendarType = CalendarType.Garvivik;
            preferenceData.ClientUpdatedAt = now;

            UpdateData(preferenceData, false);

            // Each row is set active only if it is the chosen label. Rows already in the right
            // state are skipped, so their timestamps stay. Example: rows A active and B inactive
            // with id B give A false and B true, two writes.
            foreach (var calendar in calendars)
            {
                var isActiveId = calendar.CalendarLabelDefinitionId == id;

                if (calendar.IsActive != isActiveId)
                {
                    calendar.IsActive = isActiveId;
                    calendar.ClientUpdatedAt = now;

                    UpdateData(calendar, false);
                }
            }

            // The chosen label had no row. The loop above has already made every loaded row of
            // this target inactive, so the new row is the only active one.
            if (currentCalendar == null)
            {
                currentCalendar = new UserDefaultCalendarLabelDefinitionPreferenceData
                {
                    UserId = userId,
                    DefaultCalendarLabelTarget = DefaultCalendarLabelTarget.Schedule,
                    CalendarLabelDefinitionId = id,
                    IsActive = true,
                    ClientCreatedAt = now,
                    ClientUpdatedAt = now,
                    ClientDeletedAt = null,
                };

                InsertData(currentCalendar);
            }
        }

        // 予定のデフォルトのカレンダーを更新する
        public void UpdateDefaultScheduleCalendar(UserId userId, string externalCalendarKey, JstClientDateTime now)
        {
            var preferenceData = GetUserPreferenceDataOrNull(userId, true);

            if (preferenceData == null || 
                (preferenceData.DefaultCalendarType == CalendarType.External &&
                 preferenceData.DefaultExternalCalendarKey == externalCalendarKey))
            {
                // Returns when there is no preference record or it already selects this exact key;
                // == on strings is an ordinal comparison and also handles null.
                return;
            }

            // Only the preference record changes here. The per-label schedule rows are not
            // touched, so a label row that was active stays active while the type reads External.
            preferenceData.DefaultCalendarType = CalendarType.External;
            preferenceData.DefaultExternalCalendarKey = externalCalendarKey;
            preferenceData.ClientUpdatedAt = now;

            UpdateData(preferenceData, false);
        }

        /// <summary>
        /// Stamp defaults live only in the per-label rows. There is no preference record to update,
        /// and the same activate-one logic runs for the StampSchedule target.
        /// </summary>
        public void UpdateDefaultStampCalendar(UserId userId, ClientCalendarLabelDefinitionId id, JstClientDateTime now)
        {
            var rawUserId = UserId.UnsafeGetValue(userId);

            var calendars = EnumerateUserDefaultCalendarLabelDefinitionPreferenceData(
                    x => x.UserId == rawUserId && x.DefaultCalendarLabelTarget == (int) DefaultCalendarLabelTarget.StampSchedule, 
                    null, OrderMode.Ascending)
                .ToArray();

            var currentCalendar = calendars
                .FirstOrDefault(x => x.CalendarLabelDefinitionId == id);

            // すでに選択されているならセーブしない
            if (currentCalendar?.IsActive == true)
            {
                // Returns early only when the chosen row exists and is already active. A missing
                // or inactive row sends every loaded row through the loop.
                return;
            }

            foreach (var calendar in calendars)
            {
                var isActive = calendar.CalendarLabelDefinitionId == id;

                if (calendar.IsActive != isActive)
                {
                    calendar.IsActive = isActive;
                    calendar.ClientUpdatedAt = now;

                    UpdateData(calendar, false);
                }
            }

            // Inserted after the loop, so the loop never sees it, and it is created already
            // active.
            if (currentCalendar == null)
            {
                currentCalendar = new UserDefaultCalendarLabelDefinitionPreferenceData
                {
                    UserId = userId,
                    DefaultCalendarLabelTarget = DefaultCalendarLabelTarget.StampSchedule,
                    CalendarLabelDefinitionId = id,
                    IsActive = true,
                    ClientCreatedAt = now,
                    ClientUpdatedAt = now,
                    ClientDeletedAt = null,
                };

                InsertData(currentCalendar);
            }
        }

        // 予定のデフォルトのスケジュールタイプを更新する　preferAllday == true の場合終日予定 false の場合時刻指定予定
        public void UpdateDefaultScheduleType(UserId userId, bool preferAllday, JstClientDateTime now)
        {
            var preferenceData = GetUserPreferenceDataOrNull(userId, true);

            if (preferenceData == null)
            {
                return;
            }

            var defaultScheduleType = preferAllday 
                ? DefaultScheduleType.AllDay 
                : DefaultScheduleType.Normal;

            // A repeated choice returns without writing, so ClientUpdatedAt stays as it was.
            if (preferenceData.DefaultScheduleType == defaultScheduleType)
            {
                return;
            }

            preferenceData.DefaultScheduleType = defaultScheduleType;
            preferenceData.ClientUpdatedAt = now;

            UpdateData(preferenceData, false);
        }

        /// <summary>
        /// Makes the stored all-day reminder offsets match the given set by a diff rather than a
        /// rewrite: rows whose offset is not in the set are deleted, offsets without a row are
        /// inserted, and kept rows keep their timestamps. Example: stored 10 and 60 with new set 60
        /// and 1440 deletes 10 and inserts 1440. An empty set deletes every row the enumeration
        /// returned.
        /// </summary>
        public void UpdateDefaultAlldayReminderPreference(UserId userId, ImmutableHashSet<MarginMinutes> marginMinutes,
            JstClientDateTime now)
        {
            // Taken as an array so both loops work from the same snapshot, unaffected by the
            // deletes in the first loop.
            var currentMarginMinutes = EnumerateUserDefaultAllDayReminderPreferenceDataByUserId(userId, null, null, OrderMode.Ascending)
                .ToArray();

            foreach (var item in currentMarginMinutes.Where(x => !marginMinutes.Contains(x.MarginMinutes)))
            {
                DeleteUserDefaultAllDayReminderPreference(item.UserDefaultAllDayReminderPreferenceId, now);
            }

            // Offsets that already have a row are excluded, so each new offset is inserted once.
            foreach (var m in marginMinutes.Except(currentMarginMinutes.Select(x => x.MarginMinutes)))
            {
                var newData = new UserDefaultAllDayReminderPreferenceData
                {
                    UserId = userId,
                    MarginMinutes = m,
                    ClientCreatedAt = now,
                    ClientUpdatedAt = now,
                    ClientDeletedAt = null,
                };

                InsertData(newData);
            }
        }

        /// <summary>
        /// The same set sync as the all-day version, applied to timed-schedule reminder rows with
        /// their own delete helper.
        /// </summary>
        public void UpdateDefaultScheduleReminderPreference(UserId userId, ImmutableHashSet<MarginMinutes> marginMinutes,
            JstClientDateTime now)
        {
            var currentMarginMinutes = EnumerateUserDefaultScheduleReminderPreferenceDataByUserId(userId, null, null, OrderMode.Ascending)
                .ToArray();

            foreach (var item in currentMarginMinutes.Where(x => !marginMinutes.Contains(x.MarginMinutes)))
            {
                // Each removed offset is deleted through its id, with now passed to the helper.
                DeleteUserDefaultScheduleReminderPreference(item.UserDefaultScheduleReminderPreferenceId, now);
            }

            foreach (var m in marginMinutes.Except(currentMarginMinutes.Select(x => x.MarginMinutes)))
            {
                var newData = new UserDefaultScheduleReminderPreferenceData
                {
                    UserId = userId,
                    MarginMinutes = m,
                    ClientCreatedAt = now,
                    ClientUpdatedAt = now,
                    ClientDeletedAt = null,
                };

                InsertData(newData);
            }
        }

        public CalendarLabelDefinitionData GetLabelDefinitionById(ClientCalendarLabelDefinitionId labelId)
        {
            return GetCalendarLabelDefinitionData(labelId, true);
        }
    }
}
