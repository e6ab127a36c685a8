/*
 * Carries one reminder for a task, with its reminder type and margin, keyed by TaskReminderId with
 * TaskId naming the task. It mirrors RoutineReminderRequest.
 */
namespace Garvivik.Shared.Requests.Synchronization
{
    public class TaskReminderRequest : SynchronizationRequestBase, IIdentifiable<TaskReminderId>
    {
        public TaskReminderId TaskReminderId { get; set; }
        TaskReminderId IIdentifiable<TaskReminderId>.ObjectId => TaskReminderId;
        public RequestProperty<TaskId> TaskId { get; set; }
        public RequestProperty<TaskReminderType> TaskReminderType { get; set; }
        public RequestProperty<MarginMinutes> MarginMinutes { get; set; }
    }
}
