/*
 * Applies a server sync response for a user's default schedule reminder preference to the local
 * repository. UpdateBySyncResponse validates the response and looks up any local row by the
 * response's id through GetOriginalDataOrNull. It copies the response fields onto a clone of that
 * row or onto a new object, and lets CorrectUpdatedDataOrNull adjust or refuse the result. It then
 * inserts or updates the row, marks it Synchronized and calls PostProcess. Each rejection deletes
 * the local row for the response's id and returns null.
 */
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public abstract class UserDefaultScheduleReminderPreferenceResponseReceptorBase : SyncResponseReceptorBase<UserDefaultScheduleReminderPreferenceResponse, UserDefaultScheduleReminderPreferenceData>
    {
        protected UserDefaultScheduleReminderPreferenceResponseReceptorBase(UserId userId, [NotNull] IOutboundSyncRepositoryImpl repository) : base(userId, repository)
        {
        }

        public override UserDefaultScheduleReminderPreferenceData UpdateBySyncResponse([NotNull] UserDefaultScheduleReminderPreferenceResponse response)
        {
            // レスポンスの検証
            if (!ValidateSyncResponse(response))
            {
                // The rejection is reported before the local row for this response id is
                // physically deleted, and the caller gets null instead of data.
                OnResponseRejecting(response, "Validation failed.");
                Repository.PhysicalDeleteUserDefaultScheduleReminderPreference(response.UserDefaultScheduleReminderPreferenceId);
                return null;
            }

            // 既存データの取得を試みる
            var originalData = GetOriginalDataOrNull(response);

            // データの作成
            var partialUpdatedData = originalData?.ShallowClone() ?? new UserDefaultScheduleReminderPreferenceData();
            // Fields are written on what ShallowClone returns rather than on originalData, which
            // is passed separately to CorrectUpdatedDataOrNull and PostProcess. Any field not
            // assigned here keeps its stored value, or the new object's default when nothing was
            // stored.
            partialUpdatedData.UserId = UserId;
            partialUpdatedData.MarginMinutes = response.MarginMinutes;
            partialUpdatedData.ClientCreatedAt = response.ClientCreatedAt;
            partialUpdatedData.ClientUpdatedAt = response.ClientUpdatedAt;
            partialUpdatedData.ClientDeletedAt = response.ClientDeletedAt;
            // The object this returns, not partialUpdatedData, is what gets stored. Null refuses
            // the response and takes the same delete path as failed validation.
            var updatedDataOrNull = CorrectUpdatedDataOrNull(partialUpdatedData, response, originalData);
            if (updatedDataOrNull == null)
            {
                OnResponseRejecting(response, "CorrectUpdatedDataOrNull return null.");
                Repository.PhysicalDeleteUserDefaultScheduleReminderPreference(response.UserDefaultScheduleReminderPreferenceId);
                return null;
            }

            // 更新クエリのバッチを作成
            if (originalData == null)
            {
                // Insert or Update depends on whether the lookup by response id found a row. For
                // example, a first sync of this preference finds none and inserts, and a later one
                // updates. Both branches then record the response id as the server id and set
                // Synchronized.
                Repository.Insert(updatedDataOrNull);
                Repository.UpdateUserDefaultScheduleReminderPreferenceServerIdAndSynchronizationState(updatedDataOrNull.UserDefaultScheduleReminderPreferenceId, response.UserDefaultScheduleReminderPreferenceId, SynchronizationState.Synchronized);
            }
            else
            {
                Repository.Update(updatedDataOrNull);
                Repository.UpdateUserDefaultScheduleReminderPreferenceServerIdAndSynchronizationState(updatedDataOrNull.UserDefaultScheduleReminderPreferenceId, response.UserDefaultScheduleReminderPreferenceId, SynchronizationState.Synchronized);
            }

            // 後処理
            PostProcess(updatedDataOrNull, response, originalData);
            return updatedDataOrNull;
        }

        /// <summary>
        /// Virtual, so subclasses can change how the local counterpart is found. By default it is
        /// looked up by the response's id.
        /// </summary>
        protected virtual UserDefaultScheduleReminderPreferenceData GetOriginalDataOrNull([NotNull] UserDefaultScheduleReminderPreferenceResponse response)
        {
            return Repository.GetUserDefaultScheduleReminderPreferenceDataOrNull(response.UserDefaultScheduleReminderPreferenceId, false);
        }
    }
}
