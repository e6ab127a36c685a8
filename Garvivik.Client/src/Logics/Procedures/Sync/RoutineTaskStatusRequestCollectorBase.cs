/*
 * Builds synchronization requests for locally stored routine task status records. Unlike the other
 * routine records, a status carries its own server id: the provider requests one while the record
 * has none and stores the id it is given. SetRequestProperties then sends that server id as the
 * record's identity, and the other fields only on a full send or when the change set marks them
 * changed. The completion handler is keyed by the record's client status id and selects the status
 * entries among the server's rejected ids.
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
    public abstract class RoutineTaskStatusRequestCollectorBase : SyncRequestCollectorBase<RoutineTaskStatusRequest, RoutineTaskStatusRealmObjectV1>
    {
        protected RoutineTaskStatusRequestCollectorBase([NotNull] IInboundSyncRepository repository)
            : base(repository)
        {
        }

        /// <summary>
        /// Record source used when every status record must be sent.
        /// </summary>
        protected override IReadOnlyCollection<RoutineTaskStatusRealmObjectV1> GetAll() =>
            this.Repository.GetAllRoutineTaskStatusRealmObjects();

        /// <summary>
        /// Record source limited to statuses the repository reports as not synchronized.
        /// </summary>
        protected override IReadOnlyCollection<RoutineTaskStatusRealmObjectV1> GetNotSynchronized() =>
            this.Repository.GetNotSynchronizedRoutineTaskStatusRealmObjects();

        protected abstract class RoutineTaskStatusRequestProviderBase
            : SyncRequestProvider<RoutineTaskStatusRequest, RoutineTaskStatusRealmObjectV1, RoutineTaskStatusData>
        {
            protected RoutineTaskStatusRequestProviderBase(
                [NotNull] RoutineTaskStatusRealmObjectV1 data,
                [NotNull] IInboundSyncRepository repository,
                bool sendAll)
                : base(data, sendAll, repository)
            {
            }

            /// <summary>
            /// True until AssignServerId has stored a server id, after which no new id is
            /// requested.
            /// </summary>
            public override bool DemandsNewServerId => this.Data.ServerRoutineTaskStatusId == null;

            /// <summary>
            /// Writes the server id straight onto the stored record and reports success.
            /// </summary>
            public override bool AssignServerId(long id)
            {
                this.Data.ServerRoutineTaskStatusId = id;
                return true;
            }

            /// <summary>
            /// Precondition: ServerRoutineTaskStatusId must already be assigned, because reading
            /// Value of a null nullable throws InvalidOperationException before any field is
            /// copied.
            /// </summary>
            protected override bool SetRequestProperties(RoutineTaskStatusRequest request,
                IDataChangeSet< RoutineTaskStatusData> changeSet)
            {
                // This property is important for identifying records on the server and "Client"Id cannot be alternative
                request.RoutineTaskStatusId = new RoutineTaskStatusId(this.Data.ServerRoutineTaskStatusId!.Value);

                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.RoutineId)))
                {
                    var routineId = this.Repository.ResolveClientRoutineIdOrNull(new ClientRoutineId(this.Data.RoutineId));
                    if (routineId == null)
                    {
                        this.OnFailedToCreateRequest("ID resolving failed: ClientRoutineId");
                        return false;
                    }

                    // Here RoutineId is wrapped in RequestProperty, and a failed lookup aborts the
                    // request.
                    request.RoutineId = new RequestProperty<RoutineId>(routineId.Value);
                }

                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.RepeatOrder)))
                {
                    // The stored integer is turned into a RepeatOrder by
                    // RealmConvert.IntToRepeatOrder.
                    request.RepeatOrder = new RequestProperty<RepeatOrder>(RealmConvert.IntToRepeatOrder(this.Data.RepeatOrder));
                }

                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.IsActive)))
                {
                    request.IsActive = new RequestProperty<bool>(this.Data.IsActive);
                }

                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.Status)))
                {
                    // The stored integer is cast straight to TaskStatus without a range check.
                    request.Status = new RequestProperty<TaskStatus>((TaskStatus)this.Data.Status);
                }

                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.StatusChangedAt)))
                {
                    request.StatusChangedAt = new RequestProperty<JstClientDateTime>(this.Data.StatusChangedAt.DateTimeOffsetToJstClientDateTime());
                }

                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.ClientCreatedAt)))
                {
                    request.ClientCreatedAt = new RequestProperty<JstClientDateTime>(this.Data.ClientCreatedAt.DateTimeOffsetToJstClientDateTime());
                }

                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.ClientDeletedAt)))
                {
                    // A null deletion time is sent as an explicit null.
                    request.ClientDeletedAt = new RequestProperty<JstClientDateTime?>(this.Data.ClientDeletedAt == null ? (JstClientDateTime?)null : this.Data.ClientDeletedAt.Value.DateTimeOffsetToJstClientDateTime());
                }

                // Set on every successful call, regardless of the change set.
                request.ClientUpdatedAt = this.Data.ClientUpdatedAt.DateTimeOffsetToJstClientDateTime();
                return true;
            }

            /// <summary>
            /// Keyed by the client status id, not the routine id as in the other routine providers,
            /// together with the ClientUpdatedAt value captured now.
            /// </summary>
            protected override IInboundSyncCompletionHandler CreateCompletionHandler()
                => new RoutineTaskStatusRequestCompletionHandler(this.Data.RoutineTaskStatusId, this.Data.ClientUpdatedAt);
            
            protected class RoutineTaskStatusRequestCompletionHandler
                : SyncRequestCompletionHandlerBase<RoutineTaskStatusRealmObjectV1, RoutineTaskStatusId>
            {
                public RoutineTaskStatusRequestCompletionHandler(long clientId, DateTimeOffset originalUpdatedAt)
                    : base(clientId, originalUpdatedAt)
                {
                }

                /// <summary>
                /// Picks the routine task status set; a null rejectedIds yields null.
                /// </summary>
                protected override HashSet<RoutineTaskStatusId> SelectRejectedIds(UserDataObjectIdSet rejectedIds) => rejectedIds?.RoutineTaskStatus;

                /// <summary>
                /// The record's own server status id, null until AssignServerId has stored one.
                /// </summary>
                protected override RoutineTaskStatusId? SelectServerId(RoutineTaskStatusRealmObjectV1 data) => data.ServerRoutineTaskStatusId == null ? (RoutineTaskStatusId?)null : new RoutineTaskStatusId(data.ServerRoutineTaskStatusId.Value);
            }
        }
    }
}
