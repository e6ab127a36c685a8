/*
 * Describes a project folder by name and attributes; a project's ProjectFolderId may hold this id.
 */
using Garvivik.Shared;

namespace Garvivik.Shared.Responses.Synchronization
{
    public class ProjectFolderResponse: SynchronizationResponseBase, IIdentifiable<ProjectFolderId>
    {
        public ProjectFolderId ProjectFolderId { get; set; }
        public string Name { get; set; }
        public ProjectFolderAttributes Attributes { get; set; }

        ProjectFolderId IIdentifiable<ProjectFolderId>.ObjectId => ProjectFolderId;
    }
}
