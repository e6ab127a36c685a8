/*
 * Describes a stamp placed on a schedule, keyed by ScheduleId like the schedule, and also carries
 * its CalendarId, float coordinates and placement time.
 */
using Garvivik.Shared;

namespace Garvivik.Shared.Responses.Synchronization
{
    public class ScheduleStampResponse: SynchronizationResponseBase, IIdentifiable<ScheduleId>
    {
        public ScheduleId ScheduleId { get; set; }
        public CalendarId CalendarId { get; set; }
        public StampId StampId { get; set; }
        public float PositionX { get; set; }
        public float PositionY { get; set; }
        public JstClientDateTime PlacedAt { get; set; }

        ScheduleId IIdentifiable<ScheduleId>.ObjectId => ScheduleId;
    }
}
