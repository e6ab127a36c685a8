/*
 * Holds one anomaly routine record for synchronization, tied to a routine through RoutineId and
 * RepeatOrder, with its own title, start date and attributes.
 */
using Garvivik.Shared;

namespace Garvivik.Shared.Responses.Synchronization
{
    public class AnomalyRoutineResponse: SynchronizationResponseBase, IIdentifiable<AnomalyRoutineId>
    {
        public AnomalyRoutineId AnomalyRoutineId { get; set; }
        public RoutineId RoutineId { get; set; }
        public RepeatOrder RepeatOrder { get; set; }
        public bool IsActive { get; set; }
        public AnomalyRoutineType AnomalyRoutineType { get; set; }
        public string Title { get; set; }
        public UserDate StartDate { get; set; }
        /// <summary>
        /// Start and end times and the all-day flag are nullable, so a record may carry none of
        /// them.
        /// </summary>
        public UserTime? StartTime { get; set; }
        public UserTime? EndTime { get; set; }
        public bool? IsAllDay { get; set; }
        public AnomalyRoutineAttributes Attributes { get; set; }

        AnomalyRoutineId IIdentifiable<AnomalyRoutineId>.ObjectId => AnomalyRoutineId;
    }
}
