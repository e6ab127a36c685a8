/*
 * Singleton placed after every real external calendar type. Its CalendarTypeOrder is one more than
 * the largest ExternalCalendarType value. TryCompareTo returns 0 only against another instance of
 * this class, and null otherwise.
 */
using System.Linq;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    public class FallbackSortableExternalCalendar : ISortableExternalCalendar
    {
        private FallbackSortableExternalCalendar()
        {
            CalendarTypeOrder = ((ExternalCalendarType[]) typeof(ExternalCalendarType).GetEnumValues()).Cast<int>().Max() + 1;
        }

        public static FallbackSortableExternalCalendar Instance { get; } = new FallbackSortableExternalCalendar();

        public int CalendarTypeOrder { get; }

        public int? TryCompareTo(ISortableExternalCalendar other)
        {
            if (other is FallbackSortableExternalCalendar) return 0;
            return null;
        }
    }
}
