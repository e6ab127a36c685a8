/*
 * Applies one server sync response for a schedule template label to the local store, and returns
 * the stored row or null. UpdateBySyncResponse runs its steps in a fixed order. It validates the
 * response and maps the server schedule template id and calendar label definition id to local ids.
 * It then loads any existing local row, writes the response fields over it and passes the result
 * to the inherited correction hook. Next it deletes any other local row with the same template and
 * label pair, inserts or updates the row, marks it synchronized and runs the post-process hook.
 * Each rejection physically deletes the local row keyed by the response's label id.
 */
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    /// <summary>
    /// スケジュール テンプレートラベル同期応答受信処理の抽象クラスです。
    /// </summary>
    public abstract class ScheduleTemplateLabelResponseReceptorBase : SyncResponseReceptorBase<ScheduleTemplateLabelResponse,
            ScheduleTemplateLabelData>
    {
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="userId">ユーザー識別子。</param>
        /// <param name="repository">リポジトリの実装。</param>
        protected ScheduleTemplateLabelResponseReceptorBase(UserId userId, [NotNull] IOutboundSyncRepositoryImpl repository) : base(userId, repository)
        {

        }

        /// <summary>
        /// 同期応答を使用してデータを更新します。失敗した場合は物理削除されます。
        /// </summary>
        /// <param name="response">同期応答。</param>
        /// <returns>同期データを返却します。消去申請がされている等の理由により、不整合が生じた場合は null を返却します。</returns>
        public override ScheduleTemplateLabelData UpdateBySyncResponse([NotNull] ScheduleTemplateLabelResponse response)
        {
            // 同期応答の検証。
            if (!ValidateSyncResponse(response))
            {
                // All four rejection paths work the same way. The reason goes to the inherited
                // OnResponseRejecting first, then the local row keyed by the response's label id
                // is physically removed, and null tells the caller that nothing was stored.
                OnResponseRejecting(response, "Validation failed.");
                Repository.PhysicalDeleteScheduleTemplateLabel(response.ScheduleTemplateLabelId);
                return null;
            }

            // ID の解決。
            var scheduleTemplateId = ResolveScheduleTemplateIdOrNull(response);
            // A failed resolution ends the method before any later step. The schedule template id
            // is resolved first, so a response whose template cannot be mapped never reaches the
            // calendar label definition lookup.
            if (!scheduleTemplateId.IsSucceeded)
            {
                OnResponseRejecting(response, scheduleTemplateId.ErrorMessage);
                Repository.PhysicalDeleteScheduleTemplateLabel(response.ScheduleTemplateLabelId);
                return null;
            }

            // ID の解決。
            var calendarLabelDefinitionId = ResolveCalendarLabelDefinitionIdOrNull(response);
            if (!calendarLabelDefinitionId.IsSucceeded)
            {
                OnResponseRejecting(response, calendarLabelDefinitionId.ErrorMessage);
                Repository.PhysicalDeleteScheduleTemplateLabel(response.ScheduleTemplateLabelId);
                return null;
            }

            // オリジナル データの取得。
            var originalData = GetOriginalDataOrNull(response, scheduleTemplateId.Value, calendarLabelDefinitionId.Value);

            // 更新データの取得。
            var updatedData = originalData?.ShallowClone() ?? new ScheduleTemplateLabelData();
            // Only these six fields come from the response. Every other field, including the local
            // label id, is left as ShallowClone returned it, or as the parameterless constructor
            // set it for a new row.
            updatedData.ScheduleTemplateId = scheduleTemplateId.Value;
            updatedData.CalendarLabelDefinitionId = calendarLabelDefinitionId.Value;
            updatedData.IsActive = response.IsActive;
            updatedData.ClientCreatedAt = response.ClientCreatedAt;
            updatedData.ClientUpdatedAt = response.ClientUpdatedAt;
            updatedData.ClientDeletedAt = response.ClientDeletedAt;

            // 更新データの修正。
            updatedData = CorrectUpdatedDataOrNull(updatedData, response, originalData);
            // The correction hook gets the built row and the original row, which is null for a new
            // row. A null result is rejected like a failed validation, so nothing is written.
            if (updatedData == null)
            {
                OnResponseRejecting(response, "CorrectUpdatedDataOrNull return null.");
                Repository.PhysicalDeleteScheduleTemplateLabel(response.ScheduleTemplateLabelId);
                return null;
            }

            // ローカル側で削除申請を行う前に異なる端末から削除申請を受信していたら、ローカル側の削除申請IDが新規で発番されているため、
            // ユニークな項目が重複するレコードが作られてしまう。それを防ぐためサーバーとローカル双方の削除申請IDが確定した後に
            // サーバーからの応答と重複する可能性の高いレコードを、重複しないと思われるレコードになるよう修正 (直接物理削除) しておく。
            ScheduleTemplateLabelData duplicatableData = Repository.GetScheduleTemplateLabelDataByScheduleTemplateIdAndCalendarLabelDefinitionIdOrNull(scheduleTemplateId.Value, calendarLabelDefinitionId.Value, false);
            // Example: a local row with label id 7 holds template 3 and label definition 9, and
            // the row built here has id 12 for the same pair. The ids differ, so row 7 is deleted
            // before row 12 is written. When the ids match, the row found is the one being updated
            // and is kept.
            if (duplicatableData != null && duplicatableData.ScheduleTemplateLabelId != updatedData.ScheduleTemplateLabelId)
            {
                // サーバーからの応答と重複する可能性の高いレコードを消去。
                Repository.PhysicalDeleteScheduleTemplateLabel(duplicatableData.ScheduleTemplateLabelId);
            }

            // データの挿入 / 更新。
            if (originalData == null) // データの挿入。
            {
                // This branch runs only when no local row was found by server id. The follow-up
                // call links the row's local id to the response's server id and sets the state to
                // Synchronized, exactly as the update branch does.
                Repository.Insert(updatedData);

                // 同期で送信されてくる値は、必ずデータベースと同期の取れた値なので、挿入 / 更新に失敗したときを除き、無条件に状態を更新して良い。
                Repository.UpdateScheduleTemplateLabelServerIdAndSynchronizationState(
                    updatedData.ScheduleTemplateLabelId,
                    response.ScheduleTemplateLabelId,
                    SynchronizationState.Synchronized);
            }
            else // データの更新。
            {
                Repository.Update(updatedData);

                // 同期で送信されてくる値は、必ずデータベースと同期の取れた値なので、挿入 / 更新に失敗したときを除き、無条件に状態を更新して良い。
                Repository.UpdateScheduleTemplateLabelServerIdAndSynchronizationState(
                    updatedData.ScheduleTemplateLabelId,
                    response.ScheduleTemplateLabelId,
                    SynchronizationState.Synchronized);
            }

            // 更新データの更新後処理。
            PostProcess(updatedData, response, originalData);

            // The returned row is the corrected object that PostProcess has just received.
            return updatedData;
        }

        /// <summary>
        /// 受信した同期応答に対応するローカル データを取得します。
        /// </summary>
        /// <param name="response">サーバーからの同期応答。</param>
        /// <param name="scheduleTemplateId">ID の解決に成功した同期応答が有する予定表テンプレート識別子。</param>
        /// <param name="calendarLabelDefinitionId">ID の解決に成功した同期応答が有するカレンダーラベル定義識別子。</param>
        /// <returns></returns>
        protected virtual ScheduleTemplateLabelData GetOriginalDataOrNull([NotNull] ScheduleTemplateLabelResponse response, ClientScheduleTemplateId scheduleTemplateId, ClientCalendarLabelDefinitionId calendarLabelDefinitionId)
        {
            // サーバー識別子からローカル データを取得。
            return Repository.GetScheduleTemplateLabelDataOrNull(response.ScheduleTemplateLabelId, false);
        }

        /// <summary>
        /// <see cref="ScheduleTemplateId"/> をローカル識別子に変換し、<see cref="OperationResult"/> を返却します。
        /// </summary>
        /// <param name="response">同期応答。</param>
        /// <returns>変換結果。</returns>
        [NotNull]
        protected virtual OperationResult<ClientScheduleTemplateId> ResolveScheduleTemplateIdOrNull([NotNull] ScheduleTemplateLabelResponse response)
        {
            // The resolver returns an empty nullable when the server template id has no local
            // match. That becomes a failed OperationResult with a fixed message, which
            // UpdateBySyncResponse passes on to OnResponseRejecting.
            var id = OutboundIdResolver.ResolveServerScheduleTemplateIdOrNull(response.ScheduleTemplateId, Repository, false);
            if (!id.HasValue)
                return OperationResult.Failure<ClientScheduleTemplateId>("ID resolving failed: ScheduleTemplateId");
            return OperationResult.Success(id.Value);
        }

        /// <summary>
        /// <see cref="CalendarLabelDefinitionId"/> をローカル識別子に変換し、<see cref="OperationResult"/> を返却します。
        /// </summary>
        /// <param name="response">同期応答。</param>
        /// <returns>変換結果。</returns>
        [NotNull]
        protected virtual OperationResult<ClientCalendarLabelDefinitionId> ResolveCalendarLabelDefinitionIdOrNull([NotNull] ScheduleTemplateLabelResponse response)
        {
            // Same conversion for the calendar label definition id, with its own message so the
            // rejection reason shows which of the two ids failed.
            var id = OutboundIdResolver.ResolveServerCalendarLabelDefinitionIdOrNull(response.CalendarLabelDefinitionId, Repository, false);
            if (!id.HasValue)
                return OperationResult.Failure<ClientCalendarLabelDefinitionId>("ID resolving failed: CalendarLabelDefinitionId");
            return OperationResult.Success(id.Value);
        }
    }
}
