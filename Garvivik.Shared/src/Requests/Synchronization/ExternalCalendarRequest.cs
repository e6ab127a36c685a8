/*
 * Carries an external calendar's type and token in a synchronization request, keyed by a plain
 * ExternalCalendarId that calendar set item requests can carry in their ItemId.
 */
using Garvivik.Shared.Media;

namespace Garvivik.Shared.Requests.Synchronization
{
    public class ExternalCalendarRequest : SynchronizationRequestBase, IIdentifiable<ExternalCalendarId>
    {
        public ExternalCalendarId ExternalCalendarId { get; set; }
        ExternalCalendarId IIdentifiable<ExternalCalendarId>.ObjectId => ExternalCalendarId;
        public RequestProperty<ExternalCalendarType> CalendarType { get; set; }
        public RequestProperty<string> Token { get; set; }
    }
}
