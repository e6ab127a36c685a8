/*
 * Task data for a routine, synchronized under the routine's own id instead of a separate id, so
 * each record pairs with one routine.
 */
using Garvivik.Shared;
using Garvivik.Shared.Media;


namespace Garvivik.Shared.Responses.Synchronization
{
    /// <summary>
    /// Task data for a routine, keyed by the routine's id.
    /// </summary>
    public class RoutineTaskResponse: SynchronizationResponseBase, IIdentifiable<RoutineId>
    {
        public RoutineId RoutineId { get; set; }

        public bool IsActive { get; set; }

        public ProjectId ProjectId { get; set; }

        public RoutineTaskAttributes Attributes { get; set; }

        public Color? CalendarColor { get; set; }
        
        public string Comment { get; set; }

        public string Location { get; set; }

        public AttachmentFileSetId? AttachmentFileSetId { get; set; }

        /// <summary>
        /// ObjectId is implemented explicitly, so it is seen only through
        /// IIdentifiable&lt;RoutineId&gt;. It returns the RoutineId that RoutineScheduleResponse
        /// and RoutineStampResponse also use as their key.
        /// </summary>
        RoutineId IIdentifiable<RoutineId>.ObjectId => RoutineId;
    }
}
