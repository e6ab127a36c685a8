/*
 * Merges one server sync response for a user's attachment-file preference into the local store. It
 * validates the response and maps the server attachment file id to a client id, then applies the
 * response fields to a copy of the existing row. It makes sure only one row per user and
 * attachment file remains, writes the row, and marks it synchronized with its server id. If any
 * step fails, the rejection is reported, the record keyed by the response's preference id is
 * physically deleted, and null is returned.
 */
#nullable enable
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;
using JetBrains.Annotations;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public abstract class UserAttachmentFilePreferenceResponseReceptorBase : SyncResponseReceptorBase<UserAttachmentFilePreferenceResponse, UserAttachmentFilePreferenceData>
    {
        protected UserAttachmentFilePreferenceResponseReceptorBase(UserId userId, [NotNull] IOutboundSyncRepositoryImpl repository) : base(userId, repository)
        {
        }

        public override UserAttachmentFilePreferenceData? UpdateBySyncResponse([NotNull] UserAttachmentFilePreferenceResponse response)
        {
            if (!ValidateSyncResponse(response))
            {
                OnResponseRejecting(response, "Validation failed.");
                Repository.PhysicalDeleteUserAttachmentFilePreference(response.UserAttachmentFilePreferenceId);
                return null;
            }
            // A failed mapping stops processing, and its ErrorMessage becomes the rejection
            // reason.
            var attachmentFileIdValidateResult = ResolveAttachmentFileIdOrNull(response);
            if (!attachmentFileIdValidateResult.IsSucceeded)
            {
                OnResponseRejecting(response, attachmentFileIdValidateResult.ErrorMessage);
                Repository.PhysicalDeleteUserAttachmentFilePreference(response.UserAttachmentFilePreferenceId);
                return null;
            }

            var attachmentFileId = attachmentFileIdValidateResult.Value;

            var data = GetOriginalDataOrNull(response, attachmentFileId);
            // The clone leaves data as the original for CorrectUpdatedDataOrNull and PostProcess.
            // Unassigned fields keep their earlier values or a new object's defaults.
            var sourceData = data?.ShallowClone() ?? new UserAttachmentFilePreferenceData();
            sourceData.UserId = UserId;
            sourceData.AttachmentFileId = attachmentFileId;
            sourceData.AdditionalInformationKey = response.AdditionalInformationKey;
            sourceData.ClientCreatedAt = response.ClientCreatedAt;
            sourceData.ClientUpdatedAt = response.ClientUpdatedAt;
            sourceData.ClientDeletedAt = response.ClientDeletedAt;
            sourceData = CorrectUpdatedDataOrNull(sourceData, response, data);
            if (sourceData == null)
            {
                OnResponseRejecting(response, "CorrectUpdatedDataOrNull return null.");
                Repository.PhysicalDeleteUserAttachmentFilePreference(response.UserAttachmentFilePreferenceId);
                return null;
            }

            // Another row for the same user and attachment file, under a different preference id,
            // is deleted before the write. For example, if the response is new (data is null) but
            // local row P already covers that file, P is removed and sourceData is inserted. If
            // the candidate is sourceData's own row, it is kept.
            var candidate = Repository.GetUserAttachmentFilePreferenceDataByUserIdAndAttachmentFileIdOrNull(UserId, attachmentFileId, false);
            if (candidate != null && candidate.UserAttachmentFilePreferenceId != sourceData.UserAttachmentFilePreferenceId)
            {
                Repository.PhysicalDeleteUserAttachmentFilePreference(candidate.UserAttachmentFilePreferenceId);
            }
            if (data == null)
            {
                Repository.Insert(sourceData);
                // Pairs the local id read from sourceData after the write with the response's
                // server id, and sets the Synchronized state.
                Repository.UpdateUserAttachmentFilePreferenceServerIdAndSynchronizationState(sourceData.UserAttachmentFilePreferenceId, response.UserAttachmentFilePreferenceId, SynchronizationState.Synchronized);
            }
            else
            {
                Repository.Update(sourceData);
                Repository.UpdateUserAttachmentFilePreferenceServerIdAndSynchronizationState(sourceData.UserAttachmentFilePreferenceId, response.UserAttachmentFilePreferenceId, SynchronizationState.Synchronized);
            }

            PostProcess(sourceData, response, data);

            return sourceData;
        }

        /// <summary>
        /// The default lookup uses only the response's preference id. attachmentFileId is passed
        /// for overrides.
        /// </summary>
        protected virtual UserAttachmentFilePreferenceData? GetOriginalDataOrNull([NotNull] UserAttachmentFilePreferenceResponse response, ClientAttachmentFileId attachmentFileId)
        {
            return Repository.GetUserAttachmentFilePreferenceDataOrNull(response.UserAttachmentFilePreferenceId, false);
        }

        [NotNull]
        protected virtual OperationResult<ClientAttachmentFileId> ResolveAttachmentFileIdOrNull([NotNull] UserAttachmentFilePreferenceResponse response)
        {
            var clientAttachmentFileId = OutboundIdResolver.ResolveServerAttachmentFileIdOrNull(response.AttachmentFileId, Repository, false);
            if (clientAttachmentFileId == null)
            {
                return OperationResult.Failure<ClientAttachmentFileId>("ID resolving failed: AttachmentFileId");
            }
            return OperationResult.Success(clientAttachmentFileId.Value);
        }
    }
}
