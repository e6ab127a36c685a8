/*
 * Applies one server sync response for a schedule template to the local store.
 * UpdateBySyncResponse validates the response and resolves its calendar to a local ID. It then
 * overlays the response's template fields on a clone of the local row or on a new object, and lets
 * CorrectUpdatedDataOrNull adjust or veto the result. Finally it inserts or updates the record,
 * marks it Synchronized with the server ID and calls PostProcess. Any failure reports the
 * rejection, physically deletes by the response's ScheduleTemplateId and returns null.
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
    public abstract class ScheduleTemplateResponseReceptorBase :
        SyncResponseReceptorBase<ScheduleTemplateResponse, ScheduleTemplateData>
    {
        /// <summary>
        ///     <see cref="ScheduleTemplateResponseReceptorBase"/>クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="userId">
        ///     トランザクションを実行するユーザーID。
        /// </param>
        /// <param name="repository">
        ///     データベースアクセスに用いるインスタンス。
        /// </param>
        protected ScheduleTemplateResponseReceptorBase(
            UserId userId,
            [NotNull] IOutboundSyncRepositoryImpl repository)
            : base(userId, repository)
        {
        }

        /// <inheritdoc/>
        public override ScheduleTemplateData UpdateBySyncResponse([NotNull] ScheduleTemplateResponse response)
        {
            // Every rejection below repeats this sequence: OnResponseRejecting, a physical delete
            // by the response's ScheduleTemplateId, and a null return.
            if (!this.ValidateSyncResponse(response))
            {
                OnResponseRejecting(response, "Validation failed.");
                Repository.PhysicalDeleteScheduleTemplate(response.ScheduleTemplateId);
                return null;
            }

            // カレンダーIDを解決します。
            var calendarIdResult = this.ResolveCalendarIdOrNull(response);
            // Fails when the template's calendar cannot be mapped to a local ID.
            if (!calendarIdResult.IsSucceeded)
            {
                OnResponseRejecting(response, calendarIdResult.ErrorMessage);
                Repository.PhysicalDeleteScheduleTemplate(response.ScheduleTemplateId);
                return null;
            }

            // ローカル端末に保存されているレスポンスのオリジナルデータを取得します。
            var originalData = this.GetOriginalDataOrNull(response, calendarIdResult.Value);
            // For an existing row, fields not assigned below keep their local values through the
            // clone.
            var data = originalData?.ShallowClone() ?? new ScheduleTemplateData();

            data.CalendarId = calendarIdResult.Value;
            // The owner is the user ID passed to the constructor, not a value from the response.
            data.UserId = UserId;
            data.TemplateTitle = response.TemplateTitle;
            data.ScheduleTitle = response.ScheduleTitle;
            data.StartTime = response.StartTime;
            data.EndTime = response.EndTime;
            data.IsAllDay = response.IsAllDay;
            data.DefaultColor = response.DefaultColor;
            data.Comment = response.Comment;
            data.Location = response.Location;

            data.ClientCreatedAt = response.ClientCreatedAt;
            data.ClientUpdatedAt = response.ClientUpdatedAt;
            data.ClientDeletedAt = response.ClientDeletedAt;

            // The hook may replace or veto the merged data. A null result rejects the response.
            data = this.CorrectUpdatedDataOrNull(data, response, originalData);
            if (data == null)
            {
                OnResponseRejecting(response, "CorrectUpdatedDataOrNull return null.");
                Repository.PhysicalDeleteScheduleTemplate(response.ScheduleTemplateId);
                return null;
            }

            // ローカル端末の保存されたデータを変更します。
            if (originalData == null)
            {
                // Both branches end by recording the response's server ID and the Synchronized
                // state against the local ScheduleTemplateId.
                Repository.Insert(data);
                Repository.UpdateScheduleTemplateServerIdAndSynchronizationState(data.ScheduleTemplateId, response.ScheduleTemplateId, SynchronizationState.Synchronized);
            }
            else
            {
                Repository.Update(data);
                Repository.UpdateScheduleTemplateServerIdAndSynchronizationState(data.ScheduleTemplateId, response.ScheduleTemplateId, SynchronizationState.Synchronized);
            }

            // Receives null as the original when the template was newly inserted.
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
        protected virtual ScheduleTemplateData GetOriginalDataOrNull(
            [NotNull] ScheduleTemplateResponse response,
            ClientCalendarId calendarId)
        {
            // Matches by the response's ScheduleTemplateId only. The resolved calendar ID is there
            // for overrides.
            return Repository.GetScheduleTemplateDataOrNull(response.ScheduleTemplateId, false);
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
        protected virtual OperationResult<ClientCalendarId> ResolveCalendarIdOrNull([NotNull] ScheduleTemplateResponse response)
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
