/*
 * Reminder carried by a schedule template, tied to the template by ScheduleTemplateId and holding
 * a margin in minutes.
 */
using Garvivik.Shared;

namespace Garvivik.Shared.Responses.Synchronization
{
    /// <summary>
    /// Reminder carried by a schedule template.
    /// </summary>
    public class ScheduleTemplateReminderResponse : SynchronizationResponseBase, IIdentifiable<ScheduleTemplateReminderId>
    {
        public ScheduleTemplateReminderId ScheduleTemplateReminderId { get; set; }
        public ScheduleTemplateId ScheduleTemplateId { get; set; }
        public MarginMinutes MarginMinutes { get; set; }

        /// <summary>
        /// The key is the reminder's own id rather than the template id, so one template can have
        /// several reminders.
        /// </summary>
        ScheduleTemplateReminderId IIdentifiable<ScheduleTemplateReminderId>.ObjectId => ScheduleTemplateReminderId;
    }
}
