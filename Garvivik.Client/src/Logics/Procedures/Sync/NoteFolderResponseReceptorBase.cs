/*
 * Applies a server sync response for a note folder to the local repository. UpdateBySyncResponse
 * first checks the response with ValidateSyncResponse. It then builds the new row on a shallow
 * clone of any local original, or on a fresh object, and lets CorrectUpdatedDataOrNull adjust or
 * veto it. An accepted row is inserted or updated, stamped Synchronized, and passed to
 * PostProcess; any rejection deletes the local row by the response id and returns null.
 */
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public abstract class NoteFolderResponseReceptorBase : SyncResponseReceptorBase<NoteFolderResponse, NoteFolderData>
    {
        protected NoteFolderResponseReceptorBase(UserId userId, [NotNull] IOutboundSyncRepositoryImpl repository) : base(userId, repository) { }

        public override NoteFolderData UpdateBySyncResponse([NotNull] NoteFolderResponse response)
        {
            if (!ValidateSyncResponse(response))
            {
                OnResponseRejecting(response, "Validation failed.");

                // Rejection removes the local folder outright. The id used is the response's own,
                // the same value later stored as the server id.
                Repository.PhysicalDeleteNoteFolder(response.NoteFolderId);

                return null;
            }

            var original = GetOriginalDataOrNull(response);

            // Cloning leaves original untouched, so CorrectUpdatedDataOrNull and PostProcess can
            // compare before and after. Fields not assigned below, such as NoteFolderId, keep
            // their local values.
            var updated = original?.ShallowClone() ?? new NoteFolderData();

            updated.Name            = response.Name;
            updated.Attributes      = response.Attributes;
            updated.ClientCreatedAt = response.ClientCreatedAt;
            updated.ClientUpdatedAt = response.ClientUpdatedAt;
            updated.ClientDeletedAt = response.ClientDeletedAt;

            updated = CorrectUpdatedDataOrNull(updated, response, original);
            if (updated == null)
            {
                OnResponseRejecting(response, "CorrectUpdatedDataOrNull return null.");
                
                Repository.PhysicalDeleteNoteFolder(response.NoteFolderId);
                
                return null;
            }

            // In both branches the server id and Synchronized state are stamped only after the row
            // has been written.
            if (original == null)
            {
                Repository.Insert(updated);
                Repository.UpdateNoteFolderServerIdAndSynchronizationState(updated.NoteFolderId, response.NoteFolderId, SynchronizationState.Synchronized);
            }
            else
            {
                Repository.Update(updated);
                Repository.UpdateNoteFolderServerIdAndSynchronizationState(updated.NoteFolderId, response.NoteFolderId, SynchronizationState.Synchronized);
            }

            PostProcess(updated, response, original);

            return updated;
        }

        /// <summary>
        /// This is virtual so a subclass can find the local counterpart another way; the default
        /// looks it up by the response's folder id.
        /// </summary>
        protected virtual NoteFolderData GetOriginalDataOrNull([NotNull] NoteFolderResponse response)
        {
            return Repository.GetNoteFolderDataOrNull(response.NoteFolderId, false);
        }
    }
}
