/*
 * Builds outbound sync requests for per-user attachment file preferences. The collector reads
 * either all stored preference objects or only the unsynchronized ones. The nested provider
 * converts one object into a UserAttachmentFilePreferenceRequest. Until the object carries a
 * server preference id, the provider reports that it needs one; AssignServerId stores that id on
 * the object, and SetRequestProperties depends on it being there. The referenced attachment file
 * is translated from its client id to a server id before sending, and the completion handler is
 * keyed by the local preference id.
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
	public abstract class UserAttachmentFilePreferenceRequestCollectorBase : SyncRequestCollectorBase<UserAttachmentFilePreferenceRequest, UserAttachmentFilePreferenceRealmObjectV1>
	{
		protected UserAttachmentFilePreferenceRequestCollectorBase([NotNull] IInboundSyncRepository repository) : base(repository)
		{
		}

		protected override IReadOnlyCollection<UserAttachmentFilePreferenceRealmObjectV1> GetAll()
		{
			return this.Repository.GetAllUserAttachmentFilePreferenceRealmObjects();
		}

		protected override IReadOnlyCollection<UserAttachmentFilePreferenceRealmObjectV1> GetNotSynchronized()
		{
			return this.Repository.GetNotSynchronizedUserAttachmentFilePreferenceRealmObjects();
		}

		protected abstract class UserAttachmentFilePreferenceRequestProviderBase :
			SyncRequestProvider<UserAttachmentFilePreferenceRequest, UserAttachmentFilePreferenceRealmObjectV1, UserAttachmentFilePreferenceData>
		{
			protected UserAttachmentFilePreferenceRequestProviderBase([NotNull] UserAttachmentFilePreferenceRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll) : base(data, sendAll, repository)
			{
			}

			/// <summary>
			/// True only while no server id is stored on the object.
			/// </summary>
			public override bool DemandsNewServerId => !this.Data.ServerUserAttachmentFilePreferenceId.HasValue;

			public override bool AssignServerId(long id)
			{
				// Stored on the object itself, so later reads of DemandsNewServerId and
				// SelectServerId see it.
				this.Data.ServerUserAttachmentFilePreferenceId = id;
				return true;
			}

			protected override bool SetRequestProperties(UserAttachmentFilePreferenceRequest request, IDataChangeSet<UserAttachmentFilePreferenceData> changeSet)
			{
				// Throws InvalidOperationException if no server id has been assigned yet, so
				// AssignServerId must already have run for any object that lacked one.
				request.UserAttachmentFilePreferenceId = new UserAttachmentFilePreferenceId(this.Data.ServerUserAttachmentFilePreferenceId.Value);
				// Example: with SendAll false and only AdditionalInformationKey changed, this
				// block is skipped and no id lookup happens.
				if (this.SendAll || changeSet.HasChanged(nameof(UserAttachmentFilePreferenceData.AttachmentFileId)))
				{
					// Converts the local attachment file id into the id known to the server, using
					// the repository lookup.
					var id = this.Repository.ResolveClientAttachmentFileIdOrNull(new ClientAttachmentFileId(this.Data.AttachmentFileId));
					if (!id.HasValue)
					{
						// Without a resolved server id the request cannot reference the file, so
						// the failure is reported and false is returned; the key and timestamp
						// fields below stay unset.
						this.OnFailedToCreateRequest("ID resolving failed: ClientAttachmentFileId");
						return false;
					}
					request.AttachmentFileId = new RequestProperty<AttachmentFileId>(id.Value);
				}

				if (this.SendAll || changeSet.HasChanged(nameof(UserAttachmentFilePreferenceData.AdditionalInformationKey)))
				{
					// The key string is placed into the property exactly as stored.
					request.AdditionalInformationKey = new RequestProperty<string>(this.Data.AdditionalInformationKey);
				}

				if (this.SendAll || changeSet.HasChanged(nameof(UserAttachmentFilePreferenceData.ClientCreatedAt)))
				{
					request.ClientCreatedAt = new RequestProperty<JstClientDateTime>(RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.ClientCreatedAt));
				}

				if (this.SendAll || changeSet.HasChanged(nameof(UserAttachmentFilePreferenceData.ClientDeletedAt)))
				{
					// A null deletion time becomes an explicit null property value.
					request.ClientDeletedAt = new RequestProperty<JstClientDateTime?>(this.Data.ClientDeletedAt == default
						? (JstClientDateTime?) null
						: RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.ClientDeletedAt.Value));
				}

				// Always set, independent of SendAll and the change set.
				request.ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.ClientUpdatedAt);
				return true;
			}

			protected override IInboundSyncCompletionHandler CreateCompletionHandler()
			{
				// The local preference id and the update time read at this moment are handed to
				// the handler.
				return new UserAttachmentFilePreferenceRequestCompletionHandler(this.Data.UserAttachmentFilePreferenceId, this.Data.ClientUpdatedAt);
			}

			protected class UserAttachmentFilePreferenceRequestCompletionHandler : SyncRequestCompletionHandlerBase<UserAttachmentFilePreferenceRealmObjectV1, UserAttachmentFilePreferenceId>
			{
				public UserAttachmentFilePreferenceRequestCompletionHandler(long clientId, DateTimeOffset originalUpdatedAt) : base(clientId, originalUpdatedAt)
				{
				}

				protected override HashSet<UserAttachmentFilePreferenceId> SelectRejectedIds(UserDataObjectIdSet rejectedIds)
				{
					// Null-safe: returns null when no rejected-id set was supplied.
					return rejectedIds?.UserAttachmentFilePreference;
				}

				protected override UserAttachmentFilePreferenceId? SelectServerId(UserAttachmentFilePreferenceRealmObjectV1 data)
				{
					// Returns null while the object has no server id yet.
					if (!data.ServerUserAttachmentFilePreferenceId.HasValue) return default;
					return new UserAttachmentFilePreferenceId(data.ServerUserAttachmentFilePreferenceId.Value);
				}
			}
		}
	}
}
