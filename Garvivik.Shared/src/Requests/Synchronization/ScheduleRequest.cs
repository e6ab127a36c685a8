/*
 * Carries one schedule in a synchronization request keyed by a plain ScheduleId: its calendar,
 * creator, title, start and end, all-day flag, time zone, color, comment, location, attributes,
 * attachment set and stamp visibility.
 */
using System;
using Garvivik.Shared.Media;

namespace Garvivik.Shared.Requests.Synchronization
{
    public class ScheduleRequest : SynchronizationRequestBase, IIdentifiable<ScheduleId>
    {
        public ScheduleId ScheduleId { get; set; }
        ScheduleId IIdentifiable<ScheduleId>.ObjectId => ScheduleId;
        public RequestProperty<CalendarId> CalendarId { get; set; }
        public RequestProperty<UserId> CreatorUserId { get; set; }
        public RequestProperty<string> Title { get; set; }
        /// <summary>
        /// StartsAt and EndsAt are not nullable here, unlike the optional start and end in
        /// TaskRequest.
        /// </summary>
        public RequestProperty<UserDateTime> StartsAt { get; set; }
        public RequestProperty<UserDateTime> EndsAt { get; set; }
        public RequestProperty<bool> IsAllDay { get; set; }
        /// <summary>
        /// TimeZone is a nullable int, as it is in RoutineRequest and TaskRequest.
        /// </summary>
        public RequestProperty<int?> TimeZone { get; set; }
        public RequestProperty<Color?> Color { get; set; }
        public RequestProperty<string> Comment { get; set; }
        public RequestProperty<string> Location { get; set; }
        public RequestProperty<ScheduleAttributes> Attributes { get; set; }
        public RequestProperty<AttachmentFileSetId?> AttachmentFileSetId { get; set; }
        public RequestProperty<bool> StampVisibility { get; set; }
    }
}
