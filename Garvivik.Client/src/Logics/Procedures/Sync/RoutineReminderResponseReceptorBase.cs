/*
 * Applies a routine reminder received during synchronization to the local repository, with each
 * step after validation overridable by subclasses. UpdateBySyncResponse validates the response,
 * maps its server routine ID to a client ID, loads the stored reminder, writes the response fields
 * and this receptor's UserId onto it or onto a new instance, and passes the result through
 * CorrectUpdatedDataOrNull. It then inserts or updates the row, records the server ID as
 * Synchronized and calls PostProcess. Any failed step is reported to OnResponseRejecting, followed
 * by a physical delete by the response's RoutineReminderId and a null return.
 */
using JetBrains.Annotations;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;
using Garvivik.Client.Repositories;

#nullable enable

namespace Garvivik.Client.Logics.Procedures.Sync
{
public abstract class RoutineReminderResponseReceptorBase 
	: SyncResponseReceptorBase<RoutineReminderResponse, RoutineReminderData>
{
	protected RoutineReminderResponseReceptorBase
		(UserId userId,
		 [NotNull] IOutboundSyncRepositoryImpl repository)
		: base(userId, repository)
	{
	}

	public override RoutineReminderData? UpdateBySyncResponse
		([NotNull] RoutineReminderResponse response)
	{
		if(!ValidateSyncResponse(response))
		{
			OnResponseRejecting(response, "Validation failed.");
			Repository.PhysicalDeleteRoutineReminder(response.RoutineReminderId);
			return null;
		}

		var routineIdResult = ResolveRoutineIdOrNull(response);
		if(!routineIdResult.IsSucceeded)
		{
			OnResponseRejecting(response, routineIdResult.ErrorMessage);
			Repository.PhysicalDeleteRoutineReminder(response.RoutineReminderId);
			return null;
		}

		var original = GetOriginalDataOrNull(response, routineIdResult.Value);
		var updated = original?.ShallowClone() ?? new RoutineReminderData();
		{
			updated.UserId = UserId;
			updated.RoutineId = routineIdResult.Value;
			updated.RoutineReminderType = response.RoutineReminderType;
			updated.MarginMinutes = response.MarginMinutes;
			updated.ClientCreatedAt = response.ClientCreatedAt;
			updated.ClientUpdatedAt = response.ClientUpdatedAt;
			updated.ClientDeletedAt = response.ClientDeletedAt;
		}
		updated = CorrectUpdatedDataOrNull(updated, response, original);
		if(updated == null)
		{
			OnResponseRejecting(response, $"{nameof(CorrectUpdatedDataOrNull)} return null.");
			Repository.PhysicalDeleteRoutineReminder(response.RoutineReminderId);
			return null;
		}

		// Insert or Update is chosen by whether a stored reminder was found, not by the object
		// CorrectUpdatedDataOrNull returned. Either way, the server ID and Synchronized state are
		// recorded afterwards under updated.RoutineReminderId.
		if(original == null)
		{
			Repository.Insert(updated);
			Repository.UpdateRoutineReminderServerIdAndSynchronizationState
				(clientId:updated.RoutineReminderId,
				 serverId:response.RoutineReminderId,
				 state:SynchronizationState.Synchronized);
		}
		else
		{
			Repository.Update(updated);
			Repository.UpdateRoutineReminderServerIdAndSynchronizationState
				(clientId:updated.RoutineReminderId,
				 serverId:response.RoutineReminderId,
				 state:SynchronizationState.Synchronized);
		}

		PostProcess(updated, response, original);

		return updated;
	}

	protected virtual RoutineReminderData? GetOriginalDataOrNull
		([NotNull] RoutineReminderResponse response,
		 ClientRoutineId routineId)
	{
		// The lookup uses the reminder's own ID from the response rather than the resolved routine
		// ID passed in.
		return Repository.GetRoutineReminderDataOrNull(response.RoutineReminderId, false);
	}

	[NotNull]
	protected virtual OperationResult<ClientRoutineId> ResolveRoutineIdOrNull
		([NotNull] RoutineReminderResponse response)
	{
		var routineId
			= OutboundIdResolver.ResolveServerRoutineIdOrNull(response.RoutineId, Repository, false);
		if(routineId == null)
		{
			return OperationResult.Failure<ClientRoutineId>($"ID resolving failed: {nameof(response.RoutineId)}");
		}

		return OperationResult.Success(routineId.Value);
	}
}
}
