/*
 * Applies a routine task received during synchronization to the local repository.
 * UpdateBySyncResponse validates the response, then resolves three server IDs to client IDs in
 * order: routine, project and an optional attachment file set. It writes the response fields onto
 * the task stored for that routine, or onto a new one, and passes the result through
 * CorrectUpdatedDataOrNull. Before writing, it removes any other task holding the same attachment
 * file set, then inserts or updates the row, records the server ID as Synchronized and calls
 * PostProcess. Every failure is reported to OnResponseRejecting, followed by a physical delete by
 * the response's RoutineId and a null return.
 */
using JetBrains.Annotations;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;
using Garvivik.Client.Repositories;

#nullable enable

namespace Garvivik.Client.Logics.Procedures.Sync
{
public abstract class RoutineTaskResponseReceptorBase 
	: SyncResponseReceptorBase<RoutineTaskResponse, RoutineTaskData>
{
	protected RoutineTaskResponseReceptorBase
		(UserId userId,
		 [NotNull] IOutboundSyncRepositoryImpl repository)
		: base(userId, repository)
	{
	}

	public override RoutineTaskData? UpdateBySyncResponse
		([NotNull] RoutineTaskResponse response)
	{
		if(!ValidateSyncResponse(response))
		{
			OnResponseRejecting(response, "Validation failed.");
			Repository.PhysicalDeleteRoutineTask(response.RoutineId);
			return null;
		}

		var routineIdResult = ResolveRoutineIdOrNull(response);
		if(!routineIdResult.IsSucceeded)
		{
			OnResponseRejecting(response, routineIdResult.ErrorMessage);
			Repository.PhysicalDeleteRoutineTask(response.RoutineId);
			return null;
		}

		var projectIdResult = ResolveProjectIdOrNull(response);
		if(!projectIdResult.IsSucceeded)
		{
			OnResponseRejecting(response, projectIdResult.ErrorMessage);
			Repository.PhysicalDeleteRoutineTask(response.RoutineId);
			return null;
		}

		var attachmentFileSetIdResult = ResolveAttachmentFileSetIdOrNull(response);
		if(!attachmentFileSetIdResult.IsSucceeded)
		{
			OnResponseRejecting(response, attachmentFileSetIdResult.ErrorMessage);
			Repository.PhysicalDeleteRoutineTask(response.RoutineId);
			return null;
		}

		var original
			= GetOriginalDataOrNull(response, routineIdResult.Value, projectIdResult.Value, attachmentFileSetIdResult.Value);
		var updated = original?.ShallowClone() ?? new RoutineTaskData();
		{
			updated.RoutineId = routineIdResult.Value;
			updated.IsActive = response.IsActive;
			updated.ProjectId = projectIdResult.Value;
			updated.Attributes = response.Attributes;
			updated.CalendarColor = response.CalendarColor;
			updated.Comment = response.Comment;
			updated.Location = response.Location;
			updated.AttachmentFileSetId = attachmentFileSetIdResult.Value;
			updated.ClientCreatedAt = response.ClientCreatedAt;
			updated.ClientUpdatedAt = response.ClientUpdatedAt;
			updated.ClientDeletedAt = response.ClientDeletedAt;
		}
		updated = CorrectUpdatedDataOrNull(updated, response, original);
		if(updated == null)
		{
			OnResponseRejecting(response, $"{nameof(CorrectUpdatedDataOrNull)} return null.");
			Repository.PhysicalDeleteRoutineTask(response.RoutineId);
			return null;
		}

		// AttachmentFileSetIdがあらゆるエントリで重複しないよう更新します。
		if(attachmentFileSetIdResult.Value != null)
		{
			// The check runs only when an attachment set was resolved. For example, if the
			// response resolves attachment set A for routine 7 and a stored task for routine 2
			// holds A, routine 2's task is physically deleted before routine 7 is written. A match
			// on routine 7 is the row being updated and is kept.
			var dupulicatesData
				= Repository.GetRoutineTaskDataByAttachmentFileSetIdOrNull(attachmentFileSetIdResult.Value.Value, false);
			if(dupulicatesData != null
			   && dupulicatesData.RoutineId != updated.RoutineId)
			{
				Repository.PhysicalDeleteRoutineTask(dupulicatesData.RoutineId);
			}
		}

		// Insert or Update follows whether a stored task was found before correction. The server
		// ID and Synchronized state are then recorded under updated.RoutineId.
		if(original == null)
		{
			Repository.Insert(updated);
			Repository.UpdateRoutineTaskServerIdAndSynchronizationState
				(clientId:updated.RoutineId,
				 serverId:response.RoutineId,
				 state:SynchronizationState.Synchronized);
		}
		else
		{
			Repository.Update(updated);
			Repository.UpdateRoutineTaskServerIdAndSynchronizationState
				(clientId:updated.RoutineId,
				 serverId:response.RoutineId,
				 state:SynchronizationState.Synchronized);
		}

		PostProcess(updated, response, original);

		return updated;
	}

	protected virtual RoutineTaskData? GetOriginalDataOrNull
		([NotNull] RoutineTaskResponse response,
		 ClientRoutineId routineId,
		 ClientProjectId projectId,
		 ClientAttachmentFileSetId? attachmentFileSetId)
	{
		// The stored task is keyed by the resolved client routine ID alone.
		return Repository.GetRoutineTaskDataOrNull(routineId, false);
	}

	[NotNull]
	protected virtual OperationResult<ClientRoutineId> ResolveRoutineIdOrNull
		([NotNull] RoutineTaskResponse response)
	{
		var routineId
			= OutboundIdResolver.ResolveServerRoutineIdOrNull(response.RoutineId, Repository, false);
		if(routineId == null)
		{
			return OperationResult.Failure<ClientRoutineId>($"ID resolving failed: {nameof(response.RoutineId)}");
		}

		return OperationResult.Success(routineId.Value);
	}

	[NotNull]
	protected virtual OperationResult<ClientProjectId> ResolveProjectIdOrNull
		([NotNull] RoutineTaskResponse response)
	{
		// 参照先データが削除されている（既にその ServerId を持たない）ケースを想定しているため、
		// 存在チェックはしません。
		var projectId = OutboundIdResolver.ResolveServerProjectIdOrNull(response.ProjectId, Repository, false);
		// The project ID is required, so there is no null shortcut: an unmapped server project ID
		// fails with "ID resolving failed: ProjectId".
		if(projectId == null)
			return OperationResult.Failure<ClientProjectId>($"ID resolving failed: {nameof(response.ProjectId)}");

		return OperationResult.Success(projectId.Value);
	}

	[NotNull]
	protected virtual OperationResult<ClientAttachmentFileSetId?> ResolveAttachmentFileSetIdOrNull
		([NotNull] RoutineTaskResponse response)
	{
		// A response without an attachment set succeeds with a null client ID. The task is then
		// stored with no attachment set, and the duplicate check is skipped.
		if(response.AttachmentFileSetId == null)
			return OperationResult.Success(default(ClientAttachmentFileSetId?));

		// 参照先データが削除されている（既にその ServerId を持たない）ケースを想定しているため、
		// 存在チェックはしません。
		var localResult
			= OutboundIdResolver.ResolveServerAttachmentFileSetIdOrNull(response.AttachmentFileSetId.Value, Repository, false);
		// A non-null server ID with no client mapping fails with "ID resolving failed:
		// AttachmentFileSetId".
		if(localResult == null)
			return OperationResult.Failure<ClientAttachmentFileSetId?>($"ID resolving failed: {nameof(response.AttachmentFileSetId)}");

		return OperationResult.Success<ClientAttachmentFileSetId?>(localResult.Value);
	}
}
}
