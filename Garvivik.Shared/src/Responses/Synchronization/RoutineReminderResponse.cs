/*
 * Carries one reminder of a routine with its type and margin, keyed by its own reminder id and
 * linked through RoutineId.
 */
using Garvivik.Shared;

namespace Garvivik.Shared.Responses.Synchronization
{
    public class RoutineReminderResponse: SynchronizationResponseBase, IIdentifiable<RoutineReminderId>
    {
        public RoutineReminderId RoutineReminderId { get; set; }

        public RoutineId RoutineId { get; set; }

        public RoutineReminderType RoutineReminderType { get; set; }

        public MarginMinutes MarginMinutes { get; set; }

        RoutineReminderId IIdentifiable<RoutineReminderId>.ObjectId => RoutineReminderId;
    }
}
