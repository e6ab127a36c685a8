/*
 * Describes one project for synchronization with its parent, root project, name, color, attributes
 * and an optional finish time.
 */
using Garvivik.Shared;
using Garvivik.Shared.Media;

namespace Garvivik.Shared.Responses.Synchronization
{
    public class ProjectResponse: SynchronizationResponseBase, IIdentifiable<ProjectId>
    {
        public ProjectId ProjectId { get; set; }
        /// <summary>
        /// The parent may be a folder or another project, since the union accepts both id kinds.
        /// </summary>
        public AnyOfObjectId<ProjectFolderId, ProjectId> ProjectFolderId { get; set; }
        public ProjectId RootProjectId { get; set; }
        public string Name { get; set; }
        public Color DefaultColor { get; set; }
        public ProjectAttributes Attributes { get; set; }
        public JstClientDateTime? FinishedAt { get; set; }

        ProjectId IIdentifiable<ProjectId>.ObjectId => ProjectId;
    }
}
