/*
 * Synchronization record for a stamp anchored to a schedule, also naming its calendar: an activity
 * flag, the stamp ID, the four placement fields of AnchoredStampPosition, and the client-side
 * placement time.
 */
using Garvivik.Shared.Annotations;

namespace Garvivik.Shared.Responses.Synchronization;

[Preserve(AllMembers = true)]
public class AnchoredScheduleStampResponse : SynchronizationResponseBase, IIdentifiable<ScheduleId>
{
    public ScheduleId ScheduleId { get; set; }
    public bool IsActive { get; set; }
    public CalendarId CalendarId { get; set; }
    public StampId StampId { get; set; }
    public StampHorizontalAnchor AnchorX { get; set; }
    public float OffsetX { get; set; }
    public StampVerticalAnchor AnchorY { get; set; }
    public float OffsetY { get; set; }
    public JstClientDateTime PlacedAt { get; set; }
    /// <summary>
    /// Explicit implementation, so ObjectId is reachable only through the interface.
    /// </summary>
    ScheduleId IIdentifiable<ScheduleId>.ObjectId => ScheduleId;
}
