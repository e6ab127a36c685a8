/*
 * Carries one reminder for a task with its type and margin, keyed by its own reminder id and
 * linked through TaskId.
 */
using Garvivik.Shared;

namespace Garvivik.Shared.Responses.Synchronization
{
    public class TaskReminderResponse: SynchronizationResponseBase, IIdentifiable<TaskReminderId>
    {
        public TaskReminderId TaskReminderId { get; set; }
        public TaskId TaskId { get; set; }
        public TaskReminderType TaskReminderType { get; set; }
        public MarginMinutes MarginMinutes { get; set; }

        TaskReminderId IIdentifiable<TaskReminderId>.ObjectId => TaskReminderId;
    }
}
