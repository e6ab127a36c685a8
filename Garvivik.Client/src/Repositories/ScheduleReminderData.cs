/*
 * Ties a MarginMinutes value to one schedule and one user as a mutable record with its own
 * reminder id, a ToString label and a shallow-copy helper.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories
{
    public class ScheduleReminderData : UserDataObjectBase
    {
        [NotNull] public ClientScheduleReminderId ScheduleReminderId { get; set; }
        [NotNull] public UserId UserId { get; set; }
        [NotNull] public ClientScheduleId ScheduleId { get; set; }
        [NotNull] public MarginMinutes MarginMinutes { get; set; }

        public override string ToString() => $"ScheduleReminder({string.Join(", ", ScheduleReminderId)})";

        public ScheduleReminderData ShallowClone() => (ScheduleReminderData)MemberwiseClone();
    }
}
