/*
 * Settable record of one user's reminder on one task, with a label that shows only the reminder id
 * and a one-level copy.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories
{
    /// <summary>
    /// Task reminder; TaskReminderType selects how MarginMinutes is applied.
    /// </summary>
    public class TaskReminderData : UserDataObjectBase
    {
        [NotNull] public ClientTaskReminderId TaskReminderId { get; set; }
        [NotNull] public UserId UserId { get; set; }
        [NotNull] public ClientTaskId TaskId { get; set; }
        [NotNull] public TaskReminderType TaskReminderType { get; set; }
        [NotNull] public MarginMinutes MarginMinutes { get; set; }

        public override string ToString() => $"TaskReminder({string.Join(", ", TaskReminderId)})";

        /// <summary>
        /// Setting a property on the copy leaves the source as it was, but reference-typed values
        /// stay shared between the two.
        /// </summary>
        public TaskReminderData ShallowClone() => (TaskReminderData)MemberwiseClone();
    }
}
