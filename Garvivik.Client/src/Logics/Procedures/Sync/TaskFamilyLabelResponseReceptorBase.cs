/*
 * Merges one server sync response for a task-family label into the local store. It validates the
 * response, maps the server's task-family and project label definition ids to client ids, and
 * applies the response fields to a copy of the existing local row. It then removes any other row
 * holding the same label combination, writes the row, and marks it synchronized with its server
 * id. If any step fails, the rejection is reported, the record keyed by the response's label id is
 * physically deleted, and null is returned. Subclasses must supply the task-family id mapping.
 */
#nullable enable
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;
using JetBrains.Annotations;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public abstract class TaskFamilyLabelResponseReceptorBase : SyncResponseReceptorBase<TaskFamilyLabelResponse, TaskFamilyLabelData>
    {
        protected TaskFamilyLabelResponseReceptorBase(UserId userId, [NotNull] IOutboundSyncRepositoryImpl repository) : base(userId, repository)
        {
        }

        public override TaskFamilyLabelData? UpdateBySyncResponse([NotNull] TaskFamilyLabelResponse response)
        {
            if (!ValidateSyncResponse(response))
            {
                OnResponseRejecting(response, "Validation failed.");
                Repository.PhysicalDeleteTaskFamilyLabel(response.TaskFamilyLabelId);
                return null;
            }
            var taskFamilyIdValidateResult = ResolveTaskFamilyIdOrNull(response);
            if (!taskFamilyIdValidateResult.IsSucceeded)
            {
                OnResponseRejecting(response, taskFamilyIdValidateResult.ErrorMessage);
                Repository.PhysicalDeleteTaskFamilyLabel(response.TaskFamilyLabelId);
                return null;
            }

            var projectLabelDefinitionIdValidateResult = ResolveProjectLabelDefinitionIdOrNull(response);
            if (!projectLabelDefinitionIdValidateResult.IsSucceeded)
            {
                OnResponseRejecting(response, projectLabelDefinitionIdValidateResult.ErrorMessage);
                Repository.PhysicalDeleteTaskFamilyLabel(response.TaskFamilyLabelId);
                return null;
            }

            var taskFamilyId = taskFamilyIdValidateResult.Value;
            var projectLabelDefinitionId = projectLabelDefinitionIdValidateResult.Value;

            var data = GetOriginalDataOrNull(response, taskFamilyId, projectLabelDefinitionId);
            // Working on a clone leaves data untouched, so CorrectUpdatedDataOrNull and
            // PostProcess still see the row as it was. Fields not set below keep the original's
            // values, or a new object's defaults when no row exists.
            var sourceData = data?.ShallowClone() ?? new TaskFamilyLabelData();
            sourceData.TaskFamilyType = response.TaskFamilyType;
            sourceData.TaskFamilyId = taskFamilyId;
            sourceData.LabelType = response.LabelType;
            sourceData.ProjectLabelDefinitionId = projectLabelDefinitionId;
            sourceData.IsActive = response.IsActive;
            sourceData.ClientCreatedAt = response.ClientCreatedAt;
            sourceData.ClientUpdatedAt = response.ClientUpdatedAt;
            sourceData.ClientDeletedAt = response.ClientDeletedAt;
            // A null result is handled like any other rejection, including the physical delete.
            sourceData = CorrectUpdatedDataOrNull(sourceData, response, data);
            if (sourceData == null)
            {
                OnResponseRejecting(response, "CorrectUpdatedDataOrNull return null.");
                Repository.PhysicalDeleteTaskFamilyLabel(response.TaskFamilyLabelId);
                return null;
            }

            // If another label id already holds this type, family id, label type and definition id
            // combination, that row is deleted first. For example, if data is null and local row X
            // holds the combination, X is removed and sourceData is inserted. If the candidate is
            // the row being updated, it is kept.
            var candidate = Repository.GetTaskFamilyLabelDataByTaskFamilyTypeAndTaskFamilyIdAndLabelTypeAndProjectLabelDefinitionIdOrNull(response.TaskFamilyType, taskFamilyId, response.LabelType, projectLabelDefinitionId, false);
            if (candidate != null && candidate.TaskFamilyLabelId != sourceData.TaskFamilyLabelId)
            {
                Repository.PhysicalDeleteTaskFamilyLabel(candidate.TaskFamilyLabelId);
            }
            if (data == null)
            {
                Repository.Insert(sourceData);
                // The local id is read from sourceData after the write and paired with the
                // response's server id, so both branches end in the Synchronized state.
                Repository.UpdateTaskFamilyLabelServerIdAndSynchronizationState(sourceData.TaskFamilyLabelId, response.TaskFamilyLabelId, SynchronizationState.Synchronized);
            }
            else
            {
                Repository.Update(sourceData);
                Repository.UpdateTaskFamilyLabelServerIdAndSynchronizationState(sourceData.TaskFamilyLabelId, response.TaskFamilyLabelId, SynchronizationState.Synchronized);
            }

            PostProcess(sourceData, response, data);

            return sourceData;
        }

        /// <summary>
        /// Must map the response's task-family reference to one of three client id kinds. A failed
        /// result stops processing, and its ErrorMessage becomes the rejection reason.
        /// </summary>
        [NotNull]
        protected abstract OperationResult<AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId>> ResolveTaskFamilyIdOrNull([NotNull] TaskFamilyLabelResponse response);

        /// <summary>
        /// By default only the response's label id is used. The resolved ids are passed so that
        /// overrides can search by them instead.
        /// </summary>
        protected virtual TaskFamilyLabelData? GetOriginalDataOrNull([NotNull] TaskFamilyLabelResponse response, AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId> taskFamilyId, ClientProjectGlobalLabelDefinitionId projectLabelDefinitionId)
        {
            return Repository.GetTaskFamilyLabelDataOrNull(response.TaskFamilyLabelId, false);
        }

        /// <summary>
        /// This returns a result object, not null: if no client id is found for the server's
        /// definition id, it returns a Failure with the message below.
        /// </summary>
        [NotNull]
        protected virtual OperationResult<ClientProjectGlobalLabelDefinitionId> ResolveProjectLabelDefinitionIdOrNull([NotNull] TaskFamilyLabelResponse response)
        {
            var clientProjectLabelDefinitionId = OutboundIdResolver.ResolveServerProjectGlobalLabelDefinitionIdOrNull(response.ProjectLabelDefinitionId, Repository, false);
            if (clientProjectLabelDefinitionId == null)
            {
                return OperationResult.Failure<ClientProjectGlobalLabelDefinitionId>("ID resolving failed: ProjectLabelDefinitionId");
            }
            return OperationResult.Success(clientProjectLabelDefinitionId.Value);
        }
    }
}
