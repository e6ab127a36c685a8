/*
 * Builds synchronization requests for locally stored routine stamp records. The collector reads
 * either all stamp records or only unsynchronized ones from the inbound sync repository. A
 * provider derived from the nested base fills one RoutineStampRequest per record, copying a field
 * only on a full send or when the change set marks it changed. Only the routine id needs
 * translating from a client id to a server id. A completion handler built from the client routine
 * id and update timestamp then selects the stamp entries among the server's rejected ids.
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
    public abstract class RoutineStampRequestCollectorBase : SyncRequestCollectorBase<RoutineStampRequest, RoutineStampRealmObjectV1>
    {
        protected RoutineStampRequestCollectorBase([NotNull] IInboundSyncRepository repository)
            : base(repository)
        {
        }

        /// <summary>
        /// Record source used when every stamp must be sent.
        /// </summary>
        protected override IReadOnlyCollection<RoutineStampRealmObjectV1> GetAll() =>
            this.Repository.GetAllRoutineStampRealmObjects();

        /// <summary>
        /// Record source limited to stamps the repository reports as not synchronized.
        /// </summary>
        protected override IReadOnlyCollection<RoutineStampRealmObjectV1> GetNotSynchronized() =>
            this.Repository.GetNotSynchronizedRoutineStampRealmObjects();

        protected abstract class RoutineStampRequestProviderBase
            : SyncRequestProvider<RoutineStampRequest, RoutineStampRealmObjectV1, RoutineStampData>
        {
            protected RoutineStampRequestProviderBase(
                [NotNull] RoutineStampRealmObjectV1 data,
                [NotNull] IInboundSyncRepository repository,
                bool sendAll)
                : base(data, sendAll, repository)
            {
            }

            /// <summary>
            /// A stamp gets no server id of its own; the completion handler locates it by its
            /// routine's server id.
            /// </summary>
            public override bool DemandsNewServerId => false;

            /// <summary>
            /// Throws NotSupportedException if called, matching DemandsNewServerId being false.
            /// </summary>
            public override bool AssignServerId(long id) => throw new NotSupportedException();

            /// <summary>
            /// Fields are copied on SendAll or a reported change; an unresolvable routine id
            /// reports the failure and returns false before any other field is set.
            /// </summary>
            protected override bool SetRequestProperties(RoutineStampRequest request,
                IDataChangeSet< RoutineStampData> changeSet)
            {
                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.RoutineId)))
                {
                    var routineId = this.Repository.ResolveClientRoutineIdOrNull(new ClientRoutineId(this.Data.RoutineId));
                    if (routineId == null)
                    {
                        this.OnFailedToCreateRequest("ID resolving failed: ClientRoutineId");
                        return false;
                    }

                    // Assigned as a plain value rather than wrapped in RequestProperty.
                    request.RoutineId = routineId.Value;
                }

                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.StampId)))
                {
                    // StampId is wrapped directly without a repository lookup, unlike the routine
                    // id.
                    request.StampId = new RequestProperty<StampId>(new StampId(this.Data.StampId));
                }

                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.PositionX)))
                {
                    // PositionX and PositionY are tracked separately, so moving a stamp along one
                    // axis sends only that coordinate.
                    request.PositionX = new RequestProperty<float>(this.Data.PositionX);
                }

                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.PositionY)))
                {
                    request.PositionY = new RequestProperty<float>(this.Data.PositionY);
                }

                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.PlacedAt)))
                {
                    // PlacedAt and the other timestamps are converted to JstClientDateTime before
                    // sending.
                    request.PlacedAt = new RequestProperty<JstClientDateTime>(this.Data.PlacedAt.DateTimeOffsetToJstClientDateTime());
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

                // Always set when the method succeeds, independent of the change set.
                request.ClientUpdatedAt = this.Data.ClientUpdatedAt.DateTimeOffsetToJstClientDateTime();
                return true;
            }

            protected override IInboundSyncCompletionHandler CreateCompletionHandler()
                => new RoutineStampRequestCompletionHandler(this.Data.RoutineId, this.Data.ClientUpdatedAt);
            
            protected class RoutineStampRequestCompletionHandler
                : SyncRequestCompletionHandlerBase<RoutineStampRealmObjectV1, RoutineId>
            {
                public RoutineStampRequestCompletionHandler(long clientId, DateTimeOffset originalUpdatedAt)
                    : base(clientId, originalUpdatedAt)
                {
                }

                /// <summary>
                /// Picks the routine stamp set; a null rejectedIds yields null.
                /// </summary>
                protected override HashSet<RoutineId> SelectRejectedIds(UserDataObjectIdSet rejectedIds) => rejectedIds?.RoutineStamp;

                /// <summary>
                /// Matching uses the routine's server id, null until the routine has one.
                /// </summary>
                protected override RoutineId? SelectServerId(RoutineStampRealmObjectV1 data) => data.ServerRoutineId == null ? (RoutineId?)null : new RoutineId(data.ServerRoutineId.Value);
            }
        }
    }
}
