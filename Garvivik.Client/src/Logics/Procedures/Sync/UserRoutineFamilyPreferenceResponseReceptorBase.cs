/*
 * Applies a server sync response for a user's preference on a routine family, either a routine or
 * an anomaly routine, to the local repository. UpdateBySyncResponse validates the response, then
 * has subclasses resolve the routine family to a client id through the abstract
 * ResolveRoutineFamilyIdOrNull. It loads any local row, then builds and corrects the updated
 * object. Before inserting or updating as Synchronized and calling PostProcess, it removes any
 * other row already stored for the same routine family type and id. Each failure deletes the local
 * row for the response's id and returns null.
 */
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public abstract class UserRoutineFamilyPreferenceResponseReceptorBase : SyncResponseReceptorBase<UserRoutineFamilyPreferenceResponse, UserRoutineFamilyPreferenceData>
    {
        protected UserRoutineFamilyPreferenceResponseReceptorBase(UserId userId, [NotNull] IOutboundSyncRepositoryImpl repository) : base(userId, repository)
        {
        }

        public override UserRoutineFamilyPreferenceData UpdateBySyncResponse([NotNull] UserRoutineFamilyPreferenceResponse response)
        {
            // レスポンスの検証
            if (!ValidateSyncResponse(response))
            {
                OnResponseRejecting(response, "Validation failed.");
                Repository.PhysicalDeleteUserRoutineFamilyPreference(response.UserRoutineFamilyPreferenceId);
                return null;
            }

            // ID解決
            var resolvedRoutineFamilyIdResult = ResolveRoutineFamilyIdOrNull(response);
            // Resolution must succeed before the lookup and the build, because RoutineFamilyId
            // stores the client-side id. The failure message becomes the rejection reason.
            if (!resolvedRoutineFamilyIdResult.IsSucceeded)
            {
                OnResponseRejecting(response, resolvedRoutineFamilyIdResult.ErrorMessage);
                Repository.PhysicalDeleteUserRoutineFamilyPreference(response.UserRoutineFamilyPreferenceId);
                return null;
            }

            // 既存データの取得を試みる
            var originalData = GetOriginalDataOrNull(response, resolvedRoutineFamilyIdResult.Value);

            // データの作成
            var updatedData = originalData?.ShallowClone() ?? new UserRoutineFamilyPreferenceData();
            // Fields are set on what ShallowClone returns, or on a new object. originalData is
            // passed separately to CorrectUpdatedDataOrNull and PostProcess.
            updatedData.UserId = UserId;
            updatedData.RoutineFamilyType = response.RoutineFamilyType;
            updatedData.RoutineFamilyId = resolvedRoutineFamilyIdResult.Value;
            updatedData.Color = response.Color;
            updatedData.IsStarred = response.IsStarred;
            updatedData.ClientCreatedAt = response.ClientCreatedAt;
            updatedData.ClientUpdatedAt = response.ClientUpdatedAt;
            updatedData.ClientDeletedAt = response.ClientDeletedAt;
            var updatedDataOrNull = CorrectUpdatedDataOrNull(updatedData, response, originalData);
            if (updatedDataOrNull == null)
            {
                OnResponseRejecting(response, "CorrectUpdatedDataOrNull return null.");
                Repository.PhysicalDeleteUserRoutineFamilyPreference(response.UserRoutineFamilyPreferenceId);
                return null;
            }

            // 重複データを検知して削除
            var relatedData = Repository.GetUserRoutineFamilyPreferenceDataByRoutineFamilyTypeAndRoutineFamilyIdOrNull(response.RoutineFamilyType, resolvedRoutineFamilyIdResult.Value, false);
            // The lookup uses the response's type and the resolved id, not the corrected object's
            // fields. A stored row for that pair is deleted only when it is a different row. For
            // example, if it has id 7 and the row being written has id 9, row 7 is deleted; if
            // both are 7, it is kept and updated below.
            if (relatedData != null && relatedData.UserRoutineFamilyPreferenceId != updatedDataOrNull.UserRoutineFamilyPreferenceId)
            {
                // Deleting before the write means the other row for this routine family pair is
                // gone before the response's row is inserted or updated.
                Repository.PhysicalDeleteUserRoutineFamilyPreference(relatedData.UserRoutineFamilyPreferenceId);
            }

            // 更新クエリのバッチを作成
            if (originalData == null)
            {
                // The choice between insert and update depends only on whether the lookup by
                // response id found a row, not on the duplicate handled above.
                Repository.Insert(updatedDataOrNull);
                Repository.UpdateUserRoutineFamilyPreferenceServerIdAndSynchronizationState(updatedDataOrNull.UserRoutineFamilyPreferenceId, response.UserRoutineFamilyPreferenceId, SynchronizationState.Synchronized);
            }
            else
            {
                Repository.Update(updatedDataOrNull);
                Repository.UpdateUserRoutineFamilyPreferenceServerIdAndSynchronizationState(updatedDataOrNull.UserRoutineFamilyPreferenceId, response.UserRoutineFamilyPreferenceId, SynchronizationState.Synchronized);
            }

            // 後処理
            PostProcess(updatedDataOrNull, response, originalData);
            return updatedDataOrNull;
        }

        /// <summary>
        /// Subclasses resolve the routine family the response points to into either a client
        /// routine id or a client anomaly routine id. A failure result, not null, signals that it
        /// could not be resolved.
        /// </summary>
        [NotNull]
        protected abstract OperationResult<AnyOfObjectId<ClientRoutineId, ClientAnomalyRoutineId>> ResolveRoutineFamilyIdOrNull([NotNull] UserRoutineFamilyPreferenceResponse response);

        /// <summary>
        /// By default the resolved routine family id is ignored and the row is found by the
        /// response's own id; overrides receive both.
        /// </summary>
        protected virtual UserRoutineFamilyPreferenceData GetOriginalDataOrNull([NotNull] UserRoutineFamilyPreferenceResponse response, AnyOfObjectId<ClientRoutineId, ClientAnomalyRoutineId> routineFamilyId)
        {
            return Repository.GetUserRoutineFamilyPreferenceDataOrNull(response.UserRoutineFamilyPreferenceId, false);
        }
    }
}
