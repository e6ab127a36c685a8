/*
 * Carries only a schedule template's integer position, keyed by the template's ScheduleTemplateId,
 * so the position is sent apart from ScheduleTemplateRequest.
 */
using Garvivik.Shared.Media;

namespace Garvivik.Shared.Requests.Synchronization
{
    public class ScheduleTemplatePositionRequest : SynchronizationRequestBase, IIdentifiable<ScheduleTemplateId>
    {
        public ScheduleTemplateId ScheduleTemplateId { get; set; }
        ScheduleTemplateId IIdentifiable<ScheduleTemplateId>.ObjectId => ScheduleTemplateId;
        public RequestProperty<int> Position { get; set; }
    }
}
