/*
 * Applies a routine stamp received during synchronization to the local repository.
 * UpdateBySyncResponse validates the response and maps its server routine ID to a client ID. It
 * writes the stamp's ID, position, placement time and client timestamps onto the stamp stored for
 * that routine, or onto a new one, and passes the result through CorrectUpdatedDataOrNull. It then
 * inserts or updates the row, records the server ID as Synchronized and calls PostProcess. Any
 * failure is reported to OnResponseRejecting, followed by a physical delete by the response's
 * RoutineId and a null return.
 */
using JetBrains.Annotations;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;
using Garvivik.Client.Repositories;

#nullable enable

namespace Garvivik.Client.Logics.Procedures.Sync
{
public abstract class RoutineStampResponseReceptorBase 
	: SyncResponseReceptorBase<RoutineStampResponse, RoutineStampData>
{
	protected RoutineStampResponseReceptorBase
		(UserId userId,
		 [NotNull] IOutboundSyncRepositoryImpl repository)
		: base(userId, repository)
	{
	}

	public override RoutineStampData? UpdateBySyncResponse
		([NotNull] RoutineStampResponse response)
	{
		if(!ValidateSyncResponse(response))
		{
			OnResponseRejecting(response, "Validation failed.");
			Repository.PhysicalDeleteRoutineStamp(response.RoutineId);
			return null;
		}

		var routineIdResult = ResolveRoutineIdOrNull(response);
		if(!routineIdResult.IsSucceeded)
		{
			OnResponseRejecting(response, routineIdResult.ErrorMessage);
			Repository.PhysicalDeleteRoutineStamp(response.RoutineId);
			return null;
		}

		var original = GetOriginalDataOrNull(response, routineIdResult.Value);
		var updated = original?.ShallowClone() ?? new RoutineStampData();
		{
			updated.RoutineId = routineIdResult.Value;
			updated.StampId = response.StampId;
			updated.PositionX = response.PositionX;
			updated.PositionY = response.PositionY;
			updated.PlacedAt = response.PlacedAt;
			updated.ClientCreatedAt = response.ClientCreatedAt;
			updated.ClientUpdatedAt = response.ClientUpdatedAt;
			updated.ClientDeletedAt = response.ClientDeletedAt;
		}
		updated = CorrectUpdatedDataOrNull(updated, response, original);
		if(updated == null)
		{
			OnResponseRejecting(response, $"{nameof(CorrectUpdatedDataOrNull)} return null.");
			Repository.PhysicalDeleteRoutineStamp(response.RoutineId);
			return null;
		}

		// Insert or Update is chosen by whether a stored stamp was found. The server ID and
		// Synchronized state are then recorded under updated.RoutineId.
		if(original == null)
		{
			Repository.Insert(updated);
			Repository.UpdateRoutineStampServerIdAndSynchronizationState
				(clientId:updated.RoutineId,
				 serverId:response.RoutineId,
				 state:SynchronizationState.Synchronized);
		}
		else
		{
			Repository.Update(updated);
			Repository.UpdateRoutineStampServerIdAndSynchronizationState
				(clientId:updated.RoutineId,
				 serverId:response.RoutineId,
				 state:SynchronizationState.Synchronized);
		}

		PostProcess(updated, response, original);

		return updated;
	}

	protected virtual RoutineStampData? GetOriginalDataOrNull
		([NotNull] RoutineStampResponse response,
		 ClientRoutineId routineId)
	{
		// The stored stamp is keyed by the resolved client routine ID.
		return Repository.GetRoutineStampDataOrNull(routineId, false);
	}

	[NotNull]
	protected virtual OperationResult<ClientRoutineId> ResolveRoutineIdOrNull
		([NotNull] RoutineStampResponse response)
	{
		var routineId
			= OutboundIdResolver.ResolveServerRoutineIdOrNull(response.RoutineId, Repository, false);
		// A missing mapping becomes a Failure with the message "ID resolving failed: RoutineId"
		// rather than a null result.
		if(routineId == null)
		{
			return OperationResult.Failure<ClientRoutineId>($"ID resolving failed: {nameof(response.RoutineId)}");
		}

		return OperationResult.Success(routineId.Value);
	}
}
}
