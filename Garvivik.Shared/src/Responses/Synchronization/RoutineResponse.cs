/*
 * Describes a repeating routine for synchronization: title, optional times, all-day flag, time
 * zone, attributes and the repeat rule.
 */
using Garvivik.Shared;
using System;

namespace Garvivik.Shared.Responses.Synchronization
{
    public class RoutineResponse: SynchronizationResponseBase, IIdentifiable<RoutineId>
    {
        public RoutineId RoutineId { get; set; }
        public UserId CreatorUserId { get; set; }
        public RoutineType RoutineType { get; set; }
        public string Title { get; set; }
        public UserTime? StartTime { get; set; }
        public UserTime? EndTime { get; set; }
        public bool IsAllDay { get; set; }
        public int? TimeZone { get; set; }
        public RoutineAttributes Attributes { get; set; }
        /// <summary>
        /// The repeat rule is spread over Interval, RepeatType, two optional parameters, a start
        /// date and a finish type.
        /// </summary>
        public int Interval { get; set; }
        public RepeatType RepeatType { get; set; }
        public int? RepeatParameter1 { get; set; }
        public int? RepeatParameter2 { get; set; }
        public UserDate RepeatStartsOn { get; set; }
        public RepeatFinishType FinishType { get; set; }
        /// <summary>
        /// RepeatCount and RepeatEndsOn are nullable, so either may be absent on a given record.
        /// </summary>
        public int? RepeatCount { get; set; }
        public UserDate? RepeatEndsOn { get; set; }

        RoutineId IIdentifiable<RoutineId>.ObjectId => RoutineId;
    }
}
