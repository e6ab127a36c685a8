/*
 * Carries a routine's core definition in a synchronization request keyed by a plain RoutineId:
 * creator, type, title, times of day, all-day flag, time zone, attributes and repeat rule. The
 * same RoutineId type also keys the schedule, task and stamp requests for a routine.
 */
using System;

namespace Garvivik.Shared.Requests.Synchronization
{
    public class RoutineRequest : SynchronizationRequestBase, IIdentifiable<RoutineId>
    {
        public RoutineId RoutineId { get; set; }
        RoutineId IIdentifiable<RoutineId>.ObjectId => RoutineId;
        public RequestProperty<UserId> CreatorUserId { get; set; }
        public RequestProperty<RoutineType> RoutineType { get; set; }
        public RequestProperty<string> Title { get; set; }
        /// <summary>
        /// Start and end are nullable times of day, not dates. The date fields are RepeatStartsOn
        /// and RepeatEndsOn.
        /// </summary>
        public RequestProperty<UserTime?> StartTime { get; set; }
        public RequestProperty<UserTime?> EndTime { get; set; }
        public RequestProperty<bool> IsAllDay { get; set; }
        public RequestProperty<int?> TimeZone { get; set; }
        public RequestProperty<RoutineAttributes> Attributes { get; set; }
        public RequestProperty<int> Interval { get; set; }
        public RequestProperty<RepeatType> RepeatType { get; set; }
        public RequestProperty<int?> RepeatParameter1 { get; set; }
        public RequestProperty<int?> RepeatParameter2 { get; set; }
        public RequestProperty<UserDate> RepeatStartsOn { get; set; }
        /// <summary>
        /// FinishType is sent together with RepeatCount and RepeatEndsOn, and both of those are
        /// nullable.
        /// </summary>
        public RequestProperty<RepeatFinishType> FinishType { get; set; }
        public RequestProperty<int?> RepeatCount { get; set; }
        public RequestProperty<UserDate?> RepeatEndsOn { get; set; }
    }
}
