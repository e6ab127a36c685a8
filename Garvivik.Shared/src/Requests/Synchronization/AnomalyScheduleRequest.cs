/*
 * Sync payload for an anomaly schedule's calendar, color, comment, location, attributes, stamp
 * visibility and attachment set. It is keyed by AnomalyRoutineId, like AnomalyRoutineRequest and
 * AnomalyRoutineStampRequest.
 */
using Garvivik.Shared.Media;

namespace Garvivik.Shared.Requests.Synchronization
{
    public class AnomalyScheduleRequest : SynchronizationRequestBase, IIdentifiable<AnomalyRoutineId>
    {
        public AnomalyRoutineId AnomalyRoutineId { get; set; }

        public RequestProperty<bool> IsActive { get; set; }

        /// <summary>
        /// A nullable inner type lets a payload send an explicit null, which differs from leaving
        /// the field unspecified.
        /// </summary>
        public RequestProperty<CalendarId?> CalendarId { get; set; }
        public RequestProperty<Color?> Color { get; set; }
        public RequestProperty<string> Comment { get; set; }
        public RequestProperty<string> Location { get; set; }
        public RequestProperty<AnomalyScheduleAttributes> Attributes { get; set; }
        public RequestProperty<bool?> StampVisibility { get; set; }
        public RequestProperty<AttachmentFileSetId?> AttachmentFileSetId { get; set; }

        AnomalyRoutineId IIdentifiable<AnomalyRoutineId>.ObjectId => AnomalyRoutineId;
    }
}
