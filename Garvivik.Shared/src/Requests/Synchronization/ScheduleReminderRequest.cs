/*
 * Carries one reminder for a schedule, keyed by ScheduleReminderId, with ScheduleId naming the
 * schedule and MarginMinutes giving its margin.
 */
namespace Garvivik.Shared.Requests.Synchronization
{
    public class ScheduleReminderRequest : SynchronizationRequestBase, IIdentifiable<ScheduleReminderId>
    {
        public ScheduleReminderId ScheduleReminderId { get; set; }
        ScheduleReminderId IIdentifiable<ScheduleReminderId>.ObjectId => ScheduleReminderId;
        public RequestProperty<ScheduleId> ScheduleId { get; set; }
        public RequestProperty<MarginMinutes> MarginMinutes { get; set; }
    }
}
