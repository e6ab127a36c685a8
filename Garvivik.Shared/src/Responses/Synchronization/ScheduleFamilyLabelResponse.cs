/*
 * Links a calendar label definition to one schedule-family item.
 */
using Garvivik.Shared;

namespace Garvivik.Shared.Responses.Synchronization
{
    public class ScheduleFamilyLabelResponse: SynchronizationResponseBase, IIdentifiable<ScheduleFamilyLabelId>
    {
        public ScheduleFamilyLabelId ScheduleFamilyLabelId { get; set; }
        public ScheduleFamilyType ScheduleFamilyType { get; set; }
        /// <summary>
        /// The union may hold a schedule, routine or anomaly routine id; ScheduleFamilyType is
        /// carried alongside it.
        /// </summary>
        public AnyOfObjectId<ScheduleId, RoutineId, AnomalyRoutineId> ScheduleFamilyId { get; set; }
        public CalendarLabelDefinitionId CalendarLabelDefinitionId { get; set; }
        public bool IsActive { get; set; }

        ScheduleFamilyLabelId IIdentifiable<ScheduleFamilyLabelId>.ObjectId => ScheduleFamilyLabelId;
    }
}
