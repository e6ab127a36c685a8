/*
 * Carries a reminder margin for a schedule template, keyed by its own ScheduleTemplateReminderId,
 * with ScheduleTemplateId naming the template. It mirrors ScheduleReminderRequest.
 */
namespace Garvivik.Shared.Requests.Synchronization
{
    public class ScheduleTemplateReminderRequest : SynchronizationRequestBase, IIdentifiable<ScheduleTemplateReminderId>
    {
        public ScheduleTemplateReminderId ScheduleTemplateReminderId { get; set; }
        ScheduleTemplateReminderId IIdentifiable<ScheduleTemplateReminderId>.ObjectId => ScheduleTemplateReminderId;
        public RequestProperty<ScheduleTemplateId> ScheduleTemplateId { get; set; }
        public RequestProperty<MarginMinutes> MarginMinutes { get; set; }
    }
}
