/*
 * Turns the server task-family ID in a position response into a local task, routine or anomaly
 * routine ID, and returns a failure when no local match exists.
 */
using Garvivik.Client.Repositories;
using Garvivik.Shared.Responses.Synchronization;
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public class UserTaskFamilyPositionResponseReceptor : UserTaskFamilyPositionResponseReceptorBase
    {
        public UserTaskFamilyPositionResponseReceptor(UserId userId, [NotNull] IOutboundSyncRepositoryImpl repository)
            : base(userId, repository) { }

        protected override OperationResult<AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId>>
            ResolveTaskFamilyIdOrNull(UserTaskFamilyPositionResponse response)
        {
            // TaskFamilyType selects which of the three ID kinds the server ID is resolved as,
            // using the repository for the lookup.
            var taskFamilyId = OutboundIdResolver.ResolveServerAnyOfObjectIdOrNull(response.TaskFamilyId, response.TaskFamilyType, Repository);

            if (!taskFamilyId.HasValue)
            {
                // The failure message names TaskFamilyId so the unresolved field can be
                // identified.
                return OperationResult.Failure<AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId>>("ID resolving failed: TaskFamilyId");
            }

            return OperationResult.Success(taskFamilyId.Value);
        }
    }
}
