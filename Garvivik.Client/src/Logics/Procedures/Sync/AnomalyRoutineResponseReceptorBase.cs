/*
 * Applies a server sync response for an anomaly routine to the local repository and returns the
 * written data, or null on rejection. The server routine id is mapped to a client id. The existing
 * record, found by the response's anomaly routine id, is cloned, or a new one is created. Response
 * fields are copied over, and CorrectUpdatedDataOrNull may veto the result. Before writing, any
 * other local record with the same routine and repeat order is physically deleted. The record is
 * then inserted or updated and marked synchronized.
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

	public abstract class AnomalyRoutineResponseReceptorBase
		: SyncResponseReceptorBase<
			AnomalyRoutineResponse,
			AnomalyRoutineData
		>
	{
		#region Constructor

		protected AnomalyRoutineResponseReceptorBase( UserId userId, [NotNull] IOutboundSyncRepositoryImpl repository ): base( userId, repository ) {}

		#endregion

		#region Public Methods

		/// <inheritdoc />
		public override	AnomalyRoutineData	UpdateBySyncResponse( [NotNull] AnomalyRoutineResponse response )
		{
			// Common failure path: it reports the message, physically deletes the local anomaly
			// routine for the response's id, and returns null.
			AnomalyRoutineData Reject( string message )
			{
				OnResponseRejecting( response, message );
				Repository.PhysicalDeleteAnomalyRoutine( response.AnomalyRoutineId );
				return null;
			}

			if ( !ValidateSyncResponse( response ) )			return	Reject( "Validation failed." );

			var	routineId	=	ResolveRoutineIdOrNull( response );
			if ( !routineId.IsSucceeded )						return	Reject( routineId.ErrorMessage );

			var	originalData	=	GetOriginalDataOrNull( response, routineId.Value );
			// Starting from a clone keeps local-only fields; every synced field is then
			// overwritten from the response.
			var	updatedData		=	originalData?.ShallowClone() ?? new AnomalyRoutineData();
			updatedData.RoutineId			=	routineId.Value;
			updatedData.RepeatOrder			=	response.RepeatOrder;
			updatedData.IsActive			=	response.IsActive;
			updatedData.AnomalyRoutineType	=	response.AnomalyRoutineType;
			updatedData.Title				=	response.Title;
			updatedData.StartDate			=	response.StartDate;
			updatedData.StartTime			=	response.StartTime;
			updatedData.EndTime				=	response.EndTime;
			updatedData.IsAllDay			=	response.IsAllDay;
			updatedData.Attributes			=	response.Attributes;
			updatedData.ClientCreatedAt		=	response.ClientCreatedAt;
			updatedData.ClientUpdatedAt		=	response.ClientUpdatedAt;
			updatedData.ClientDeletedAt		=	response.ClientDeletedAt;

			// Override point; returning null rejects the routine and deletes it locally.
			updatedData	=	CorrectUpdatedDataOrNull( updatedData, response, originalData );
			if ( updatedData == null )							return	Reject( "CorrectUpdatedDataOrNull return null." );

			// Keeps at most one local record per routine id and repeat order. For example, if
			// record 5 holds routine 7 with repeat order 3 and the response for record 9 carries
			// the same pair, record 5 is deleted before record 9 is written.
			var	duplicatedData	=	Repository.GetAnomalyRoutineDataByRoutineIdAndRepeatOrderOrNull( routineId.Value, response.RepeatOrder, false );
			if ( duplicatedData != null && duplicatedData.AnomalyRoutineId != updatedData.AnomalyRoutineId )
			{
				Repository.PhysicalDeleteAnomalyRoutine( duplicatedData.AnomalyRoutineId );
			}

			if ( originalData == null )		Repository.Insert( updatedData );
			else							Repository.Update( updatedData );
			// Stored after the write so the client row exists, linking it to the response's server
			// id and marking it Synchronized.
			Repository.UpdateAnomalyRoutineServerIdAndSynchronizationState( updatedData.AnomalyRoutineId, response.AnomalyRoutineId, SynchronizationState.Synchronized );

			PostProcess( updatedData, response, originalData );
			return updatedData;
		}

		#endregion

		#region Protected Methods

		[CanBeNull]
		protected	virtual	AnomalyRoutineData								GetOriginalDataOrNull
		(
			[NotNull]	AnomalyRoutineResponse	response,
						ClientRoutineId		routineId
		)
		{
			// The lookup uses the response's id; routineId is passed only so overrides can use it.
			return Repository.GetAnomalyRoutineDataOrNull( response.AnomalyRoutineId, false );
		}


		[NotNull]
		protected	virtual	OperationResult<ClientRoutineId>				ResolveRoutineIdOrNull 
		( 
			[NotNull]	AnomalyRoutineResponse	response
		)
		{
			var	requestProperty	=	OutboundIdResolver.ResolveServerRoutineIdOrNull( response.RoutineId, Repository, false );
			// Fails with the property name when the server routine has no local counterpart, which
			// makes UpdateBySyncResponse reject the response.
			if ( requestProperty == null )						return	OperationResult.Failure<ClientRoutineId>( $"ID resolving failed: { nameof( AnomalyRoutineResponse.RoutineId ) }" );
			return	OperationResult.Success(requestProperty.Value );
		}

		#endregion
	}
}
