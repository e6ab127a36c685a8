/*
 * Read-only view of a project-wide label definition that exposes its id, name and colour from the
 * wrapped data record.
 */
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Media;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    public class ProjectLabel
    {
        /// <summary>
        /// Each property reads this record on access, so nothing is copied at construction.
        /// </summary>
        [NotNull] private readonly ProjectGlobalLabelDefinitionData _labelDefinitionData;

        public ClientProjectGlobalLabelDefinitionId Id => _labelDefinitionData.ProjectGlobalLabelDefinitionId;
        public string Name => _labelDefinitionData.Name;
        public Color Color => _labelDefinitionData.Color;

        public ProjectLabel([NotNull] ProjectGlobalLabelDefinitionData labelDefinitionData)
        {
            _labelDefinitionData = labelDefinitionData;
        }
    }
}
