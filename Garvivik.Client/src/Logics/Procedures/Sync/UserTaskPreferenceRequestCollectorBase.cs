#region Namespace

using System;
using System.Collections.Generic;
using Garvivik.Client.Repositories;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared;
using Garvivik.Shared.Collections.Generic;
using Garvivik.Shared.Media;
using Garvivik.Shared.Requests.Synchronization;
using JetBrains.Annotations;

// ReSharper disable once CheckNamespace
namespace Garvivik.Client.Logics.Procedures.Sync
{

#endregion

	/// <summary>
	///		The base class of `UserTaskPreferenceRequestCollector`. 
	///		For more information, please see the documents of this class.
	/// </summary>
	public abstract class UserTaskPreferenceRequestCollectorBase
		: SyncRequestCollectorBase<
			UserTaskPreferenceRequest,
			UserTaskPreferenceRealmObjectV1
		>
	{
		#region Constructor

		/// <inheritdoc cref="SyncRequestCollectorBase{TRequest,TData}(IInboundSyncRepository)"/>
		protected UserTaskPreferenceRequestCollectorBase( [NotNull] IInboundSyncRepository repository ): base( repository ) {}

		#endregion

		#region Protected Methods

		/// <inheritdoc />
		protected override	IReadOnlyCollection<UserTaskPreferenceRealmObjectV1>	GetAll					() => Repository.GetAllUserTaskPreferenceRealmObjects();

		/// <inheritdoc />
		protected override	IReadOnlyCollection<UserTaskPreferenceRealmObjectV1>	GetNotSynchronized		() => Repository.GetNotSynchronizedUserTaskPreferenceRealmObjects();

		#endregion

		#region Subtypes

		/// <summary>
		///		The base class of `UserTaskPreferenceRequestProvider`.
		///		For more information, please see the documents of this class.
		/// </summary>
		protected abstract class UserTaskPreferenceRequestProviderBase
			: SyncRequestProvider<
				UserTaskPreferenceRequest,
				UserTaskPreferenceRealmObjectV1,
				UserTaskPreferenceData
			>
		{
			#region Constructor

			/// <summary>
			///		Generates the object with the specified values.
			/// </summary>
			/// <param name="data">
			///		A data object for generating a request.
			/// </param>
			/// <param name="repository">
			///		The repository object related to this object.
			/// </param>
			/// <param name="sendAll">
			///		Value indicating whether to send all properties.
			///		This value is passed from the coordinate class.
			/// </param>
			protected UserTaskPreferenceRequestProviderBase( [NotNull] UserTaskPreferenceRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll )
				: base( data, sendAll, repository ) {}

			#endregion

			#region Public Properties

			/// <inheritdoc />
			public override bool DemandsNewServerId => !Data.ServerUserTaskPreferenceId.HasValue;

			#endregion

			#region Public Methods

			/// <inheritdoc />
			public override	bool	AssignServerId( long id )
			{
				// Stores the server-assigned ID so DemandsNewServerId turns false and later
				// requests for this preference can fill UserTaskPreferenceId; returning true
				// reports the assignment as accepted.
				Data.ServerUserTaskPreferenceId = id;
				return true;
			}

			#endregion
			
			#region Protected Methods

			/// <inheritdoc />
			protected override	bool 	SetRequestProperties( UserTaskPreferenceRequest request, IDataChangeSet<UserTaskPreferenceData> changeSet )
			{
				// The server ID is read with .Value unconditionally, so this must only run once
				// DemandsNewServerId is false; a record that never received a server ID throws
				// here.
				request.UserTaskPreferenceId =  new UserTaskPreferenceId( Data.ServerUserTaskPreferenceId.Value );
				// With SendAll every property is written; otherwise only properties named in the
				// change set are sent, so unchanged values stay out of the request.
				if ( SendAll || changeSet.HasChanged( nameof( UserTaskPreferenceData.TaskId ) ) )
				{
					// The local task ID must map to a server task ID; a null result means the task
					// is not known to the server yet.
					var taskId = Repository.ResolveClientTaskIdOrNull( new ClientTaskId( Data.TaskId ) );
					if ( taskId == null )
					{
						// Any unresolved reference aborts the whole request rather than sending a
						// preference that points at no task.
						OnFailedToCreateRequest( $"ID resolving failed: { nameof( ClientTaskId ) }" );
						return false;
					}
					request.TaskId =  new RequestProperty<TaskId>( taskId.Value );
				}
				if ( SendAll || changeSet.HasChanged( nameof( UserTaskPreferenceData.Color ) ) )
				{
					// A stored null color is sent as an explicit null so the server clears it,
					// rather than the property being left out.
					request.Color =  new RequestProperty<Color?>( Data.Color == null ? (Color?) null : RealmConvert.IntToColor( Data.Color.Value ) );
				}
				if ( SendAll || changeSet.HasChanged( nameof( UserTaskPreferenceData.IsStarred ) ) )
				{
					request.IsStarred =  new RequestProperty<bool>( Data.IsStarred );
				}
				if ( SendAll || changeSet.HasChanged( nameof( UserTaskPreferenceData.ClientCreatedAt ) ) )
				{
					request.ClientCreatedAt = new RequestProperty<JstClientDateTime>( RealmConvert.DateTimeOffsetToJstClientDateTime( Data.ClientCreatedAt ) );
				}
				if ( SendAll || changeSet.HasChanged( nameof( UserTaskPreferenceData.ClientDeletedAt ) ) )
				{
					// A null deletion time is sent explicitly as null, which distinguishes "not
					// deleted" from "unchanged".
					request.ClientDeletedAt =  new RequestProperty<JstClientDateTime?>( Data.ClientDeletedAt == null ? (JstClientDateTime?) null : RealmConvert.DateTimeOffsetToJstClientDateTime( Data.ClientDeletedAt.Value ) );
				}
				// ClientUpdatedAt is set on every request regardless of SendAll or the change set.
				request.ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime( Data.ClientUpdatedAt );

				// Returning true signals the request is complete and may be sent.
				return true;
			}

			/// <inheritdoc />
			protected override	IInboundSyncCompletionHandler	CreateCompletionHandler()
				=>	new UserTaskPreferenceRequestCompletionHandler( Data.UserTaskPreferenceId, Data.ClientUpdatedAt );

			#endregion

			#region Subtypes

			/// <summary>
			///		The completion handler class of this class.
			///		For more information, please see the documents of this class.
			/// </summary>
			protected class UserTaskPreferenceRequestCompletionHandler
				: SyncRequestCompletionHandlerBase<
					UserTaskPreferenceRealmObjectV1,
					UserTaskPreferenceId
				>
			{
				#region Constructor

				/// <summary>
				///		Generates the object with the specified values.
				/// </summary>
				/// <param name="clientId">
				///		The ID of the data object used for generating the request.
				/// </param>
				/// <param name="originalUpdatedAt">
				///		The value of `ClientUpdatedAt` property
				///		of the data object used for generating the request.
				/// </param>
				public UserTaskPreferenceRequestCompletionHandler( long clientId, DateTimeOffset originalUpdatedAt )
					: base( clientId, originalUpdatedAt ) {}

				#endregion

				#region Protected Methods

				/// <inheritdoc />
				[ItemCanBeNull]
				protected	override	HashSet<UserTaskPreferenceId>		SelectRejectedIds( [CanBeNull]	UserDataObjectIdSet		rejectedIds	)	=>	rejectedIds?.UserTaskPreference;

				/// <inheritdoc />
				[CanBeNull]
				protected	override	UserTaskPreferenceId?				SelectServerId( [NotNull]	UserTaskPreferenceRealmObjectV1 data )
					=>	data.ServerUserTaskPreferenceId == null ? (UserTaskPreferenceId?) null : new UserTaskPreferenceId( data.ServerUserTaskPreferenceId.Value );

				#endregion
			}

			#endregion
		}

		#endregion
	}
}
