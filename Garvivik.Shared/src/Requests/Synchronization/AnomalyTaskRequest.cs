/*
 * Carries one anomaly task's fields in a synchronization request, keyed by a plain
 * AnomalyRoutineId while every other field is wrapped in RequestProperty.
 */
using Garvivik.Shared.Media;

namespace Garvivik.Shared.Requests.Synchronization
{
    public class AnomalyTaskRequest : SynchronizationRequestBase, IIdentifiable<AnomalyRoutineId>
    {
        public AnomalyRoutineId AnomalyRoutineId { get; set; }
        /// <summary>
        /// Explicit implementation, so ObjectId is reachable only through an
        /// IIdentifiable&lt;AnomalyRoutineId&gt; reference, not on the class itself.
        /// </summary>
        AnomalyRoutineId IIdentifiable<AnomalyRoutineId>.ObjectId => AnomalyRoutineId;
        public RequestProperty<bool> IsActive { get; set; }
        public RequestProperty<ProjectId?> ProjectId { get; set; }
        public RequestProperty<Color?> CalendarColor { get; set; }
        public RequestProperty<AnomalyTaskAttributes> Attributes { get; set; }
        public RequestProperty<string> Comment { get; set; }
        public RequestProperty<string> Location { get; set; }
        public RequestProperty<AttachmentFileSetId?> AttachmentFileSetId { get; set; }
    }
}
