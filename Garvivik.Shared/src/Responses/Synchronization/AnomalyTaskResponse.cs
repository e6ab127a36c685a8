/*
 * Carries task details of an anomaly routine for synchronization, such as project, calendar color,
 * comment, location and attachments.
 */
using Garvivik.Shared;
using Garvivik.Shared.Media;

namespace Garvivik.Shared.Responses.Synchronization
{
    public class AnomalyTaskResponse: SynchronizationResponseBase, IIdentifiable<AnomalyRoutineId>
    {
        public AnomalyRoutineId AnomalyRoutineId { get; set; }
        public bool IsActive { get; set; }
        public ProjectId? ProjectId { get; set; }
        public Color? CalendarColor { get; set; }
        public AnomalyTaskAttributes Attributes { get; set; }
        public string Comment { get; set; }
        public string Location { get; set; }
        public AttachmentFileSetId? AttachmentFileSetId { get; set; }

        /// <summary>
        /// ObjectId is the AnomalyRoutineId, the same key as the schedule and stamp records, so an
        /// id alone does not tell these kinds apart.
        /// </summary>
        AnomalyRoutineId IIdentifiable<AnomalyRoutineId>.ObjectId => AnomalyRoutineId;
    }
}
