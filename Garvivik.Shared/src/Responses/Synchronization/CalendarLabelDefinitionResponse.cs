/*
 * Describes a label defined within a calendar, with name, color and attributes; CalendarSetItem
 * and ScheduleFamilyLabel records refer to it by CalendarLabelDefinitionId.
 */
using Garvivik.Shared;
using Garvivik.Shared.Media;

namespace Garvivik.Shared.Responses.Synchronization
{
    public class CalendarLabelDefinitionResponse: SynchronizationResponseBase, IIdentifiable<CalendarLabelDefinitionId>
    {
        public CalendarLabelDefinitionId CalendarLabelDefinitionId { get; set; }
        public CalendarId CalendarId { get; set; }
        public string Name { get; set; }
        public Color Color { get; set; }
        public CalendarLabelDefinitionAttributes Attributes { get; set; }

        CalendarLabelDefinitionId IIdentifiable<CalendarLabelDefinitionId>.ObjectId => CalendarLabelDefinitionId;
    }
}
