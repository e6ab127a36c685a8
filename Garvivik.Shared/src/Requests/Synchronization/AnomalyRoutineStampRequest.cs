/*
 * Sync payload for an anomaly routine stamp: stamp id, float X and Y positions and placed time. It
 * is keyed by AnomalyRoutineId rather than by an id of its own.
 */
namespace Garvivik.Shared.Requests.Synchronization
{
    public class AnomalyRoutineStampRequest : SynchronizationRequestBase, IIdentifiable<AnomalyRoutineId>
    {
        public AnomalyRoutineId AnomalyRoutineId { get; set; }

        public RequestProperty<bool> IsActive { get; set; }

        public RequestProperty<StampId> StampId { get; set; }
        public RequestProperty<float> PositionX { get; set; }
        public RequestProperty<float> PositionY { get; set; }
        public RequestProperty<JstClientDateTime> PlacedAt { get; set; }

        AnomalyRoutineId IIdentifiable<AnomalyRoutineId>.ObjectId => AnomalyRoutineId;
    }
}
