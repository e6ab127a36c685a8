/*
 * Applies one server sync response for a schedule template reminder to the local store, and
 * returns the written row or null. The method validates the response, resolves the server schedule
 * template id to a local id and finds the existing row by the reminder's server id. It then writes
 * the response values over that row, runs the correction hook, inserts or updates the row, marks
 * it synchronized and finally runs the post-process hook. There is no duplicate cleanup step. Each
 * rejection deletes by the reminder id from the response.
 */
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    /// <summary>
    /// スケジュール テンプレートリマインダー同期応答受信処理の抽象クラスです。
    /// </summary>
    public abstract class ScheduleTemplateReminderResponseReceptorBase : SyncResponseReceptorBase<ScheduleTemplateReminderResponse,
            ScheduleTemplateReminderData>
    {
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="userId">ユーザー識別子。</param>
        /// <param name="repository">リポジトリの実装。</param>
        protected ScheduleTemplateReminderResponseReceptorBase(UserId userId, [NotNull] IOutboundSyncRepositoryImpl repository) : base(userId, repository)
        {

        }

        /// <summary>
        /// 同期応答を使用してデータを更新します。失敗した場合は物理削除されます。
        /// </summary>
        /// <param name="response">同期応答。</param>
        /// <returns>同期データを返却します。消去申請がされている等の理由により、不整合が生じた場合は null を返却します。</returns>
        public override ScheduleTemplateReminderData UpdateBySyncResponse([NotNull] ScheduleTemplateReminderResponse response)
        {
            // 同期応答の検証。
            if (!ValidateSyncResponse(response))
            {
                // The three rejection paths share this pattern: report the reason, physically
                // delete the local row keyed by the response's reminder id, and return null.
                OnResponseRejecting(response, "Validation failed.");
                Repository.PhysicalDeleteScheduleTemplateReminder(response.ScheduleTemplateReminderId);
                return null;
            }

            // ID の解決。
            var scheduleTemplateId = ResolveScheduleTemplateIdOrNull(response);
            // The template must resolve before anything is loaded or written. A failure here
            // deletes the reminder without reading the local copy.
            if (!scheduleTemplateId.IsSucceeded)
            {
                OnResponseRejecting(response, scheduleTemplateId.ErrorMessage);
                Repository.PhysicalDeleteScheduleTemplateReminder(response.ScheduleTemplateReminderId);
                return null;
            }

            // オリジナル データの取得。
            var originalData = GetOriginalDataOrNull(response, scheduleTemplateId.Value);

            // 更新データの取得。
            var updatedData = originalData?.ShallowClone() ?? new ScheduleTemplateReminderData();
            // The resolved local template id replaces whatever template id the original row held.
            // The lookup matched the row by server reminder id only, so the row can move to
            // another template this way.
            updatedData.ScheduleTemplateId = scheduleTemplateId.Value;
            // MarginMinutes is copied without checks in this method. Any range rules are left to
            // validation or the correction hook.
            updatedData.MarginMinutes = response.MarginMinutes;
            updatedData.ClientCreatedAt = response.ClientCreatedAt;
            updatedData.ClientUpdatedAt = response.ClientUpdatedAt;
            updatedData.ClientDeletedAt = response.ClientDeletedAt;

            // 更新データの修正。
            updatedData = CorrectUpdatedDataOrNull(updatedData, response, originalData);
            // A null correction result is treated as a rejection, so the reminder is deleted
            // instead of written.
            if (updatedData == null)
            {
                OnResponseRejecting(response, "CorrectUpdatedDataOrNull return null.");
                Repository.PhysicalDeleteScheduleTemplateReminder(response.ScheduleTemplateReminderId);
                return null;
            }

            // データの挿入 / 更新。
            if (originalData == null) // データの挿入。
            {
                // New rows are inserted first so that the following call can attach the server
                // reminder id and set the state to Synchronized. The update branch ends with the
                // same call.
                Repository.Insert(updatedData);

                // 同期で送信されてくる値は、必ずデータベースと同期の取れた値なので、挿入 / 更新に失敗したときを除き、無条件に状態を更新して良い。
                Repository.UpdateScheduleTemplateReminderServerIdAndSynchronizationState(
                    updatedData.ScheduleTemplateReminderId,
                    response.ScheduleTemplateReminderId,
                    SynchronizationState.Synchronized);
            }
            else // データの更新。
            {
                Repository.Update(updatedData);

                // 同期で送信されてくる値は、必ずデータベースと同期の取れた値なので、挿入 / 更新に失敗したときを除き、無条件に状態を更新して良い。
                Repository.UpdateScheduleTemplateReminderServerIdAndSynchronizationState(
                    updatedData.ScheduleTemplateReminderId,
                    response.ScheduleTemplateReminderId,
                    SynchronizationState.Synchronized);
            }

            // 更新データの更新後処理。
            PostProcess(updatedData, response, originalData);

            // Returned after PostProcess, so any changes the hook makes to this object are visible
            // to the caller.
            return updatedData;
        }

        /// <summary>
        /// 受信した同期応答に対応するローカル データを取得します。
        /// </summary>
        /// <param name="response">サーバーからの同期応答。</param>
        /// <param name="scheduleTemplateId">ID の解決に成功した同期応答が有する予定表テンプレート識別子。</param>
        /// <returns></returns>
        protected virtual ScheduleTemplateReminderData GetOriginalDataOrNull([NotNull] ScheduleTemplateReminderResponse response, ClientScheduleTemplateId scheduleTemplateId)
        {
            // サーバー識別子からローカル データを取得。
            return Repository.GetScheduleTemplateReminderDataOrNull(response.ScheduleTemplateReminderId, false);
        }

        /// <summary>
        /// <see cref="ScheduleTemplateId"/> をローカル識別子に変換し、<see cref="OperationResult"/> を返却します。
        /// </summary>
        /// <param name="response">同期応答。</param>
        /// <returns>変換結果。</returns>
        [NotNull]
        protected virtual OperationResult<ClientScheduleTemplateId> ResolveScheduleTemplateIdOrNull([NotNull] ScheduleTemplateReminderResponse response)
        {
            // Converts the server template id, or fails with a fixed message naming
            // ScheduleTemplateId, which becomes the rejection reason.
            var id = OutboundIdResolver.ResolveServerScheduleTemplateIdOrNull(response.ScheduleTemplateId, Repository, false);
            if (!id.HasValue)
                return OperationResult.Failure<ClientScheduleTemplateId>("ID resolving failed: ScheduleTemplateId");
            return OperationResult.Success(id.Value);
        }
    }
}
