/*
 * Carries one task in a synchronization request keyed by a plain TaskId: its project, creator,
 * title, optional start and end, time zone, status, attributes, calendar color, comment, location,
 * attachment set and nesting.
 */
using System;
using Garvivik.Shared.Media;

namespace Garvivik.Shared.Requests.Synchronization
{
    public class TaskRequest : SynchronizationRequestBase, IIdentifiable<TaskId>
    {
        public TaskId TaskId { get; set; }
        TaskId IIdentifiable<TaskId>.ObjectId => TaskId;
        public RequestProperty<ProjectId> ProjectId { get; set; }
        public RequestProperty<UserId> CreatorUserId { get; set; }
        public RequestProperty<string> Title { get; set; }
        /// <summary>
        /// Both start and end are nullable, so a task can be sent with no start or no end time.
        /// </summary>
        public RequestProperty<UserDateTime?> StartsAt { get; set; }
        public RequestProperty<UserDateTime?> EndsAt { get; set; }
        public RequestProperty<bool> IsAllDay { get; set; }
        public RequestProperty<int?> TimeZone { get; set; }
        public RequestProperty<TaskStatus> Status { get; set; }
        /// <summary>
        /// The status change time is nullable here, while RoutineTaskStatusRequest sends a
        /// non-nullable one.
        /// </summary>
        public RequestProperty<JstClientDateTime?> StatusChangedAt { get; set; }
        public RequestProperty<TaskAttributes> Attributes { get; set; }
        public RequestProperty<Color?> CalendarColor { get; set; }
        public RequestProperty<string> Comment { get; set; }
        public RequestProperty<string> Location { get; set; }
        public RequestProperty<AttachmentFileSetId?> AttachmentFileSetId { get; set; }
        /// <summary>
        /// HierarchicalLevel, ParentTaskId and RootTaskId together describe the task's nesting, and
        /// only the parent id among them may be null.
        /// </summary>
        public RequestProperty<int> HierarchicalLevel { get; set; }
        public RequestProperty<TaskId?> ParentTaskId { get; set; }
        public RequestProperty<TaskId> RootTaskId { get; set; }
    }
}
