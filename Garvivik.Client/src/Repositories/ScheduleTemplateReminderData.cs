/*
 * Attaches a MarginMinutes value to a schedule template under its own reminder id, in the same
 * shape as ScheduleReminderData but without a user id.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories
{
    public class ScheduleTemplateReminderData : UserDataObjectBase
    {
        [NotNull] public ClientScheduleTemplateReminderId ScheduleTemplateReminderId { get; set; }
        [NotNull] public ClientScheduleTemplateId ScheduleTemplateId { get; set; }
        [NotNull] public MarginMinutes MarginMinutes { get; set; }

        public override string ToString() => $"ScheduleTemplateReminder({string.Join(", ", ScheduleTemplateReminderId)})";

        public ScheduleTemplateReminderData ShallowClone() => (ScheduleTemplateReminderData)MemberwiseClone();
    }
}
