/*
 * Receptor for calendar set item responses. It inherits its handling and overrides one step,
 * mapping the server item ID in a response to one of four local ID kinds.
 */
using Garvivik.Client.Logics.Procedures;
using Garvivik.Client.Repositories;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;
using Nito.AsyncEx.Synchronous;
using JetBrains.Annotations;
using Realms;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public class CalendarSetItemResponseReceptor : CalendarSetItemResponseReceptorBase
    {
        public CalendarSetItemResponseReceptor(UserId userId, [NotNull] IOutboundSyncRepositoryImpl repository)
            : base(userId, repository)
        {
        }

        /// <summary>
        /// Resolves response.ItemId with response.ItemType through OutboundIdResolver against the
        /// shared Repository. Success or failure is reported through OperationResult rather than by
        /// returning null.
        /// </summary>
        protected override OperationResult<AnyOfObjectId<ClientCalendarLabelDefinitionId, ClientExternalCalendarId, ClientProjectId, ReadOnlyCalendarId>> ResolveItemIdOrNull(
            CalendarSetItemResponse response)
        {
            var itemId = OutboundIdResolver.ResolveServerAnyOfObjectIdOrNull(response.ItemId, response.ItemType,
                Repository);
            // If no local counterpart is found, a failure naming ItemId is returned instead of an
            // ID.
            if (itemId == null)
            {
                return OperationResult.Failure<AnyOfObjectId<ClientCalendarLabelDefinitionId, ClientExternalCalendarId,
                    ClientProjectId, ReadOnlyCalendarId>>("ID resolving failed: ItemId");
            }

            // After the null check, .Value unwraps the nullable result into the success value.
            return OperationResult.Success(itemId.Value);
        }
    }
}
