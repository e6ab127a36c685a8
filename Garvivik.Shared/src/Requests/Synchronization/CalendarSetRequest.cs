/*
 * Carries a calendar set's name and attributes in a synchronization request, keyed by a plain
 * CalendarSetId that the set item and position requests reference.
 */
using Garvivik.Shared.Media;

namespace Garvivik.Shared.Requests.Synchronization
{
    public class CalendarSetRequest : SynchronizationRequestBase, IIdentifiable<CalendarSetId>
    {
        public CalendarSetId CalendarSetId { get; set; }
        CalendarSetId IIdentifiable<CalendarSetId>.ObjectId => CalendarSetId;
        public RequestProperty<string> Name { get; set; }
        public RequestProperty<CalendarSetAttributes> Attributes { get; set; }
    }
}
