/*
 * Applies a routine schedule received during synchronization to the local repository.
 * UpdateBySyncResponse validates the response, then resolves three server IDs to client IDs in
 * order: routine, calendar and an optional attachment file set. It writes the response fields onto
 * the schedule stored for that routine, or onto a new one, and passes the result through
 * CorrectUpdatedDataOrNull. Before writing, it removes any other schedule that holds the same
 * attachment file set, then inserts or updates the row, records the server ID as Synchronized and
 * calls PostProcess. Every failure is reported to OnResponseRejecting, followed by a physical
 * delete by the response's RoutineId and a null return.
 */
using JetBrains.Annotations;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;
using Garvivik.Client.Repositories;

#nullable enable

namespace Garvivik.Client.Logics.Procedures.Sync
{
public abstract class RoutineScheduleResponseReceptorBase 
	: SyncResponseReceptorBase<RoutineScheduleResponse, RoutineScheduleData>
{
	protected RoutineScheduleResponseReceptorBase
		(UserId userId,
		 [NotNull] IOutboundSyncRepositoryImpl repository)
		: base(userId, repository)
	{
	}

	public override RoutineScheduleData? UpdateBySyncResponse
		([NotNull] RoutineScheduleResponse response)
	{
		if(!ValidateSyncResponse(response))
		{
			OnResponseRejecting(response, "Validation failed.");
			Repository.PhysicalDeleteRoutineSchedule(response.RoutineId);
			return null;
		}

		var routineIdResult = ResolveRoutineIdOrNull(response);
		if(!routineIdResult.IsSucceeded)
		{
			OnResponseRejecting(response, routineIdResult.ErrorMessage);
			Repository.PhysicalDeleteRoutineSchedule(response.RoutineId);
			return null;
		}

		var calendarIdResult = ResolveCalendarIdOrNull(response);
		if(!calendarIdResult.IsSucceeded)
		{
			OnResponseRejecting(response, calendarIdResult.ErrorMessage);
			Repository.PhysicalDeleteRoutineSchedule(response.RoutineId);
			return null;
		}

		var attachmentFileSetIdResult = ResolveAttachmentFileSetIdOrNull(response);
		if(!attachmentFileSetIdResult.IsSucceeded)
		{
			OnResponseRejecting(response, attachmentFileSetIdResult.ErrorMessage);
			Repository.PhysicalDeleteRoutineSchedule(response.RoutineId);
			return null;
		}

		var original
			= GetOriginalDataOrNull(response, routineIdResult.Value, calendarIdResult.Value, attachmentFileSetIdResult.Value);
		var updated = original?.ShallowClone() ?? new RoutineScheduleData();
		{
			updated.RoutineId = routineIdResult.Value; // IDが変わっていてはおかしい。
			updated.IsActive = response.IsActive;
			updated.CalendarId = calendarIdResult.Value;
			updated.Color = response.Color;
			updated.Comment = response.Comment;
			updated.Location = response.Location;
			updated.Attributes = response.Attributes;
			updated.AttachmentFileSetId = attachmentFileSetIdResult.Value;
			updated.StampVisibility = response.StampVisibility;
			updated.ClientCreatedAt = response.ClientCreatedAt;
			updated.ClientUpdatedAt = response.ClientUpdatedAt;
			updated.ClientDeletedAt = response.ClientDeletedAt;
		}
		updated = CorrectUpdatedDataOrNull(updated, response, original);
		if(updated == null)
		{
			OnResponseRejecting(response, $"{nameof(CorrectUpdatedDataOrNull)} return null.");
			Repository.PhysicalDeleteRoutineSchedule(response.RoutineId);
			return null;
		}

		// AttachmentFileSetIdがあらゆるエントリで重複しないよう更新します。
		if(attachmentFileSetIdResult.Value != null)
		{
			// The lookup runs only when an attachment set was resolved, and it uses the corrected
			// data. For example, if the response resolves attachment set A for routine 5 and a
			// stored schedule for routine 3 already holds A, routine 3's schedule is physically
			// deleted before routine 5 is written. A match on routine 5 itself is the row being
			// updated and is left in place.
			var dupulicatesData
				= Repository.GetRoutineScheduleDataByAttachmentFileSetIdOrNull(attachmentFileSetIdResult.Value.Value, false);
			if(dupulicatesData != null
			   && dupulicatesData.RoutineId != updated.RoutineId)
			{
				Repository.PhysicalDeleteRoutineSchedule(dupulicatesData.RoutineId);
			}
		}

		// Insert or Update follows whether a stored schedule was found before correction. The
		// server ID and Synchronized state are then recorded under updated.RoutineId.
		if(original == null)
		{
			Repository.Insert(updated);
			Repository.UpdateRoutineScheduleServerIdAndSynchronizationState
				(clientId:updated.RoutineId,
				 serverId:response.RoutineId,
				 state:SynchronizationState.Synchronized);
		}
		else
		{
			Repository.Update(updated);
			Repository.UpdateRoutineScheduleServerIdAndSynchronizationState
				(clientId:updated.RoutineId,
				 serverId:response.RoutineId,
				 state:SynchronizationState.Synchronized);
		}

		PostProcess(updated, response, original);

		return updated;
	}

	protected virtual RoutineScheduleData? GetOriginalDataOrNull
		([NotNull] RoutineScheduleResponse response,
		 ClientRoutineId routineId,
		 ClientCalendarId calendarId,
		 ClientAttachmentFileSetId? attachmentFileSetId)
	{
		// The stored schedule is keyed by the resolved client routine ID alone.
		return Repository.GetRoutineScheduleDataOrNull(routineId, false);
	}

	[NotNull]
	protected virtual OperationResult<ClientRoutineId> ResolveRoutineIdOrNull
		([NotNull] RoutineScheduleResponse response)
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
	protected virtual OperationResult<ClientCalendarId> ResolveCalendarIdOrNull
		([NotNull] RoutineScheduleResponse response)
	{
		// 参照先データが削除されている（既にその ServerId を持たない）ケースを想定しているため、
		// 存在チェックはしません。
		var calendarId = OutboundIdResolver.ResolveServerCalendarIdOrNull(response.CalendarId, Repository, false);
		// The calendar ID is required, so there is no null shortcut: an unmapped server calendar
		// ID fails with "ID resolving failed: CalendarId".
		if(calendarId == null)
			return OperationResult.Failure<ClientCalendarId>($"ID resolving failed: {nameof(response.CalendarId)}");

		return OperationResult.Success(calendarId.Value);
	}

	[NotNull]
	protected virtual OperationResult<ClientAttachmentFileSetId?> ResolveAttachmentFileSetIdOrNull
		([NotNull] RoutineScheduleResponse response)
	{
		// A response without an attachment set succeeds with a null client ID. The schedule is
		// then stored with no attachment set, and the duplicate check in UpdateBySyncResponse is
		// skipped.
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
