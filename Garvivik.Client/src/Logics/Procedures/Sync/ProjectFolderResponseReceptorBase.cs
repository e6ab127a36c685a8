/*
 * Applies a server sync response for a project folder to the local repository.
 * UpdateBySyncResponse validates the response, then copies its fields onto a shallow clone of any
 * local original or onto a new object. It lets CorrectUpdatedDataOrNull adjust or veto the result,
 * then inserts or updates the row, stamps the server id and Synchronized, and calls PostProcess.
 * Any rejection deletes the local folder by the response id and returns null.
 */
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public abstract class ProjectFolderResponseReceptorBase : SyncResponseReceptorBase<ProjectFolderResponse, ProjectFolderData>
    {
        protected ProjectFolderResponseReceptorBase(UserId userId, [NotNull] IOutboundSyncRepositoryImpl repository) : base(userId, repository) { }

        public override ProjectFolderData UpdateBySyncResponse([NotNull] ProjectFolderResponse response)
        {
            if (!ValidateSyncResponse(response))
            {
                OnResponseRejecting(response, "Validation failed.");

                // Deleting on rejection keeps no local copy that disagrees with the rejected
                // server state.
                Repository.PhysicalDeleteProjectFolder(response.ProjectFolderId);

                return null;
            }

            var original = GetOriginalDataOrNull(response);

            // Working on a clone keeps original intact for comparison in CorrectUpdatedDataOrNull
            // and PostProcess. ProjectFolderId is not assigned, so it keeps the local value.
            var updated = original?.ShallowClone() ?? new ProjectFolderData();

            updated.Name            = response.Name;
            updated.Attributes      = response.Attributes;
            updated.ClientCreatedAt = response.ClientCreatedAt;
            updated.ClientUpdatedAt = response.ClientUpdatedAt;
            updated.ClientDeletedAt = response.ClientDeletedAt;

            updated = CorrectUpdatedDataOrNull(updated, response, original);
            if (updated == null)
            {
                OnResponseRejecting(response, "CorrectUpdatedDataOrNull return null.");

                Repository.PhysicalDeleteProjectFolder(response.ProjectFolderId);

                return null;
            }

            // Both branches stamp the server id and Synchronized only after the row is written.
            if (original == null)
            {
                Repository.Insert(updated);
                Repository.UpdateProjectFolderServerIdAndSynchronizationState(updated.ProjectFolderId, response.ProjectFolderId, SynchronizationState.Synchronized);
            }
            else
            {
                Repository.Update(updated);
                Repository.UpdateProjectFolderServerIdAndSynchronizationState(updated.ProjectFolderId, response.ProjectFolderId, SynchronizationState.Synchronized);
            }

            PostProcess(updated, response, original);

            return updated;
        }

        /// <summary>
        /// This is virtual so subclasses can locate the local row another way; the default searches
        /// by the response's folder id.
        /// </summary>
        protected virtual ProjectFolderData GetOriginalDataOrNull([NotNull] ProjectFolderResponse response)
        {
            return Repository.GetProjectFolderDataOrNull(response.ProjectFolderId, false);
        }
    }
}
