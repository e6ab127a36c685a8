/*
 * Carries one item of a calendar set, with its visibility flag and an optional color, in a
 * synchronization request keyed by a plain CalendarSetItemId.
 */
using Garvivik.Shared.Media;

namespace Garvivik.Shared.Requests.Synchronization
{
    public class CalendarSetItemRequest : SynchronizationRequestBase, IIdentifiable<CalendarSetItemId>
    {
        public CalendarSetItemId CalendarSetItemId { get; set; }
        CalendarSetItemId IIdentifiable<CalendarSetItemId>.ObjectId => CalendarSetItemId;
        public RequestProperty<CalendarSetId> CalendarSetId { get; set; }
        public RequestProperty<CalendarSetItemType> ItemType { get; set; }
        /// <summary>
        /// This is the same four-way id union as in CalendarSetItemPositionRequest, with ItemType
        /// sent alongside it.
        /// </summary>
        public RequestProperty<AnyOfObjectId<CalendarLabelDefinitionId, ExternalCalendarId, ProjectId, ReadOnlyCalendarId>> ItemId { get; set; }
        public RequestProperty<bool> IsVisible { get; set; }
        public RequestProperty<Color?> Color { get; set; }
    }
}
