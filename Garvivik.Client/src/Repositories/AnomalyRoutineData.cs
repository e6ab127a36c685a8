/*
 * Holds one client-side record tied to a routine through RoutineId and identified by its own
 * AnomalyRoutineId, with its own start date, optional title and times, and attributes. ToString
 * prints only the anomaly id, and ShallowClone copies the object field by field.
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
    public class AnomalyRoutineData : UserDataObjectBase
    {
        [NotNull]
        public ClientAnomalyRoutineId AnomalyRoutineId { get; set; }

        [NotNull]
        public ClientRoutineId RoutineId { get; set; }

        [NotNull]
        public RepeatOrder RepeatOrder { get; set; }

        [NotNull]
        public bool IsActive { get; set; }

        [NotNull]
        public AnomalyRoutineType AnomalyRoutineType { get; set; }

        public string? Title { get; set; }

        [NotNull]
        public UserDate StartDate { get; set; }

        /// <summary>
        /// StartTime, EndTime, Title and IsAllDay may be null here, while RoutineData declares
        /// IsAllDay as a plain bool; nothing in this class decides what a null means.
        /// </summary>
        public UserTime? StartTime { get; set; }

        public UserTime? EndTime { get; set; }

        public bool? IsAllDay { get; set; }

        [NotNull]
        public AnomalyRoutineAttributes Attributes { get; set; }

        public override string ToString()
        {
            return $"AnomalyRoutine({string.Join(", ", new object?[] { AnomalyRoutineId })})";
        }

        public AnomalyRoutineData ShallowClone()
        {
            // MemberwiseClone copies every field, base-class fields included, so the Attributes
            // object is shared between the copy and the original.
            return (AnomalyRoutineData)MemberwiseClone();
        }
    }
}
