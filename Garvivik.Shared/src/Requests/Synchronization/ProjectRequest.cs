/*
 * Carries one project in a synchronization request keyed by a plain ProjectId: its folder slot,
 * root project, name, default color, attributes and optional finish time.
 */
using Garvivik.Shared.Media;

namespace Garvivik.Shared.Requests.Synchronization
{
    public class ProjectRequest : SynchronizationRequestBase, IIdentifiable<ProjectId>
    {
        public ProjectId ProjectId { get; set; }
        ProjectId IIdentifiable<ProjectId>.ObjectId => ProjectId;
        /// <summary>
        /// Despite its name, this property can hold a ProjectId as well as a ProjectFolderId.
        /// </summary>
        public RequestProperty<AnyOfObjectId<ProjectFolderId, ProjectId>> ProjectFolderId { get; set; }
        public RequestProperty<ProjectId> RootProjectId { get; set; }
        public RequestProperty<string> Name { get; set; }
        public RequestProperty<Color> DefaultColor { get; set; }
        public RequestProperty<ProjectAttributes> Attributes { get; set; }
        public RequestProperty<JstClientDateTime?> FinishedAt { get; set; }
    }
}
