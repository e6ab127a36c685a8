/*
 * Applies a server sync response for a project-wide label definition to the local repository. The
 * flow matches the other receptors: validate, clone the local original or start fresh, copy the
 * response fields, and let CorrectUpdatedDataOrNull adjust or veto. It then inserts or updates,
 * stamps the server id and Synchronized, and calls PostProcess. Unlike the others, the owner is
 * taken from the receptor's own UserId instead of the response.
 */
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public abstract class ProjectGlobalLabelDefinitionResponseReceptorBase : SyncResponseReceptorBase<ProjectGlobalLabelDefinitionResponse, ProjectGlobalLabelDefinitionData>
    {
        protected ProjectGlobalLabelDefinitionResponseReceptorBase(UserId userId, [NotNull] IOutboundSyncRepositoryImpl repository) : base(userId, repository) { }

        public override ProjectGlobalLabelDefinitionData UpdateBySyncResponse([NotNull] ProjectGlobalLabelDefinitionResponse response)
        {
            if (!ValidateSyncResponse(response))
            {
                OnResponseRejecting(response, "Validation failed.");

                // A rejected response removes the local definition, found by the response id.
                Repository.PhysicalDeleteProjectGlobalLabelDefinition(response.ProjectGlobalLabelDefinitionId);

                return null;
            }

            var original = GetOriginalDataOrNull(response);

            var updated = original?.ShallowClone() ?? new ProjectGlobalLabelDefinitionData();

            // The owner is set to the user this receptor was built with, not a value from the
            // response, before CorrectUpdatedDataOrNull sees the row.
            updated.UserId          = UserId;
            updated.Name            = response.Name;
            updated.Color           = response.Color;
            updated.ClientCreatedAt = response.ClientCreatedAt;
            updated.ClientUpdatedAt = response.ClientUpdatedAt;
            updated.ClientDeletedAt = response.ClientDeletedAt;

            updated = CorrectUpdatedDataOrNull(updated, response, original);
            if (updated == null)
            {
                OnResponseRejecting(response, "CorrectUpdatedDataOrNull return null.");

                Repository.PhysicalDeleteProjectGlobalLabelDefinition(response.ProjectGlobalLabelDefinitionId);

                return null;
            }

            // original being null means the definition is new locally, so it is inserted;
            // otherwise the clone replaces the existing row. In both cases the stamp follows the
            // write.
            if (original == null)
            {
                Repository.Insert(updated);
                Repository.UpdateProjectGlobalLabelDefinitionServerIdAndSynchronizationState(updated.ProjectGlobalLabelDefinitionId, response.ProjectGlobalLabelDefinitionId, SynchronizationState.Synchronized);
            }
            else
            {
                Repository.Update(updated);
                Repository.UpdateProjectGlobalLabelDefinitionServerIdAndSynchronizationState(updated.ProjectGlobalLabelDefinitionId, response.ProjectGlobalLabelDefinitionId, SynchronizationState.Synchronized);
            }

            PostProcess(updated, response, original);

            return updated;
        }
        
        /// <summary>
        /// This is virtual so an override can match the local definition differently; the default
        /// looks it up by the response id.
        /// </summary>
        protected virtual ProjectGlobalLabelDefinitionData GetOriginalDataOrNull([NotNull] ProjectGlobalLabelDefinitionResponse response)
        {
            return Repository.GetProjectGlobalLabelDefinitionDataOrNull(response.ProjectGlobalLabelDefinitionId, false);
        }
    }
}
