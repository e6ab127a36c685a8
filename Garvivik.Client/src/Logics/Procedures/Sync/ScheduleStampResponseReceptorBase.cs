/*
 * Applies one server sync response for a schedule stamp to the local store, keying the record by
 * schedule. UpdateBySyncResponse validates the response, then resolves the schedule and calendar
 * to local IDs. It looks up the local stamp through the resolved schedule ID and overlays the
 * response values on a clone or a new object. After CorrectUpdatedDataOrNull may adjust or veto
 * the result, the record is inserted or updated and then marked Synchronized with the schedule's
 * local and server IDs before PostProcess runs. Any failure reports the rejection, physically
 * deletes the stamp by the response's ScheduleId and returns null.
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
    public abstract class ScheduleStampResponseReceptorBase :
        SyncResponseReceptorBase<ScheduleStampResponse, ScheduleStampData>
    {
        /// <summary>
        ///     <see cref="ScheduleStampResponseReceptorBase"/>クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="userId">
        ///     トランザクションを実行するユーザーID。
        /// </param>
        /// <param name="repository">
        ///     データベースアクセスに用いるインスタンス。
        /// </param>
        protected ScheduleStampResponseReceptorBase(
            UserId userId,
            [NotNull] IOutboundSyncRepositoryImpl repository)
            : base(userId, repository)
        {
        }

        /// <inheritdoc/>
        public override ScheduleStampData UpdateBySyncResponse([NotNull] ScheduleStampResponse response)
        {
            // Each rejection below deletes the stamp by the response's ScheduleId, because this
            // flow addresses stamps through their schedule.
            if (!this.ValidateSyncResponse(response))
            {
                OnResponseRejecting(response, "Validation failed.");
                Repository.PhysicalDeleteScheduleStamp(response.ScheduleId);
                return null;
            }

            // スケジュールIDを解決します。
            var scheduleIdResult = this.ResolveScheduleIdOrNull(response);
            // Fails when the stamp's schedule has no local ID.
            if (!scheduleIdResult.IsSucceeded)
            {
                OnResponseRejecting(response, scheduleIdResult.ErrorMessage);
                Repository.PhysicalDeleteScheduleStamp(response.ScheduleId);
                return null;
            }

            // カレンダーIDを解決します。
            var calendarIdResult = this.ResolveCalendarIdOrNull(response);
            // Fails when the stamp's calendar has no local ID. Both IDs must resolve before the
            // local row is read.
            if (!calendarIdResult.IsSucceeded)
            {
                OnResponseRejecting(response, calendarIdResult.ErrorMessage);
                Repository.PhysicalDeleteScheduleStamp(response.ScheduleId);
                return null;
            }

            // ローカル端末に保存されているレスポンスのオリジナルデータを取得します。
            var originalData = this.GetOriginalDataOrNull(response, scheduleIdResult.Value, calendarIdResult.Value);
            // When a stamp already exists for the resolved schedule, the values not assigned below
            // come from its clone.
            var data = originalData?.ShallowClone() ?? new ScheduleStampData();

            // The stamp's schedule and calendar take their local IDs, while StampId, the position
            // and PlacedAt are copied straight from the response.
            data.ScheduleId = scheduleIdResult.Value;
            data.CalendarId = calendarIdResult.Value;
            data.StampId = response.StampId;
            data.PositionX = response.PositionX;
            data.PositionY = response.PositionY;
            data.PlacedAt = response.PlacedAt;

            data.ClientCreatedAt = response.ClientCreatedAt;
            data.ClientUpdatedAt = response.ClientUpdatedAt;
            data.ClientDeletedAt = response.ClientDeletedAt;

            // A null result is a rejection. Any other result replaces data.
            data = this.CorrectUpdatedDataOrNull(data, response, originalData);
            if (data == null)
            {
                OnResponseRejecting(response, "CorrectUpdatedDataOrNull return null.");
                Repository.PhysicalDeleteScheduleStamp(response.ScheduleId);
                return null;
            }

            // ローカル端末の保存されたデータを変更します。
            if (originalData == null)
            {
                // The synchronization update is keyed by data.ScheduleId, with the response's
                // ScheduleId as the server ID.
                Repository.Insert(data);
                Repository.UpdateScheduleStampServerIdAndSynchronizationState(data.ScheduleId, response.ScheduleId, SynchronizationState.Synchronized);
            }
            else
            {
                Repository.Update(data);
                Repository.UpdateScheduleStampServerIdAndSynchronizationState(data.ScheduleId, response.ScheduleId, SynchronizationState.Synchronized);
            }

            // Called only after the write, with null as the original for a new stamp.
            PostProcess(data, response, originalData);
            return data;
        }

        /// <summary>
        ///     レスポンスに対応するローカル端末に保存されたデータを取得します。
        /// </summary>
        /// <param name="response">
        ///     レスポンス。
        /// </param>
        /// <returns>
        ///     レスポンスに対応するローカル端末に保存されたデータ。
        /// </returns>
        protected virtual ScheduleStampData GetOriginalDataOrNull(
            [NotNull] ScheduleStampResponse response,
            ClientScheduleId scheduleId,
            ClientCalendarId calendarId)
        {
            // Unlike the response-ID lookups used for the other records, this default finds the
            // stamp by the resolved local schedule ID.
            return Repository.GetScheduleStampDataOrNull(scheduleId, false);
        }

        /// <summary>
        ///     レスポンスに含まれる情報をもとに、絶対キーである<see cref="ClientScheduleId"/>を解決します。
        /// </summary>
        /// <param name="response">
        ///     レスポンス情報。
        /// </param>
        /// <returns>
        ///     解決済みの<see cref="ClientScheduleId"/>。
        /// </returns>
        [NotNull]
        protected virtual OperationResult<ClientScheduleId> ResolveScheduleIdOrNull([NotNull] ScheduleStampResponse response)
        {
            // An unresolved schedule becomes a failure that names the ScheduleId property.
            var id = OutboundIdResolver.ResolveServerScheduleIdOrNull(response.ScheduleId, Repository, false);
            if (!id.HasValue)
            {
                return OperationResult.Failure<ClientScheduleId>($"ID resolving failed: {nameof(response.ScheduleId)}");
            }

            return OperationResult.Success(id.Value);
        }

        /// <summary>
        ///     レスポンスに含まれる情報をもとに、絶対キーである<see cref="ClientCalendarId"/>を解決します。
        /// </summary>
        /// <param name="response">
        ///     レスポンス情報。
        /// </param>
        /// <returns>
        ///     解決済みの<see cref="ClientCalendarId"/>。
        /// </returns>
        [NotNull]
        protected virtual OperationResult<ClientCalendarId> ResolveCalendarIdOrNull([NotNull] ScheduleStampResponse response)
        {
            // An unresolved calendar becomes a failure that names the CalendarId property.
            var id = OutboundIdResolver.ResolveServerCalendarIdOrNull(response.CalendarId, Repository, false);
            if (!id.HasValue)
            {
                return OperationResult.Failure<ClientCalendarId>($"ID resolving failed: {nameof(response.CalendarId)}");
            }

            return OperationResult.Success(id.Value);
        }
    }
}
