/*
 * Describes how a new calendar item should start: whether to restore the last used item kind, the
 * all-day flag, the initial term, and whether and how stamps are offered. The static factories set
 * these four values for each entry point, and CalendarItemEditor.Create reads them to pick the
 * editors' targets and starting state. Factories that do not fix the all-day flag take it from the
 * user's preference at the moment they are called.
 */
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Domains
{
    public class CalendarItemCreation
    {
        public CreationType Type { get; }

        public bool IsAllday { get; }

        public EditorScheduleTerm Term { get; }

        public StampAvailability IsStampAvailable { get; }

        public CalendarItemCreation(CreationType type, bool isAllday, EditorScheduleTerm term, StampAvailability isStampAvailable)
        {
            Type = type;
            IsAllday = isAllday;
            Term = term;
            IsStampAvailable = isStampAvailable;
        }

        /// <summary>
        /// Uses the preferred all-day setting and a term starting at the next hour, with stamps not
        /// offered.
        /// </summary>
        public static CalendarItemCreation Default()
        {
            return new CalendarItemCreation(CreationType.Default, IsAlldayUserDefault,
                EditorScheduleTerm.FromNextHour(), StampAvailability.Unavailable);
        }

        /// <summary>
        /// Always all-day, whatever the preference, with the term starting from the next hour on
        /// the given date.
        /// </summary>
        public static CalendarItemCreation AlldaySchedule(UserDate date)
        {
            return new CalendarItemCreation(CreationType.Default, true, EditorScheduleTerm.FromNextHour(date),
                StampAvailability.Unavailable);
        }

        public static CalendarItemCreation TimeSchedule(UserDateTime startsAt, UserDateTime endsAt)
        {
            return new CalendarItemCreation(CreationType.Default, false, new EditorScheduleTerm(startsAt, endsAt),
                StampAvailability.Unavailable);
        }

        /// <summary>
        /// The only factory that uses Latest, so the editor may reopen on the kind the user picked
        /// last time.
        /// </summary>
        public static CalendarItemCreation FromCenterAction(UserDate date, bool isStampAvailable)
        {
            return new CalendarItemCreation(CreationType.Latest, IsAlldayUserDefault,
                EditorScheduleTerm.FromNextHour(date),
                isStampAvailable ? StampAvailability.Available : StampAvailability.Unavailable);
        }

        /// <summary>
        /// Offers stamps without letting the editor store the chosen kind as the latest, because
        /// Create saves it only for Available.
        /// </summary>
        public static CalendarItemCreation FromMonthlyCalendar(UserDate date)
        {
            return new CalendarItemCreation(CreationType.Default, IsAlldayUserDefault,
                EditorScheduleTerm.FromNextHour(date),
                StampAvailability.AvailableWithoutSaving);
        }

        public enum CreationType
        {
            Default,
            Latest
        }

        /// <summary>
        /// Any value other than Unavailable adds Stamp to the editor's targets.
        /// </summary>
        public enum StampAvailability
        {
            Available,
            AvailableWithoutSaving,
            Unavailable
        }

        /// <summary>
        /// The preference is read on every access, so a changed preference affects the next item
        /// created.
        /// </summary>
        private static bool IsAlldayUserDefault
            => GarvivikApplication.Current.UserContext.UserPreference.DefaultScheduleType.Value ==
               DefaultScheduleType.AllDay;
    }
}
