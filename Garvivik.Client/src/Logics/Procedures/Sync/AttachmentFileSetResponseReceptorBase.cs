/*
 * Applies one server sync reply for an attachment file set to the local store. Unlike the
 * receptors for its children, it has no ids to resolve. After validation it copies the reply onto
 * a copy of the stored set, or onto a new one. CorrectUpdatedDataOrNull may then adjust or veto
 * the result before the write, the Synchronized marking and PostProcess. A rejection calls
 * OnResponseRejecting, physically deletes the local set keyed by the reply's AttachmentFileSetId,
 * and returns null.
 */
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public abstract class AttachmentFileSetResponseReceptorBase : SyncResponseReceptorBase<AttachmentFileSetResponse, AttachmentFileSetData>
    {
        protected AttachmentFileSetResponseReceptorBase(
            UserId userId,
            IOutboundSyncRepositoryImpl repository)
            : base(userId, repository)
        {
        }

        /// <summary>
        /// Returns the written set, or null if either validation or CorrectUpdatedDataOrNull
        /// rejects the reply.
        /// </summary>
        public override AttachmentFileSetData? UpdateBySyncResponse(AttachmentFileSetResponse response)
        {
            if (!ValidateSyncResponse(response))
            {
                OnResponseRejecting(response, "Validation failed.");
                Repository.PhysicalDeleteAttachmentFileSet(response.AttachmentFileSetId);
                return null;
            }

            // Only a missing local set leads to an insert; a soft-deleted one is updated.
            var originalData = GetOriginalDataOrNull(response);

            // Only TargetType, IsActive and the three client timestamps come from the reply. Every
            // other field keeps its stored value, or its default for a new set.
            var updatedData = originalData?.ShallowClone() ?? new();
            updatedData.TargetType = response.TargetType;
            updatedData.IsActive = response.IsActive;
            updatedData.ClientCreatedAt = response.ClientCreatedAt;
            updatedData.ClientUpdatedAt = response.ClientUpdatedAt;
            updatedData.ClientDeletedAt = response.ClientDeletedAt;

            updatedData = CorrectUpdatedDataOrNull(updatedData, response, originalData);
            if (updatedData == null)
            {
                OnResponseRejecting(response, $"{nameof(CorrectUpdatedDataOrNull)} return null.");
                Repository.PhysicalDeleteAttachmentFileSet(response.AttachmentFileSetId);
                return null;
            }

            // In both branches the write comes first, then the call that pairs the local id with
            // the reply's id and sets Synchronized.
            if (originalData == null)
            {
                Repository.Insert(updatedData);
                Repository.UpdateAttachmentFileSetServerIdAndSynchronizationState(
                    updatedData.AttachmentFileSetId,
                    response.AttachmentFileSetId,
                    SynchronizationState.Synchronized);
            }
            else
            {
                Repository.Update(updatedData);
                Repository.UpdateAttachmentFileSetServerIdAndSynchronizationState(
                    updatedData.AttachmentFileSetId,
                    response.AttachmentFileSetId,
                    SynchronizationState.Synchronized);
            }

            PostProcess(updatedData, response, originalData);
            return updatedData;
        }

        protected virtual AttachmentFileSetData? GetOriginalDataOrNull(
            AttachmentFileSetResponse response)
        {
            return Repository.GetAttachmentFileSetDataOrNull(response.AttachmentFileSetId, ignoreDeleted: false);
        }
    }
}
