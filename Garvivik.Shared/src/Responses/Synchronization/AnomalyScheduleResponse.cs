/*
 * Carries schedule details of an anomaly routine for synchronization: calendar, color, comment,
 * location, attributes, stamp visibility and an attachment set.
 */
using Garvivik.Shared;
using Garvivik.Shared.Media;

namespace Garvivik.Shared.Responses.Synchronization
{
    public class AnomalyScheduleResponse: SynchronizationResponseBase, IIdentifiable<AnomalyRoutineId>
    {
        public AnomalyRoutineId AnomalyRoutineId { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// CalendarId, Color, StampVisibility and AttachmentFileSetId are nullable and may arrive
        /// absent.
        /// </summary>
        public CalendarId? CalendarId { get; set; }
        public Color? Color { get; set; }
        public string Comment { get; set; }
        public string Location { get; set; }
        public AnomalyScheduleAttributes Attributes { get; set; }
        public bool? StampVisibility { get; set; }
        public AttachmentFileSetId? AttachmentFileSetId { get; set; }

        AnomalyRoutineId IIdentifiable<AnomalyRoutineId>.ObjectId => AnomalyRoutineId;
    }
}
