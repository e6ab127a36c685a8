/*
 * Turns the server routine-family ID in a user preference response into a local routine or anomaly
 * routine ID, and returns a failure when no local match exists.
 */
using Garvivik.Client.Repositories;
using Garvivik.Shared.Responses.Synchronization;
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public class UserRoutineFamilyPreferenceResponseReceptor : UserRoutineFamilyPreferenceResponseReceptorBase
    {
        public UserRoutineFamilyPreferenceResponseReceptor(UserId userId, [NotNull] IOutboundSyncRepositoryImpl repository)
            : base(userId, repository) { }

        protected override OperationResult<AnyOfObjectId<ClientRoutineId, ClientAnomalyRoutineId>>
            ResolveRoutineFamilyIdOrNull(UserRoutineFamilyPreferenceResponse response)
        {
            // RoutineFamilyType selects which of the two ID kinds the server ID is resolved as,
            // using the repository for the lookup.
            var routineFamilyId = OutboundIdResolver.ResolveServerAnyOfObjectIdOrNull(response.RoutineFamilyId, response.RoutineFamilyType, Repository);

            if (!routineFamilyId.HasValue)
            {
                // The failure message names RoutineFamilyId so the unresolved field can be
                // identified.
                return OperationResult.Failure<AnyOfObjectId<ClientRoutineId, ClientAnomalyRoutineId>>("ID resolving failed: RoutineFamilyId");
            }

            return OperationResult.Success(routineFamilyId.Value);
        }
    }
}
