/*
 * Applies a server sync response for a notebook to the local repository. The response's note
 * folder id is resolved to a client id first. A failed validation, an unresolvable folder or a
 * null from CorrectUpdatedDataOrNull each delete the local notebook by the response id and return
 * null. Otherwise the row is built on a shallow clone of any local original, inserted or updated,
 * stamped with the server id and Synchronized, and handed to PostProcess.
 */
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public abstract class NotebookResponseReceptorBase : SyncResponseReceptorBase<NotebookResponse, NotebookData>
    {
        protected NotebookResponseReceptorBase(UserId userId, [NotNull] IOutboundSyncRepositoryImpl repository) : base(userId, repository) { }

        public override NotebookData UpdateBySyncResponse([NotNull] NotebookResponse response)
        {
            if (!ValidateSyncResponse(response))
            {
                OnResponseRejecting(response, "Validation failed.");

                // The response id is used here because no local original has been looked up yet.
                Repository.PhysicalDeleteNotebook(response.NotebookId);

                return null;
            }

            // A notebook whose folder id does not resolve locally is deleted rather than stored
            // pointing at a folder the client cannot find.
            var resolveNoteFolderIdResult = ResolveNoteFolderIdOrNull(response);
            if (!resolveNoteFolderIdResult.IsSucceeded)
            {
                OnResponseRejecting(response, resolveNoteFolderIdResult.ErrorMessage);

                Repository.PhysicalDeleteNotebook(response.NotebookId);

                return null;
            }

            var original = GetOriginalDataOrNull(response, resolveNoteFolderIdResult.Value);

            // Cloning keeps original unchanged for CorrectUpdatedDataOrNull and PostProcess.
            // NoteFolderId gets the resolved client id, while the rest comes straight from the
            // response.
            var updated = original?.ShallowClone() ?? new NotebookData();

            updated.NoteFolderId    = resolveNoteFolderIdResult.Value;
            updated.Name            = response.Name;
            updated.Attributes      = response.Attributes;
            updated.ClientCreatedAt = response.ClientCreatedAt;
            updated.ClientUpdatedAt = response.ClientUpdatedAt;
            updated.ClientDeletedAt = response.ClientDeletedAt;

            updated = CorrectUpdatedDataOrNull(updated, response, original);
            if (updated == null)
            {
                OnResponseRejecting(response, "CorrectUpdatedDataOrNull return null.");

                Repository.PhysicalDeleteNotebook(response.NotebookId);

                return null;
            }

            // Insert or update must happen before the server id and state are stamped on the row.
            if (original == null)
            {
                Repository.Insert(updated);
                Repository.UpdateNotebookServerIdAndSynchronizationState(updated.NotebookId, response.NotebookId, SynchronizationState.Synchronized);
            }
            else
            {
                Repository.Update(updated);
                Repository.UpdateNotebookServerIdAndSynchronizationState(updated.NotebookId, response.NotebookId, SynchronizationState.Synchronized);
            }

            PostProcess(updated, response, original);

            return updated;
        }

        /// <summary>
        /// The resolved folder id is passed so an override can use it; the default ignores it and
        /// finds the notebook by the response id.
        /// </summary>
        protected virtual NotebookData GetOriginalDataOrNull([NotNull] NotebookResponse response, ClientNoteFolderId noteFolderId)
        {
            return Repository.GetNotebookDataOrNull(response.NotebookId, false);
        }

        [NotNull]
        protected virtual OperationResult<ClientNoteFolderId> ResolveNoteFolderIdOrNull([NotNull] NotebookResponse response)
        {
            var noteFolderIdOpt = OutboundIdResolver.ResolveServerNoteFolderIdOrNull(response.NoteFolderId, Repository, false);
            if (noteFolderIdOpt == null)
            {
                return OperationResult.Failure<ClientNoteFolderId>("ID resolving failed: NoteFolderId");
            }

            return OperationResult.Success(noteFolderIdOpt.Value);
        }
    }
}
