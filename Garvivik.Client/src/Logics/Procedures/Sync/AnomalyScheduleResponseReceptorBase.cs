/*
 * Applies a server sync response for an anomaly schedule to the local repository, identifying the
 * schedule through its anomaly routine. Three server ids are resolved to client ids in order: the
 * anomaly routine, then the optional calendar and attachment file set; the first failure rejects
 * the response. The existing schedule, found by the client anomaly routine id, is cloned or
 * created, filled from the response and passed to CorrectUpdatedDataOrNull. Rejection reports the
 * reason, physically deletes the local schedule for the response's anomaly routine id and returns
 * null. Success inserts or updates, marks the schedule synchronized and calls PostProcess.
 */
#region Namespace

using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;

// ReSharper disable once CheckNamespace
namespace Garvivik.Client.Logics.Procedures.Sync
{
#endregion

	public abstract class AnomalyScheduleResponseReceptorBase
		: SyncResponseReceptorBase<
			AnomalyScheduleResponse,
			AnomalyScheduleData
		>
	{
		#region Constructor

		protected AnomalyScheduleResponseReceptorBase( UserId userId, [NotNull] IOutboundSyncRepositoryImpl repository ): base( userId, repository ) {}

		#endregion

		#region Public Methods

		/// <inheritdoc />
		public override	AnomalyScheduleData	UpdateBySyncResponse( [NotNull] AnomalyScheduleResponse response )
		{
			// Every failure below funnels through here, so a rejected schedule is also removed
			// from the local store.
			AnomalyScheduleData Reject( string message )
			{
				OnResponseRejecting( response, message );
				Repository.PhysicalDeleteAnomalySchedule( response.AnomalyRoutineId );
				return null;
			}

			if ( !ValidateSyncResponse( response ) )			return	Reject( "Validation failed." );

			// All three resolutions must succeed before any local data is read; their order
			// decides which error message is reported first.
			var	anomalyRoutineId	=	ResolveAnomalyRoutineIdOrNull( response );
			if ( !anomalyRoutineId.IsSucceeded )				return	Reject( anomalyRoutineId.ErrorMessage );

			// A missing calendar id counts as success with null, so a schedule without a calendar
			// still syncs; a present id with no local calendar rejects it.
			var	calendarId			=	ResolveCalendarIdOrNull( response );
			if ( !calendarId.IsSucceeded )						return	Reject( calendarId.ErrorMessage );

			// Same optional rule as the calendar: a null id passes through, while an unknown file
			// set rejects the schedule.
			var	attachmentFileSetId	=	ResolveAttachmentFileSetIdOrNull( response );
			if ( !attachmentFileSetId.IsSucceeded )				return	Reject( attachmentFileSetId.ErrorMessage );

			// The calendar and attachment ids are passed only for overrides; the default lookup
			// uses the anomaly routine id alone.
			var	originalData	=	GetOriginalDataOrNull( response, anomalyRoutineId.Value, calendarId.Value, attachmentFileSetId.Value );
			var	updatedData		=	originalData?.ShallowClone() ?? new AnomalyScheduleData();
			updatedData.AnomalyRoutineId	=	anomalyRoutineId.Value;
			updatedData.IsActive			=	response.IsActive;
			// A null calendar in the response is copied over the cloned value, so it clears any
			// calendar the existing record had; the same applies to the attachment file set below.
			updatedData.CalendarId			=	calendarId.Value;
			updatedData.Color				=	response.Color;
			updatedData.Comment				=	response.Comment;
			updatedData.Location			=	response.Location;
			updatedData.Attributes			=	response.Attributes;
			updatedData.StampVisibility		=	response.StampVisibility;
			updatedData.AttachmentFileSetId	=	attachmentFileSetId.Value;
			updatedData.ClientCreatedAt		=	response.ClientCreatedAt;
			updatedData.ClientUpdatedAt		=	response.ClientUpdatedAt;
			updatedData.ClientDeletedAt		=	response.ClientDeletedAt;

			// Override point; returning null rejects and deletes the schedule.
			updatedData	=	CorrectUpdatedDataOrNull( updatedData, response, originalData );
			if ( updatedData == null )							return	Reject( "CorrectUpdatedDataOrNull return null." );

			if ( originalData == null )		Repository.Insert( updatedData );
			else							Repository.Update( updatedData );
			// Runs after the write so the row for the client anomaly routine id exists when it is
			// linked to the server id and marked Synchronized.
			Repository.UpdateAnomalyScheduleServerIdAndSynchronizationState( updatedData.AnomalyRoutineId, response.AnomalyRoutineId, SynchronizationState.Synchronized );

			PostProcess( updatedData, response, originalData );
			return updatedData;
		}

		#endregion

		#region Protected Methods

		[CanBeNull]
		protected	virtual	AnomalyScheduleData								GetOriginalDataOrNull
		(
			[NotNull]	AnomalyScheduleResponse	response,
						ClientAnomalyRoutineId		anomalyRoutineId,
						ClientCalendarId?		calendarId,
						ClientAttachmentFileSetId?		attachmentFileSetId
		)
		{
			// The lookup ignores the calendar and file set ids, so exactly one schedule is found
			// or none.
			return Repository.GetAnomalyScheduleDataOrNull( anomalyRoutineId, false );
		}


		[NotNull]
		protected	virtual	OperationResult<ClientAnomalyRoutineId>			ResolveAnomalyRoutineIdOrNull 
		( 
			[NotNull]	AnomalyScheduleResponse	response
		)
		{
			var	requestProperty	=	OutboundIdResolver.ResolveServerAnomalyRoutineIdOrNull( response.AnomalyRoutineId, Repository, false );
			if ( requestProperty == null )						return	OperationResult.Failure<ClientAnomalyRoutineId>( $"ID resolving failed: { nameof( AnomalyScheduleResponse.AnomalyRoutineId ) }" );
			return	OperationResult.Success(requestProperty.Value );
		}

		[NotNull]
		protected	virtual	OperationResult<ClientCalendarId?>				ResolveCalendarIdOrNull
		( 
			[NotNull]	AnomalyScheduleResponse	response
		)
		{
		// Absence of the reference is not an error, so this returns success carrying null instead
		// of failing.
		if ( response.CalendarId == null )
		{
			return	OperationResult.Success<ClientCalendarId?>( null );
		}
		else
		{
			// Resolution runs only for a present id; a null result means no local calendar matches
			// that server id.
			var	requestProperty	=	OutboundIdResolver.ResolveServerCalendarIdOrNull( response.CalendarId.Value, Repository, false );
			if ( requestProperty == null )						return	OperationResult.Failure<ClientCalendarId?>( $"ID resolving failed: { nameof( AnomalyScheduleResponse.CalendarId ) }" );
			return	OperationResult.Success<ClientCalendarId?>( requestProperty.Value );
		}
		}

		[NotNull]
		protected	virtual	OperationResult<ClientAttachmentFileSetId?>		ResolveAttachmentFileSetIdOrNull
		( 
			[NotNull]	AnomalyScheduleResponse	response
		)
		{
		// Optional like the calendar: no file set on the response yields a successful null.
		if ( response.AttachmentFileSetId == null )
		{
			return	OperationResult.Success<ClientAttachmentFileSetId?>( null );
		}
		else
		{
			// A present server file set id that resolves to nothing fails with the property name,
			// which rejects the schedule.
			var	requestProperty	=	OutboundIdResolver.ResolveServerAttachmentFileSetIdOrNull( response.AttachmentFileSetId.Value, Repository, false );
			if ( requestProperty == null )						return	OperationResult.Failure<ClientAttachmentFileSetId?>( $"ID resolving failed: { nameof( AnomalyScheduleResponse.AttachmentFileSetId ) }" );
			return	OperationResult.Success<ClientAttachmentFileSetId?>( requestProperty.Value );
		}
		}

		#endregion
	}
}
