/*
 * Carries a global project label's name and color in a synchronization request, keyed by a plain
 * ProjectGlobalLabelDefinitionId that TaskFamilyLabelRequest references through
 * ProjectLabelDefinitionId.
 */
using Garvivik.Shared.Media;

namespace Garvivik.Shared.Requests.Synchronization
{
    public class ProjectGlobalLabelDefinitionRequest : SynchronizationRequestBase, IIdentifiable<ProjectGlobalLabelDefinitionId>
    {
        public ProjectGlobalLabelDefinitionId ProjectGlobalLabelDefinitionId { get; set; }
        ProjectGlobalLabelDefinitionId IIdentifiable<ProjectGlobalLabelDefinitionId>.ObjectId => ProjectGlobalLabelDefinitionId;
        public RequestProperty<string> Name { get; set; }
        public RequestProperty<Color> Color { get; set; }
    }
}
