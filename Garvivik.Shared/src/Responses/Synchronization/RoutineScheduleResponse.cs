/*
 * Carries schedule details of a routine, keyed by RoutineId like the routine itself, with
 * calendar, color, comment, location, attributes, attachments and stamp visibility.
 */
using Garvivik.Shared;
using Garvivik.Shared.Media;

namespace Garvivik.Shared.Responses.Synchronization
{
    public class RoutineScheduleResponse: SynchronizationResponseBase, IIdentifiable<RoutineId>
    {

        public RoutineId RoutineId { get; set; }

        public bool IsActive { get; set; }

        /// <summary>
        /// Unlike the anomaly schedule record, CalendarId and StampVisibility here are not
        /// nullable.
        /// </summary>
        public CalendarId CalendarId { get; set; }

        public Color? Color { get; set; }

        public string Comment { get; set; }

        public string Location { get; set; }

        public RoutineScheduleAttributes Attributes { get; set; }

        public AttachmentFileSetId? AttachmentFileSetId { get; set; }

        public bool StampVisibility { get; set; }

        RoutineId IIdentifiable<RoutineId>.ObjectId => RoutineId;
    }
}
