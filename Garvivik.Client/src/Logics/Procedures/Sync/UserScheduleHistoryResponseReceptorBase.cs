/*
 * Applies a server sync response for a user's schedule history entry to the local repository.
 * UpdateBySyncResponse validates the response, then resolves its server calendar id and schedule
 * id to client ids, in that order. It loads any local row, copies the resolved ids and timestamps
 * onto a clone or a new object, and lets CorrectUpdatedDataOrNull adjust or refuse the result. It
 * then inserts or updates the row as Synchronized and calls PostProcess. Validation failure,
 * either unresolved id and a refusal all delete the local row for the response's id and return
 * null.
 */
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public abstract class UserScheduleHistoryResponseReceptorBase : SyncResponseReceptorBase<UserScheduleHistoryResponse, UserScheduleHistoryData>
    {
        protected UserScheduleHistoryResponseReceptorBase(UserId userId, [NotNull] IOutboundSyncRepositoryImpl repository) : base(userId, repository)
        {
        }

        public override UserScheduleHistoryData UpdateBySyncResponse([NotNull] UserScheduleHistoryResponse response)
        {
            // レスポンスの検証
            if (!ValidateSyncResponse(response))
            {
                OnResponseRejecting(response, "Validation failed.");
                Repository.PhysicalDeleteUserScheduleHistory(response.UserScheduleHistoryId);
                return null;
            }

            // 各フィールドのID解決を試みる
            var resolvedCalendarIdResult = ResolveCalendarIdOrNull(response);
            // The calendar id is resolved first. When it fails, the schedule id is never resolved,
            // and the rejection carries the calendar failure message.
            if (!resolvedCalendarIdResult.IsSucceeded)
            {
                OnResponseRejecting(response, resolvedCalendarIdResult.ErrorMessage);
                Repository.PhysicalDeleteUserScheduleHistory(response.UserScheduleHistoryId);
                return null;
            }

            // Reached only with a resolved calendar id. A failure here deletes the local row in
            // the same way, with the schedule failure message.
            var resolvedScheduleIdResult = ResolveScheduleIdOrNull(response);
            if (!resolvedScheduleIdResult.IsSucceeded)
            {
                OnResponseRejecting(response, resolvedScheduleIdResult.ErrorMessage);
                Repository.PhysicalDeleteUserScheduleHistory(response.UserScheduleHistoryId);
                return null;
            }

            // 既存データの取得を試みる
            var originalData = GetOriginalDataOrNull(response, resolvedCalendarIdResult.Value, resolvedScheduleIdResult.Value);

            // データの作成
            var partialUpdatedData = originalData?.ShallowClone() ?? new UserScheduleHistoryData();
            // Only the two resolved client ids and the three timestamps come from the response.
            // Other fields keep what ShallowClone returns from the stored row, or a new object's
            // defaults.
            partialUpdatedData.UserId = UserId;
            partialUpdatedData.CalendarId = resolvedCalendarIdResult.Value;
            partialUpdatedData.ScheduleId = resolvedScheduleIdResult.Value;
            partialUpdatedData.ClientCreatedAt = response.ClientCreatedAt;
            partialUpdatedData.ClientUpdatedAt = response.ClientUpdatedAt;
            partialUpdatedData.ClientDeletedAt = response.ClientDeletedAt;
            // CorrectUpdatedDataOrNull receives both the new and the stored data, and null means
            // the response is refused.
            var updatedDataOrNull = CorrectUpdatedDataOrNull(partialUpdatedData, response, originalData);
            if (updatedDataOrNull == null)
            {
                OnResponseRejecting(response, "CorrectUpdatedDataOrNull return null.");
                Repository.PhysicalDeleteUserScheduleHistory(response.UserScheduleHistoryId);
                return null;
            }

            // 更新クエリのバッチを作成
            if (originalData == null)
            {
                // A row found by response id is updated, otherwise one is inserted. In both cases
                // the response id is recorded as the server id and the state set to Synchronized.
                Repository.Insert(updatedDataOrNull);
                Repository.UpdateUserScheduleHistoryServerIdAndSynchronizationState(updatedDataOrNull.UserScheduleHistoryId, response.UserScheduleHistoryId, SynchronizationState.Synchronized);
            }
            else
            {
                Repository.Update(updatedDataOrNull);
                Repository.UpdateUserScheduleHistoryServerIdAndSynchronizationState(updatedDataOrNull.UserScheduleHistoryId, response.UserScheduleHistoryId, SynchronizationState.Synchronized);
            }

            // 後処理
            PostProcess(updatedDataOrNull, response, originalData);
            return updatedDataOrNull;
        }

        /// <summary>
        /// This default does not use either resolved id and looks the row up by the response's id;
        /// overrides receive both ids.
        /// </summary>
        protected virtual UserScheduleHistoryData GetOriginalDataOrNull([NotNull] UserScheduleHistoryResponse response, ClientCalendarId calendarId, ClientScheduleId scheduleId)
        {
            return Repository.GetUserScheduleHistoryDataOrNull(response.UserScheduleHistoryId, false);
        }

        [NotNull]
        protected virtual OperationResult<ClientCalendarId> ResolveCalendarIdOrNull([NotNull] UserScheduleHistoryResponse response)
        {
            // An id the resolver cannot map comes back without a value and becomes a failure
            // result whose message names CalendarId.
            var calendarId = OutboundIdResolver.ResolveServerCalendarIdOrNull(response.CalendarId, Repository, false);
            if (!calendarId.HasValue)
            {
                return OperationResult.Failure<ClientCalendarId>("ID resolving failed: CalendarId");
            }

            return OperationResult.Success(calendarId.Value);
        }

        [NotNull]
        protected virtual OperationResult<ClientScheduleId> ResolveScheduleIdOrNull([NotNull] UserScheduleHistoryResponse response)
        {
            // The schedule id goes through the same mapping, and its failure message names
            // ScheduleId.
            var scheduleId = OutboundIdResolver.ResolveServerScheduleIdOrNull(response.ScheduleId, Repository, false);
            if (!scheduleId.HasValue)
            {
                return OperationResult.Failure<ClientScheduleId>("ID resolving failed: ScheduleId");
            }

            return OperationResult.Success(scheduleId.Value);
        }
    }
}
