/*
 * Builds synchronization requests for routine stamp records. The collector reads either every
 * stored stamp or only the unsynchronized ones from the inbound sync repository. The nested
 * provider turns one stored record and its change set into an AnomalyRoutineStampRequest, copying
 * each field only when SendAll is set or that field changed. The parent routine's client id must
 * resolve to a server id before the method reports success. The provider also supplies a
 * completion handler built from the record's routine id and update time.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared;
using Garvivik.Shared.Collections.Generic;
using Garvivik.Shared.Requests.Synchronization;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public abstract class AnomalyRoutineStampRequestCollectorBase : SyncRequestCollectorBase<AnomalyRoutineStampRequest, AnomalyRoutineStampRealmObjectV1>
    {
        protected AnomalyRoutineStampRequestCollectorBase([NotNull] IInboundSyncRepository repository) : base(repository) { }

        /// <summary>
        /// GetAll feeds full resends, while GetNotSynchronized narrows the source to records the
        /// repository reports as not yet synchronized.
        /// </summary>
        protected override IReadOnlyCollection<AnomalyRoutineStampRealmObjectV1> GetAll() => Repository.GetAllAnomalyRoutineStampRealmObjects();

        protected override IReadOnlyCollection<AnomalyRoutineStampRealmObjectV1> GetNotSynchronized() => Repository.GetNotSynchronizedAnomalyRoutineStampRealmObjects();

        protected abstract class AnomalyRoutineStampRequestProviderBase : SyncRequestProvider<AnomalyRoutineStampRequest, AnomalyRoutineStampRealmObjectV1, AnomalyRoutineStampData>
        {
            protected AnomalyRoutineStampRequestProviderBase(
                [NotNull] AnomalyRoutineStampRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll)
                : base(data, sendAll, repository) { }

            /// <summary>
            /// Stamp requests never ask for a new server id, so AssignServerId below throws
            /// NotSupportedException instead of storing one.
            /// </summary>
            public override bool DemandsNewServerId => false;

            public override bool AssignServerId(long id) => throw new System.NotSupportedException();

            protected override bool SetRequestProperties(AnomalyRoutineStampRequest request, IDataChangeSet<AnomalyRoutineStampData> changeSet)
            {
                // Each block runs when SendAll is set or the named field is in the change set. For
                // example, with SendAll false and only PositionX changed, only PositionX and
                // ClientUpdatedAt are written.
                if(SendAll || changeSet.HasChanged(nameof(AnomalyRoutineStampData.AnomalyRoutineId)))
                {
                    // The stored routine id is a client-side id and is mapped to the server's id
                    // here; a null result means the repository could not map it.
                    var idOrNull = Repository.ResolveClientAnomalyRoutineIdOrNull(new ClientAnomalyRoutineId(Data.AnomalyRoutineId));
                    if(!idOrNull.HasValue)
                    {
                        // The failure is reported and the method stops with false before any later
                        // field is copied.
                        OnFailedToCreateRequest("ID resolving failed: ClientAnomalyRoutineId");
                        return false;
                    }
                    // Unlike the fields below, the routine id is assigned directly rather than
                    // wrapped in a RequestProperty.
                    request.AnomalyRoutineId = idOrNull.Value;
                }
                if(SendAll || changeSet.HasChanged(nameof(AnomalyRoutineStampData.IsActive)))
                    request.IsActive = new RequestProperty<bool>(Data.IsActive);
                if(SendAll || changeSet.HasChanged(nameof(AnomalyRoutineStampData.StampId)))
                    request.StampId = new RequestProperty<StampId>(new StampId(Data.StampId));
                if(SendAll || changeSet.HasChanged(nameof(AnomalyRoutineStampData.PositionX)))
                    request.PositionX = new RequestProperty<float>(Data.PositionX);
                if(SendAll || changeSet.HasChanged(nameof(AnomalyRoutineStampData.PositionY)))
                    request.PositionY = new RequestProperty<float>(Data.PositionY);
                if(SendAll || changeSet.HasChanged(nameof(AnomalyRoutineStampData.PlacedAt)))
                    request.PlacedAt = new RequestProperty<JstClientDateTime>(RealmConvert.DateTimeOffsetToJstClientDateTime(Data.PlacedAt));
                if(SendAll || changeSet.HasChanged(nameof(AnomalyRoutineStampData.ClientCreatedAt)))
                    request.ClientCreatedAt = new RequestProperty<JstClientDateTime>(RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientCreatedAt));
                // A missing deletion time is still assigned, as a RequestProperty holding null, so
                // a cleared deletion is carried whenever the field changed.
                if(SendAll || changeSet.HasChanged(nameof(AnomalyRoutineStampData.ClientDeletedAt)))
                    request.ClientDeletedAt = new RequestProperty<JstClientDateTime?>(
                        Data.ClientDeletedAt.HasValue ? RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientDeletedAt.Value) : new JstClientDateTime?());

                // ClientUpdatedAt sits outside the SendAll and change-set checks, so every
                // successful call writes the record's current client update time.
                request.ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientUpdatedAt);
                return true;
            }

            /// <summary>
            /// The handler receives the routine's client id and the ClientUpdatedAt value read when
            /// the handler is created.
            /// </summary>
            protected override IInboundSyncCompletionHandler CreateCompletionHandler() => new AnomalyRoutineStampRequestCompletionHandler(Data.AnomalyRoutineId, Data.ClientUpdatedAt);

            protected class AnomalyRoutineStampRequestCompletionHandler : SyncRequestCompletionHandlerBase<AnomalyRoutineStampRealmObjectV1, AnomalyRoutineId>
            {
                public AnomalyRoutineStampRequestCompletionHandler(long clientId, System.DateTimeOffset originalUpdatedAt) : base(clientId, originalUpdatedAt) { }

                /// <summary>
                /// Picks the stamp entry of the rejected-id set; a null set yields null through the
                /// null-conditional operator.
                /// </summary>
                protected override HashSet<AnomalyRoutineId> SelectRejectedIds(UserDataObjectIdSet rejectedIds) => rejectedIds?.AnomalyRoutineStamp;

                /// <summary>
                /// Wraps the record's stored server routine id, or returns null when the record
                /// holds none.
                /// </summary>
                protected override AnomalyRoutineId? SelectServerId(AnomalyRoutineStampRealmObjectV1 data) =>
                    data.ServerAnomalyRoutineId.HasValue ? new AnomalyRoutineId(data.ServerAnomalyRoutineId.Value) : new AnomalyRoutineId?();
            }
        }
    }
}
