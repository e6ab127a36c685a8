/*
 * Applies one server sync response for a schedule family label to the local store.
 * UpdateBySyncResponse validates the response and resolves the family reference through the
 * abstract ResolveScheduleFamilyIdOrNull. It then resolves the label definition through
 * ResolveCalendarLabelDefinitionIdOrNull and overlays the response fields on the local row found
 * by GetOriginalDataOrNull. After CorrectUpdatedDataOrNull has its say, any other row that already
 * holds the same type, family and label combination is physically deleted. The record is then
 * inserted or updated, marked Synchronized, and handed to PostProcess. A failure at any step
 * rejects the response, physically deletes by the response's ScheduleFamilyLabelId and returns
 * null.
 */
using System.Linq;

using JetBrains.Annotations;

using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    /// <summary>
    ///     クライアント端末からの同期リクエストを処理し、クライアント端末に返信を行う同期処理フローの基底クラスです。
    /// </summary>
    public abstract class ScheduleFamilyLabelResponseReceptorBase :
        SyncResponseReceptorBase<ScheduleFamilyLabelResponse, ScheduleFamilyLabelData>
    {
        /// <summary>
        ///     レスポンスに含まれる情報をもとに、絶対キーである<see cref="ClientScheduleId"/> または<see cref="ClientRoutineId"/>または<see cref="ClientAnomalyRoutineId"/>を解決します。
        /// </summary>
        /// <param name="response">
        ///     レスポンス情報。
        /// </param>
        /// <returns>
        ///     解決済みの<see cref="ClientScheduleId"/> または<see cref="ClientRoutineId"/>または<see cref="ClientAnomalyRoutineId"/>情報。
        /// </returns>
        [NotNull]
        protected abstract OperationResult<AnyOfObjectId<ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId>> ResolveScheduleFamilyIdOrNull([NotNull] ScheduleFamilyLabelResponse response);

        /// <summary>
        ///     <see cref="ScheduleFamilyLabelResponseReceptorBase"/>クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="userId">
        ///     トランザクションを実行するユーザーID。
        /// </param>
        /// <param name="repository">
        ///     データベースアクセスに用いるインスタンス。
        /// </param>
        protected ScheduleFamilyLabelResponseReceptorBase(
            UserId userId,
            [NotNull] IOutboundSyncRepositoryImpl repository)
            : base(userId, repository)
        {
        }

        /// <inheritdoc/>
        public override ScheduleFamilyLabelData UpdateBySyncResponse([NotNull] ScheduleFamilyLabelResponse response)
        {
            // Every rejection path in this method follows the same order: report through
            // OnResponseRejecting, physically delete by the response's ScheduleFamilyLabelId, then
            // return null. Validation runs first, so no ID resolution or lookup happens for an
            // invalid response.
            if (!this.ValidateSyncResponse(response))
            {
                OnResponseRejecting(response, "Validation failed.");
                Repository.PhysicalDeleteScheduleFamilyLabel(response.ScheduleFamilyLabelId);
                return null;
            }

            // カレンダー参照種別 + 参照IDを解決します。
            var scheduleFamilyIdResult = this.ResolveScheduleFamilyIdOrNull(response);
            // Fails when the subclass cannot map the referenced schedule, routine or anomaly
            // routine to a local ID. The subclass's error message is passed on unchanged.
            if (!scheduleFamilyIdResult.IsSucceeded)
            {
                OnResponseRejecting(response, scheduleFamilyIdResult.ErrorMessage);
                Repository.PhysicalDeleteScheduleFamilyLabel(response.ScheduleFamilyLabelId);
                return null;
            }

            // カレンダーラベル定義IDを解決します。
            var labelIdResult = ResolveCalendarLabelDefinitionIdOrNull(response);
            // The default implementation fails when the server label definition ID has no local
            // counterpart.
            if (!labelIdResult.IsSucceeded)
            {
                OnResponseRejecting(response, labelIdResult.ErrorMessage);
                Repository.PhysicalDeleteScheduleFamilyLabel(response.ScheduleFamilyLabelId);
                return null;
            }

            // ローカル端末に保存されているレスポンスのオリジナルデータを取得します。
            var originalData = this.GetOriginalDataOrNull(response, scheduleFamilyIdResult.Value, labelIdResult.Value);
            // The assignments below work on a clone or on a fresh instance, so originalData keeps
            // its stored values for CorrectUpdatedDataOrNull and PostProcess. Fields that are not
            // assigned below, including ScheduleFamilyLabelId, keep the values from the local row
            // when one exists.
            var data = originalData?.ShallowClone() ?? new ScheduleFamilyLabelData();

            data.ScheduleFamilyType = response.ScheduleFamilyType;
            data.ScheduleFamilyId = scheduleFamilyIdResult.Value;
            data.CalendarLabelDefinitionId = labelIdResult.Value;
            data.IsActive = response.IsActive;

            data.ClientCreatedAt = response.ClientCreatedAt;
            data.ClientUpdatedAt = response.ClientUpdatedAt;
            data.ClientDeletedAt = response.ClientDeletedAt;

            // The hook may return a different object, so the result is reassigned. A null result
            // counts as a rejection.
            data = this.CorrectUpdatedDataOrNull(data, response, originalData);
            if (data == null)
            {
                OnResponseRejecting(response, "CorrectUpdatedDataOrNull return null.");
                Repository.PhysicalDeleteScheduleFamilyLabel(response.ScheduleFamilyLabelId);
                return null;
            }

            //---------------------------------------------------------------------------------
            // 一意キーが競合するため
            //---------------------------------------------------------------------------------
            var idHolder = Repository.GetScheduleFamilyLabelDataByScheduleFamilyTypeAndScheduleFamilyIdAndCalendarLabelDefinitionIdOrNull(response.ScheduleFamilyType, scheduleFamilyIdResult.Value, labelIdResult.Value, false);
            // The lookup uses the same type, family ID and label definition ID just written into
            // data. If a different row already holds that triple, it is physically deleted before
            // the write. Example: local row A holds (Schedule, S1, L1) and the response for row B
            // brings the same triple, so A is deleted and B is saved.
            if (idHolder != null && idHolder.ScheduleFamilyLabelId != data.ScheduleFamilyLabelId)
            {
                Repository.PhysicalDeleteScheduleFamilyLabel(idHolder.ScheduleFamilyLabelId);
            }

            // ローカル端末の保存されたデータを変更します。
            if (originalData == null)
            {
                // In both branches the write is followed by storing the response's server ID and
                // setting the state to Synchronized.
                Repository.Insert(data);
                Repository.UpdateScheduleFamilyLabelServerIdAndSynchronizationState(data.ScheduleFamilyLabelId, response.ScheduleFamilyLabelId, SynchronizationState.Synchronized);
            }
            else
            {
                Repository.Update(data);
                Repository.UpdateScheduleFamilyLabelServerIdAndSynchronizationState(data.ScheduleFamilyLabelId, response.ScheduleFamilyLabelId, SynchronizationState.Synchronized);
            }

            // Runs only after a successful write. For a newly inserted row it receives null as the
            // original.
            PostProcess(data, response, originalData);
            return data;
        }

        /// <summary>
        ///     レスポンスに対応するローカル端末に保存されたデータを取得します。
        /// </summary>
        /// <param name="response">
        ///     レスポンス。
        /// </param>
        /// <param name="scheduleFamilyId">
        ///     解決済みのカレンダー参照種別 + 参照ID。
        /// </param>
        /// <param name="calendarLabelDefinitionId">
        ///     解決済みのカレンダーラベル定義ID。
        /// </param>
        /// <returns>
        ///     レスポンスに対応するローカル端末に保存されたデータ。
        /// </returns>
        protected virtual ScheduleFamilyLabelData GetOriginalDataOrNull(
            [NotNull] ScheduleFamilyLabelResponse response,
            AnyOfObjectId<ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId> scheduleFamilyId,
            ClientCalendarLabelDefinitionId calendarLabelDefinitionId)
        {
            // The default ignores both resolved IDs and looks the row up only by the response's
            // ScheduleFamilyLabelId. Overrides receive the IDs so they can match differently.
            return Repository.GetScheduleFamilyLabelDataOrNull(response.ScheduleFamilyLabelId, false);
        }

        /// <summary>
        ///     レスポンスに含まれる情報をもとに、絶対キーである<see cref="ClientCalendarLabelDefinitionId"/>を解決します。
        /// </summary>
        /// <param name="response">
        ///     レスポンス情報。
        /// </param>
        /// <returns>
        ///     解決済みの<see cref="ClientCalendarLabelDefinitionId"/>。
        /// </returns>
        [NotNull]
        protected virtual OperationResult<ClientCalendarLabelDefinitionId> ResolveCalendarLabelDefinitionIdOrNull([NotNull] ScheduleFamilyLabelResponse response)
        {
            // A missing mapping becomes a failure that names the CalendarLabelDefinitionId
            // property. Otherwise the local ID is wrapped as a success.
            var id = OutboundIdResolver.ResolveServerCalendarLabelDefinitionIdOrNull(response.CalendarLabelDefinitionId, Repository, false);
            if (!id.HasValue)
            {
                return OperationResult.Failure<ClientCalendarLabelDefinitionId>($"ID resolving failed: {nameof(response.CalendarLabelDefinitionId)}");
            }

            return OperationResult.Success(id.Value);
        }
    }
}
