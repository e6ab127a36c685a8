/*
 * Carries one reminder for a routine, with its reminder type and margin, in a synchronization
 * request keyed by RoutineReminderId. RoutineId names the routine the reminder belongs to.
 */
namespace Garvivik.Shared.Requests.Synchronization
{
    public class RoutineReminderRequest : SynchronizationRequestBase, IIdentifiable<RoutineReminderId>
    {
        public RoutineReminderId RoutineReminderId { get; set; }
        RoutineReminderId IIdentifiable<RoutineReminderId>.ObjectId => RoutineReminderId;
        public RequestProperty<RoutineId> RoutineId { get; set; }
        public RequestProperty<RoutineReminderType> RoutineReminderType { get; set; }
        public RequestProperty<MarginMinutes> MarginMinutes { get; set; }
    }
}
