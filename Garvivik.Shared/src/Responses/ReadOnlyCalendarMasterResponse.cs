/*
 * Master row for a read-only calendar: its type, name and a default color from the Media
 * namespace.
 */
using Garvivik.Shared.Media;

namespace Garvivik.Shared.Responses
{
    public class ReadOnlyCalendarMasterResponse : MasterResponseBase
    {
        public ReadOnlyCalendarId ReadOnlyCalendarId { get; set; }
        public ReadOnlyCalendarType CalendarType { get; set; }
        public string Name { get; set; }
        public Color DefaultColor { get; set; }
    }
}
