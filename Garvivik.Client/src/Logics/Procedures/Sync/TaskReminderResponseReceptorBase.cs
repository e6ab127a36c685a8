/*
 * Merges one server sync response for a task reminder into the local store. The response is
 * validated and its server task id mapped to a client task id. Its fields are applied to a copy of
 * the existing row, or to a new object, and the row is inserted or updated and marked synchronized
 * with its server reminder id. If validation, id resolution or correction fails, the rejection is
 * reported, the reminder keyed by the response's id is physically deleted, and null is returned.
 */
#nullable enable
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;
using JetBrains.Annotations;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public abstract class TaskReminderResponseReceptorBase : SyncResponseReceptorBase<TaskReminderResponse, TaskReminderData>
    {
        protected TaskReminderResponseReceptorBase(UserId userId, [NotNull] IOutboundSyncRepositoryImpl repository) : base(userId, repository)
        {
        }

        public override TaskReminderData? UpdateBySyncResponse([NotNull] TaskReminderResponse response)
        {
            if (!ValidateSyncResponse(response))
            {
                OnResponseRejecting(response, "Validation failed.");
                Repository.PhysicalDeleteTaskReminder(response.TaskReminderId);
                return null;
            }
            var taskIdValidateResult = ResolveTaskIdOrNull(response);
            if (!taskIdValidateResult.IsSucceeded)
            {
                OnResponseRejecting(response, taskIdValidateResult.ErrorMessage);
                Repository.PhysicalDeleteTaskReminder(response.TaskReminderId);
                return null;
            }

            var taskId = taskIdValidateResult.Value;

            var data = GetOriginalDataOrNull(response, taskId);
            // The clone keeps data as the unmodified original for CorrectUpdatedDataOrNull and
            // PostProcess. Fields not assigned below keep their previous values.
            var sourceData = data?.ShallowClone() ?? new TaskReminderData();
            // The owner always comes from this receptor's UserId, not from the response.
            sourceData.UserId = UserId;
            sourceData.TaskId = taskId;
            sourceData.TaskReminderType = response.TaskReminderType;
            sourceData.MarginMinutes = response.MarginMinutes;
            sourceData.ClientCreatedAt = response.ClientCreatedAt;
            sourceData.ClientUpdatedAt = response.ClientUpdatedAt;
            sourceData.ClientDeletedAt = response.ClientDeletedAt;
            sourceData = CorrectUpdatedDataOrNull(sourceData, response, data);
            if (sourceData == null)
            {
                OnResponseRejecting(response, "CorrectUpdatedDataOrNull return null.");
                Repository.PhysicalDeleteTaskReminder(response.TaskReminderId);
                return null;
            }

            // No check for duplicate rows is made here. A null original means insert and anything
            // else means update, and both branches then record the server id and the Synchronized
            // state.
            if (data == null)
            {
                Repository.Insert(sourceData);
                Repository.UpdateTaskReminderServerIdAndSynchronizationState(sourceData.TaskReminderId, response.TaskReminderId, SynchronizationState.Synchronized);
            }
            else
            {
                Repository.Update(sourceData);
                Repository.UpdateTaskReminderServerIdAndSynchronizationState(sourceData.TaskReminderId, response.TaskReminderId, SynchronizationState.Synchronized);
            }

            PostProcess(sourceData, response, data);

            return sourceData;
        }

        /// <summary>
        /// The default lookup uses only the response's reminder id. The resolved taskId is passed
        /// for overrides.
        /// </summary>
        protected virtual TaskReminderData? GetOriginalDataOrNull([NotNull] TaskReminderResponse response, ClientTaskId taskId)
        {
            return Repository.GetTaskReminderDataOrNull(response.TaskReminderId, false);
        }

        [NotNull]
        protected virtual OperationResult<ClientTaskId> ResolveTaskIdOrNull([NotNull] TaskReminderResponse response)
        {
            var clientTaskId = OutboundIdResolver.ResolveServerTaskIdOrNull(response.TaskId, Repository, false);
            if (clientTaskId == null)
            {
                return OperationResult.Failure<ClientTaskId>("ID resolving failed: TaskId");
            }
            return OperationResult.Success(clientTaskId.Value);
        }
    }
}
