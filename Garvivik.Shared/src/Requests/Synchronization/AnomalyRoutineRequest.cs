/*
 * Sync payload for one anomaly routine, keyed by a plain AnomalyRoutineId that has no unspecified
 * state. Every other field is a RequestProperty and may be left unspecified, alongside the base
 * class timestamps.
 */
using JetBrains.Annotations;

namespace Garvivik.Shared.Requests.Synchronization
{
    public class AnomalyRoutineRequest : SynchronizationRequestBase, IIdentifiable<AnomalyRoutineId>
    {
        public AnomalyRoutineId AnomalyRoutineId { get; set; }
        public RequestProperty<RoutineId> RoutineId { get; set; }
        public RequestProperty<RepeatOrder> RepeatOrder { get; set; }

        public RequestProperty<bool> IsActive { get; set; }
        
        public RequestProperty<AnomalyRoutineType> AnomalyRoutineType { get; set; }
        public RequestProperty<string> Title { get; set; }
        public RequestProperty<UserDate> StartDate { get; set; }
        /// <summary>
        /// Wrapping a nullable type lets a payload send an explicit null, which sets HasValue, as
        /// distinct from leaving the field unspecified.
        /// </summary>
        public RequestProperty<UserTime?> StartTime { get; set; }
        public RequestProperty<UserTime?> EndTime { get; set; }
        public RequestProperty<bool?> IsAllDay { get; set; }

        public RequestProperty<AnomalyRoutineAttributes> Attributes { get; set; }

        AnomalyRoutineId IIdentifiable<AnomalyRoutineId>.ObjectId => AnomalyRoutineId;
    }
}
