/*
 * Synchronization record for a stamp anchored to an anomaly routine: two separate activity flags,
 * the stamp ID, the same four placement fields as AnchoredStampPosition, and the client-side
 * placement time.
 */
using Garvivik.Shared.Annotations;

namespace Garvivik.Shared.Responses.Synchronization;

[Preserve(AllMembers = true)]
public class AnchoredAnomalyRoutineStampResponse : SynchronizationResponseBase, IIdentifiable<AnomalyRoutineId>
{
    public AnomalyRoutineId AnomalyRoutineId { get; set; }
    public bool IsAnomalyRoutineStampActive { get; set; }
    public bool IsAnchoredStampActive { get; set; }
    public StampId StampId { get; set; }
    public StampHorizontalAnchor AnchorX { get; set; }
    public float OffsetX { get; set; }
    public StampVerticalAnchor AnchorY { get; set; }
    public float OffsetY { get; set; }
    public JstClientDateTime PlacedAt { get; set; }
    /// <summary>
    /// Explicit implementation, so ObjectId is reachable only through the IIdentifiable interface.
    /// </summary>
    AnomalyRoutineId IIdentifiable<AnomalyRoutineId>.ObjectId => AnomalyRoutineId;
}
