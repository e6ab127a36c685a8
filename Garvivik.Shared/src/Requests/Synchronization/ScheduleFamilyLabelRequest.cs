/*
 * Attaches a calendar label definition to a schedule, a routine or an anomaly routine, keyed by
 * ScheduleFamilyLabelId and carrying an active flag.
 */
using Garvivik.Shared.Media;

namespace Garvivik.Shared.Requests.Synchronization
{
    public class ScheduleFamilyLabelRequest : SynchronizationRequestBase, IIdentifiable<ScheduleFamilyLabelId>
    {
        public ScheduleFamilyLabelId ScheduleFamilyLabelId { get; set; }
        ScheduleFamilyLabelId IIdentifiable<ScheduleFamilyLabelId>.ObjectId => ScheduleFamilyLabelId;
        public RequestProperty<ScheduleFamilyType> ScheduleFamilyType { get; set; }
        /// <summary>
        /// Holds a ScheduleId, a RoutineId or an AnomalyRoutineId, and ScheduleFamilyType is sent
        /// beside it.
        /// </summary>
        public RequestProperty<AnyOfObjectId<ScheduleId, RoutineId, AnomalyRoutineId>> ScheduleFamilyId { get; set; }
        public RequestProperty<CalendarLabelDefinitionId> CalendarLabelDefinitionId { get; set; }
        public RequestProperty<bool> IsActive { get; set; }
    }
}
