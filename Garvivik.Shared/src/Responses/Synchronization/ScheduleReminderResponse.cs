/*
 * Carries one reminder for a schedule, keyed by its own reminder id and linked through ScheduleId,
 * with a margin.
 */
using Garvivik.Shared;

namespace Garvivik.Shared.Responses.Synchronization
{
    public class ScheduleReminderResponse: SynchronizationResponseBase, IIdentifiable<ScheduleReminderId>
    {
        public ScheduleReminderId ScheduleReminderId { get; set; }
        public ScheduleId ScheduleId { get; set; }
        public MarginMinutes MarginMinutes { get; set; }

        ScheduleReminderId IIdentifiable<ScheduleReminderId>.ObjectId => ScheduleReminderId;
    }
}
