/*
 * Describes a stamp placed on an anomaly routine, with float coordinates and the client time it
 * was placed.
 */
using Garvivik.Shared;

namespace Garvivik.Shared.Responses.Synchronization
{
    public class AnomalyRoutineStampResponse: SynchronizationResponseBase, IIdentifiable<AnomalyRoutineId>
    {
        public AnomalyRoutineId AnomalyRoutineId { get; set; }
        public bool IsActive { get; set; }
        public StampId StampId { get; set; }
        public float PositionX { get; set; }
        public float PositionY { get; set; }
        public JstClientDateTime PlacedAt { get; set; }

        /// <summary>
        /// Keyed by AnomalyRoutineId, the same key type as other anomaly records.
        /// </summary>
        AnomalyRoutineId IIdentifiable<AnomalyRoutineId>.ObjectId => AnomalyRoutineId;
    }
}
