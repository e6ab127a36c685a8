/*
 * Carries a stamp placed on a routine, keyed by the routine's RoutineId. The stamp id, the float X
 * and Y position and the placement time are each wrapped in RequestProperty.
 */
namespace Garvivik.Shared.Requests.Synchronization
{
    public class RoutineStampRequest : SynchronizationRequestBase, IIdentifiable<RoutineId>
    {
        public RoutineId RoutineId { get; set; }
        RoutineId IIdentifiable<RoutineId>.ObjectId => RoutineId;
        public RequestProperty<StampId> StampId { get; set; }
        public RequestProperty<float> PositionX { get; set; }
        public RequestProperty<float> PositionY { get; set; }
        public RequestProperty<JstClientDateTime> PlacedAt { get; set; }
    }
}
