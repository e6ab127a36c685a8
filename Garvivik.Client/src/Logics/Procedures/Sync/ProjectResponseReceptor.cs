using Garvivik.Client.Logics.Procedures;
using Garvivik.Client.Repositories;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;
using Nito.AsyncEx.Synchronous;
using JetBrains.Annotations;
using Realms;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public class ProjectResponseReceptor : ProjectResponseReceptorBase
    {
        public ProjectResponseReceptor(UserId userId, [NotNull] IOutboundSyncRepositoryImpl repository)
            : base(userId, repository)
        {
        }

        /// <summary>
        /// The parent may be a folder or a project; the Attributes flags choose which local table
        /// the server ID is resolved in.
        /// </summary>
        protected override OperationResult<AnyOfObjectId<ClientProjectFolderId, ClientProjectId>>
            ResolveProjectFolderIdOrNull(ProjectResponse response)
        {
            var projectFolderId = OutboundIdResolver.ResolveServerAnyOfObjectIdOrNull(response.ProjectFolderId,
                response.Attributes, Repository);
            if (projectFolderId == null)
            {
                return
                    OperationResult
                        .Failure<AnyOfObjectId<ClientProjectFolderId, ClientProjectId>>("ID resolving failed: ProjectFolderId");
            }

            return OperationResult.Success(projectFolderId.Value);
        }

        /// <summary>
        /// The root is resolved only when the Child flag is set; without it, default stands in
        /// and PostProcess sets the root.
        /// </summary>
        protected override OperationResult<ClientProjectId> ResolveRootProjectIdOrNull(
            ProjectResponse response)
        {
            if (!response.Attributes.HasFlag(ProjectAttributes.Child))
                return OperationResult.Success<ClientProjectId>(default);

            // A root project deleted locally still resolves; a missing one counts as a failure, not as an
            // empty root.
            var rootProjectId =
                OutboundIdResolver.ResolveServerProjectIdOrNull(response.RootProjectId, Repository, nullIfDeleted: false);
            if (rootProjectId == null)
                return OperationResult.Failure<ClientProjectId>("ID resolving failed: RootProjectId");

            return OperationResult.Success(rootProjectId.Value);
        }

        /// <summary>
        /// Without Child the project is its own root, but its local ID exists only after
        /// saving, so the root is set here and not while resolving.
        /// </summary>
        protected override void PostProcess(ProjectData updatedData, ProjectResponse response,
            ProjectData originalData)
        {
            if (!response.Attributes.HasFlag(ProjectAttributes.Child))
            {
                updatedData.RootProjectId = updatedData.ProjectId;
                Repository.Update(updatedData);

                // Stores the server ID and marks the project AllShared once its root is set.
                Repository.UpdateProjectServerIdAndSynchronizationState(updatedData.ProjectId, response.ProjectId,
                    SynchronizationState.Synchronized);
            }
        }
    }
}
