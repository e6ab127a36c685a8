/*
 * Describes an external calendar by type and a token string; calendar set entries may refer to it
 * by ExternalCalendarId.
 */
using Garvivik.Shared;

namespace Garvivik.Shared.Responses.Synchronization
{
    public class ExternalCalendarResponse: SynchronizationResponseBase, IIdentifiable<ExternalCalendarId>
    {
        public ExternalCalendarId ExternalCalendarId { get; set; }

        public ExternalCalendarType CalendarType { get; set; }

        public string Token { get; set; }

        ExternalCalendarId IIdentifiable<ExternalCalendarId>.ObjectId => ExternalCalendarId;
    }
}
