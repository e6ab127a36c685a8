/*
 * Applies a server sync response for a user's external schedule history entry to the local
 * repository. UpdateBySyncResponse first validates the response, then maps the server external
 * calendar id to a client id through ResolveExternalCalendarIdOrNull. Only with that id does it
 * load any local row, build the updated object and pass it through CorrectUpdatedDataOrNull. It
 * then inserts or updates the row as Synchronized and calls PostProcess. Validation failure, an
 * unresolved calendar id and a refusal by the correction step each delete the local row for the
 * response's id and return null.
 */
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public abstract class UserExternalScheduleHistoryResponseReceptorBase : SyncResponseReceptorBase<UserExternalScheduleHistoryResponse, UserExternalScheduleHistoryData>
    {
        protected UserExternalScheduleHistoryResponseReceptorBase(UserId userId, [NotNull] IOutboundSyncRepositoryImpl repository) : base(userId, repository)
        {
        }

        public override UserExternalScheduleHistoryData UpdateBySyncResponse([NotNull] UserExternalScheduleHistoryResponse response)
        {
            // レスポンスの検証
            if (!ValidateSyncResponse(response))
            {
                // Returning null here skips ID resolution, the lookup and the write.
                OnResponseRejecting(response, "Validation failed.");
                Repository.PhysicalDeleteUserExternalScheduleHistory(response.UserExternalScheduleHistoryId);
                return null;
            }

            // 各フィールドのID解決を試みる
            var externalCalendarIdResult = ResolveExternalCalendarIdOrNull(response);
            // Resolution comes before the lookup because both GetOriginalDataOrNull and the
            // ExternalCalendarId field take the client-side id. The server id in the response is
            // not stored in that field.
            if (!externalCalendarIdResult.IsSucceeded)
            {
                // The failure message comes from the resolver, names the field that could not be
                // resolved, and becomes the rejection reason.
                OnResponseRejecting(response, externalCalendarIdResult.ErrorMessage);
                Repository.PhysicalDeleteUserExternalScheduleHistory(response.UserExternalScheduleHistoryId);
                return null;
            }

            // 既存データの取得を試みる
            var originalData = GetOriginalDataOrNull(response, externalCalendarIdResult.Value);

            // データの作成
            var partialUpdatedData = originalData?.ShallowClone() ?? new UserExternalScheduleHistoryData();
            // Unassigned fields keep what ShallowClone returns from the stored row, or the new
            // object's defaults. originalData itself is passed on to the correction and
            // post-processing hooks.
            partialUpdatedData.UserId = UserId;
            partialUpdatedData.CalendarType = response.CalendarType;
            partialUpdatedData.ExternalCalendarId = externalCalendarIdResult.Value;
            partialUpdatedData.ScheduleIdentifier = response.ScheduleIdentifier;
            partialUpdatedData.ClientCreatedAt = response.ClientCreatedAt;
            partialUpdatedData.ClientUpdatedAt = response.ClientUpdatedAt;
            partialUpdatedData.ClientDeletedAt = response.ClientDeletedAt;
            // A null result refuses the response; otherwise the returned object, not
            // partialUpdatedData, is what gets written.
            var updatedDataOrNull = CorrectUpdatedDataOrNull(partialUpdatedData, response, originalData);
            if (updatedDataOrNull == null)
            {
                OnResponseRejecting(response, "CorrectUpdatedDataOrNull return null.");
                Repository.PhysicalDeleteUserExternalScheduleHistory(response.UserExternalScheduleHistoryId);
                return null;
            }

            // 更新クエリのバッチを作成
            if (originalData == null)
            {
                // A row found by response id is updated, otherwise a new one is inserted. Either
                // way the response id is recorded as the server id and the state set to
                // Synchronized.
                Repository.Insert(updatedDataOrNull);
                Repository.UpdateUserExternalScheduleHistoryServerIdAndSynchronizationState(updatedDataOrNull.UserExternalScheduleHistoryId, response.UserExternalScheduleHistoryId, SynchronizationState.Synchronized);
            }
            else
            {
                Repository.Update(updatedDataOrNull);
                Repository.UpdateUserExternalScheduleHistoryServerIdAndSynchronizationState(updatedDataOrNull.UserExternalScheduleHistoryId, response.UserExternalScheduleHistoryId, SynchronizationState.Synchronized);
            }

            // 後処理
            PostProcess(updatedDataOrNull, response, originalData);
            return updatedDataOrNull;
        }

        /// <summary>
        /// This default lookup does not use the resolved calendar id and goes by the response's id;
        /// overrides receive the calendar id too.
        /// </summary>
        protected virtual UserExternalScheduleHistoryData GetOriginalDataOrNull([NotNull] UserExternalScheduleHistoryResponse response, ClientExternalCalendarId externalCalendarId)
        {
            return Repository.GetUserExternalScheduleHistoryDataOrNull(response.UserExternalScheduleHistoryId, false);
        }

        [NotNull]
        protected virtual OperationResult<ClientExternalCalendarId> ResolveExternalCalendarIdOrNull([NotNull] UserExternalScheduleHistoryResponse response)
        {
            // The server external calendar id is mapped to a client id. An id with no value
            // becomes a failure result rather than null, so callers test IsSucceeded instead of
            // checking for null.
            var externalCalendarId = OutboundIdResolver.ResolveServerExternalCalendarIdOrNull(response.ExternalCalendarId, Repository, false);
            if (!externalCalendarId.HasValue)
            {
                return OperationResult.Failure<ClientExternalCalendarId>("ID resolving failed: ExternalCalendarId");
            }

            return OperationResult.Success(externalCalendarId.Value);
        }
    }
}
