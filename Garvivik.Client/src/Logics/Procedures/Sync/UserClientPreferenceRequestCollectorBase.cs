/*
 * Builds outbound sync requests for per-client preference objects. The collector fetches either
 * all stored client preferences or only the unsynchronized ones. The nested provider copies one
 * stored object into a UserClientPreferenceRequest. Objects are keyed by their user client id,
 * which is set on every request, and the completion handler uses it as both the local and the
 * server key, so no server id is ever requested. Every other field is copied only when SendAll is
 * set or the change set names it, while the update timestamp is always sent.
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
	public abstract class UserClientPreferenceRequestCollectorBase : SyncRequestCollectorBase<UserClientPreferenceRequest, UserClientPreferenceRealmObjectV1>
	{
		protected UserClientPreferenceRequestCollectorBase([NotNull] IInboundSyncRepository repository) : base(repository)
		{
		}

		protected override IReadOnlyCollection<UserClientPreferenceRealmObjectV1> GetAll()
		{
			return this.Repository.GetAllUserClientPreferenceRealmObjects();
		}

		protected override IReadOnlyCollection<UserClientPreferenceRealmObjectV1> GetNotSynchronized()
		{
			return this.Repository.GetNotSynchronizedUserClientPreferenceRealmObjects();
		}

		protected abstract class UserClientPreferenceRequestProviderBase :
			SyncRequestProvider<UserClientPreferenceRequest, UserClientPreferenceRealmObjectV1, UserClientPreferenceData>
		{
			protected UserClientPreferenceRequestProviderBase([NotNull] UserClientPreferenceRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll) : base(data, sendAll, repository)
			{
			}

			/// <summary>
			/// False for every object, because the user client id already serves as the server key.
			/// </summary>
			public override bool DemandsNewServerId => false;

			public override bool AssignServerId(long id)
			{
				// Not reachable through the server id path, since DemandsNewServerId is always
				// false; it throws NotSupportedException unconditionally.
				throw new NotSupportedException();
			}

			protected override bool SetRequestProperties(UserClientPreferenceRequest request, IDataChangeSet<UserClientPreferenceData> changeSet)
			{
				// The identifying key is written before any change check, so it is present even
				// when no other field changed.
				request.UserClientId = new UserClientId(this.Data.UserClientId);
				// Example: with SendAll false and only PasscodeEnabled changed, this method sets
				// just UserClientId, PasscodeEnabled and ClientUpdatedAt.
				if (this.SendAll || changeSet.HasChanged(nameof(UserClientPreferenceData.ThemeId)))
				{
					// The stored value is wrapped in the ThemeId type before being placed into the
					// property.
					request.ThemeId = new RequestProperty<ThemeId>(new ThemeId(this.Data.ThemeId));
				}

				if (this.SendAll || changeSet.HasChanged(nameof(UserClientPreferenceData.AnnouncementEnabled)))
				{
					request.AnnouncementEnabled = new RequestProperty<bool>(this.Data.AnnouncementEnabled);
				}

				if (this.SendAll || changeSet.HasChanged(nameof(UserClientPreferenceData.PromotionEnabled)))
				{
					request.PromotionEnabled = new RequestProperty<bool>(this.Data.PromotionEnabled);
				}

				if (this.SendAll || changeSet.HasChanged(nameof(UserClientPreferenceData.PasscodeEnabled)))
				{
					request.PasscodeEnabled = new RequestProperty<bool>(this.Data.PasscodeEnabled);
				}

				if (this.SendAll || changeSet.HasChanged(nameof(UserClientPreferenceData.CalendarBandSize)))
				{
					// Enum casts here and below do not validate that the stored value is a defined
					// member.
					request.CalendarBandSize = new RequestProperty<CalendarBandSize>((CalendarBandSize) this.Data.CalendarBandSize);
				}

				if (this.SendAll || changeSet.HasChanged(nameof(UserClientPreferenceData.Attributes)))
				{
					request.Attributes = new RequestProperty<UserClientPreferenceAttributes>((UserClientPreferenceAttributes) this.Data.Attributes);
				}

				if (this.SendAll || changeSet.HasChanged(nameof(UserClientPreferenceData.BiometricLockStatus)))
				{
					request.BiometricLockStatus = new RequestProperty<BiometricLockStatus>((BiometricLockStatus) this.Data.BiometricLockStatus);
				}

				if (this.SendAll || changeSet.HasChanged(nameof(UserClientPreferenceData.ClientCreatedAt)))
				{
					request.ClientCreatedAt =
						new RequestProperty<JstClientDateTime>(RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.ClientCreatedAt));
				}

				if (this.SendAll || changeSet.HasChanged(nameof(UserClientPreferenceData.ClientDeletedAt)))
				{
					// A null deletion time becomes an explicit null property value.
					request.ClientDeletedAt = new RequestProperty<JstClientDateTime?>(this.Data.ClientDeletedAt == default
						? (JstClientDateTime?) null
						: RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.ClientDeletedAt.Value));
				}

				// Set on every call, outside the change checks.
				request.ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.ClientUpdatedAt);
				return true;
			}

			protected override IInboundSyncCompletionHandler CreateCompletionHandler()
			{
				// The update time passed here is the value read when the handler is created, not
				// one read later.
				return new UserClientPreferenceRequestCompletionHandler(
					this.Data.UserClientId, this.Data.ClientUpdatedAt);
			}

			protected class UserClientPreferenceRequestCompletionHandler : SyncRequestCompletionHandlerBase<UserClientPreferenceRealmObjectV1, UserClientId>
			{
				public UserClientPreferenceRequestCompletionHandler(long clientId, DateTimeOffset originalUpdatedAt) : base(clientId, originalUpdatedAt)
				{
				}

				protected override HashSet<UserClientId> SelectRejectedIds(UserDataObjectIdSet rejectedIds)
				{
					// Returns null when rejectedIds is null.
					return rejectedIds?.UserClientPreference;
				}

				protected override UserClientId? SelectServerId(UserClientPreferenceRealmObjectV1 data)
				{
					// Never null, because the key is built from the stored user client id.
					return new UserClientId(data.UserClientId);
				}
			}
		}
	}
}
