/*
 * Describes one calendar for synchronization with its name, default color and attributes;
 * schedules, templates and stamps refer to it by CalendarId.
 */
using Garvivik.Shared;
using Garvivik.Shared.Media;

namespace Garvivik.Shared.Responses.Synchronization
{
    public class CalendarResponse: SynchronizationResponseBase, IIdentifiable<CalendarId>
    {
        public CalendarId CalendarId { get; set; }
        public string Name { get; set; }
        public Color DefaultColor { get; set; }
        public CalendarAttributes Attributes { get; set; }

        CalendarId IIdentifiable<CalendarId>.ObjectId => CalendarId;
    }
}
