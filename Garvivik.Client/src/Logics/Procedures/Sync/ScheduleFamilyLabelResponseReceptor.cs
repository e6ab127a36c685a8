/*
 * Turns the server schedule-family ID in a label response into a local ID that may be a schedule,
 * routine or anomaly routine, and returns a failure when no local match exists.
 */
using Garvivik.Client.Repositories;
using Garvivik.Shared.Responses.Synchronization;
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public class ScheduleFamilyLabelResponseReceptor : ScheduleFamilyLabelResponseReceptorBase
    {
        public ScheduleFamilyLabelResponseReceptor(UserId userId, [NotNull] IOutboundSyncRepositoryImpl repository)
            : base(userId, repository)
        {
        }

        protected override OperationResult<AnyOfObjectId<ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId>>
            ResolveScheduleFamilyIdOrNull(ScheduleFamilyLabelResponse response)
        {
            // The response's family type selects which of the three ID kinds the server ID is
            // resolved as, using the repository for the lookup.
            var scheduleFamilyId = OutboundIdResolver.ResolveServerAnyOfObjectIdOrNull(response.ScheduleFamilyId, response.ScheduleFamilyType, Repository);

            if (!scheduleFamilyId.HasValue)
            {
                // A failure result instead of an exception; its message names the field that could
                // not be resolved.
                return OperationResult.Failure<AnyOfObjectId<ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId>>("ID resolving failed: ScheduleFamilyId");
            }

            return OperationResult.Success(scheduleFamilyId.Value);
        }
    }
}
