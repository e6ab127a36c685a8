/*
 * Carries one reminder of an anomaly routine for synchronization, linked to it through
 * AnomalyRoutineId.
 */
using Garvivik.Shared;

namespace Garvivik.Shared.Responses.Synchronization
{
    public class AnomalyRoutineReminderResponse: SynchronizationResponseBase, IIdentifiable<AnomalyRoutineReminderId>
    {
        public AnomalyRoutineReminderId AnomalyRoutineReminderId { get; set; }
        public AnomalyRoutineId AnomalyRoutineId { get; set; }
        public AnomalyRoutineReminderType AnomalyRoutineReminderType { get; set; }
        public MarginMinutes MarginMinutes { get; set; }

        /// <summary>
        /// Implemented explicitly, so ObjectId is reachable only through IIdentifiable and returns
        /// the id property.
        /// </summary>
        AnomalyRoutineReminderId IIdentifiable<AnomalyRoutineReminderId>.ObjectId => AnomalyRoutineReminderId;
    }
}
