/*
 * Merges one server stamp-history response into the local repository. After validation, the stored
 * row found by the response's id is cloned, or a new row is created, and the server fields are
 * copied in. CorrectUpdatedDataOrNull may then adjust or veto the result. Any other row for the
 * same StampId is deleted, and the row is inserted or updated. It is marked Synchronized with its
 * server id and passed to PostProcess.
 */
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;
using JetBrains.Annotations;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public abstract class UserStampHistoryResponseReceptorBase : SyncResponseReceptorBase<UserStampHistoryResponse, UserStampHistoryData>
    {
        protected UserStampHistoryResponseReceptorBase(UserId userId, [NotNull] IOutboundSyncRepositoryImpl repository)
            : base(userId, repository) { }

        public override UserStampHistoryData? UpdateBySyncResponse([NotNull] UserStampHistoryResponse response)
        {
            // A rejection here, like a later veto, physically deletes the row with the response's
            // id and returns null, so nothing is applied.
            if (!ValidateSyncResponse(response))
            {
                OnResponseRejecting(response, "Validation failed.");
                Repository.PhysicalDeleteUserStampHistory(response.UserStampHistoryId);
                return null;
            }

            var originalData = GetOriginalDataOrNull(response);
            // The clone, not originalData, receives the server values, so the stored version
            // reaches CorrectUpdatedDataOrNull and PostProcess unchanged.
            var updatedData = originalData?.ShallowClone() ?? new UserStampHistoryData();
            updatedData.UserId = UserId;
            updatedData.StampId = response.StampId;
            updatedData.LastUsedAt = response.LastUsedAt;
            updatedData.ClientCreatedAt = response.ClientCreatedAt;
            updatedData.ClientUpdatedAt = response.ClientUpdatedAt;
            updatedData.ClientDeletedAt = response.ClientDeletedAt;
            updatedData = CorrectUpdatedDataOrNull(updatedData, response, originalData);
            if (updatedData == null)
            {
                OnResponseRejecting(response, "CorrectUpdatedDataOrNull return null.");
                Repository.PhysicalDeleteUserStampHistory(response.UserStampHistoryId);
                return null;
            }

            {
                // StampId is kept unique: for example, if local row A matches by id and row B also
                // has StampId 5, B is deleted and A is updated.
                var dataByOptionalKey = Repository.GetUserStampHistoryDataByStampIdOrNull(response.StampId, false);
                if (dataByOptionalKey != null && dataByOptionalKey.UserStampHistoryId != updatedData.UserStampHistoryId)
                {
                    Repository.PhysicalDeleteUserStampHistory(dataByOptionalKey.UserStampHistoryId);
                }
            }

            if (originalData == null)
            {
                Repository.Insert(updatedData);
                Repository.UpdateUserStampHistoryServerIdAndSynchronizationState(updatedData.UserStampHistoryId, response.UserStampHistoryId, SynchronizationState.Synchronized);
            }
            else
            {
                Repository.Update(updatedData);
                Repository.UpdateUserStampHistoryServerIdAndSynchronizationState(updatedData.UserStampHistoryId, response.UserStampHistoryId, SynchronizationState.Synchronized);
            }
            PostProcess(updatedData, response, originalData);
            return updatedData;
        }

        /// <summary>
        /// Virtual hook for finding the stored row; by default it looks up by the response's id.
        /// </summary>
        protected virtual UserStampHistoryData? GetOriginalDataOrNull([NotNull] UserStampHistoryResponse response)
        {
            return Repository.GetUserStampHistoryDataOrNull(response.UserStampHistoryId, false);
        }
    }
}
