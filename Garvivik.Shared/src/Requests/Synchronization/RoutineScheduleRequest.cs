/*
 * Carries the schedule side of a routine: its calendar, color, comment, location, attributes,
 * attachment set and stamp visibility.
 */
using Garvivik.Shared.Media;

namespace Garvivik.Shared.Requests.Synchronization
{
    public class RoutineScheduleRequest : SynchronizationRequestBase, IIdentifiable<RoutineId>
    {
        public RoutineId RoutineId { get; set; }
        /// <summary>
        /// The key is the routine's own RoutineId rather than a separate id, so it shares its key
        /// type with RoutineRequest and RoutineTaskRequest.
        /// </summary>
        RoutineId IIdentifiable<RoutineId>.ObjectId => RoutineId;
        public RequestProperty<bool> IsActive { get; set; }
        public RequestProperty<CalendarId> CalendarId { get; set; }
        public RequestProperty<Color?> Color { get; set; }
        public RequestProperty<string> Comment { get; set; }
        public RequestProperty<string> Location { get; set; }
        public RequestProperty<RoutineScheduleAttributes> Attributes { get; set; }
        public RequestProperty<AttachmentFileSetId?> AttachmentFileSetId { get; set; }
        public RequestProperty<bool> StampVisibility { get; set; }
    }
}
