/*
 * Holds one project folder with a name and attributes; ProjectData can name it as parent through
 * the ClientProjectFolderId side of its ProjectFolderId.
 */
using JetBrains.Annotations;
using Garvivik.Shared;
using System.Collections.Immutable;
using System.Linq;

#pragma warning disable CA1051
#pragma warning disable CA1056
#pragma warning disable CA1307
#pragma warning disable CA2225
#pragma warning disable CS8618

namespace Garvivik.Client.Repositories
{
    public class ProjectFolderData : UserDataObjectBase
    {
        [NotNull]
        public ClientProjectFolderId ProjectFolderId { get; set; }

        [NotNull]
        public string Name { get; set; }

        [NotNull]
        public ProjectFolderAttributes Attributes { get; set; }

        public override string ToString()
        {
            // Only ProjectFolderId is printed, so renaming a folder leaves its string unchanged.
            return $"ProjectFolder({string.Join(", ", new object?[] { ProjectFolderId })})";
        }

        public ProjectFolderData ShallowClone()
        {
            return (ProjectFolderData)MemberwiseClone();
        }
    }
}
