/*
 * Applies a server sync response for a user's general preferences to the local repository. The row
 * is keyed by the receptor's UserId rather than by an id in the response, so lookup, deletion and
 * the synchronization-state update all use UserId, and no server id is recorded.
 * UpdateBySyncResponse validates the response and copies every preference field onto a clone of
 * the stored row or onto a new object. It lets CorrectUpdatedDataOrNull adjust or refuse the
 * result, then inserts or updates the row, marks it Synchronized and runs PostProcess.
 */
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public abstract class UserPreferenceResponseReceptorBase : SyncResponseReceptorBase<UserPreferenceResponse, UserPreferenceData>
    {
        protected UserPreferenceResponseReceptorBase(UserId userId, [NotNull] IOutboundSyncRepositoryImpl repository) : base(userId, repository)
        {
        }

        public override UserPreferenceData UpdateBySyncResponse([NotNull] UserPreferenceResponse response)
        {
            // レスポンスの検証
            if (!ValidateSyncResponse(response))
            {
                OnResponseRejecting(response, "Validation failed.");
                // The rejection removes the preference row stored under this receptor's UserId and
                // returns null.
                Repository.PhysicalDeleteUserPreference(UserId);
                return null;
            }

            // 既存データの取得を試みる
            var originalData = GetOriginalDataOrNull(response);

            // データの作成
            var partialUpdatedData = originalData?.ShallowClone() ?? new UserPreferenceData();
            // Every preference field in the response overwrites the working object, so only fields
            // not listed here keep their stored values. On a first sync nothing is stored, so a
            // new object is filled instead.
            partialUpdatedData.UserId = UserId;
            partialUpdatedData.HeadDayOfWeek = response.HeadDayOfWeek;
            partialUpdatedData.InitialCalendarType = response.InitialCalendarType;
            partialUpdatedData.MonthlyCalendarType = response.MonthlyCalendarType;
            partialUpdatedData.ShowRokuyo = response.ShowRokuyo;
            partialUpdatedData.DefaultCalendarType = response.DefaultCalendarType;
            partialUpdatedData.DefaultExternalCalendarKey = response.DefaultExternalCalendarKey;
            partialUpdatedData.DefaultScheduleType = response.DefaultScheduleType;
            partialUpdatedData.TasksVisibility = response.TasksVisibility;
            partialUpdatedData.AlldayEventAppearance = response.AlldayEventAppearance;
            partialUpdatedData.NormalEventAppearance = response.NormalEventAppearance;
            partialUpdatedData.StampScheduleShowType = response.StampScheduleShowType;
            partialUpdatedData.HolidayDayOfWeeks = response.HolidayDayOfWeeks;
            partialUpdatedData.StarredTaskListName = response.StarredTaskListName;
            partialUpdatedData.ClientCreatedAt = response.ClientCreatedAt;
            partialUpdatedData.ClientUpdatedAt = response.ClientUpdatedAt;
            partialUpdatedData.ClientDeletedAt = response.ClientDeletedAt;
            // Null means the corrected data is refused, which leads to the same delete by UserId
            // as failed validation.
            var updatedDataOrNull = CorrectUpdatedDataOrNull(partialUpdatedData, response, originalData);
            if (updatedDataOrNull == null)
            {
                OnResponseRejecting(response, "CorrectUpdatedDataOrNull return null.");
                Repository.PhysicalDeleteUserPreference(UserId);
                return null;
            }

            // 更新クエリのバッチを作成
            if (originalData == null)
            {
                // With no stored row for this user the data is inserted, otherwise it is updated.
                // The state update is keyed by updatedDataOrNull.UserId, which was set to this
                // receptor's UserId above unless the correction step changed it.
                Repository.Insert(updatedDataOrNull);
                Repository.UpdateUserPreferenceSynchronizationState(updatedDataOrNull.UserId, SynchronizationState.Synchronized);
            }
            else
            {
                Repository.Update(updatedDataOrNull);
                Repository.UpdateUserPreferenceSynchronizationState(updatedDataOrNull.UserId, SynchronizationState.Synchronized);
            }

            // 後処理
            PostProcess(updatedDataOrNull, response, originalData);
            return updatedDataOrNull;
        }

        /// <summary>
        /// The response is not consulted by default and the lookup goes by UserId; overrides still
        /// receive the response.
        /// </summary>
        protected virtual UserPreferenceData GetOriginalDataOrNull([NotNull] UserPreferenceResponse response)
        {
            return Repository.GetUserPreferenceDataOrNull(UserId, false);
        }
    }
}
