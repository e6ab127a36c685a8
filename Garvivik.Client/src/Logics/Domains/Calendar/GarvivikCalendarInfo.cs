/*
 * Exposes CalendarData as both a writable and a readable calendar. Id, name and color are read
 * straight from the wrapped data, and the calendar type is always Garvivik.
 */
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Media;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    public class GarvivikCalendarInfo : IWritableCalendar, IReadableCalendar
    {
        private readonly CalendarData _calendarData;

        public GarvivikCalendarInfo(CalendarData calendarData)
        {
            _calendarData = calendarData;
        }

        public ClientCalendarId Id => _calendarData.CalendarId;

        public string Name => _calendarData.Name;

        public Color Color => _calendarData.DefaultColor;

        CalendarType IWritableCalendar.CalendarType => CalendarType.Garvivik;
    }
}
