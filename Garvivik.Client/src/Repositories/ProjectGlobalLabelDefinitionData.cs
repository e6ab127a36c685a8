/*
 * Defines one label owned by a user, through UserId rather than a CalendarId, with a name and a
 * color; unlike CalendarLabelDefinitionData it has no attributes object.
 */
using JetBrains.Annotations;
using Garvivik.Shared;
using Garvivik.Shared.Media;
using System.Collections.Immutable;
using System.Linq;

#pragma warning disable CA1051
#pragma warning disable CA1056
#pragma warning disable CA1307
#pragma warning disable CA2225
#pragma warning disable CS8618

namespace Garvivik.Client.Repositories
{
    public class ProjectGlobalLabelDefinitionData : UserDataObjectBase
    {
        [NotNull]
        public ClientProjectGlobalLabelDefinitionId ProjectGlobalLabelDefinitionId { get; set; }

        [NotNull]
        public UserId UserId { get; set; }

        [NotNull]
        public string Name { get; set; }

        [NotNull]
        public Color Color { get; set; }

        public override string ToString()
        {
            return $"ProjectGlobalLabelDefinition({string.Join(", ", new object?[] { ProjectGlobalLabelDefinitionId })})";
        }

        public ProjectGlobalLabelDefinitionData ShallowClone()
        {
            // The copy is a new object of the same runtime type, so assigning Name or Color on it
            // leaves the original alone.
            return (ProjectGlobalLabelDefinitionData)MemberwiseClone();
        }
    }
}
