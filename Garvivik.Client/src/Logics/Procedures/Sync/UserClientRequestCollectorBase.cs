/*
 * Builds outbound sync requests describing a user's client device from stored client objects. The
 * collector returns either all stored clients or only the unsynchronized ones. The nested provider
 * copies one object's device and app details, plus its timestamps, into a UserClientRequest.
 * Objects are keyed by the user client id, which is written on every request. For that reason the
 * provider never asks for a server id, and its completion handler uses the same id as both the
 * local and the server key.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared;
using Garvivik.Shared.Collections.Generic;
using Garvivik.Shared.Requests.Synchronization;

namespace Garvivik.Client.Logics.Procedures.Sync
{
	public abstract class UserClientRequestCollectorBase : SyncRequestCollectorBase<UserClientRequest, UserClientRealmObjectV1>
	{
		protected UserClientRequestCollectorBase([NotNull] IInboundSyncRepository repository) : base(repository)
		{
		}

		protected override IReadOnlyCollection<UserClientRealmObjectV1> GetAll()
		{
			return this.Repository.GetAllUserClientRealmObjects();
		}

		protected override IReadOnlyCollection<UserClientRealmObjectV1> GetNotSynchronized()
		{
			return this.Repository.GetNotSynchronizedUserClientRealmObjects();
		}

		protected abstract class UserClientRequestProviderBase :
			SyncRequestProvider<UserClientRequest, UserClientRealmObjectV1, UserClientData>
		{
			protected UserClientRequestProviderBase([NotNull] UserClientRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll) : base(data, sendAll, repository)
			{
			}

			/// <summary>
			/// Always false, because the user client id is the key on both sides.
			/// </summary>
			public override bool DemandsNewServerId => false;

			public override bool AssignServerId(long id)
			{
				// Throws NotSupportedException unconditionally; nothing here requests a server id.
				throw new NotSupportedException();
			}

			protected override bool SetRequestProperties(UserClientRequest request, IDataChangeSet<UserClientData> changeSet)
			{
				// The key is set before the change checks, so it accompanies every request.
				request.UserClientId = new UserClientId(this.Data.UserClientId);
				// Each string field is copied only when SendAll is set or the change set lists it,
				// and the stored string goes into the property unchanged.
				if (this.SendAll || changeSet.HasChanged(nameof(UserClientData.DeviceName)))
				{
					request.DeviceName = new RequestProperty<string>(this.Data.DeviceName);
				}

				if (this.SendAll || changeSet.HasChanged(nameof(UserClientData.OS)))
				{
					request.OS = new RequestProperty<string>(this.Data.OS);
				}

				if (this.SendAll || changeSet.HasChanged(nameof(UserClientData.OSVersion)))
				{
					request.OSVersion = new RequestProperty<string>(this.Data.OSVersion);
				}

				if (this.SendAll || changeSet.HasChanged(nameof(UserClientData.AppVersion)))
				{
					request.AppVersion = new RequestProperty<string>(this.Data.AppVersion);
				}

				if (this.SendAll || changeSet.HasChanged(nameof(UserClientData.PushNotificationToken)))
				{
					// The token is included only on a full send or when it changed, so an
					// unchanged token is not repeated.
					request.PushNotificationToken = new RequestProperty<string>(this.Data.PushNotificationToken);
				}

				if (this.SendAll || changeSet.HasChanged(nameof(UserClientData.ClientCreatedAt)))
				{
					request.ClientCreatedAt =
						new RequestProperty<JstClientDateTime>(RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.ClientCreatedAt));
				}

				if (this.SendAll || changeSet.HasChanged(nameof(UserClientData.ClientDeletedAt)))
				{
					// A null deletion time becomes an explicit null property value.
					request.ClientDeletedAt = new RequestProperty<JstClientDateTime?>(this.Data.ClientDeletedAt == default
						? (JstClientDateTime?) null
						: RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.ClientDeletedAt.Value));
				}

				// Always sent, outside the change checks.
				request.ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.ClientUpdatedAt);
				return true;
			}

			protected override IInboundSyncCompletionHandler CreateCompletionHandler()
			{
				// The handler receives the user client id and the update time as read at this
				// point.
				return new UserClientRequestCompletionHandler(
					this.Data.UserClientId, this.Data.ClientUpdatedAt);
			}

			protected class UserClientRequestCompletionHandler : SyncRequestCompletionHandlerBase<UserClientRealmObjectV1, UserClientId>
			{
				public UserClientRequestCompletionHandler(long clientId, DateTimeOffset originalUpdatedAt) : base(clientId, originalUpdatedAt)
				{
				}

				protected override HashSet<UserClientId> SelectRejectedIds(UserDataObjectIdSet rejectedIds)
				{
					// Returns null when rejectedIds is null.
					return rejectedIds?.UserClient;
				}

				protected override UserClientId? SelectServerId(UserClientRealmObjectV1 data)
				{
					// Never null, because it is rebuilt from the stored user client id.
					return new UserClientId(data.UserClientId);
				}
			}
		}
	}
}
