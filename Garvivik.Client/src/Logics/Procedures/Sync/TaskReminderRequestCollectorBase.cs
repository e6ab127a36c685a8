/*
 * Builds outbound sync requests for task reminders from locally stored reminder objects. The
 * collector pulls either every stored reminder or only the unsynchronized ones from the inbound
 * sync repository. The nested provider turns one stored reminder into a TaskReminderRequest. While
 * a reminder has no server id, the provider reports that it needs one and stores whatever id
 * AssignServerId receives; SetRequestProperties then relies on that id. Each request also gets a
 * completion handler carrying the local reminder id and the update timestamp read when the request
 * was built.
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
	public abstract class TaskReminderRequestCollectorBase : SyncRequestCollectorBase<TaskReminderRequest, TaskReminderRealmObjectV1>
	{
		protected TaskReminderRequestCollectorBase([NotNull] IInboundSyncRepository repository) : base(repository)
		{
		}

		protected override IReadOnlyCollection<TaskReminderRealmObjectV1> GetAll()
		{
			return this.Repository.GetAllTaskReminderRealmObjects();
		}

		/// <summary>
		/// Narrows the source to reminders the repository reports as not yet synchronized, as
		/// opposed to the full set from GetAll.
		/// </summary>
		protected override IReadOnlyCollection<TaskReminderRealmObjectV1> GetNotSynchronized()
		{
			return this.Repository.GetNotSynchronizedTaskReminderRealmObjects();
		}

		protected abstract class TaskReminderRequestProviderBase :
			SyncRequestProvider<TaskReminderRequest, TaskReminderRealmObjectV1, TaskReminderData>
		{
			protected TaskReminderRequestProviderBase([NotNull] TaskReminderRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll) : base(data, sendAll, repository)
			{
			}

			/// <summary>
			/// True exactly while the stored reminder has no server id; AssignServerId turns it
			/// false by storing one.
			/// </summary>
			public override bool DemandsNewServerId => !this.Data.ServerTaskReminderId.HasValue;

			public override bool AssignServerId(long id)
			{
				// The id is written onto the stored object itself, so DemandsNewServerId and
				// SelectServerId both see it afterwards.
				this.Data.ServerTaskReminderId = id;
				return true;
			}

			protected override bool SetRequestProperties(TaskReminderRequest request, IDataChangeSet<TaskReminderData> changeSet)
			{
				// Precondition: a server id must already be assigned, because Value on an empty
				// nullable throws InvalidOperationException.
				request.TaskReminderId = new TaskReminderId(this.Data.ServerTaskReminderId.Value);
				// With SendAll every field below is written; otherwise only fields the change set
				// marks as changed are written, and the rest stay unset on the request.
				if (this.SendAll || changeSet.HasChanged(nameof(TaskReminderData.TaskId)))
				{
					// The stored task reference is a client-side id, so it is translated through
					// the repository into the id the server uses.
					var id = this.Repository.ResolveClientTaskIdOrNull(new ClientTaskId(this.Data.TaskId));
					if (!id.HasValue)
					{
						// When no server task id is known, the failure is reported and false is
						// returned, so the fields after this point are never filled.
						this.OnFailedToCreateRequest("ID resolving failed: ClientTaskId");
						return false;
					}
					request.TaskId = new RequestProperty<TaskId>(id.Value);
				}

				if (this.SendAll || changeSet.HasChanged(nameof(TaskReminderData.TaskReminderType)))
				{
					// An explicit enum cast does not check that the value is a defined member, so
					// whatever is stored is sent unchanged.
					request.TaskReminderType = new RequestProperty<TaskReminderType>((TaskReminderType) this.Data.TaskReminderType);
				}

				if (this.SendAll || changeSet.HasChanged(nameof(TaskReminderData.MarginMinutes)))
				{
					request.MarginMinutes = new RequestProperty<MarginMinutes>(RealmConvert.IntToMarginMinutes(this.Data.MarginMinutes));
				}

				if (this.SendAll || changeSet.HasChanged(nameof(TaskReminderData.ClientCreatedAt)))
				{
					request.ClientCreatedAt = new RequestProperty<JstClientDateTime>(RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.ClientCreatedAt));
				}

				if (this.SendAll || changeSet.HasChanged(nameof(TaskReminderData.ClientDeletedAt)))
				{
					// A null deletion time maps to an explicit null property value rather than
					// being left out.
					request.ClientDeletedAt = new RequestProperty<JstClientDateTime?>(this.Data.ClientDeletedAt == default
						? (JstClientDateTime?) null
						: RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.ClientDeletedAt.Value));
				}

				// Set on every call, outside the change checks, and not wrapped as an optional
				// property.
				request.ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.ClientUpdatedAt);
				return true;
			}

			protected override IInboundSyncCompletionHandler CreateCompletionHandler()
			{
				// Passes the local reminder id and the update time as read now; a later local edit
				// does not alter the value captured here.
				return new TaskReminderRequestCompletionHandler(this.Data.TaskReminderId, this.Data.ClientUpdatedAt);
			}

			protected class
				TaskReminderRequestCompletionHandler : SyncRequestCompletionHandlerBase<TaskReminderRealmObjectV1,
					TaskReminderId>
			{
				public TaskReminderRequestCompletionHandler(long clientId, DateTimeOffset originalUpdatedAt) : base(
					clientId, originalUpdatedAt)
				{
				}

				protected override HashSet<TaskReminderId> SelectRejectedIds(UserDataObjectIdSet rejectedIds)
				{
					// Yields null when the rejected-id set itself is null.
					return rejectedIds?.TaskReminder;
				}

				protected override TaskReminderId? SelectServerId(TaskReminderRealmObjectV1 data)
				{
					// Returns null when the reminder never received a server id.
					if (!data.ServerTaskReminderId.HasValue) return default;
					return new TaskReminderId(data.ServerTaskReminderId.Value);
				}
			}
		}
	}
}
