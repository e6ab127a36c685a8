/*
 * Holds one project: its id, a parent given as an AnyOfObjectId over folder and project ids, the
 * RootProjectId, name, default color, attributes and an optional finish time.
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
    public class ProjectData : UserDataObjectBase
    {
        [NotNull]
        public ClientProjectId ProjectId { get; set; }

        /// <summary>
        /// The parent slot is typed over ClientProjectFolderId and ClientProjectId, so a parent may
        /// be given as either kind of id; RootProjectId is kept as a separate field.
        /// </summary>
        [NotNull]
        public AnyOfObjectId<ClientProjectFolderId, ClientProjectId> ProjectFolderId { get; set; }

        [NotNull]
        public ClientProjectId RootProjectId { get; set; }

        [NotNull]
        public string Name { get; set; }

        [NotNull]
        public Color DefaultColor { get; set; }

        [NotNull]
        public ProjectAttributes Attributes { get; set; }

        /// <summary>
        /// Nullable; a project with no finish time carries null here.
        /// </summary>
        public JstClientDateTime? FinishedAt { get; set; }

        public override string ToString()
        {
            return $"Project({string.Join(", ", new object?[] { ProjectId })})";
        }

        public ProjectData ShallowClone()
        {
            return (ProjectData)MemberwiseClone();
        }
    }
}
