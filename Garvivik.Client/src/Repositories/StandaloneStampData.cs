/*
 * Places a stamp for a user on an OriginDate rather than on a schedule. It keeps its own id, the
 * StampId, a float X and Y position and the time it was placed.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories
{
    public class StandaloneStampData : UserDataObjectBase
    {
        [NotNull] public ClientStandaloneStampId StandaloneStampId { get; set; }
        [NotNull] public UserId UserId { get; set; }
        [NotNull] public UserDate OriginDate { get; set; }
        [NotNull] public StampId StampId { get; set; }
        [NotNull] public float PositionX { get; set; }
        [NotNull] public float PositionY { get; set; }
        [NotNull] public JstClientDateTime PlacedAt { get; set; }

        public override string ToString() => $"StandaloneStamp({string.Join(", ", StandaloneStampId)})";

        public StandaloneStampData ShallowClone() => (StandaloneStampData)MemberwiseClone();
    }
}
