/*
 * Describes a stamp placed on a routine, with float coordinates and client placement time; keyed
 * by RoutineId, like the routine record.
 */
using Garvivik.Shared;

namespace Garvivik.Shared.Responses.Synchronization
{
    public class RoutineStampResponse: SynchronizationResponseBase, IIdentifiable<RoutineId>
    {
        public RoutineId RoutineId { get; set; }

        public StampId StampId { get; set; }

        public float PositionX { get; set; }

        public float PositionY { get; set; }

        public JstClientDateTime PlacedAt { get; set; }

        RoutineId IIdentifiable<RoutineId>.ObjectId => RoutineId;
    }
}
