/*
 * Stores the user's color choice for a read-only calendar as a per-user preference row. Update
 * inserts the row on first use or changes the existing one, inside one transaction.
 * UpdateAndReload does the same and then reloads the application's calendar set items.
 */
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Media;

namespace Garvivik.Client.Logics.Procedures.Calendar
{
    /// <summary>
    /// 外部カレンダー編集のビジネスロジック。
    /// </summary>
    public class ReadOnlyCalendarEdit : ProcedureBase
    {
        /// <summary>
        /// 外部カレンダーを更新する。
        /// </summary>
        /// <param name="id"></param>
        /// <param name="color"></param>
        public void Update(ReadOnlyCalendarId id, Color color)
        {
            var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;

            using (var repo = DbRepositories.CalendarWithTransaction())
            {
                // A null result means no preference exists yet for this calendar, so a new row is
                // created with the current user's id and both timestamps set to now.
                var readOnlyCalendarPreference = repo.GetReadOnlyCalendarPreferenceById(id);
                if (readOnlyCalendarPreference == null)
                {
                    readOnlyCalendarPreference = new UserReadOnlyCalendarPreferenceData {
                        UserId = GarvivikApplication.Current.UserContext.UserId,
                        ReadOnlyCalendarId = id,
                        Color = color,
                        ClientCreatedAt = now,
                        ClientUpdatedAt = now
                    };
                    repo.Insert(readOnlyCalendarPreference);
                }
                else
                {
                    readOnlyCalendarPreference.Color = color;
                    readOnlyCalendarPreference.ClientUpdatedAt = now;
                    repo.Update(readOnlyCalendarPreference);
                }

                repo.CompleteTransaction();
            }
        }

        /// <summary>
        /// 外部カレンダーを更新する。
        /// </summary>
        /// <param name="id"></param>
        /// <param name="color"></param>
        public void UpdateAndReload(ReadOnlyCalendarId id, Color color)
        {
            Update(id, color);
            // Update itself does not reload; callers that need CalendarSetItems to reflect the new
            // color use this method.
            GarvivikApplication.Current.Calendar.CalendarSetItems.Reload();
        }
    }
}
