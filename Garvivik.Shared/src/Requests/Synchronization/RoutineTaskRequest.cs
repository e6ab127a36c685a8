/*
 * Carries the task side of a routine, keyed by the routine's RoutineId: its project, attributes,
 * calendar color, comment, location and attachment set.
 */
using Garvivik.Shared.Media;

namespace Garvivik.Shared.Requests.Synchronization
{
    public class RoutineTaskRequest : SynchronizationRequestBase, IIdentifiable<RoutineId>
    {
        public RoutineId RoutineId { get; set; }
        RoutineId IIdentifiable<RoutineId>.ObjectId => RoutineId;
        public RequestProperty<bool> IsActive { get; set; }
        /// <summary>
        /// ProjectId is not nullable here, unlike in AnomalyTaskRequest.
        /// </summary>
        public RequestProperty<ProjectId> ProjectId { get; set; }
        public RequestProperty<RoutineTaskAttributes> Attributes { get; set; }
        public RequestProperty<Color?> CalendarColor { get; set; }
        public RequestProperty<string> Comment { get; set; }
        public RequestProperty<string> Location { get; set; }
        public RequestProperty<AttachmentFileSetId?> AttachmentFileSetId { get; set; }
    }
}
