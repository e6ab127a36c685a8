/*
 * Applies one server sync reply for a calendar label definition to the local store. The reply is
 * validated and the calendar it belongs to is mapped to a client id. The stored definition is then
 * loaded, and the reply's fields are copied onto a copy of it. CorrectUpdatedDataOrNull may adjust
 * or veto the result before the insert or update, the Synchronized marking and PostProcess. Each
 * rejection calls OnResponseRejecting, physically deletes the local definition keyed by the
 * reply's id, and returns null.
 */
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public abstract class CalendarLabelDefinitionResponseReceptorBase : SyncResponseReceptorBase<CalendarLabelDefinitionResponse, CalendarLabelDefinitionData>
    {
        protected CalendarLabelDefinitionResponseReceptorBase(
            UserId userId,
            IOutboundSyncRepositoryImpl repository)
            : base(userId, repository)
        {
        }

        /// <summary>
        /// Returns the written definition, or null on rejection. Steps stop at the first failure,
        /// so an invalid reply never reaches the calendar resolver.
        /// </summary>
        public override CalendarLabelDefinitionData? UpdateBySyncResponse(CalendarLabelDefinitionResponse response)
        {
            if (!ValidateSyncResponse(response))
            {
                OnResponseRejecting(response, "Validation failed.");
                Repository.PhysicalDeleteCalendarLabelDefinition(response.CalendarLabelDefinitionId);
                return null;
            }

            // A label always needs its calendar. There is no null case here, so a calendar id that
            // cannot be resolved always rejects the reply.
            var resolvedCalendarId = ResolveCalendarIdOrNull(response);
            if (!resolvedCalendarId.IsSucceeded)
            {
                OnResponseRejecting(response, resolvedCalendarId.ErrorMessage);
                Repository.PhysicalDeleteCalendarLabelDefinition(response.CalendarLabelDefinitionId);
                return null;
            }

            // The resolved calendar id is passed for overrides, but the default lookup ignores it
            // and matches by the reply's CalendarLabelDefinitionId, soft-deleted rows included.
            var originalData = GetOriginalDataOrNull(response, resolvedCalendarId.Value);

            // The copy keeps originalData as read for the hooks. CalendarId, Name, Color,
            // Attributes and the timestamps take the reply's values; other fields keep their
            // stored values or defaults.
            var updatedData = originalData?.ShallowClone() ?? new();
            updatedData.CalendarId = resolvedCalendarId.Value;
            updatedData.Name = response.Name;
            updatedData.Color = response.Color;
            updatedData.Attributes = response.Attributes;
            updatedData.ClientCreatedAt = response.ClientCreatedAt;
            updatedData.ClientUpdatedAt = response.ClientUpdatedAt;
            updatedData.ClientDeletedAt = response.ClientDeletedAt;

            updatedData = CorrectUpdatedDataOrNull(updatedData, response, originalData);
            if (updatedData == null)
            {
                OnResponseRejecting(response, $"{nameof(CorrectUpdatedDataOrNull)} return null.");
                Repository.PhysicalDeleteCalendarLabelDefinition(response.CalendarLabelDefinitionId);
                return null;
            }

            // Only a missing row is inserted. In both branches the server-id and Synchronized call
            // follows the write.
            if (originalData == null)
            {
                Repository.Insert(updatedData);
                Repository.UpdateCalendarLabelDefinitionServerIdAndSynchronizationState(
                    updatedData.CalendarLabelDefinitionId,
                    response.CalendarLabelDefinitionId,
                    SynchronizationState.Synchronized);
            }
            else
            {
                Repository.Update(updatedData);
                Repository.UpdateCalendarLabelDefinitionServerIdAndSynchronizationState(
                    updatedData.CalendarLabelDefinitionId,
                    response.CalendarLabelDefinitionId,
                    SynchronizationState.Synchronized);
            }

            PostProcess(updatedData, response, originalData);
            return updatedData;
        }

        protected virtual CalendarLabelDefinitionData? GetOriginalDataOrNull(
            CalendarLabelDefinitionResponse response,
            ClientCalendarId calendarId)
        {
            return Repository.GetCalendarLabelDefinitionDataOrNull(response.CalendarLabelDefinitionId, ignoreDeleted: false);
        }

        /// <summary>
        /// The resolver is called with nullIfDeleted: true. A null result becomes a failure whose
        /// message names CalendarId.
        /// </summary>
        protected virtual OperationResult<ClientCalendarId> ResolveCalendarIdOrNull(CalendarLabelDefinitionResponse response)
        {
            var resolvedIdOrNull = OutboundIdResolver.ResolveServerCalendarIdOrNull(response.CalendarId, Repository, nullIfDeleted: true);
            if (resolvedIdOrNull == null)
            {
                return OperationResult.Failure<ClientCalendarId>("ID resolving failed: CalendarId");
            }

            return OperationResult.Success<ClientCalendarId>(resolvedIdOrNull.Value);
        }
    }
}
