/*
 * Read-only wrapper that exposes a single project-wide label definition as LabelDefinition, set
 * once by the constructor.
 */
using JetBrains.Annotations;

namespace Garvivik.Client.Repositories
{
    public class ProjectListLabelDataBundle
    {
        [NotNull]
        public ProjectGlobalLabelDefinitionData LabelDefinition { get; }

        public ProjectListLabelDataBundle([NotNull] ProjectGlobalLabelDefinitionData labelDefinition)
        {
            LabelDefinition = labelDefinition;
        }
    }
}
