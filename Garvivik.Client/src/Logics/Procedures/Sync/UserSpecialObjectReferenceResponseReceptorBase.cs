/*
 * Applies one server sync response for a special object reference to the local repository.
 * UpdateBySyncResponse validates the response and has the subclass resolve the referenced local
 * object. It builds the new row from the stored one or from scratch, and CorrectUpdatedDataOrNull
 * may adjust or veto it. It then clears any other row with the same reference type, inserts or
 * updates, stores the server id and calls PostProcess. Every rejection is reported through
 * OnResponseRejecting, physically deletes by the response's id and returns null.
 */
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;
using JetBrains.Annotations;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public abstract class UserSpecialObjectReferenceResponseReceptorBase : SyncResponseReceptorBase<UserSpecialObjectReferenceResponse, UserSpecialObjectReferenceData>
    {
        /// <summary>
        /// Subclasses map the response to a local id of one of seven object kinds; a failed
        /// result's message becomes the rejection reason.
        /// </summary>
        [NotNull] protected abstract OperationResult<AnyOfObjectId<ClientCalendarId, ClientProjectFolderId, ClientProjectId, ClientNoteFolderId, ClientNotebookId, ClientDiarybookId, ClientCalendarSetId>> ResolveObjectIdOrNull([NotNull] UserSpecialObjectReferenceResponse response);

        protected UserSpecialObjectReferenceResponseReceptorBase(UserId userId, [NotNull] IOutboundSyncRepositoryImpl repository)
            : base(userId, repository) { }

        public override UserSpecialObjectReferenceData? UpdateBySyncResponse([NotNull] UserSpecialObjectReferenceResponse response)
        {
            if (!ValidateSyncResponse(response))
            {
                OnResponseRejecting(response, "Validation failed.");
                Repository.PhysicalDeleteUserSpecialObjectReference(response.UserSpecialObjectReferenceId);
                return null;
            }

            var objectIdResult = ResolveObjectIdOrNull(response);
            if (!objectIdResult.IsSucceeded)
            {
                OnResponseRejecting(response, objectIdResult.ErrorMessage);
                Repository.PhysicalDeleteUserSpecialObjectReference(response.UserSpecialObjectReferenceId);
                return null;
            }

            var originalData = GetOriginalDataOrNull(response, objectIdResult.Value);
            // Server values go onto a shallow clone, so originalData still holds the stored values
            // when it is passed to CorrectUpdatedDataOrNull and PostProcess.
            var updatedData = originalData?.ShallowClone() ?? new UserSpecialObjectReferenceData();
            updatedData.UserId = UserId;
            updatedData.ObjectReferenceType = response.ObjectReferenceType;
            updatedData.ObjectId = objectIdResult.Value;
            updatedData.ClientCreatedAt = response.ClientCreatedAt;
            updatedData.ClientUpdatedAt = response.ClientUpdatedAt;
            updatedData.ClientDeletedAt = response.ClientDeletedAt;
            updatedData = CorrectUpdatedDataOrNull(updatedData, response, originalData);
            if (updatedData == null)
            {
                OnResponseRejecting(response, "CorrectUpdatedDataOrNull return null.");
                Repository.PhysicalDeleteUserSpecialObjectReference(response.UserSpecialObjectReferenceId);
                return null;
            }

            {
                // ObjectReferenceType acts as a unique key: if a row with a different id already
                // holds the same type, that row is removed before the write, so only this row
                // keeps the type.
                var dataByOptionalKey = Repository.GetUserSpecialObjectReferenceDataByObjectReferenceTypeOrNull(response.ObjectReferenceType, false);
                if (dataByOptionalKey != null && dataByOptionalKey.UserSpecialObjectReferenceId != updatedData.UserSpecialObjectReferenceId)
                {
                    Repository.PhysicalDeleteUserSpecialObjectReference(dataByOptionalKey.UserSpecialObjectReferenceId);
                }
            }

            // Whether a stored row was found decides between Insert and Update; either way the
            // server id is then written for the local row, and no synchronization state is set
            // here.
            if (originalData == null)
            {
                Repository.Insert(updatedData);
                Repository.UpdateUserSpecialObjectReferenceServerId(updatedData.UserSpecialObjectReferenceId, response.UserSpecialObjectReferenceId);
            }
            else
            {
                Repository.Update(updatedData);
                Repository.UpdateUserSpecialObjectReferenceServerId(updatedData.UserSpecialObjectReferenceId, response.UserSpecialObjectReferenceId);
            }
            PostProcess(updatedData, response, originalData);
            return updatedData;
        }

        /// <summary>
        /// Looks up the stored row by the response's id; objectId is not used here but is passed on
        /// for overrides.
        /// </summary>
        protected virtual UserSpecialObjectReferenceData? GetOriginalDataOrNull([NotNull] UserSpecialObjectReferenceResponse response, AnyOfObjectId<ClientCalendarId, ClientProjectFolderId, ClientProjectId, ClientNoteFolderId, ClientNotebookId, ClientDiarybookId, ClientCalendarSetId> objectId)
        {
            return Repository.GetUserSpecialObjectReferenceDataOrNull(response.UserSpecialObjectReferenceId, false);
        }
    }
}
