/*
 * Turns locally stored user stamp history objects into UserStampHistoryRequest synchronization
 * requests. The collector takes objects from the IInboundSyncRepository, either all of them or
 * only those the repository reports as not synchronized. The nested provider fills a request from
 * one object and builds the completion handler from the object's local id and update time. Unlike
 * the other id fields in this folder, StampId is sent as stored without a repository lookup, so
 * this provider has no failure path of its own.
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
    public abstract class UserStampHistoryRequestCollectorBase
        : SyncRequestCollectorBase<UserStampHistoryRequest, UserStampHistoryRealmObjectV1>
    {
        protected UserStampHistoryRequestCollectorBase(
            [NotNull] IInboundSyncRepository repository)
            : base(repository)
        { }

        protected override IReadOnlyCollection<UserStampHistoryRealmObjectV1> GetAll()
            => this.Repository.GetAllUserStampHistoryRealmObjects();

        protected override IReadOnlyCollection<UserStampHistoryRealmObjectV1> GetNotSynchronized()
            => this.Repository.GetNotSynchronizedUserStampHistoryRealmObjects();

        protected abstract class UserStampHistoryRequestProviderBase
            : SyncRequestProvider<UserStampHistoryRequest, UserStampHistoryRealmObjectV1, UserStampHistoryData>
        {
            protected UserStampHistoryRequestProviderBase(
                [NotNull] UserStampHistoryRealmObjectV1 data,
                [NotNull] IInboundSyncRepository repository,
                bool sendAll)
                : base(data, sendAll, repository)
            { }

            /// <summary>
            /// True until AssignServerId has stored a server id on the object.
            /// </summary>
            public override bool DemandsNewServerId => !this.Data.ServerUserStampHistoryId.HasValue;

            /// <summary>
            /// Stores the id on the object and reports success in every case.
            /// </summary>
            public override bool AssignServerId(long id)
            {
                this.Data.ServerUserStampHistoryId = id;
                return true;
            }

            /// <summary>
            /// Copies every field when SendAll is set, otherwise only changed ones; the server id
            /// and ClientUpdatedAt are always written. Example: only LastUsedAt changed gives
            /// UserStampHistoryId, LastUsedAt and ClientUpdatedAt. Returns true in every case that
            /// gets past the id read.
            /// </summary>
            protected override bool SetRequestProperties(UserStampHistoryRequest request, IDataChangeSet<UserStampHistoryData> changeSet)
            {
                // .Value throws InvalidOperationException if no server id has been assigned yet.
                request.UserStampHistoryId = new UserStampHistoryId(this.Data.ServerUserStampHistoryId.Value);
                if (this.SendAll || changeSet.HasChanged(nameof(UserStampHistoryData.StampId)))
                    request.StampId = new RequestProperty<StampId>(new StampId(this.Data.StampId));
                if (this.SendAll || changeSet.HasChanged(nameof(UserStampHistoryData.LastUsedAt)))
                    request.LastUsedAt = new RequestProperty<UserDateTime>(RealmConvert.DateTimeOffsetToUserDateTime(this.Data.LastUsedAt));
                if (this.SendAll || changeSet.HasChanged(nameof(UserStampHistoryData.ClientCreatedAt)))
                    request.ClientCreatedAt = new RequestProperty<JstClientDateTime>(RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.ClientCreatedAt));
                // When ClientDeletedAt is null, a RequestProperty holding null is still set.
                if (this.SendAll || changeSet.HasChanged(nameof(UserStampHistoryData.ClientDeletedAt)))
                    request.ClientDeletedAt = new RequestProperty<JstClientDateTime?>(this.Data.ClientDeletedAt.HasValue
                        ? RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.ClientDeletedAt.Value)
                        : default(JstClientDateTime?));

                // Written unconditionally on each request.
                request.ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.ClientUpdatedAt);

                return true;
            }

            /// <summary>
            /// Local id and update time are captured as values when the handler is created.
            /// </summary>
            protected override IInboundSyncCompletionHandler CreateCompletionHandler()
                => new UserStampHistoryRequestCompletionHandler(this.Data.UserStampHistoryId, this.Data.ClientUpdatedAt);

            protected class UserStampHistoryRequestCompletionHandler
                : SyncRequestCompletionHandlerBase<UserStampHistoryRealmObjectV1, UserStampHistoryId>
            {
                public UserStampHistoryRequestCompletionHandler(long clientId, DateTimeOffset originalUpdatedAt)
                    : base(clientId, originalUpdatedAt)
                { }

                /// <summary>
                /// Null-conditional access returns null when no rejected-id set was supplied.
                /// </summary>
                protected override HashSet<UserStampHistoryId> SelectRejectedIds(UserDataObjectIdSet rejectedIds)
                    => rejectedIds?.UserStampHistory;

                /// <summary>
                /// Null when the object carries no server id; otherwise the id is wrapped in
                /// UserStampHistoryId.
                /// </summary>
                protected override UserStampHistoryId? SelectServerId(UserStampHistoryRealmObjectV1 data)
                    => data.ServerUserStampHistoryId is { } id ? new UserStampHistoryId(id) : default(UserStampHistoryId?);
            }
        }
    }
}
