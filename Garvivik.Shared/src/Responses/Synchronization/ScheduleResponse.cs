/*
 * Describes one schedule entry for synchronization: calendar, creator, title, start and end,
 * all-day flag, time zone, color, comment, location, attributes, attachments and stamp visibility.
 */
using Garvivik.Shared.Media;
using Garvivik.Shared;
using System;

namespace Garvivik.Shared.Responses.Synchronization
{
    public class ScheduleResponse: SynchronizationResponseBase, IIdentifiable<ScheduleId>
    {
        public ScheduleId ScheduleId { get; set; }

        public CalendarId CalendarId { get; set; }

        public UserId CreatorUserId { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// StartsAt and EndsAt are required here, unlike the nullable ones on a task.
        /// </summary>
        public UserDateTime StartsAt { get; set; }

        public UserDateTime EndsAt { get; set; }

        public bool IsAllDay { get; set; }

        /// <summary>
        /// TimeZone and Color are nullable and may be absent.
        /// </summary>
        public int? TimeZone { get; set; }

        public Color? Color { get; set; }

        public string Comment { get; set; }

        public string Location { get; set; }

        public ScheduleAttributes Attributes { get; set; }

        public AttachmentFileSetId? AttachmentFileSetId { get; set; }

        public bool StampVisibility { get; set; }

        ScheduleId IIdentifiable<ScheduleId>.ObjectId => ScheduleId;
    }
}
