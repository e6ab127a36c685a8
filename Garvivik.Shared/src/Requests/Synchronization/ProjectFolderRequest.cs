/*
 * Carries a project folder's name and attributes, keyed by a plain ProjectFolderId.
 * ProjectRequest.ProjectFolderId can hold such an id or a ProjectId.
 */
using Garvivik.Shared.Media;

namespace Garvivik.Shared.Requests.Synchronization
{
    public class ProjectFolderRequest : SynchronizationRequestBase, IIdentifiable<ProjectFolderId>
    {
        public ProjectFolderId ProjectFolderId { get; set; }
        ProjectFolderId IIdentifiable<ProjectFolderId>.ObjectId => ProjectFolderId;
        public RequestProperty<string> Name { get; set; }
        public RequestProperty<ProjectFolderAttributes> Attributes { get; set; }
    }
}
