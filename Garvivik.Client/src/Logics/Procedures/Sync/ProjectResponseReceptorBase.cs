/*
 * Applies a server sync response for a project to the local repository. UpdateBySyncResponse
 * validates the response, then asks the subclass to resolve the parent id and the root project id;
 * both resolvers are abstract. Any failure, including a null from CorrectUpdatedDataOrNull,
 * deletes the local project by the response id and returns null. Accepted data is built on a
 * shallow clone of the local original, inserted or updated, stamped Synchronized and passed to
 * PostProcess.
 */
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public abstract class ProjectResponseReceptorBase : SyncResponseReceptorBase<ProjectResponse, ProjectData>
    {
        protected ProjectResponseReceptorBase(UserId userId, [NotNull] IOutboundSyncRepositoryImpl repository) : base(userId, repository) { }

        public override ProjectData UpdateBySyncResponse([NotNull] ProjectResponse response)
        {
            if (!ValidateSyncResponse(response))
            {
                OnResponseRejecting(response, "Validation failed.");

                Repository.PhysicalDeleteProject(response.ProjectId);

                return null;
            }

            // The parent result's type allows either a project folder id or a project id, so the
            // subclass decides which kind applies.
            var resolveProjectFolderIdResult = ResolveProjectFolderIdOrNull(response);
            if (!resolveProjectFolderIdResult.IsSucceeded)
            {
                OnResponseRejecting(response, resolveProjectFolderIdResult.ErrorMessage);

                Repository.PhysicalDeleteProject(response.ProjectId);

                return null;
            }

            // The root project is resolved only after the parent succeeded; a failure here also
            // deletes the project.
            var resolveRootProjectIdResult = ResolveRootProjectIdOrNull(response);
            if (!resolveRootProjectIdResult.IsSucceeded)
            {
                OnResponseRejecting(response, resolveRootProjectIdResult.ErrorMessage);

                Repository.PhysicalDeleteProject(response.ProjectId);

                return null;
            }

            // Both resolved ids are passed so an override can use them; the default lookup ignores
            // them.
            var original = GetOriginalDataOrNull(response, resolveProjectFolderIdResult.Value, resolveRootProjectIdResult.Value);

            var updated = original?.ShallowClone() ?? new ProjectData();

            // ProjectFolderId and RootProjectId take the resolved client ids. The other fields are
            // copied from the response over the clone.
            updated.ProjectFolderId = resolveProjectFolderIdResult.Value;
            updated.RootProjectId   = resolveRootProjectIdResult.Value;
            updated.Name            = response.Name;
            updated.DefaultColor    = response.DefaultColor;
            updated.Attributes      = response.Attributes;
            updated.FinishedAt      = response.FinishedAt;
            updated.ClientCreatedAt = response.ClientCreatedAt;
            updated.ClientUpdatedAt = response.ClientUpdatedAt;
            updated.ClientDeletedAt = response.ClientDeletedAt;

            updated = CorrectUpdatedDataOrNull(updated, response, original);
            if (updated == null)
            {
                OnResponseRejecting(response, "CorrectUpdatedDataOrNull return null.");

                Repository.PhysicalDeleteProject(response.ProjectId);

                return null;
            }

            // Insert for a project new to the client, Update otherwise; the server id and
            // Synchronized are stamped only after that write.
            if (original == null)
            {
                Repository.Insert(updated);
                Repository.UpdateProjectServerIdAndSynchronizationState(updated.ProjectId, response.ProjectId, SynchronizationState.Synchronized);
            }
            else
            {
                Repository.Update(updated);
                Repository.UpdateProjectServerIdAndSynchronizationState(updated.ProjectId, response.ProjectId, SynchronizationState.Synchronized);
            }

            PostProcess(updated, response, original);

            return updated;
        }

        /// <summary>
        /// Each concrete receptor must supply this. A failed result makes UpdateBySyncResponse
        /// reject the response and delete the project.
        /// </summary>
        [NotNull]
        protected abstract OperationResult<AnyOfObjectId<ClientProjectFolderId, ClientProjectId>> ResolveProjectFolderIdOrNull([NotNull] ProjectResponse response);

        /// <summary>
        /// This is also required of subclasses; a failed result rejects the project with the
        /// message it carries.
        /// </summary>
        [NotNull]
        protected abstract OperationResult<ClientProjectId> ResolveRootProjectIdOrNull([NotNull] ProjectResponse response);
        
        /// <summary>
        /// The default finds the project by the response id alone.
        /// </summary>
        protected virtual ProjectData GetOriginalDataOrNull([NotNull] ProjectResponse response, AnyOfObjectId<ClientProjectFolderId, ClientProjectId> projectFolderId, ClientProjectId rootProjectId)
        {
            return Repository.GetProjectDataOrNull(response.ProjectId, false);
        }
    }
}
