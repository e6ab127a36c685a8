/*
 * Applies a routine task status received during synchronization to the local repository.
 * UpdateBySyncResponse validates the response, maps its server routine ID to a client ID, and
 * loads the stored status by the response's status ID. It writes the repeat order, status and
 * timestamps onto that status or onto a new one, and passes the result through
 * CorrectUpdatedDataOrNull. It then removes any other status with the same routine and repeat
 * order, inserts or updates the row, records the server ID as Synchronized and calls PostProcess.
 * Failures are reported to OnResponseRejecting, followed by a physical delete by the response's
 * RoutineTaskStatusId and a null return.
 */
using JetBrains.Annotations;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;
using Garvivik.Client.Repositories;

#nullable enable

namespace Garvivik.Client.Logics.Procedures.Sync
{
public abstract class RoutineTaskStatusResponseReceptorBase 
	: SyncResponseReceptorBase<RoutineTaskStatusResponse, RoutineTaskStatusData>
{
	protected RoutineTaskStatusResponseReceptorBase
		(UserId userId,
		 [NotNull] IOutboundSyncRepositoryImpl repository)
		: base(userId, repository)
	{
	}

	public override RoutineTaskStatusData? UpdateBySyncResponse
		([NotNull] RoutineTaskStatusResponse response)
	{
		if(!ValidateSyncResponse(response))
		{
			OnResponseRejecting(response, "Validation failed.");
			Repository.PhysicalDeleteRoutineTaskStatus(response.RoutineTaskStatusId);
			return null;
		}

		var routineIdResult = ResolveRoutineIdOrNull(response);
		if(!routineIdResult.IsSucceeded)
		{
			OnResponseRejecting(response, routineIdResult.ErrorMessage);
			Repository.PhysicalDeleteRoutineTaskStatus(response.RoutineTaskStatusId);
			return null;
		}

		var original = GetOriginalDataOrNull(response, routineIdResult.Value);
		var updated = original?.ShallowClone() ?? new RoutineTaskStatusData();
		{
			updated.RoutineId = routineIdResult.Value; // IDが変わっていてはおかしい。
			updated.RepeatOrder = response.RepeatOrder;
			updated.IsActive = response.IsActive;
			updated.Status = response.Status;
			updated.StatusChangedAt = response.StatusChangedAt;
			updated.ClientCreatedAt = response.ClientCreatedAt;
			updated.ClientUpdatedAt = response.ClientUpdatedAt;
			updated.ClientDeletedAt = response.ClientDeletedAt;
		}
		updated = CorrectUpdatedDataOrNull(updated, response, original);
		if(updated == null)
		{
			OnResponseRejecting(response, $"{nameof(CorrectUpdatedDataOrNull)} return null.");
			Repository.PhysicalDeleteRoutineTaskStatus(response.RoutineTaskStatusId);
			return null;
		}

		// RoutineIdとRepeatOrderが完全一致しているデータでServerModifiedAtが古い方が勝つ制約がある。
		// お互いに削除する挙動だと、後者の場合にPhysicalDeleteできずに例外となるので priorData を消すようにしている。
		var alternative = Repository.GetRoutineTaskStatusDataByRoutineIdAndRepeatOrderOrNull(routineIdResult.Value, response.RepeatOrder, false);
		// For example, if stored status X has routine 5 and repeat order 2, and the response
		// carries status Y with the same pair, X is physically deleted before Y is written. When
		// the match has the same RoutineTaskStatusId as updated, it is the row being replaced, and
		// nothing is deleted.
		if(alternative != null
		   && alternative.RoutineTaskStatusId != updated.RoutineTaskStatusId)
		{
			Repository.PhysicalDeleteRoutineTaskStatus(alternative.RoutineTaskStatusId);
		}

		// Insert or Update follows whether a stored status was found. The server ID and
		// Synchronized state are then recorded under updated.RoutineTaskStatusId.
		if(original == null)
		{
			Repository.Insert(updated);
			Repository.UpdateRoutineTaskStatusServerIdAndSynchronizationState
				(clientId:updated.RoutineTaskStatusId,
				 serverId:response.RoutineTaskStatusId,
				 state:SynchronizationState.Synchronized);
		}
		else
		{
			Repository.Update(updated);
			Repository.UpdateRoutineTaskStatusServerIdAndSynchronizationState
				(clientId:updated.RoutineTaskStatusId,
				 serverId:response.RoutineTaskStatusId,
				 state:SynchronizationState.Synchronized);
		}

		PostProcess(updated, response, original);

		return updated;
	}

	protected virtual RoutineTaskStatusData? GetOriginalDataOrNull
		([NotNull] RoutineTaskStatusResponse response,
		 ClientRoutineId routineId)
	{
		// The lookup uses the status's own ID from the response, not the resolved routine ID
		// passed in.
		return Repository.GetRoutineTaskStatusDataOrNull(response.RoutineTaskStatusId, false);
	}

	[NotNull]
	protected virtual OperationResult<ClientRoutineId> ResolveRoutineIdOrNull
		([NotNull] RoutineTaskStatusResponse response)
	{
		var routineId
			= OutboundIdResolver.ResolveServerRoutineIdOrNull(response.RoutineId, Repository, false);
		// A missing mapping becomes a Failure whose message names RoutineId, rather than a null
		// result.
		if(routineId == null)
		{
			return OperationResult.Failure<ClientRoutineId>($"ID resolving failed: {nameof(response.RoutineId)}");
		}

		return OperationResult.Success(routineId.Value);
	}
}
}
