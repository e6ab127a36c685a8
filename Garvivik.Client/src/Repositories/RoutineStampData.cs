/*
 * Records a stamp placed on a routine: the StampId, float X and Y position and placement time.
 * Unlike AnomalyRoutineStampData it carries no IsActive flag.
 */
using JetBrains.Annotations;
using Garvivik.Shared;
using System.Collections.Immutable;
using System.Linq;

#pragma warning disable CA1051
#pragma warning disable CA1056
#pragma warning disable CA1307
#pragma warning disable CA2225
#pragma warning disable CS8618

namespace Garvivik.Client.Repositories
{
    public class RoutineStampData : UserDataObjectBase
    {
        [NotNull]
        public ClientRoutineId RoutineId { get; set; }

        [NotNull]
        public StampId StampId { get; set; }

        [NotNull]
        public float PositionX { get; set; }

        [NotNull]
        public float PositionY { get; set; }

        [NotNull]
        public JstClientDateTime PlacedAt { get; set; }

        public override string ToString()
        {
            // Shows only RoutineId, so stamps on one routine share a string; compare StampId,
            // position or PlacedAt to tell them apart.
            return $"RoutineStamp({string.Join(", ", new object?[] { RoutineId })})";
        }

        public RoutineStampData ShallowClone()
        {
            return (RoutineStampData)MemberwiseClone();
        }
    }
}
