/*
 * Applies one server sync reply for an anomaly task to the local store. UpdateBySyncResponse first
 * calls ValidateSyncResponse, then maps the reply's routine, project and attachment set ids to
 * client ids. It then loads any stored row, copies the reply onto a copy of that row, lets
 * CorrectUpdatedDataOrNull adjust or veto the result, writes it, marks it Synchronized and calls
 * PostProcess. Every rejection path calls OnResponseRejecting, physically deletes the local task
 * keyed by the reply's AnomalyRoutineId, and returns null. The protected virtual lookup and
 * resolvers are the points a subclass can override.
 */
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public abstract class AnomalyTaskResponseReceptorBase : SyncResponseReceptorBase<AnomalyTaskResponse, AnomalyTaskData>
    {
        protected AnomalyTaskResponseReceptorBase(
            UserId userId,
            IOutboundSyncRepositoryImpl repository)
            : base(userId, repository)
        {
        }

        /// <summary>
        /// Returns the written row, or null if the reply is rejected. The checks run in a fixed
        /// order and the first failure ends the call. A reply that fails validation therefore never
        /// reaches the resolvers, and a bad project id stops the attachment set from being
        /// resolved.
        /// </summary>
        public override AnomalyTaskData? UpdateBySyncResponse(AnomalyTaskResponse response)
        {
            if (!ValidateSyncResponse(response))
            {
                OnResponseRejecting(response, "Validation failed.");
                Repository.PhysicalDeleteAnomalyTask(response.AnomalyRoutineId);
                return null;
            }

            // The routine id has no null case, unlike the project and attachment set ids. Its
            // value keys the lookup below and becomes the stored row's AnomalyRoutineId.
            var resolvedAnomalyRoutineId = ResolveAnomalyRoutineIdOrNull(response);
            if (!resolvedAnomalyRoutineId.IsSucceeded)
            {
                OnResponseRejecting(response, resolvedAnomalyRoutineId.ErrorMessage);
                Repository.PhysicalDeleteAnomalyTask(response.AnomalyRoutineId);
                return null;
            }

            var resolvedProjectId = ResolveProjectIdOrNull(response);
            if (!resolvedProjectId.IsSucceeded)
            {
                OnResponseRejecting(response, resolvedProjectId.ErrorMessage);
                Repository.PhysicalDeleteAnomalyTask(response.AnomalyRoutineId);
                return null;
            }

            var resolvedAttachmentFileSetId = ResolveAttachmentFileSetIdOrNull(response);
            if (!resolvedAttachmentFileSetId.IsSucceeded)
            {
                OnResponseRejecting(response, resolvedAttachmentFileSetId.ErrorMessage);
                Repository.PhysicalDeleteAnomalyTask(response.AnomalyRoutineId);
                return null;
            }

            var originalData = GetOriginalDataOrNull(response, resolvedAnomalyRoutineId.Value, resolvedProjectId.Value, resolvedAttachmentFileSetId.Value);

            // Working on a copy keeps originalData as it was read, because
            // CorrectUpdatedDataOrNull and PostProcess receive both versions. Each field assigned
            // below takes the reply's value. Any other field keeps its stored value, or its
            // default for a new row.
            var updatedData = originalData?.ShallowClone() ?? new();
            updatedData.AnomalyRoutineId = resolvedAnomalyRoutineId.Value;
            updatedData.IsActive = response.IsActive;
            updatedData.ProjectId = resolvedProjectId.Value;
            updatedData.CalendarColor = response.CalendarColor;
            updatedData.Attributes = response.Attributes;
            updatedData.Comment = response.Comment;
            updatedData.Location = response.Location;
            updatedData.AttachmentFileSetId = resolvedAttachmentFileSetId.Value;
            updatedData.ClientCreatedAt = response.ClientCreatedAt;
            updatedData.ClientUpdatedAt = response.ClientUpdatedAt;
            updatedData.ClientDeletedAt = response.ClientDeletedAt;

            // The hook may return an adjusted row. If it returns null, the reply is rejected just
            // like a failed validation, and the local task is deleted.
            updatedData = CorrectUpdatedDataOrNull(updatedData, response, originalData);
            if (updatedData == null)
            {
                OnResponseRejecting(response, $"{nameof(CorrectUpdatedDataOrNull)} return null.");
                Repository.PhysicalDeleteAnomalyTask(response.AnomalyRoutineId);
                return null;
            }

            // Only a missing row leads to an insert. A stored row, soft-deleted or not, is
            // updated. In both branches the server-id call comes after the write; it pairs the
            // local AnomalyRoutineId with the reply's id and sets Synchronized.
            if (originalData == null)
            {
                Repository.Insert(updatedData);
                Repository.UpdateAnomalyTaskServerIdAndSynchronizationState(
                    updatedData.AnomalyRoutineId,
                    response.AnomalyRoutineId,
                    SynchronizationState.Synchronized);
            }
            else
            {
                Repository.Update(updatedData);
                Repository.UpdateAnomalyTaskServerIdAndSynchronizationState(
                    updatedData.AnomalyRoutineId,
                    response.AnomalyRoutineId,
                    SynchronizationState.Synchronized);
            }

            // This runs only after a successful write. It receives originalData, which is null
            // when the row was inserted.
            PostProcess(updatedData, response, originalData);
            return updatedData;
        }

        protected virtual AnomalyTaskData? GetOriginalDataOrNull(
            AnomalyTaskResponse response,
            ClientAnomalyRoutineId anomalyRoutineId,
            ClientProjectId? projectId,
            ClientAttachmentFileSetId? attachmentFileSetId)
        {
            // Soft-deleted rows are matched too, so a task deleted locally is updated in place.
            // The project and attachment set ids go unused here, but overrides can use them.
            return Repository.GetAnomalyTaskDataOrNull(anomalyRoutineId, ignoreDeleted: false);
        }

        /// <summary>
        /// The failure message names the field, and UpdateBySyncResponse passes it on to
        /// OnResponseRejecting.
        /// </summary>
        protected virtual OperationResult<ClientAnomalyRoutineId> ResolveAnomalyRoutineIdOrNull(AnomalyTaskResponse response)
        {
            var resolvedIdOrNull = OutboundIdResolver.ResolveServerAnomalyRoutineIdOrNull(response.AnomalyRoutineId, Repository, nullIfDeleted: true);
            if (resolvedIdOrNull == null)
            {
                return OperationResult.Failure<ClientAnomalyRoutineId>("ID resolving failed: AnomalyRoutineId");
            }

            return OperationResult.Success<ClientAnomalyRoutineId>(resolvedIdOrNull.Value);
        }

        /// <summary>
        /// If the reply has no project, this succeeds with null and the task is stored without one.
        /// For example, ProjectId null gives Success(null), but a present ProjectId that the
        /// resolver maps to null gives Failure and rejects the reply.
        /// </summary>
        protected virtual OperationResult<ClientProjectId?> ResolveProjectIdOrNull(AnomalyTaskResponse response)
        {
            if (response.ProjectId == null)
            {
                return OperationResult.Success<ClientProjectId?>(null);
            }

            var resolvedIdOrNull = OutboundIdResolver.ResolveServerProjectIdOrNull(response.ProjectId.Value, Repository, nullIfDeleted: true);
            if (resolvedIdOrNull == null)
            {
                return OperationResult.Failure<ClientProjectId?>("ID resolving failed: ProjectId");
            }

            return OperationResult.Success<ClientProjectId?>(resolvedIdOrNull.Value);
        }

        /// <summary>
        /// This follows the project pattern: an absent id succeeds with null, and a present id that
        /// the resolver cannot map fails.
        /// </summary>
        protected virtual OperationResult<ClientAttachmentFileSetId?> ResolveAttachmentFileSetIdOrNull(AnomalyTaskResponse response)
        {
            if (response.AttachmentFileSetId == null)
            {
                return OperationResult.Success<ClientAttachmentFileSetId?>(null);
            }

            var resolvedIdOrNull = OutboundIdResolver.ResolveServerAttachmentFileSetIdOrNull(response.AttachmentFileSetId.Value, Repository, nullIfDeleted: true);
            if (resolvedIdOrNull == null)
            {
                return OperationResult.Failure<ClientAttachmentFileSetId?>("ID resolving failed: AttachmentFileSetId");
            }

            return OperationResult.Success<ClientAttachmentFileSetId?>(resolvedIdOrNull.Value);
        }
    }
}
