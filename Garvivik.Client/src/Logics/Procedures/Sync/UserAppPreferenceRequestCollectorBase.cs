/*
 * Builds outbound sync requests for the user's app preferences from stored preference objects. The
 * collector fetches either all stored preferences or only the unsynchronized ones. The nested
 * provider maps one stored object onto a UserAppPreferenceRequest, writing each field only when
 * SendAll is set or the change set lists it. These objects are keyed by the user id, so the
 * provider never asks for a server id, and its completion handler identifies the object by that
 * same user id.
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
	public abstract class UserAppPreferenceRequestCollectorBase : SyncRequestCollectorBase<UserAppPreferenceRequest, UserAppPreferenceRealmObjectV1>
	{
		protected UserAppPreferenceRequestCollectorBase([NotNull] IInboundSyncRepository repository) : base(repository)
		{
		}

		protected override IReadOnlyCollection<UserAppPreferenceRealmObjectV1> GetAll()
		{
			return this.Repository.GetAllUserAppPreferenceRealmObjects();
		}

		protected override IReadOnlyCollection<UserAppPreferenceRealmObjectV1> GetNotSynchronized()
		{
			return this.Repository.GetNotSynchronizedUserAppPreferenceRealmObjects();
		}

		protected abstract class UserAppPreferenceRequestProviderBase :
			SyncRequestProvider<UserAppPreferenceRequest, UserAppPreferenceRealmObjectV1, UserAppPreferenceData>
		{
			protected UserAppPreferenceRequestProviderBase([NotNull] UserAppPreferenceRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll) : base(data, sendAll, repository)
			{
			}

			/// <summary>
			/// Always false, so no server id is ever requested for this object type.
			/// </summary>
			public override bool DemandsNewServerId => false;

			public override bool AssignServerId(long id)
			{
				// Throws NotSupportedException on every call, matching DemandsNewServerId always
				// being false.
				throw new NotSupportedException();
			}

			protected override bool SetRequestProperties(UserAppPreferenceRequest request, IDataChangeSet<UserAppPreferenceData> changeSet)
			{
				// With SendAll every field is copied; otherwise only those the change set reports
				// as changed.
				if (this.SendAll || changeSet.HasChanged(nameof(UserAppPreferenceData.BadgeType)))
				{
					// An explicit enum cast does not check that the value is a defined member, so
					// the stored value is sent as is.
					request.BadgeType = new RequestProperty<AppBadgeType>((AppBadgeType) this.Data.BadgeType);
				}

				if (this.SendAll || changeSet.HasChanged(nameof(UserAppPreferenceData.ShowOSCalendar)))
				{
					request.ShowOSCalendar = new RequestProperty<bool>(this.Data.ShowOSCalendar);
				}

				if (this.SendAll || changeSet.HasChanged(nameof(UserAppPreferenceData.NoteSortType)))
				{
					request.NoteSortType = new RequestProperty<NoteSortType>((NoteSortType) this.Data.NoteSortType);
				}

				if (this.SendAll || changeSet.HasChanged(nameof(UserAppPreferenceData.ClientCreatedAt)))
				{
					request.ClientCreatedAt =
						new RequestProperty<JstClientDateTime>(RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.ClientCreatedAt));
				}

				if (this.SendAll || changeSet.HasChanged(nameof(UserAppPreferenceData.ClientDeletedAt)))
				{
					// A null deletion time becomes an explicit null property value rather than an
					// omitted one.
					request.ClientDeletedAt = new RequestProperty<JstClientDateTime?>(this.Data.ClientDeletedAt == default
						? (JstClientDateTime?) null
						: RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.ClientDeletedAt.Value));
				}

				// Written on every call, regardless of SendAll or the change set.
				request.ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.ClientUpdatedAt);
				return true;
			}

			protected override IInboundSyncCompletionHandler CreateCompletionHandler()
			{
				// The user id serves as both the local and the server key; the update time is
				// captured as it stands when the handler is built.
				return new UserAppPreferenceRequestCompletionHandler(
					this.Data.UserId, this.Data.ClientUpdatedAt);
			}

			protected class UserAppPreferenceRequestCompletionHandler : SyncRequestCompletionHandlerBase<UserAppPreferenceRealmObjectV1, UserId>
			{
				public UserAppPreferenceRequestCompletionHandler(long clientId, DateTimeOffset originalUpdatedAt) : base(clientId, originalUpdatedAt)
				{
				}

				protected override HashSet<UserId> SelectRejectedIds(UserDataObjectIdSet rejectedIds)
				{
					return rejectedIds?.UserAppPreference;
				}

				protected override UserId? SelectServerId(UserAppPreferenceRealmObjectV1 data)
				{
					// Never null, because the key is rebuilt from the stored user id.
					return new UserId(data.UserId);
				}
			}
		}
	}
}
