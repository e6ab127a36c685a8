/*
 * Links a calendar label definition to a schedule family id, with its own label id and an active
 * flag.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories
{
    public class ScheduleFamilyLabelData : UserDataObjectBase
    {
        [NotNull] public ClientScheduleFamilyLabelId ScheduleFamilyLabelId { get; set; }
        [NotNull] public ScheduleFamilyType ScheduleFamilyType { get; set; }
        /// <summary>
        /// Typed over ClientScheduleId, ClientRoutineId and ClientAnomalyRoutineId, so this one
        /// property can hold any of the three; ScheduleFamilyType sits beside it.
        /// </summary>
        [NotNull] public AnyOfObjectId<ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId> ScheduleFamilyId { get; set; }
        [NotNull] public ClientCalendarLabelDefinitionId CalendarLabelDefinitionId { get; set; }
        [NotNull] public bool IsActive { get; set; }

        public override string ToString() => $"ScheduleFamilyLabel({string.Join(", ", ScheduleFamilyLabelId)})";

        public ScheduleFamilyLabelData ShallowClone() => (ScheduleFamilyLabelData)MemberwiseClone();
    }
}
