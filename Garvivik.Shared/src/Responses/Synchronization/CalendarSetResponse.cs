/*
 * Describes a calendar set by name and attributes; item and position records link back through
 * CalendarSetId.
 */
using Garvivik.Shared;

namespace Garvivik.Shared.Responses.Synchronization
{
    public class CalendarSetResponse: SynchronizationResponseBase, IIdentifiable<CalendarSetId>
    {
        public CalendarSetId CalendarSetId { get; set; }
        public string Name { get; set; }
        public CalendarSetAttributes Attributes { get; set; }

        CalendarSetId IIdentifiable<CalendarSetId>.ObjectId => CalendarSetId;
    }
}
