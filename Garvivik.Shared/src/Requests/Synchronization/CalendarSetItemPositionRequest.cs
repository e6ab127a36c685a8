/*
 * Carries the position of one item within a calendar set, keyed by its own
 * CalendarSetItemPositionId rather than the item's id, so the position travels apart from
 * CalendarSetItemRequest.
 */
using Garvivik.Shared.Media;

namespace Garvivik.Shared.Requests.Synchronization
{
    public class CalendarSetItemPositionRequest : SynchronizationRequestBase, IIdentifiable<CalendarSetItemPositionId>
    {
        public CalendarSetItemPositionId CalendarSetItemPositionId { get; set; }
        CalendarSetItemPositionId IIdentifiable<CalendarSetItemPositionId>.ObjectId => CalendarSetItemPositionId;
        public RequestProperty<CalendarSetId> CalendarSetId { get; set; }
        public RequestProperty<CalendarSetItemType> ItemType { get; set; }
        /// <summary>
        /// Holds any one of four id types, and ItemType is sent beside it.
        /// </summary>
        public RequestProperty<AnyOfObjectId<CalendarLabelDefinitionId, ExternalCalendarId, ProjectId, ReadOnlyCalendarId>> ItemId { get; set; }
        public RequestProperty<int> Position { get; set; }
    }
}
