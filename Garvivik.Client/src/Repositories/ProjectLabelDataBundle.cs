/*
 * Read-only wrapper around a list of project global label definitions, assigned once through the
 * constructor.
 */
using System.Collections.Generic;

namespace Garvivik.Client.Repositories
{
    public class ProjectLabelDataBundle
    {
        public IReadOnlyList<ProjectGlobalLabelDefinitionData> ProjectGlobalLabelDefinitions { get; }

        public ProjectLabelDataBundle(IReadOnlyList<ProjectGlobalLabelDefinitionData> projectGlobalLabelDefinitions)
        {
            ProjectGlobalLabelDefinitions = projectGlobalLabelDefinitions;
        }
    }
}
