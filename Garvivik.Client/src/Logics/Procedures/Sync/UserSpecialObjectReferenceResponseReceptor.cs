/*
 * Turns the server object ID in a special object reference response into one of seven local ID
 * kinds, from calendar to calendar set, and returns a failure when no local match exists.
 */
using Garvivik.Client.Repositories;
using Garvivik.Shared.Responses.Synchronization;
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public class UserSpecialObjectReferenceResponseReceptor : UserSpecialObjectReferenceResponseReceptorBase
    {
        public UserSpecialObjectReferenceResponseReceptor(UserId userId, [NotNull] IOutboundSyncRepositoryImpl repository)
            : base(userId, repository) { }

        protected override OperationResult<AnyOfObjectId<ClientCalendarId, ClientProjectFolderId, ClientProjectId, ClientNoteFolderId, ClientNotebookId, ClientDiarybookId, ClientCalendarSetId>>
            ResolveObjectIdOrNull(UserSpecialObjectReferenceResponse response)
        {
            // ObjectReferenceType selects which of the seven ID kinds the server ID is resolved
            // as, using the repository for the lookup.
            var objectId = OutboundIdResolver.ResolveServerAnyOfObjectIdOrNull(response.ObjectId, response.ObjectReferenceType, Repository);

            if (!objectId.HasValue)
            {
                // The failure message names ObjectId so the unresolved field can be identified.
                return OperationResult.Failure<AnyOfObjectId<ClientCalendarId, ClientProjectFolderId, ClientProjectId, ClientNoteFolderId, ClientNotebookId, ClientDiarybookId, ClientCalendarSetId>>("ID resolving failed: ObjectId");
            }

            return OperationResult.Success(objectId.Value);
        }
    }
}
