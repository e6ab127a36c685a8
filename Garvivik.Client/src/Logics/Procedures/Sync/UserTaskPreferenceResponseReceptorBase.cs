/*
 * Merges one server task-preference response, holding a task's color and star flag, into local
 * storage. The server task id is mapped to a local one by ResolveTaskIdOrNull. A failed
 * validation, a failed mapping or a CorrectUpdatedDataOrNull veto reports the response, physically
 * deletes the row with its id, and returns null. On success the stored row is cloned or a new one
 * is made, and the server fields are copied in. Any other preference for the same task is deleted,
 * then the row is inserted or updated, marked Synchronized with the server id, and passed to
 * PostProcess.
 */
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;
using JetBrains.Annotations;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public abstract class UserTaskPreferenceResponseReceptorBase : SyncResponseReceptorBase<UserTaskPreferenceResponse, UserTaskPreferenceData>
    {
        protected UserTaskPreferenceResponseReceptorBase(UserId userId, [NotNull] IOutboundSyncRepositoryImpl repository)
            : base(userId, repository) { }

        public override UserTaskPreferenceData? UpdateBySyncResponse([NotNull] UserTaskPreferenceResponse response)
        {
            if (!ValidateSyncResponse(response))
            {
                OnResponseRejecting(response, "Validation failed.");
                Repository.PhysicalDeleteUserTaskPreference(response.UserTaskPreferenceId);
                return null;
            }

            // The task must map to a local id before any row is read or written.
            var taskIdResult = ResolveTaskIdOrNull(response);
            if (!taskIdResult.IsSucceeded)
            {
                OnResponseRejecting(response, taskIdResult.ErrorMessage);
                Repository.PhysicalDeleteUserTaskPreference(response.UserTaskPreferenceId);
                return null;
            }

            var originalData = GetOriginalDataOrNull(response, taskIdResult.Value);
            // Server values go onto a clone, leaving originalData as stored for
            // CorrectUpdatedDataOrNull and PostProcess.
            var updatedData = originalData?.ShallowClone() ?? new UserTaskPreferenceData();
            updatedData.UserId = UserId;
            updatedData.TaskId = taskIdResult.Value;
            updatedData.Color = response.Color;
            updatedData.IsStarred = response.IsStarred;
            updatedData.ClientCreatedAt = response.ClientCreatedAt;
            updatedData.ClientUpdatedAt = response.ClientUpdatedAt;
            updatedData.ClientDeletedAt = response.ClientDeletedAt;
            updatedData = CorrectUpdatedDataOrNull(updatedData, response, originalData);
            if (updatedData == null)
            {
                OnResponseRejecting(response, "CorrectUpdatedDataOrNull return null.");
                Repository.PhysicalDeleteUserTaskPreference(response.UserTaskPreferenceId);
                return null;
            }

            {
                // One preference per task: for example, if rows 3 and 8 both point to the same
                // task and this response updates row 3, row 8 is deleted.
                var dataByOptionalKey = Repository.GetUserTaskPreferenceDataByTaskIdOrNull(taskIdResult.Value, false);
                if (dataByOptionalKey != null && dataByOptionalKey.UserTaskPreferenceId != updatedData.UserTaskPreferenceId)
                {
                    Repository.PhysicalDeleteUserTaskPreference(dataByOptionalKey.UserTaskPreferenceId);
                }
            }

            if (originalData == null)
            {
                Repository.Insert(updatedData);
                Repository.UpdateUserTaskPreferenceServerIdAndSynchronizationState(updatedData.UserTaskPreferenceId, response.UserTaskPreferenceId, SynchronizationState.Synchronized);
            }
            else
            {
                Repository.Update(updatedData);
                Repository.UpdateUserTaskPreferenceServerIdAndSynchronizationState(updatedData.UserTaskPreferenceId, response.UserTaskPreferenceId, SynchronizationState.Synchronized);
            }
            PostProcess(updatedData, response, originalData);
            return updatedData;
        }

        /// <summary>
        /// By default it matches by the response's id; taskId is passed on for overrides.
        /// </summary>
        protected virtual UserTaskPreferenceData? GetOriginalDataOrNull([NotNull] UserTaskPreferenceResponse response, ClientTaskId taskId)
        {
            return Repository.GetUserTaskPreferenceDataOrNull(response.UserTaskPreferenceId, false);
        }
        /// <summary>
        /// Uses OutboundIdResolver to find the local task for the server TaskId; if there is no
        /// match, it returns a failure naming TaskId, which rejects the response.
        /// </summary>
        [NotNull]
        protected virtual OperationResult<ClientTaskId> ResolveTaskIdOrNull([NotNull] UserTaskPreferenceResponse response)
        {
            var localTaskId = OutboundIdResolver.ResolveServerTaskIdOrNull(response.TaskId, Repository, false);
            if (localTaskId == null)
            {
                return OperationResult.Failure<ClientTaskId>("ID resolving failed: " + nameof(response.TaskId));
            }
            return OperationResult.Success(localTaskId.Value);
        }
    }
}
