/*
 * Applies a server sync response for an anomaly routine reminder to the local repository and
 * returns the written data, or null when the response is rejected. UpdateBySyncResponse validates
 * the response, maps the server anomaly routine id to a client id, and clones the existing local
 * reminder or creates a new one. It copies the response fields onto that record and lets
 * CorrectUpdatedDataOrNull veto it. It then inserts or updates the record and marks it
 * synchronized.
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

	public abstract class AnomalyRoutineReminderResponseReceptorBase
		: SyncResponseReceptorBase<
			AnomalyRoutineReminderResponse,
			AnomalyRoutineReminderData
		>
	{
		#region Constructor

		protected AnomalyRoutineReminderResponseReceptorBase( UserId userId, [NotNull] IOutboundSyncRepositoryImpl repository ): base( userId, repository ) {}

		#endregion

		#region Public Methods

		/// <inheritdoc />
		public override	AnomalyRoutineReminderData	UpdateBySyncResponse( [NotNull] AnomalyRoutineReminderResponse response )
		{
			// Shared exit for every failure below: it reports the message first, then physically
			// deletes the local reminder for the response's id, and returns null for the caller to
			// pass back.
			AnomalyRoutineReminderData Reject( string message )
			{
				OnResponseRejecting( response, message );
				Repository.PhysicalDeleteAnomalyRoutineReminder( response.AnomalyRoutineReminderId );
				return null;
			}

			if ( !ValidateSyncResponse( response ) )			return	Reject( "Validation failed." );

			// A server anomaly routine with no local counterpart rejects the whole reminder,
			// because the record cannot point at a client routine.
			var	anomalyRoutineId	=	ResolveAnomalyRoutineIdOrNull( response );
			if ( !anomalyRoutineId.IsSucceeded )				return	Reject( anomalyRoutineId.ErrorMessage );

			var	originalData	=	GetOriginalDataOrNull( response, anomalyRoutineId.Value );
			// Cloning keeps fields the response does not carry, and the assignments below
			// overwrite only the synced ones.
			var	updatedData		=	originalData?.ShallowClone() ?? new AnomalyRoutineReminderData();
			updatedData.UserId						=	UserId;
			updatedData.AnomalyRoutineId			=	anomalyRoutineId.Value;
			updatedData.AnomalyRoutineReminderType	=	response.AnomalyRoutineReminderType;
			updatedData.MarginMinutes				=	response.MarginMinutes;
			updatedData.ClientCreatedAt				=	response.ClientCreatedAt;
			updatedData.ClientUpdatedAt				=	response.ClientUpdatedAt;
			updatedData.ClientDeletedAt				=	response.ClientDeletedAt;

			// Overridable hook that may adjust the record; a null return sends it through Reject
			// instead of being written.
			updatedData	=	CorrectUpdatedDataOrNull( updatedData, response, originalData );
			if ( updatedData == null )							return	Reject( "CorrectUpdatedDataOrNull return null." );

			if ( originalData == null )		Repository.Insert( updatedData );
			else							Repository.Update( updatedData );
			// This runs after the write so that the row identified by the client reminder id
			// exists when its server id and Synchronized state are stored.
			Repository.UpdateAnomalyRoutineReminderServerIdAndSynchronizationState( updatedData.AnomalyRoutineReminderId, response.AnomalyRoutineReminderId, SynchronizationState.Synchronized );

			PostProcess( updatedData, response, originalData );
			return updatedData;
		}

		#endregion

		#region Protected Methods

		[CanBeNull]
		protected	virtual	AnomalyRoutineReminderData						GetOriginalDataOrNull
		(
			[NotNull]	AnomalyRoutineReminderResponse	response,
						ClientAnomalyRoutineId		anomalyRoutineId
		)
		{
			// The lookup uses the response's reminder id; the resolved routine id is unused here
			// and only offered to overrides.
			return Repository.GetAnomalyRoutineReminderDataOrNull( response.AnomalyRoutineReminderId, false );
		}


		[NotNull]
		protected	virtual	OperationResult<ClientAnomalyRoutineId>			ResolveAnomalyRoutineIdOrNull 
		( 
			[NotNull]	AnomalyRoutineReminderResponse	response
		)
		{
			var	requestProperty	=	OutboundIdResolver.ResolveServerAnomalyRoutineIdOrNull( response.AnomalyRoutineId, Repository, false );
			// A null from the resolver becomes a failure whose message names the response property
			// that could not be resolved.
			if ( requestProperty == null )						return	OperationResult.Failure<ClientAnomalyRoutineId>( $"ID resolving failed: { nameof( AnomalyRoutineReminderResponse.AnomalyRoutineId ) }" );
			return	OperationResult.Success(requestProperty.Value );
		}

		#endregion
	}
}
