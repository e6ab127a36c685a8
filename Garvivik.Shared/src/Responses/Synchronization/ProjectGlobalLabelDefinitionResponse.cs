/*
 * Describes a label with a name and color that carries no project id; TaskFamilyLabel records
 * refer to it.
 */
using Garvivik.Shared;
using Garvivik.Shared.Media;

namespace Garvivik.Shared.Responses.Synchronization
{
    public class ProjectGlobalLabelDefinitionResponse: SynchronizationResponseBase, IIdentifiable<ProjectGlobalLabelDefinitionId>
    {
        public ProjectGlobalLabelDefinitionId ProjectGlobalLabelDefinitionId { get; set; }
        public string Name { get; set; }
        public Color Color { get; set; }

        ProjectGlobalLabelDefinitionId IIdentifiable<ProjectGlobalLabelDefinitionId>.ObjectId => ProjectGlobalLabelDefinitionId;
    }
}
