/*
 * Carries a stamp that has no schedule or routine field. It is keyed by StandaloneStampId and tied
 * to a UserDate through OriginDate, with a float X and Y position and a placement time.
 */
namespace Garvivik.Shared.Requests.Synchronization
{
    public class StandaloneStampRequest : SynchronizationRequestBase, IIdentifiable<StandaloneStampId>
    {
        public StandaloneStampId StandaloneStampId { get; set; }
        StandaloneStampId IIdentifiable<StandaloneStampId>.ObjectId => StandaloneStampId;
        public RequestProperty<UserDate> OriginDate { get; set; }
        public RequestProperty<StampId> StampId { get; set; }
        public RequestProperty<float> PositionX { get; set; }
        public RequestProperty<float> PositionY { get; set; }
        public RequestProperty<JstClientDateTime> PlacedAt { get; set; }
    }
}
