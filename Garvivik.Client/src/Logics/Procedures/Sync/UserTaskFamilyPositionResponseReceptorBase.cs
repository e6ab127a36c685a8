/*
 * Merges one server task-family position response into local storage. The project id is mapped
 * from the server's id by ResolveProjectIdOrNull, and the task family id, one of three kinds,
 * comes from the abstract ResolveTaskFamilyIdOrNull. If validation, either resolution or
 * CorrectUpdatedDataOrNull fails, the response is reported, the row with its id is physically
 * deleted, and null is returned. Otherwise any other row for the same task family is dropped. The
 * row is then inserted or updated, marked Synchronized with its server id, and handed to
 * PostProcess.
 */
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;
using JetBrains.Annotations;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public abstract class UserTaskFamilyPositionResponseReceptorBase : SyncResponseReceptorBase<UserTaskFamilyPositionResponse, UserTaskFamilyPositionData>
    {
        /// <summary>
        /// Implemented by subclasses; a failed result's ErrorMessage becomes the rejection reason
        /// passed to OnResponseRejecting.
        /// </summary>
        [NotNull]
        protected abstract OperationResult<AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId>> ResolveTaskFamilyIdOrNull([NotNull] UserTaskFamilyPositionResponse response);

        protected UserTaskFamilyPositionResponseReceptorBase(UserId userId, [NotNull] IOutboundSyncRepositoryImpl repository)
            : base(userId, repository) { }

        public override UserTaskFamilyPositionData? UpdateBySyncResponse([NotNull] UserTaskFamilyPositionResponse response)
        {
            if (!ValidateSyncResponse(response))
            {
                OnResponseRejecting(response, "Validation failed.");
                Repository.PhysicalDeleteUserTaskFamilyPosition(response.UserTaskFamilyPositionId);
                return null;
            }

            // The project is resolved first, so an unknown project rejects the response before the
            // task family is looked at.
            var projectIdResult = ResolveProjectIdOrNull(response);
            if (!projectIdResult.IsSucceeded)
            {
                OnResponseRejecting(response, projectIdResult.ErrorMessage);
                Repository.PhysicalDeleteUserTaskFamilyPosition(response.UserTaskFamilyPositionId);
                return null;
            }

            var taskFamilyIdResult = ResolveTaskFamilyIdOrNull(response);
            if (!taskFamilyIdResult.IsSucceeded)
            {
                OnResponseRejecting(response, taskFamilyIdResult.ErrorMessage);
                Repository.PhysicalDeleteUserTaskFamilyPosition(response.UserTaskFamilyPositionId);
                return null;
            }

            // Both resolved ids are passed along for overrides, though the default lookup uses
            // only the response's id.
            var originalData = GetOriginalDataOrNull(response, projectIdResult.Value, taskFamilyIdResult.Value);
            // The clone receives the server values, so originalData stays as stored when it
            // reaches CorrectUpdatedDataOrNull and PostProcess.
            var updatedData = originalData?.ShallowClone() ?? new UserTaskFamilyPositionData();
            updatedData.UserId = UserId;
            updatedData.ProjectId = projectIdResult.Value;
            updatedData.Position = response.Position;
            updatedData.TaskFamilyType = response.TaskFamilyType;
            updatedData.TaskFamilyId = taskFamilyIdResult.Value;
            updatedData.ClientCreatedAt = response.ClientCreatedAt;
            updatedData.ClientUpdatedAt = response.ClientUpdatedAt;
            updatedData.ClientDeletedAt = response.ClientDeletedAt;
            updatedData = CorrectUpdatedDataOrNull(updatedData, response, originalData);
            if (updatedData == null)
            {
                OnResponseRejecting(response, "CorrectUpdatedDataOrNull return null.");
                Repository.PhysicalDeleteUserTaskFamilyPosition(response.UserTaskFamilyPositionId);
                return null;
            }

            {
                // TaskFamilyType plus the resolved TaskFamilyId form a unique key: if another row
                // with a different id holds the same type and id, it is deleted, so the family
                // keeps one position row.
                var dataByOptionalKey = Repository.GetUserTaskFamilyPositionDataByTaskFamilyTypeAndTaskFamilyIdOrNull(response.TaskFamilyType, taskFamilyIdResult.Value, false);
                if (dataByOptionalKey != null && dataByOptionalKey.UserTaskFamilyPositionId != updatedData.UserTaskFamilyPositionId)
                {
                    Repository.PhysicalDeleteUserTaskFamilyPosition(dataByOptionalKey.UserTaskFamilyPositionId);
                }
            }

            // Insert or Update follows whether a stored row was found; both then store the server
            // id and the Synchronized state.
            if (originalData == null)
            {
                Repository.Insert(updatedData);
                Repository.UpdateUserTaskFamilyPositionServerIdAndSynchronizationState(updatedData.UserTaskFamilyPositionId, response.UserTaskFamilyPositionId, SynchronizationState.Synchronized);
            }
            else
            {
                Repository.Update(updatedData);
                Repository.UpdateUserTaskFamilyPositionServerIdAndSynchronizationState(updatedData.UserTaskFamilyPositionId, response.UserTaskFamilyPositionId, SynchronizationState.Synchronized);
            }
            PostProcess(updatedData, response, originalData);
            return updatedData;
        }

        protected virtual UserTaskFamilyPositionData? GetOriginalDataOrNull([NotNull] UserTaskFamilyPositionResponse response, ClientProjectId projectId, AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId> taskFamilyId)
        {
            return Repository.GetUserTaskFamilyPositionDataOrNull(response.UserTaskFamilyPositionId, false);
        }
        /// <summary>
        /// Maps the server project id to a local ClientProjectId through OutboundIdResolver; when
        /// nothing matches, it returns a failure naming the ProjectId field.
        /// </summary>
        [NotNull]
        protected virtual OperationResult<ClientProjectId> ResolveProjectIdOrNull([NotNull] UserTaskFamilyPositionResponse response)
        {
            var localProjectId = OutboundIdResolver.ResolveServerProjectIdOrNull(response.ProjectId, Repository, false);
            if (localProjectId == null)
            {
                return OperationResult.Failure<ClientProjectId>("ID resolving failed: " + nameof(response.ProjectId));
            }
            return OperationResult.Success(localProjectId.Value);
        }
    }
}
