/*
 * Turns locally stored user stamp set position objects into UserStampSetPositionRequest
 * synchronization requests. The collector pulls objects from the IInboundSyncRepository, either
 * all of them or only those the repository reports as not synchronized. The nested provider copies
 * position, visibility, download time and the client timestamps onto a request, sending all fields
 * or only changed ones. The completion handler is built from the object's local id and update
 * time. StampSetId is sent as stored, so building a request needs no repository lookup.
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
    public abstract class UserStampSetPositionRequestCollectorBase
        : SyncRequestCollectorBase<UserStampSetPositionRequest, UserStampSetPositionRealmObjectV1>
    {
        protected UserStampSetPositionRequestCollectorBase(
            [NotNull] IInboundSyncRepository repository)
            : base(repository)
        { }

        protected override IReadOnlyCollection<UserStampSetPositionRealmObjectV1> GetAll()
            => this.Repository.GetAllUserStampSetPositionRealmObjects();

        protected override IReadOnlyCollection<UserStampSetPositionRealmObjectV1> GetNotSynchronized()
            => this.Repository.GetNotSynchronizedUserStampSetPositionRealmObjects();

        protected abstract class UserStampSetPositionRequestProviderBase
            : SyncRequestProvider<UserStampSetPositionRequest, UserStampSetPositionRealmObjectV1, UserStampSetPositionData>
        {
            protected UserStampSetPositionRequestProviderBase(
                [NotNull] UserStampSetPositionRealmObjectV1 data,
                [NotNull] IInboundSyncRepository repository,
                bool sendAll)
                : base(data, sendAll, repository)
            { }

            /// <summary>
            /// True while the object lacks a server id; AssignServerId ends that.
            /// </summary>
            public override bool DemandsNewServerId => !this.Data.ServerUserStampSetPositionId.HasValue;

            /// <summary>
            /// Writes the id onto the object and reports success in every case.
            /// </summary>
            public override bool AssignServerId(long id)
            {
                this.Data.ServerUserStampSetPositionId = id;
                return true;
            }

            /// <summary>
            /// In SendAll mode all six optional fields are set; otherwise each one only when the
            /// change set names it, while the server id and ClientUpdatedAt are always set.
            /// Example: Position and Hidden changed, SendAll false, gives UserStampSetPositionId,
            /// Position, Hidden and ClientUpdatedAt. There is no lookup here that can fail, so the
            /// method returns true whenever the server id exists.
            /// </summary>
            protected override bool SetRequestProperties(UserStampSetPositionRequest request, IDataChangeSet<UserStampSetPositionData> changeSet)
            {
                // The object must already have a server id; .Value on a null throws
                // InvalidOperationException.
                request.UserStampSetPositionId = new UserStampSetPositionId(this.Data.ServerUserStampSetPositionId.Value);
                if (this.SendAll || changeSet.HasChanged(nameof(UserStampSetPositionData.StampSetId)))
                    request.StampSetId = new RequestProperty<StampSetId>(new StampSetId(this.Data.StampSetId));
                if (this.SendAll || changeSet.HasChanged(nameof(UserStampSetPositionData.Position)))
                    request.Position = new RequestProperty<int>(this.Data.Position);
                if (this.SendAll || changeSet.HasChanged(nameof(UserStampSetPositionData.Hidden)))
                    request.Hidden = new RequestProperty<bool>(this.Data.Hidden);
                if (this.SendAll || changeSet.HasChanged(nameof(UserStampSetPositionData.DownloadedAt)))
                    request.DownloadedAt = new RequestProperty<JstClientDateTime>(RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.DownloadedAt));
                if (this.SendAll || changeSet.HasChanged(nameof(UserStampSetPositionData.ClientCreatedAt)))
                    request.ClientCreatedAt = new RequestProperty<JstClientDateTime>(RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.ClientCreatedAt));
                // A null ClientDeletedAt becomes a RequestProperty holding null, so the field is
                // still set.
                if (this.SendAll || changeSet.HasChanged(nameof(UserStampSetPositionData.ClientDeletedAt)))
                    request.ClientDeletedAt = new RequestProperty<JstClientDateTime?>(this.Data.ClientDeletedAt.HasValue
                        ? RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.ClientDeletedAt.Value)
                        : default(JstClientDateTime?));

                // Set on every request, even when nothing else changed.
                request.ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.ClientUpdatedAt);

                return true;
            }

            /// <summary>
            /// The local id and update time are read now and passed as values.
            /// </summary>
            protected override IInboundSyncCompletionHandler CreateCompletionHandler()
                => new UserStampSetPositionRequestCompletionHandler(this.Data.UserStampSetPositionId, this.Data.ClientUpdatedAt);

            protected class UserStampSetPositionRequestCompletionHandler
                : SyncRequestCompletionHandlerBase<UserStampSetPositionRealmObjectV1, UserStampSetPositionId>
            {
                public UserStampSetPositionRequestCompletionHandler(long clientId, DateTimeOffset originalUpdatedAt)
                    : base(clientId, originalUpdatedAt)
                { }

                /// <summary>
                /// Selects this type's rejected ids; a null argument gives null.
                /// </summary>
                protected override HashSet<UserStampSetPositionId> SelectRejectedIds(UserDataObjectIdSet rejectedIds)
                    => rejectedIds?.UserStampSetPosition;

                /// <summary>
                /// Returns null for an object that never got a server id, otherwise the typed id.
                /// </summary>
                protected override UserStampSetPositionId? SelectServerId(UserStampSetPositionRealmObjectV1 data)
                    => data.ServerUserStampSetPositionId is { } id ? new UserStampSetPositionId(id) : default(UserStampSetPositionId?);
            }
        }
    }
}
