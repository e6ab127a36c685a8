/*
 * Describes a stamp tied to a date rather than to a schedule or routine id, with OriginDate, float
 * coordinates and client placement time.
 */
using Garvivik.Shared;

namespace Garvivik.Shared.Responses.Synchronization
{
    public class StandaloneStampResponse: SynchronizationResponseBase, IIdentifiable<StandaloneStampId>
    {
        public StandaloneStampId StandaloneStampId { get; set; }

        public UserDate OriginDate { get; set; }

        public StampId StampId { get; set; }

        public float PositionX { get; set; }

        public float PositionY { get; set; }

        public JstClientDateTime PlacedAt { get; set; }

        StandaloneStampId IIdentifiable<StandaloneStampId>.ObjectId => StandaloneStampId;
    }
}
