/*
 * Describes one task for synchronization: project, creator, title, optional start and end, status,
 * attributes, calendar color, comment, location, attachments and its place in a task hierarchy.
 */
using Garvivik.Shared;
using Garvivik.Shared.Media;
using System;

namespace Garvivik.Shared.Responses.Synchronization
{
    public class TaskResponse: SynchronizationResponseBase, IIdentifiable<TaskId>
    {
        public TaskId TaskId { get; set; }

        public ProjectId ProjectId { get; set; }

        public UserId CreatorUserId { get; set; }

        public string Title { get; set; }

        public UserDateTime? StartsAt { get; set; }

        public UserDateTime? EndsAt { get; set; }

        public bool IsAllDay { get; set; }

        public int? TimeZone { get; set; }

        public TaskStatus Status { get; set; }

        /// <summary>
        /// StatusChangedAt is nullable, so a task may carry a status with no change time.
        /// </summary>
        public JstClientDateTime? StatusChangedAt { get; set; }

        public TaskAttributes Attributes { get; set; }

        public Color? CalendarColor { get; set; }

        public string Comment { get; set; }

        public string Location { get; set; }
        
        public AttachmentFileSetId? AttachmentFileSetId { get; set; }

        /// <summary>
        /// HierarchicalLevel, ParentTaskId and RootTaskId give the hierarchy position; ParentTaskId
        /// is nullable while RootTaskId is not.
        /// </summary>
        public int HierarchicalLevel { get; set; }

        public TaskId? ParentTaskId { get; set; }

        public TaskId RootTaskId { get; set; }

        TaskId IIdentifiable<TaskId>.ObjectId => TaskId;
    }
}
