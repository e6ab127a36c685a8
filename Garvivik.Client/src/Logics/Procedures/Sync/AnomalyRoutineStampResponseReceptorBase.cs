/*
 * Applies a server sync response for an anomaly routine stamp to the local repository. Stamps are
 * identified through their anomaly routine: the server anomaly routine id is mapped to a client
 * id. That client id both finds the existing stamp and identifies the record whose server id and
 * synchronization state are updated. Failures report the reason, physically delete the local stamp
 * for the response's anomaly routine id, and return null. Otherwise the record is inserted or
 * updated, passed to PostProcess and returned.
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

	public abstract class AnomalyRoutineStampResponseReceptorBase
		: SyncResponseReceptorBase<
			AnomalyRoutineStampResponse,
			AnomalyRoutineStampData
		>
	{
		#region Constructor

		protected AnomalyRoutineStampResponseReceptorBase( UserId userId, [NotNull] IOutboundSyncRepositoryImpl repository ): base( userId, repository ) {}

		#endregion

		#region Public Methods

		/// <inheritdoc />
		public override	AnomalyRoutineStampData	UpdateBySyncResponse( [NotNull] AnomalyRoutineStampResponse response )
		{
			// The delete uses the response's anomaly routine id, the same identifier the stamp is
			// stored under, so a rejected stamp is removed locally.
			AnomalyRoutineStampData Reject( string message )
			{
				OnResponseRejecting( response, message );
				Repository.PhysicalDeleteAnomalyRoutineStamp( response.AnomalyRoutineId );
				return null;
			}

			if ( !ValidateSyncResponse( response ) )			return	Reject( "Validation failed." );

			var	anomalyRoutineId	=	ResolveAnomalyRoutineIdOrNull( response );
			// A stamp whose anomaly routine has no local counterpart is rejected before any lookup
			// or write.
			if ( !anomalyRoutineId.IsSucceeded )				return	Reject( anomalyRoutineId.ErrorMessage );

			var	originalData	=	GetOriginalDataOrNull( response, anomalyRoutineId.Value );
			// Clone or fresh object; only the synced fields below are overwritten, so other local
			// fields survive.
			var	updatedData		=	originalData?.ShallowClone() ?? new AnomalyRoutineStampData();
			updatedData.AnomalyRoutineId	=	anomalyRoutineId.Value;
			updatedData.IsActive			=	response.IsActive;
			updatedData.StampId				=	response.StampId;
			updatedData.PositionX			=	response.PositionX;
			updatedData.PositionY			=	response.PositionY;
			updatedData.PlacedAt			=	response.PlacedAt;
			updatedData.ClientCreatedAt		=	response.ClientCreatedAt;
			updatedData.ClientUpdatedAt		=	response.ClientUpdatedAt;
			updatedData.ClientDeletedAt		=	response.ClientDeletedAt;

			// Overridable correction step; a null result rejects the stamp.
			updatedData	=	CorrectUpdatedDataOrNull( updatedData, response, originalData );
			if ( updatedData == null )							return	Reject( "CorrectUpdatedDataOrNull return null." );

			if ( originalData == null )		Repository.Insert( updatedData );
			else							Repository.Update( updatedData );
			// Both ids refer to the anomaly routine: the client id selects the local stamp, and
			// the response id is stored as its server counterpart.
			Repository.UpdateAnomalyRoutineStampServerIdAndSynchronizationState( updatedData.AnomalyRoutineId, response.AnomalyRoutineId, SynchronizationState.Synchronized );

			PostProcess( updatedData, response, originalData );
			return updatedData;
		}

		#endregion

		#region Protected Methods

		[CanBeNull]
		protected	virtual	AnomalyRoutineStampData							GetOriginalDataOrNull
		(
			[NotNull]	AnomalyRoutineStampResponse	response,
						ClientAnomalyRoutineId		anomalyRoutineId
		)
		{
			// Uses the resolved client anomaly routine id rather than a response field, since the
			// stamp is looked up through its routine.
			return Repository.GetAnomalyRoutineStampDataOrNull( anomalyRoutineId, false );
		}


		[NotNull]
		protected	virtual	OperationResult<ClientAnomalyRoutineId>			ResolveAnomalyRoutineIdOrNull 
		( 
			[NotNull]	AnomalyRoutineStampResponse	response
		)
		{
			var	requestProperty	=	OutboundIdResolver.ResolveServerAnomalyRoutineIdOrNull( response.AnomalyRoutineId, Repository, false );
			// A null from the resolver becomes a failure naming the unresolved response property.
			if ( requestProperty == null )						return	OperationResult.Failure<ClientAnomalyRoutineId>( $"ID resolving failed: { nameof( AnomalyRoutineStampResponse.AnomalyRoutineId ) }" );
			return	OperationResult.Success(requestProperty.Value );
		}

		#endregion
	}
}
