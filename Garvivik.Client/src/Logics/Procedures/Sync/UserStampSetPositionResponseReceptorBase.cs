/*
 * Merges one server stamp-set position response into local storage, carrying the position, hidden
 * flag and download time. UpdateBySyncResponse validates the response, clones the stored row or
 * starts a new one, and copies in the server fields. CorrectUpdatedDataOrNull may then change or
 * refuse the result. It then removes any other row for the same StampSetId, inserts or updates,
 * records the server id with state Synchronized, and calls PostProcess.
 */
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;
using JetBrains.Annotations;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public abstract class UserStampSetPositionResponseReceptorBase : SyncResponseReceptorBase<UserStampSetPositionResponse, UserStampSetPositionData>
    {
        protected UserStampSetPositionResponseReceptorBase(UserId userId, [NotNull] IOutboundSyncRepositoryImpl repository)
            : base(userId, repository) { }

        public override UserStampSetPositionData? UpdateBySyncResponse([NotNull] UserStampSetPositionResponse response)
        {
            // A validation failure and a null from CorrectUpdatedDataOrNull end the same way: the
            // response is reported, the row with its id is physically deleted, and null is
            // returned.
            if (!ValidateSyncResponse(response))
            {
                OnResponseRejecting(response, "Validation failed.");
                Repository.PhysicalDeleteUserStampSetPosition(response.UserStampSetPositionId);
                return null;
            }

            var originalData = GetOriginalDataOrNull(response);
            // Server values are written to the clone, so the stored version stays intact for
            // CorrectUpdatedDataOrNull and PostProcess.
            var updatedData = originalData?.ShallowClone() ?? new UserStampSetPositionData();
            updatedData.UserId = UserId;
            updatedData.StampSetId = response.StampSetId;
            updatedData.Position = response.Position;
            updatedData.Hidden = response.Hidden;
            updatedData.DownloadedAt = response.DownloadedAt;
            updatedData.ClientCreatedAt = response.ClientCreatedAt;
            updatedData.ClientUpdatedAt = response.ClientUpdatedAt;
            updatedData.ClientDeletedAt = response.ClientDeletedAt;
            updatedData = CorrectUpdatedDataOrNull(updatedData, response, originalData);
            if (updatedData == null)
            {
                OnResponseRejecting(response, "CorrectUpdatedDataOrNull return null.");
                Repository.PhysicalDeleteUserStampSetPosition(response.UserStampSetPositionId);
                return null;
            }

            {
                // Enforces one row per StampSetId: a different row holding it is deleted before
                // this one is written, so an insert cannot leave two rows for one stamp set.
                var dataByOptionalKey = Repository.GetUserStampSetPositionDataByStampSetIdOrNull(response.StampSetId, false);
                if (dataByOptionalKey != null && dataByOptionalKey.UserStampSetPositionId != updatedData.UserStampSetPositionId)
                {
                    Repository.PhysicalDeleteUserStampSetPosition(dataByOptionalKey.UserStampSetPositionId);
                }
            }

            // Insert or Update follows whether a stored row was found; both branches then link the
            // local row to the server id and mark it Synchronized.
            if (originalData == null)
            {
                Repository.Insert(updatedData);
                Repository.UpdateUserStampSetPositionServerIdAndSynchronizationState(updatedData.UserStampSetPositionId, response.UserStampSetPositionId, SynchronizationState.Synchronized);
            }
            else
            {
                Repository.Update(updatedData);
                Repository.UpdateUserStampSetPositionServerIdAndSynchronizationState(updatedData.UserStampSetPositionId, response.UserStampSetPositionId, SynchronizationState.Synchronized);
            }
            PostProcess(updatedData, response, originalData);
            return updatedData;
        }

        /// <summary>
        /// Default lookup by the response's id; overrides can match the stored row another way.
        /// </summary>
        protected virtual UserStampSetPositionData? GetOriginalDataOrNull([NotNull] UserStampSetPositionResponse response)
        {
            return Repository.GetUserStampSetPositionDataOrNull(response.UserStampSetPositionId, false);
        }
    }
}
