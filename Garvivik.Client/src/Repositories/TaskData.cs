/*
 * Holds one project task as a mutable record on UserDataObjectBase: creator, title, optional start
 * and end, status with its change time, attributes, color, comment, location and attachment set,
 * plus a hierarchical level and parent and root task ids.
 */
using JetBrains.Annotations;
using Garvivik.Shared;
using Garvivik.Shared.Media;

namespace Garvivik.Client.Repositories
{
    public class TaskData : UserDataObjectBase
    {
        [NotNull] public ClientTaskId TaskId { get; set; }
        [NotNull] public ClientProjectId ProjectId { get; set; }
        [NotNull] public UserId CreatorUserId { get; set; }
        [NotNull] public string Title { get; set; }
        /// <summary>
        /// Nullable here, unlike in ScheduleData, so a task can exist with no start or end time.
        /// </summary>
        public Garvivik.Shared.UserDateTime? StartsAt { get; set; }
        public Garvivik.Shared.UserDateTime? EndsAt { get; set; }
        [NotNull] public bool IsAllDay { get; set; }
        public int? TimeZone { get; set; }
        [NotNull] public Garvivik.Shared.TaskStatus Status { get; set; }
        public Garvivik.Shared.JstClientDateTime? StatusChangedAt { get; set; }
        [NotNull] public Garvivik.Shared.TaskAttributes Attributes { get; set; }
        public Garvivik.Shared.Media.Color? CalendarColor { get; set; }
        public string Comment { get; set; }
        public string Location { get; set; }
        public ClientAttachmentFileSetId? AttachmentFileSetId { get; set; }
        [NotNull] public int HierarchicalLevel { get; set; }
        /// <summary>
        /// ParentTaskId is declared nullable, whereas RootTaskId below is marked [NotNull].
        /// </summary>
        public ClientTaskId? ParentTaskId { get; set; }
        [NotNull] public ClientTaskId RootTaskId { get; set; }

        public override string ToString() => $"Task({string.Join(", ", TaskId)})";

        public TaskData ShallowClone() => (TaskData)MemberwiseClone();
    }
}
