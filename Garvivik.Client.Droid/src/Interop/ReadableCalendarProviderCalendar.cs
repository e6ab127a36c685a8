/*
 * Presents one Android calendar-provider calendar as a calendar source, ordered within its
 * category by its index. Calendars whose account type is LOCAL all share one fixed category label,
 * while every other calendar is grouped under its account name.
 */
using JetBrains.Annotations;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Repositories;

namespace Garvivik.Client.Droid.Interop {
    public class ReadableCalendarProviderCalendar : CalendarProviderCalendarInfo {
        public ReadableCalendarProviderCalendar([NotNull] ReadableCalendarProviderCalendar cpCalendar, [NotNull] CalendarItemSourceSettings settings) : base(cpCalendar, settings) { }
        public ReadableCalendarProviderCalendar(ExternalCalendarData externalCalendarData, CpCalendar cpCalendar, int index, CalendarItemSourceSettings settings) : base(externalCalendarData, cpCalendar, index, settings) { }

        protected override int OrderInCategory => Index;

        protected override CalendarItemSourceCategory Category {
            get {
                // The comparison is exact and case-sensitive, so only the literal "LOCAL" selects
                // the fixed label.
                if (CalendarProviderCalendar.AccountType == "LOCAL") {
                    // ローカルアカウントの場合は固定
                    return new CalendarItemSourceCategory(CalendarItemSourceCategoryType.ExternalCalendar, "Androidカレンダー");
                }
                return new CalendarItemSourceCategory(CalendarItemSourceCategoryType.ExternalCalendar, CalendarProviderCalendar.AccountName);
            }
        }
    }
}
