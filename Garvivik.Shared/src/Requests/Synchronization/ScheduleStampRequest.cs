/*
 * Carries a stamp placed on a schedule, keyed by the schedule's ScheduleId. It also carries the
 * calendar, the stamp id, the float X and Y position and the placement time.
 */
using Garvivik.Shared.Media;

namespace Garvivik.Shared.Requests.Synchronization
{
    public class ScheduleStampRequest : SynchronizationRequestBase, IIdentifiable<ScheduleId>
    {
        public ScheduleId ScheduleId { get; set; }
        ScheduleId IIdentifiable<ScheduleId>.ObjectId => ScheduleId;
        public RequestProperty<CalendarId> CalendarId { get; set; }
        public RequestProperty<StampId> StampId { get; set; }
        public RequestProperty<float> PositionX { get; set; }
        public RequestProperty<float> PositionY { get; set; }
        public RequestProperty<JstClientDateTime> PlacedAt { get; set; }
    }
}
