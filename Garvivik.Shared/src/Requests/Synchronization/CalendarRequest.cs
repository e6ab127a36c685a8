/*
 * Carries a calendar's name, default color and attributes in a synchronization request, keyed by a
 * plain CalendarId that several other requests here use to name a calendar.
 */
using Garvivik.Shared.Media;

namespace Garvivik.Shared.Requests.Synchronization
{
    public class CalendarRequest : SynchronizationRequestBase, IIdentifiable<CalendarId>
    {
        public CalendarId CalendarId { get; set; }
        CalendarId IIdentifiable<CalendarId>.ObjectId => CalendarId;
        public RequestProperty<string> Name { get; set; }
        public RequestProperty<Color> DefaultColor { get; set; }
        public RequestProperty<CalendarAttributes> Attributes { get; set; }
    }
}
