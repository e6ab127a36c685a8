/*
 * Merges a server sync response for a read-only calendar preference into the local store.
 * UpdateBySyncResponse validates the response, loads any existing local record through the
 * overridable GetOriginalDataOrNull, and copies the response fields onto a shallow clone of that
 * record or onto a new one. CorrectUpdatedDataOrNull can then adjust the record or veto it. A
 * failed validation or a veto logs a rejection and physically deletes the local record. Otherwise
 * any other record for the same calendar is removed, the record is inserted or updated and linked
 * to its server id, and PostProcess runs before the record is returned.
 */
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    /// <summary>
    /// Base receptor for read-only calendar preferences; a read-only calendar keeps only one local
    /// preference, and older duplicates are removed.
    /// </summary>
    public abstract class UserReadOnlyCalendarPreferenceResponseReceptorBase : SyncResponseReceptorBase<UserReadOnlyCalendarPreferenceResponse, UserReadOnlyCalendarPreferenceData>
    {
        protected UserReadOnlyCalendarPreferenceResponseReceptorBase(UserId userId, [NotNull] IOutboundSyncRepositoryImpl repository) : base(userId, repository)
        {
        }

        public override UserReadOnlyCalendarPreferenceData UpdateBySyncResponse([NotNull] UserReadOnlyCalendarPreferenceResponse response)
        {
            // レスポンスの検証
            if (!ValidateSyncResponse(response))
            {
                OnResponseRejecting(response, "Validation failed.");
                // The delete is keyed by the id carried in the response, and it runs before any
                // local lookup.
                Repository.PhysicalDeleteUserReadOnlyCalendarPreference(response.UserReadOnlyCalendarPreferenceId);
                return null;
            }

            // 既存データの取得を試みる
            var originalData = GetOriginalDataOrNull(response);

            // データの作成
            var partialUpdatedData = originalData?.ShallowClone() ?? new UserReadOnlyCalendarPreferenceData();
            // The owner always comes from this receptor's UserId, never from the response.
            partialUpdatedData.UserId = UserId;
            // The ReadOnlyCalendarId from the response is stored as it is, with no id resolution.
            partialUpdatedData.ReadOnlyCalendarId = response.ReadOnlyCalendarId;
            partialUpdatedData.Color = response.Color;
            partialUpdatedData.ClientCreatedAt = response.ClientCreatedAt;
            partialUpdatedData.ClientUpdatedAt = response.ClientUpdatedAt;
            partialUpdatedData.ClientDeletedAt = response.ClientDeletedAt;
            // Whatever this returns is the instance that gets written, so a subclass may replace
            // or adjust the merged record; null takes the same reject-and-delete path as a failed
            // validation.
            var updatedDataOrNull = CorrectUpdatedDataOrNull(partialUpdatedData, response, originalData);
            if (updatedDataOrNull == null)
            {
                OnResponseRejecting(response, "CorrectUpdatedDataOrNull return null.");
                Repository.PhysicalDeleteUserReadOnlyCalendarPreference(response.UserReadOnlyCalendarPreferenceId);
                return null;
            }

            // 重複データを検知して削除
            var relatedData = Repository.GetUserReadOnlyCalendarPreferenceDataByReadOnlyCalendarIdOrNull(response.ReadOnlyCalendarId, false);
            // The id check keeps the record being updated from deleting itself.
            if (relatedData != null && relatedData.UserReadOnlyCalendarPreferenceId != updatedDataOrNull.UserReadOnlyCalendarPreferenceId)
            {
                // The other record is deleted by its own id, not by the id from the response.
                Repository.PhysicalDeleteUserReadOnlyCalendarPreference(relatedData.UserReadOnlyCalendarPreferenceId);
            }

            // 更新クエリのバッチを作成
            if (originalData == null)
            {
                // The insert runs after the duplicate is deleted, so the two records never exist
                // side by side.
                Repository.Insert(updatedDataOrNull);
                // The written record's id is paired with the server id from the response, and its
                // state is set to Synchronized.
                Repository.UpdateUserReadOnlyCalendarPreferenceServerIdAndSynchronizationState(updatedDataOrNull.UserReadOnlyCalendarPreferenceId, response.UserReadOnlyCalendarPreferenceId, SynchronizationState.Synchronized);
            }
            else
            {
                Repository.Update(updatedDataOrNull);
                Repository.UpdateUserReadOnlyCalendarPreferenceServerIdAndSynchronizationState(updatedDataOrNull.UserReadOnlyCalendarPreferenceId, response.UserReadOnlyCalendarPreferenceId, SynchronizationState.Synchronized);
            }

            // 後処理
            PostProcess(updatedDataOrNull, response, originalData);
            // The corrected record is returned, not the partial clone; each rejection path returns
            // null.
            return updatedDataOrNull;
        }

        protected virtual UserReadOnlyCalendarPreferenceData GetOriginalDataOrNull([NotNull] UserReadOnlyCalendarPreferenceResponse response)
        {
            // The default lookup uses only the preference id from the response; subclasses may
            // override it to find the record another way.
            return Repository.GetUserReadOnlyCalendarPreferenceDataOrNull(response.UserReadOnlyCalendarPreferenceId, false);
        }
    }
}
