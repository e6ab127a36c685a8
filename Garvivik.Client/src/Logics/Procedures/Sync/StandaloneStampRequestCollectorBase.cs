/*
 * Builds StandaloneStampRequest messages from locally stored stamp objects for inbound sync. The
 * collector reads either all stored stamps or only the unsynchronized ones from the repository. A
 * provider wraps one stamp and can be given a server id. It then copies fields onto the request
 * and creates a completion handler from the stamp's client id and update time. AssignServerId has
 * to run before SetRequestProperties, because the latter reads the server id with no null check.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Garvivik.Shared;
using Garvivik.Shared.Collections.Generic;
using Garvivik.Client.Repositories;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared.Requests.Synchronization;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public abstract class StandaloneStampRequestCollectorBase : SyncRequestCollectorBase<StandaloneStampRequest, StandaloneStampRealmObjectV1>
    {
        protected StandaloneStampRequestCollectorBase([NotNull] IInboundSyncRepository repository) : base(repository)
        {
        }

        /// <summary>
        /// Returns every stamp the repository holds; GetNotSynchronized below asks the repository
        /// for only those not yet synchronized.
        /// </summary>
        protected override IReadOnlyCollection<StandaloneStampRealmObjectV1> GetAll()
        {
            return Repository.GetAllStandaloneStampRealmObjects();
        }

        protected override IReadOnlyCollection<StandaloneStampRealmObjectV1> GetNotSynchronized()
        {
            return Repository.GetNotSynchronizedStandaloneStampRealmObjects();
        }

        protected abstract class StandaloneStampRequestProviderBase : SyncRequestProvider<StandaloneStampRequest, StandaloneStampRealmObjectV1, StandaloneStampData>
        {
            protected StandaloneStampRequestProviderBase([NotNull] StandaloneStampRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll) : base(data, sendAll, repository)
            {
            }

            /// <summary>
            /// True exactly while ServerStandaloneStampId is null; once AssignServerId stores a
            /// value this turns false.
            /// </summary>
            public override bool DemandsNewServerId => !Data.ServerStandaloneStampId.HasValue;

            /// <summary>
            /// Stores the id on the stamp object and always reports success.
            /// </summary>
            public override bool AssignServerId(long id)
            {
                Data.ServerStandaloneStampId = id;
                return true;
            }

            /// <summary>
            /// Each field is copied only when SendAll is set or the change set lists its name.
            /// nameof yields the bare property name, so nameof(Data.PositionX) checks the key
            /// "PositionX". Fields that fail this test are not assigned here.
            /// </summary>
            protected override bool SetRequestProperties(StandaloneStampRequest request, IDataChangeSet<StandaloneStampData> changeSet)
            {
                // Throws InvalidOperationException if no server id has been assigned yet.
                request.StandaloneStampId = new StandaloneStampId(Data.ServerStandaloneStampId.Value);
                if (SendAll || changeSet.HasChanged(nameof(Data.OriginDate))) request.OriginDate = new RequestProperty<UserDate>(Data.OriginDate.DateTimeOffsetToUserDate());
                if (SendAll || changeSet.HasChanged(nameof(Data.StampId))) request.StampId = new RequestProperty<StampId>(new StampId(Data.StampId));
                if (SendAll || changeSet.HasChanged(nameof(Data.PositionX))) request.PositionX = new RequestProperty<float>(Data.PositionX);
                if (SendAll || changeSet.HasChanged(nameof(Data.PositionY))) request.PositionY = new RequestProperty<float>(Data.PositionY);
                if (SendAll || changeSet.HasChanged(nameof(Data.PlacedAt))) request.PlacedAt = new RequestProperty<JstClientDateTime>(Data.PlacedAt.DateTimeOffsetToJstClientDateTime());
                if (SendAll || changeSet.HasChanged(nameof(Data.ClientCreatedAt))) request.ClientCreatedAt = new RequestProperty<JstClientDateTime>(Data.ClientCreatedAt.DateTimeOffsetToJstClientDateTime());
                // A null deletion time is still sent, as an explicit null value.
                if (SendAll || changeSet.HasChanged(nameof(Data.ClientDeletedAt))) request.ClientDeletedAt = new RequestProperty<JstClientDateTime?>(Data.ClientDeletedAt?.DateTimeOffsetToJstClientDateTime());

                // The update time goes on every request, whether or not any other field changed.
                request.ClientUpdatedAt = Data.ClientUpdatedAt.DateTimeOffsetToJstClientDateTime();

                return true;
            }

            protected override IInboundSyncCompletionHandler CreateCompletionHandler()
            {
                // Captures the client id and the ClientUpdatedAt value as they stand when the
                // handler is created.
                return new StandaloneStampRequestCompletionHandler(Data.StandaloneStampId, Data.ClientUpdatedAt);
            }

            protected class StandaloneStampRequestCompletionHandler
                : SyncRequestCompletionHandlerBase<StandaloneStampRealmObjectV1, StandaloneStampId>
            {
                public StandaloneStampRequestCompletionHandler(long clientId, System.DateTimeOffset originalUpdatedAt)
                    : base(clientId, originalUpdatedAt)
                {
                }

                protected override HashSet<StandaloneStampId> SelectRejectedIds(UserDataObjectIdSet rejectedIds)
                {
                    // Picks the stamp id set out of the rejected ids; a null argument gives null.
                    return rejectedIds?.StandaloneStamp;
                }

                protected override StandaloneStampId? SelectServerId(StandaloneStampRealmObjectV1 data)
                {
                    // Wraps the stored long as a StandaloneStampId and keeps null when no server
                    // id exists.
                    return data.ServerStandaloneStampId == null ? (StandaloneStampId?)null : new StandaloneStampId(data.ServerStandaloneStampId.Value);
                }
            }
        }
    }
}
