/*
 * Holds one repeating routine: its creator, type, title, optional start and end times, all-day
 * flag, optional time zone, attributes, and a repeat rule built from Interval, RepeatType, two
 * optional parameters, a start date and a finish condition. Anomaly routine, schedule, task, stamp
 * and reminder records refer to it through RoutineId.
 */
using JetBrains.Annotations;
using Garvivik.Shared;
using System;
using System.Collections.Immutable;
using System.Linq;

#pragma warning disable CA1051
#pragma warning disable CA1056
#pragma warning disable CA1307
#pragma warning disable CA2225
#pragma warning disable CS8618

namespace Garvivik.Client.Repositories
{
    public class RoutineData : UserDataObjectBase
    {
        [NotNull]
        public ClientRoutineId RoutineId { get; set; }

        [NotNull]
        public UserId CreatorUserId { get; set; }

        [NotNull]
        public RoutineType RoutineType { get; set; }

        [NotNull]
        public string Title { get; set; }

        public UserTime? StartTime { get; set; }

        public UserTime? EndTime { get; set; }

        [NotNull]
        public bool IsAllDay { get; set; }

        public int? TimeZone { get; set; }

        [NotNull]
        public RoutineAttributes Attributes { get; set; }

        /// <summary>
        /// Interval is a plain int and reads 0 until set; this class does not check it against
        /// RepeatType.
        /// </summary>
        [NotNull]
        public int Interval { get; set; }

        [NotNull]
        public RepeatType RepeatType { get; set; }

        public int? RepeatParameter1 { get; set; }

        public int? RepeatParameter2 { get; set; }

        [NotNull]
        public UserDate RepeatStartsOn { get; set; }

        /// <summary>
        /// FinishType sits beside two nullable limits, RepeatCount and RepeatEndsOn; the class does
        /// not enforce which of them is filled for a given FinishType.
        /// </summary>
        [NotNull]
        public RepeatFinishType FinishType { get; set; }

        public int? RepeatCount { get; set; }

        public UserDate? RepeatEndsOn { get; set; }

        public override string ToString()
        {
            return $"Routine({string.Join(", ", new object?[] { RoutineId })})";
        }

        public RoutineData ShallowClone()
        {
            return (RoutineData)MemberwiseClone();
        }
    }
}
