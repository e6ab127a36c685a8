/*
 * Carries a forceAll flag, a source type and a nullable objectId that holds either a ProjectId or
 * a ProjectGlobalLabelDefinitionId.
 */
using Garvivik.Shared.Responses.iOSWidget;
using Newtonsoft.Json;

namespace Garvivik.Shared.Requests.iOSWidget
{

    public class GetTaskListStateRequest
    {
        public bool forceAll { get; set; }

        public TaskListWidgetSourceType sourceType { get; set; }

        public AnyOfObjectId<ProjectId, ProjectGlobalLabelDefinitionId>? objectId { get; set; }
    }
}
