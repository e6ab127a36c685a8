/*
 * Applies one server sync response for a schedule reminder to the local store.
 * UpdateBySyncResponse validates the response, resolves the target schedule to a local ID, and
 * overlays the response values on a clone of the local row or on a new object. After
 * CorrectUpdatedDataOrNull may adjust or veto the result, the record is inserted or updated,
 * marked Synchronized with the server ID, and passed to PostProcess. Any failed step reports the
 * rejection, physically deletes by the response's ScheduleReminderId and returns null.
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
    public abstract class ScheduleReminderResponseReceptorBase :
        SyncResponseReceptorBase<ScheduleReminderResponse, ScheduleReminderData>
    {
        /// <summary>
        ///     <see cref="ScheduleReminderResponseReceptorBase"/>クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="userId">
        ///     トランザクションを実行するユーザーID。
        /// </param>
        /// <param name="repository">
        ///     データベースアクセスに用いるインスタンス。
        /// </param>
        protected ScheduleReminderResponseReceptorBase(
            UserId userId,
            [NotNull] IOutboundSyncRepositoryImpl repository)
            : base(userId, repository)
        {
        }

        /// <inheritdoc/>
        public override ScheduleReminderData UpdateBySyncResponse([NotNull] ScheduleReminderResponse response)
        {
            // Each rejection below uses the same sequence: OnResponseRejecting, a physical delete
            // by the response's ScheduleReminderId, and a null return.
            if (!this.ValidateSyncResponse(response))
            {
                OnResponseRejecting(response, "Validation failed.");
                Repository.PhysicalDeleteScheduleReminder(response.ScheduleReminderId);
                return null;
            }

            // リマインダ対象のスケジュールIDを解決します。
            var scheduleIdResult = this.ResolveScheduleIdOrNull(response);
            // Fails when the reminder's schedule has no local ID. The reminder is then deleted
            // instead of being stored with a dangling reference.
            if (!scheduleIdResult.IsSucceeded)
            {
                OnResponseRejecting(response, scheduleIdResult.ErrorMessage);
                Repository.PhysicalDeleteScheduleReminder(response.ScheduleReminderId);
                return null;
            }

            // ローカル端末に保存されているレスポンスのオリジナルデータを取得します。
            var originalData = this.GetOriginalDataOrNull(response, scheduleIdResult.Value);
            // When a local row exists, its cloned values survive for every field not assigned
            // below. Otherwise a fresh instance is used.
            var data = originalData?.ShallowClone() ?? new ScheduleReminderData();

            // The owner comes from the user ID given to the constructor, not from the response.
            data.UserId = UserId;
            data.ScheduleId = scheduleIdResult.Value;
            data.MarginMinutes = response.MarginMinutes;

            data.ClientCreatedAt = response.ClientCreatedAt;
            data.ClientUpdatedAt = response.ClientUpdatedAt;
            data.ClientDeletedAt = response.ClientDeletedAt;

            // A null return counts as a rejection. A non-null return may be a different object
            // from data, so it is reassigned.
            data = this.CorrectUpdatedDataOrNull(data, response, originalData);
            if (data == null)
            {
                OnResponseRejecting(response, "CorrectUpdatedDataOrNull return null.");
                Repository.PhysicalDeleteScheduleReminder(response.ScheduleReminderId);
                return null;
            }

            // ローカル端末の保存されたデータを変更します。
            if (originalData == null)
            {
                // Both branches finish by recording the response's server ID and setting
                // Synchronized against the local ScheduleReminderId.
                Repository.Insert(data);
                Repository.UpdateScheduleReminderServerIdAndSynchronizationState(data.ScheduleReminderId, response.ScheduleReminderId, SynchronizationState.Synchronized);
            }
            else
            {
                Repository.Update(data);
                Repository.UpdateScheduleReminderServerIdAndSynchronizationState(data.ScheduleReminderId, response.ScheduleReminderId, SynchronizationState.Synchronized);
            }

            // Receives null as the original when the row was newly inserted.
            PostProcess(data, response, originalData);
            return data;
        }

        /// <summary>
        ///     レスポンスに対応するローカル端末に保存されたデータを取得します。
        /// </summary>
        /// <param name="response">
        ///     レスポンス。
        /// </param>
        /// <param name="scheduleId">
        ///     解決済みのリマインダ対象のスケジュールID。
        /// </param>
        /// <returns>
        ///     レスポンスに対応するローカル端末に保存されたデータ。
        /// </returns>
        protected virtual ScheduleReminderData GetOriginalDataOrNull(
            [NotNull] ScheduleReminderResponse response,
            ClientScheduleId scheduleId)
        {
            // Looks the row up by the response's ScheduleReminderId alone. The resolved scheduleId
            // is available to overrides.
            return Repository.GetScheduleReminderDataOrNull(response.ScheduleReminderId, false);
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
        protected virtual OperationResult<ClientScheduleId> ResolveScheduleIdOrNull([NotNull] ScheduleReminderResponse response)
        {
            // An unresolved server schedule ID becomes a failure that names the ScheduleId
            // property.
            var id = OutboundIdResolver.ResolveServerScheduleIdOrNull(response.ScheduleId, Repository, false);
            if (!id.HasValue)
            {
                return OperationResult.Failure<ClientScheduleId>($"ID resolving failed: {nameof(response.ScheduleId)}");
            }

            return OperationResult.Success(id.Value);
        }
    }
}
