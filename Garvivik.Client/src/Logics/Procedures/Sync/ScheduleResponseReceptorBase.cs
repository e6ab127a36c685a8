/*
 * Applies one server sync response for a schedule to the local store. UpdateBySyncResponse
 * validates the response, then resolves the calendar ID and the optional attachment file set ID to
 * local IDs. Next it copies every schedule field from the response onto a clone of the local row
 * or onto a new object, and lets CorrectUpdatedDataOrNull adjust or veto the result. Before
 * writing, it removes any other schedule that already holds the same attachment file set. It then
 * inserts or updates, marks the record Synchronized and calls PostProcess. A failure at any step
 * reports the rejection, physically deletes by the response's ScheduleId and returns null.
 */
using System;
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
    public abstract class ScheduleResponseReceptorBase :
        SyncResponseReceptorBase<ScheduleResponse, ScheduleData>
    {
        /// <summary>
        ///     <see cref="ScheduleResponseReceptorBase"/>クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="userId">
        ///     トランザクションを実行するユーザーID。
        /// </param>
        /// <param name="repository">
        ///     データベースアクセスに用いるインスタンス。
        /// </param>
        protected ScheduleResponseReceptorBase(
            UserId userId,
            [NotNull] IOutboundSyncRepositoryImpl repository)
            : base(userId, repository)
        {
        }

        /// <inheritdoc/>
        public override ScheduleData UpdateBySyncResponse([NotNull] ScheduleResponse response)
        {
            // All rejection paths share one order: OnResponseRejecting, a physical delete by the
            // response's ScheduleId, then a null return.
            if (!this.ValidateSyncResponse(response))
            {
                OnResponseRejecting(response, "Validation failed.");
                Repository.PhysicalDeleteSchedule(response.ScheduleId);
                return null;
            }

            // カレンダーIDを解決します。
            var calendarIdResult = this.ResolveCalendarIdOrNull(response);
            // Fails when the server calendar ID cannot be mapped to a local calendar.
            if (!calendarIdResult.IsSucceeded)
            {
                OnResponseRejecting(response, calendarIdResult.ErrorMessage);
                Repository.PhysicalDeleteSchedule(response.ScheduleId);
                return null;
            }

            // 添付ファイルセットIDを解決します。
            var attachmentFileSetIdResult = this.ResolveAttachmentFileSetIdOrNull(response);
            // A response without an attachment set passes this check. Only a set that is present
            // but unresolvable fails.
            if (!attachmentFileSetIdResult.IsSucceeded)
            {
                OnResponseRejecting(response, attachmentFileSetIdResult.ErrorMessage);
                Repository.PhysicalDeleteSchedule(response.ScheduleId);
                return null;
            }

            // ローカル端末に保存されているレスポンスのオリジナルデータを取得します。
            var originalData = this.GetOriginalDataOrNull(response, calendarIdResult.Value, attachmentFileSetIdResult.Value);
            // Fields not assigned below, such as ScheduleId, keep the local row's values when one
            // exists. Otherwise they start from a fresh instance.
            var data = originalData?.ShallowClone() ?? new ScheduleData();

            // Every content field is overwritten from the response, so the server's values replace
            // any local edits before the correction hook runs.
            data.CalendarId = calendarIdResult.Value;
            data.CreatorUserId = response.CreatorUserId;
            data.Title = response.Title;
            data.StartsAt = response.StartsAt;
            data.EndsAt = response.EndsAt;
            data.IsAllDay = response.IsAllDay;
            data.TimeZone = response.TimeZone;
            data.Color = response.Color;
            data.Comment = response.Comment;
            data.Location = response.Location;
            data.Attributes = response.Attributes;
            data.AttachmentFileSetId = attachmentFileSetIdResult.Value;
            data.StampVisibility = response.StampVisibility;

            data.ClientCreatedAt = response.ClientCreatedAt;
            data.ClientUpdatedAt = response.ClientUpdatedAt;
            data.ClientDeletedAt = response.ClientDeletedAt;

            // The hook sees both the merged data and the original. A null result rejects the
            // response, and any other result replaces data.
            data = this.CorrectUpdatedDataOrNull(data, response, originalData);
            if (data == null)
            {
                OnResponseRejecting(response, "CorrectUpdatedDataOrNull return null.");
                Repository.PhysicalDeleteSchedule(response.ScheduleId);
                return null;
            }

            //---------------------------------------------------------------------------------
            // 一意キーが競合するため
            //---------------------------------------------------------------------------------
            if (attachmentFileSetIdResult.Value.HasValue)
            {
                // Only one schedule may hold a given attachment file set. A different schedule
                // that already has this set is physically deleted before the write. Example: local
                // schedule X holds set F, and the response for schedule Y also references F, so X
                // is deleted and Y is saved.
                var attachmentFileSetIdHolder = Repository.GetScheduleDataByAttachmentFileSetIdOrNull(attachmentFileSetIdResult.Value.Value, false);
                if (attachmentFileSetIdHolder != null && attachmentFileSetIdHolder.ScheduleId != data.ScheduleId)
                {
                    Repository.PhysicalDeleteSchedule(attachmentFileSetIdHolder.ScheduleId);
                }
            }

            // ローカル端末の保存されたデータを変更します。
            if (originalData == null)
            {
                // Both branches store the response's server ID and set Synchronized after writing.
                Repository.Insert(data);
                Repository.UpdateScheduleServerIdAndSynchronizationState(data.ScheduleId, response.ScheduleId, SynchronizationState.Synchronized);
            }
            else
            {
                Repository.Update(data);
                Repository.UpdateScheduleServerIdAndSynchronizationState(data.ScheduleId, response.ScheduleId, SynchronizationState.Synchronized);
            }

            // Runs only after a successful write, with null as the original for an inserted row.
            PostProcess(data, response, originalData);
            return data;
        }

        /// <summary>
        ///     レスポンスに対応するローカル端末に保存されたデータを取得します。
        /// </summary>
        /// <param name="response">
        ///     レスポンス。
        /// </param>
        /// <param name="calendarId">
        ///     解決済みのカレンダーID。
        /// </param>
        /// <param name="attachmentFileSetId">
        ///     解決済みの添付ファイルセットID。
        /// </param>
        /// <returns>
        ///     レスポンスに対応するローカル端末に保存されたデータ。
        /// </returns>
        protected virtual ScheduleData GetOriginalDataOrNull(
            [NotNull] ScheduleResponse response,
            ClientCalendarId calendarId,
            ClientAttachmentFileSetId? attachmentFileSetId)
        {
            // The default matches by the response's ScheduleId only. The resolved calendar and
            // attachment IDs are passed so that overrides can use them.
            return Repository.GetScheduleDataOrNull(response.ScheduleId, false);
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
        protected virtual OperationResult<ClientCalendarId> ResolveCalendarIdOrNull([NotNull] ScheduleResponse response)
        {
            // An unresolved calendar becomes a failure that names the CalendarId property.
            var id = OutboundIdResolver.ResolveServerCalendarIdOrNull(response.CalendarId, Repository, false);
            if (!id.HasValue)
            {
                return OperationResult.Failure<ClientCalendarId>($"ID resolving failed: {nameof(response.CalendarId)}");
            }

            return OperationResult.Success(id.Value);
        }

        /// <summary>
        ///     レスポンスに含まれる情報をもとに、絶対キーである<see cref="ClientAttachmentFileSetId"/>を解決します。
        /// </summary>
        /// <param name="response">
        ///     レスポンス情報。
        /// </param>
        /// <returns>
        ///     解決済みの<see cref="ClientAttachmentFileSetId"/>。
        /// </returns>
        [NotNull]
        protected virtual OperationResult<ClientAttachmentFileSetId?> ResolveAttachmentFileSetIdOrNull([NotNull] ScheduleResponse response)
        {
            // A missing attachment set is a success holding null. That null is stored in
            // AttachmentFileSetId and skips the uniqueness check.
            if (!response.AttachmentFileSetId.HasValue)
            {
                return OperationResult.Success(default(ClientAttachmentFileSetId?));
            }

            // Resolution runs only for a set that is present. An unmapped set fails with a message
            // that names the AttachmentFileSetId property.
            var id = OutboundIdResolver.ResolveServerAttachmentFileSetIdOrNull(response.AttachmentFileSetId.Value, Repository, false);
            if (!id.HasValue)
            {
                return OperationResult.Failure<ClientAttachmentFileSetId?>($"ID resolving failed: {nameof(response.AttachmentFileSetId)}");
            }

            // The explicit nullable type argument makes the success value match the method's
            // nullable result type.
            return OperationResult.Success<ClientAttachmentFileSetId?>(id.Value);
        }
    }
}
