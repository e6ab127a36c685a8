/*
 * Carries one calendar label definition in a synchronization request, keyed by a plain
 * CalendarLabelDefinitionId. Other requests point at it by that id: CalendarSetItemRequest through
 * ItemId, and ScheduleFamilyLabelRequest and ScheduleTemplateLabelRequest through
 * CalendarLabelDefinitionId.
 */
using Garvivik.Shared.Media;

namespace Garvivik.Shared.Requests.Synchronization
{
    public class CalendarLabelDefinitionRequest : SynchronizationRequestBase, IIdentifiable<CalendarLabelDefinitionId>
    {
        public CalendarLabelDefinitionId CalendarLabelDefinitionId { get; set; }
        CalendarLabelDefinitionId IIdentifiable<CalendarLabelDefinitionId>.ObjectId => CalendarLabelDefinitionId;
        public RequestProperty<CalendarId> CalendarId { get; set; }
        public RequestProperty<string> Name { get; set; }
        public RequestProperty<Color> Color { get; set; }
        public RequestProperty<CalendarLabelDefinitionAttributes> Attributes { get; set; }
    }
}
