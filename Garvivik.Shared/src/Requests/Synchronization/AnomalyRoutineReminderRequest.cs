/*
 * Sync payload for one anomaly routine reminder, keyed by a plain AnomalyRoutineReminderId. The
 * routine link, reminder type and margin are RequestProperty fields, so each may be left
 * unspecified.
 */
namespace Garvivik.Shared.Requests.Synchronization
{
    public class AnomalyRoutineReminderRequest : SynchronizationRequestBase, IIdentifiable<AnomalyRoutineReminderId>
    {
        public AnomalyRoutineReminderId AnomalyRoutineReminderId { get; set; }
        public RequestProperty<AnomalyRoutineId> AnomalyRoutineId { get; set; }
        public RequestProperty<AnomalyRoutineReminderType> AnomalyRoutineReminderType { get; set; }
        public RequestProperty<MarginMinutes> MarginMinutes { get; set; }

        /// <summary>
        /// Explicit implementation, so ObjectId is reachable only through IIdentifiable.
        /// </summary>
        AnomalyRoutineReminderId IIdentifiable<AnomalyRoutineReminderId>.ObjectId => AnomalyRoutineReminderId;
    }
}
