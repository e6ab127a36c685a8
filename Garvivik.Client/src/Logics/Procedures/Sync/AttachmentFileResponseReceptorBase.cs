/*
 * Applies one server sync reply for an attachment file to the local store. The reply is validated
 * and its optional attachment set id is mapped to a client id. The stored file is then loaded, and
 * the reply's fields are copied onto a copy of it. CorrectUpdatedDataOrNull may adjust or veto the
 * result before the insert or update, the Synchronized marking and PostProcess. Each rejection
 * calls OnResponseRejecting, physically deletes the local file keyed by the reply's
 * AttachmentFileId, and returns null.
 */
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public abstract class AttachmentFileResponseReceptorBase : SyncResponseReceptorBase<AttachmentFileResponse, AttachmentFileData>
    {
        protected AttachmentFileResponseReceptorBase(
            UserId userId,
            IOutboundSyncRepositoryImpl repository)
            : base(userId, repository)
        {
        }

        /// <summary>
        /// Returns the written file, or null on rejection. If validation fails, the resolver and
        /// the lookup are never reached.
        /// </summary>
        public override AttachmentFileData? UpdateBySyncResponse(AttachmentFileResponse response)
        {
            if (!ValidateSyncResponse(response))
            {
                OnResponseRejecting(response, "Validation failed.");
                Repository.PhysicalDeleteAttachmentFile(response.AttachmentFileId);
                return null;
            }

            // A file whose reply has no set id is accepted with a null set. Only a present id that
            // cannot be resolved rejects the reply.
            var resolvedAttachmentFileSetId = ResolveAttachmentFileSetIdOrNull(response);
            if (!resolvedAttachmentFileSetId.IsSucceeded)
            {
                OnResponseRejecting(response, resolvedAttachmentFileSetId.ErrorMessage);
                Repository.PhysicalDeleteAttachmentFile(response.AttachmentFileId);
                return null;
            }

            // The set id is resolved, but the file's own id is not. The lookup uses the reply's
            // AttachmentFileId as it stands.
            var originalData = GetOriginalDataOrNull(response, resolvedAttachmentFileSetId.Value);

            // The copy leaves originalData unchanged for the later hooks. Fields assigned below
            // take the reply's values; all other fields keep their stored values, or defaults for
            // a new file.
            var updatedData = originalData?.ShallowClone() ?? new();
            updatedData.AttachmentFileSetId = resolvedAttachmentFileSetId.Value;
            updatedData.UploaderUserId = response.UploaderUserId;
            updatedData.Name = response.Name;
            updatedData.MimeType = response.MimeType;
            updatedData.ImageWidth = response.ImageWidth;
            updatedData.ImageHeight = response.ImageHeight;
            updatedData.Position = response.Position;
            updatedData.ClientAttachedAt = response.ClientAttachedAt;
            updatedData.ClientCreatedAt = response.ClientCreatedAt;
            updatedData.ClientUpdatedAt = response.ClientUpdatedAt;
            updatedData.ClientDeletedAt = response.ClientDeletedAt;

            // If this returns null, the reply is rejected and the local file is deleted, just as
            // after a failed validation.
            updatedData = CorrectUpdatedDataOrNull(updatedData, response, originalData);
            if (updatedData == null)
            {
                OnResponseRejecting(response, $"{nameof(CorrectUpdatedDataOrNull)} return null.");
                Repository.PhysicalDeleteAttachmentFile(response.AttachmentFileId);
                return null;
            }

            // Only a missing row is inserted; a soft-deleted file is updated. In both branches the
            // server-id and Synchronized call follows the write.
            if (originalData == null)
            {
                Repository.Insert(updatedData);
                Repository.UpdateAttachmentFileServerIdAndSynchronizationState(
                    updatedData.AttachmentFileId,
                    response.AttachmentFileId,
                    SynchronizationState.Synchronized);
            }
            else
            {
                Repository.Update(updatedData);
                Repository.UpdateAttachmentFileServerIdAndSynchronizationState(
                    updatedData.AttachmentFileId,
                    response.AttachmentFileId,
                    SynchronizationState.Synchronized);
            }

            // PostProcess sees originalData as null after an insert.
            PostProcess(updatedData, response, originalData);
            return updatedData;
        }

        protected virtual AttachmentFileData? GetOriginalDataOrNull(
            AttachmentFileResponse response,
            ClientAttachmentFileSetId? attachmentFileSetId)
        {
            // The resolved set id is unused here but passed so overrides can use it. Soft-deleted
            // files are matched too.
            return Repository.GetAttachmentFileDataOrNull(response.AttachmentFileId, ignoreDeleted: false);
        }

        protected virtual OperationResult<ClientAttachmentFileSetId?> ResolveAttachmentFileSetIdOrNull(AttachmentFileResponse response)
        {
            if (response.AttachmentFileSetId == null)
            {
                return OperationResult.Success<ClientAttachmentFileSetId?>(null);
            }

            var resolvedIdOrNull = OutboundIdResolver.ResolveServerAttachmentFileSetIdOrNull(response.AttachmentFileSetId.Value, Repository, nullIfDeleted: true);
            if (resolvedIdOrNull == null)
            {
                return OperationResult.Failure<ClientAttachmentFileSetId?>("ID resolving failed: AttachmentFileSetId");
            }

            return OperationResult.Success<ClientAttachmentFileSetId?>(resolvedIdOrNull.Value);
        }
    }
}
