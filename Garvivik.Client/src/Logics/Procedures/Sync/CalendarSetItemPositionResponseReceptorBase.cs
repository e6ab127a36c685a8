/*
 * Applies one server sync response for a calendar set item position to local storage.
 * UpdateBySyncResponse validates the response, resolves the calendar set id, then resolves the
 * item id through the abstract ResolveItemIdOrNull. It then loads any stored record, overwrites it
 * from the response, lets CorrectUpdatedDataOrNull veto it, removes a conflicting row, inserts or
 * updates, and marks the record Synchronized before PostProcess. Each failing step calls
 * OnResponseRejecting, physically deletes the row keyed by the response id and returns null, so a
 * null result means the response was rejected.
 */
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public abstract class CalendarSetItemPositionResponseReceptorBase :
        SyncResponseReceptorBase<CalendarSetItemPositionResponse, CalendarSetItemPositionData>
    {
        /// <summary>
        /// Subclasses must return a non-null result. A failure stops UpdateBySyncResponse before
        /// any stored record is read, and its ErrorMessage becomes the rejection reason.
        /// </summary>
        [NotNull]
        protected abstract OperationResult<AnyOfObjectId<ClientCalendarLabelDefinitionId, ClientExternalCalendarId,
                ClientProjectId, ReadOnlyCalendarId>>
            ResolveItemIdOrNull([NotNull] CalendarSetItemPositionResponse response);

        protected CalendarSetItemPositionResponseReceptorBase(UserId userId,
            [NotNull] IOutboundSyncRepositoryImpl repository)
            : base(userId, repository)
        {
        }

        public override CalendarSetItemPositionData UpdateBySyncResponse([NotNull] CalendarSetItemPositionResponse response)
        {
            if (!this.ValidateSyncResponse(response))
            {
                OnResponseRejecting(response, "Validation failed.");
                this.Repository.PhysicalDeleteCalendarSetItemPosition(response.CalendarSetItemPositionId);

                return null;
            }

            // Both ids are resolved before the stored record is loaded, because
            // GetOriginalDataOrNull receives both resolved values.
            var calendarSetIdResult = this.ResolveCalendarSetIdOrNull(response);
            if (!calendarSetIdResult.IsSucceeded)
            {
                OnResponseRejecting(response, calendarSetIdResult.ErrorMessage);
                this.Repository.PhysicalDeleteCalendarSetItemPosition(response.CalendarSetItemPositionId);

                return null;
            }

            var itemIdResult = this.ResolveItemIdOrNull(response);
            if (!itemIdResult.IsSucceeded)
            {
                OnResponseRejecting(response, itemIdResult.ErrorMessage);
                this.Repository.PhysicalDeleteCalendarSetItemPosition(response.CalendarSetItemPositionId);

                return null;
            }

            // Fields not assigned in the lambda come from ShallowClone of the stored record, or
            // from a fresh instance when none exists. originalData is kept apart so the later
            // hooks can compare old and new values.
            var originalData = this.GetOriginalDataOrNull(response, calendarSetIdResult.Value, itemIdResult.Value);
            var updateData = (originalData != null
                                 ? originalData.ShallowClone()
                                 : new CalendarSetItemPositionData())
                             .ActLet(it =>
                             {
                                 it.CalendarSetId = calendarSetIdResult.Value;
                                 it.ItemType = response.ItemType;
                                 it.ItemId = itemIdResult.Value;
                                 it.Position = response.Position;

                                 it.ClientCreatedAt = response.ClientCreatedAt;
                                 it.ClientUpdatedAt = response.ClientUpdatedAt;
                                 it.ClientDeletedAt = response.ClientDeletedAt;
                             });

            // From here on only the hook's return value is used, and null counts as a veto.
            updateData = this.CorrectUpdatedDataOrNull(updateData, response, originalData);
            if (updateData == null)
            {
                OnResponseRejecting(response, "CorrectUpdatedDataOrNull return null.");
                this.Repository.PhysicalDeleteCalendarSetItemPosition(response.CalendarSetItemPositionId);

                return null;
            }

            // 重複チェック
            var duplicated =
                this.Repository.GetCalendarSetItemPositionDataByCalendarSetIdAndItemTypeAndItemIdOrNull(
                    calendarSetIdResult.Value, response.ItemType, itemIdResult.Value, ignoreDeleted: true);
            // A calendar set, item type and item id are kept on one row. Say row 7 already holds
            // that combination and this response targets row 9: row 7 is physically deleted before
            // the write. The id comparison keeps the record being written from deleting itself.
            if (duplicated != null && duplicated.CalendarSetItemPositionId != updateData.CalendarSetItemPositionId)
            {
                this.Repository.PhysicalDeleteCalendarSetItemPosition(duplicated.CalendarSetItemPositionId);
            }

            // Whether a stored record was found decides insert or update. Both branches then bind
            // the local id to the response id with state Synchronized.
            if (originalData == null)
            {
                // 新規作成として操作
                this.Repository.Insert(updateData);
                this.Repository.UpdateCalendarSetItemPositionServerIdAndSynchronizationState(updateData.CalendarSetItemPositionId,
                    response.CalendarSetItemPositionId, SynchronizationState.Synchronized);
            }
            else
            {
                // 更新として操作
                this.Repository.Update(updateData);
                this.Repository.UpdateCalendarSetItemPositionServerIdAndSynchronizationState(updateData.CalendarSetItemPositionId,
                    response.CalendarSetItemPositionId, SynchronizationState.Synchronized);
            }

            // PostProcess gets originalData, which is null for a newly inserted record.
            this.PostProcess(updateData, response, originalData);

            return updateData;
        }

        [CanBeNull]
        protected virtual CalendarSetItemPositionData GetOriginalDataOrNull([NotNull] CalendarSetItemPositionResponse response,
            ClientCalendarSetId calendarSetId,
            AnyOfObjectId<ClientCalendarLabelDefinitionId, ClientExternalCalendarId, ClientProjectId,
                ReadOnlyCalendarId> itemId)
            => this.Repository.GetCalendarSetItemPositionDataOrNull(response.CalendarSetItemPositionId, false);

        /// <summary>
        /// An id that does not resolve becomes a Failure with a fixed message, which
        /// UpdateBySyncResponse turns into a rejection.
        /// </summary>
        [NotNull]
        protected virtual OperationResult<ClientCalendarSetId> ResolveCalendarSetIdOrNull(
            [NotNull] CalendarSetItemPositionResponse response)
        {
            var id = OutboundIdResolver.ResolveServerCalendarSetIdOrNull(
                response.CalendarSetId, this.Repository, nullIfDeleted: true);
            if (!id.HasValue) return OperationResult.Failure<ClientCalendarSetId>("ID resolving failed: CalendarSetId");

            return OperationResult.Success(id.Value);
        }
    }
}
