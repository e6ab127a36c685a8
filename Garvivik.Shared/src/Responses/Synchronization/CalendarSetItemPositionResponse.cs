/*
 * Records the position of one item within a calendar set.
 */
using Garvivik.Shared;

namespace Garvivik.Shared.Responses.Synchronization
{
    public class CalendarSetItemPositionResponse: SynchronizationResponseBase, IIdentifiable<CalendarSetItemPositionId>
    {
        public CalendarSetItemPositionId CalendarSetItemPositionId { get; set; }
        public CalendarSetId CalendarSetId { get; set; }
        public CalendarSetItemType ItemType { get; set; }
        /// <summary>
        /// ItemId can hold any of the four listed id kinds; ItemType is carried next to it.
        /// </summary>
        public AnyOfObjectId<CalendarLabelDefinitionId, ExternalCalendarId, ProjectId, ReadOnlyCalendarId> ItemId { get; set; }
        public int Position { get; set; }

        CalendarSetItemPositionId IIdentifiable<CalendarSetItemPositionId>.ObjectId => CalendarSetItemPositionId;
    }
}
