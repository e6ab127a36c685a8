/*
 * Applies one server sync response for a schedule template position to the local store. It follows
 * the same order as the other receptors: validate, resolve, load, overlay, correct, write, mark
 * synchronized and post-process. It has only one foreign id to resolve and no duplicate cleanup.
 * The row is keyed by its schedule template. The original is looked up by the resolved local
 * template id, while the rejection deletes and the synchronization update use the template id from
 * the response.
 */
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    /// <summary>
    /// スケジュール テンプレート位置同期応答受信処理の抽象クラスです。
    /// </summary>
    public abstract class ScheduleTemplatePositionResponseReceptorBase : SyncResponseReceptorBase<ScheduleTemplatePositionResponse,
            ScheduleTemplatePositionData>
    {
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="userId">ユーザー識別子。</param>
        /// <param name="repository">リポジトリの実装。</param>
        protected ScheduleTemplatePositionResponseReceptorBase(UserId userId, [NotNull] IOutboundSyncRepositoryImpl repository) : base(userId, repository)
        {

        }

        /// <summary>
        /// 同期応答を使用してデータを更新します。失敗した場合は物理削除されます。
        /// </summary>
        /// <param name="response">同期応答。</param>
        /// <returns>同期データを返却します。消去申請がされている等の理由により、不整合が生じた場合は null を返却します。</returns>
        public override ScheduleTemplatePositionData UpdateBySyncResponse([NotNull] ScheduleTemplatePositionResponse response)
        {
            // 同期応答の検証。
            if (!ValidateSyncResponse(response))
            {
                // Each of the three rejection paths reports its reason, then deletes by the
                // response's schedule template id, the same key the synchronization update uses
                // below.
                OnResponseRejecting(response, "Validation failed.");
                Repository.PhysicalDeleteScheduleTemplatePosition(response.ScheduleTemplateId);
                return null;
            }

            // ID の解決。
            var scheduleTemplateId = ResolveScheduleTemplateIdOrNull(response);
            if (!scheduleTemplateId.IsSucceeded)
            {
                OnResponseRejecting(response, scheduleTemplateId.ErrorMessage);
                Repository.PhysicalDeleteScheduleTemplatePosition(response.ScheduleTemplateId);
                return null;
            }

            // オリジナル データの取得。
            var originalData = GetOriginalDataOrNull(response, scheduleTemplateId.Value);

            // 更新データの取得。
            var updatedData = originalData?.ShallowClone() ?? new ScheduleTemplatePositionData();
            // The original row was looked up by this resolved local template id, not by a server
            // id. A position already stored under the template is therefore treated as the
            // original and updated in place.
            updatedData.ScheduleTemplateId = scheduleTemplateId.Value;
            // Position is the only payload value. The timestamp assignments that follow include
            // ClientDeletedAt, which is stored like any other field here and does not trigger a
            // delete in this method.
            updatedData.Position = response.Position;
            updatedData.ClientCreatedAt = response.ClientCreatedAt;
            updatedData.ClientUpdatedAt = response.ClientUpdatedAt;
            updatedData.ClientDeletedAt = response.ClientDeletedAt;

            // 更新データの修正。
            updatedData = CorrectUpdatedDataOrNull(updatedData, response, originalData);
            // A null from the correction hook means the row must not be stored, so it is rejected
            // the same way as a failed validation.
            if (updatedData == null)
            {
                OnResponseRejecting(response, "CorrectUpdatedDataOrNull return null.");
                Repository.PhysicalDeleteScheduleTemplatePosition(response.ScheduleTemplateId);
                return null;
            }

            // データの挿入 / 更新。
            if (originalData == null) // データの挿入。
            {
                // Insert and update both end with the same call, which passes the local template
                // id from the row and the template id from the response, and marks the row
                // Synchronized.
                Repository.Insert(updatedData);

                // 同期で送信されてくる値は、必ずデータベースと同期の取れた値なので、挿入 / 更新に失敗したときを除き、無条件に状態を更新して良い。
                Repository.UpdateScheduleTemplatePositionServerIdAndSynchronizationState(
                    updatedData.ScheduleTemplateId,
                    response.ScheduleTemplateId,
                    SynchronizationState.Synchronized);
            }
            else // データの更新。
            {
                Repository.Update(updatedData);

                // 同期で送信されてくる値は、必ずデータベースと同期の取れた値なので、挿入 / 更新に失敗したときを除き、無条件に状態を更新して良い。
                Repository.UpdateScheduleTemplatePositionServerIdAndSynchronizationState(
                    updatedData.ScheduleTemplateId,
                    response.ScheduleTemplateId,
                    SynchronizationState.Synchronized);
            }

            // 更新データの更新後処理。
            PostProcess(updatedData, response, originalData);

            // Non-null only when every check passed and the row was written.
            return updatedData;
        }

        /// <summary>
        /// 受信した同期応答に対応するローカル データを取得します。
        /// </summary>
        /// <param name="response">サーバーからの同期応答。</param>
        /// <param name="scheduleTemplateId">ID の解決に成功した同期応答が有する予定表テンプレート識別子。</param>
        /// <returns></returns>
        protected virtual ScheduleTemplatePositionData GetOriginalDataOrNull([NotNull] ScheduleTemplatePositionResponse response, ClientScheduleTemplateId scheduleTemplateId)
        {
            // ローカル識別子からローカル データを取得。
            return Repository.GetScheduleTemplatePositionDataOrNull(scheduleTemplateId, false);
        }

        /// <summary>
        /// <see cref="ScheduleTemplateId"/> をローカル識別子に変換し、<see cref="OperationResult"/> を返却します。
        /// </summary>
        /// <param name="response">同期応答。</param>
        /// <returns>変換結果。</returns>
        [NotNull]
        protected virtual OperationResult<ClientScheduleTemplateId> ResolveScheduleTemplateIdOrNull([NotNull] ScheduleTemplatePositionResponse response)
        {
            // An empty result from the resolver means the server template id has no local
            // counterpart. It becomes a failure whose message is used as the rejection reason.
            var id = OutboundIdResolver.ResolveServerScheduleTemplateIdOrNull(response.ScheduleTemplateId, Repository, false);
            if (!id.HasValue)
                return OperationResult.Failure<ClientScheduleTemplateId>("ID resolving failed: ScheduleTemplateId");
            return OperationResult.Success(id.Value);
        }
    }
}
