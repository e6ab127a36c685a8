/*
 * Describes one item in a calendar set with its visibility and an optional color.
 */
using Garvivik.Shared;
using Garvivik.Shared.Media;

namespace Garvivik.Shared.Responses.Synchronization
{
    public class CalendarSetItemResponse: SynchronizationResponseBase, IIdentifiable<CalendarSetItemId>
    {
        public CalendarSetItemId CalendarSetItemId { get; set; }
        public CalendarSetId CalendarSetId { get; set; }
        public CalendarSetItemType ItemType { get; set; }
        /// <summary>
        /// Same id union as the position record, which is keyed by CalendarSetItemPositionId while
        /// this one uses CalendarSetItemId.
        /// </summary>
        public AnyOfObjectId<CalendarLabelDefinitionId, ExternalCalendarId, ProjectId, ReadOnlyCalendarId> ItemId { get; set; }
        public bool IsVisible { get; set; }
        public Color? Color { get; set; }

        CalendarSetItemId IIdentifiable<CalendarSetItemId>.ObjectId => CalendarSetItemId;
    }
}
