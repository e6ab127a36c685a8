/*
 * Records a stamp placed on an anomaly routine: which StampId, its X and Y position as floats,
 * when it was placed, and whether it is still active.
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
    public class AnomalyRoutineStampData : UserDataObjectBase
    {
        [NotNull]
        public ClientAnomalyRoutineId AnomalyRoutineId { get; set; }

        [NotNull]
        public bool IsActive { get; set; }

        [NotNull]
        public StampId StampId { get; set; }

        /// <summary>
        /// An unset float stays 0, so a stamp built without coordinates reads as (0, 0) instead of
        /// failing.
        /// </summary>
        [NotNull]
        public float PositionX { get; set; }

        [NotNull]
        public float PositionY { get; set; }

        [NotNull]
        public JstClientDateTime PlacedAt { get; set; }

        public override string ToString()
        {
            // Prints only AnomalyRoutineId, so several stamps on one anomaly routine give the same
            // string; StampId and PlacedAt tell them apart.
            return $"AnomalyRoutineStamp({string.Join(", ", new object?[] { AnomalyRoutineId })})";
        }

        public AnomalyRoutineStampData ShallowClone()
        {
            return (AnomalyRoutineStampData)MemberwiseClone();
        }
    }
}
