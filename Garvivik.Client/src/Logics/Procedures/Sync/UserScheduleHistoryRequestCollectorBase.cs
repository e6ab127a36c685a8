/*
 * Turns locally stored user schedule history objects into UserScheduleHistoryRequest
 * synchronization requests. The collector reads objects from the IInboundSyncRepository, either
 * all of them or only the ones the repository reports as not synchronized. The nested provider
 * builds one request from one object and creates the completion handler for it from the object's
 * local id and update time. Calendar and schedule ids are stored as client ids, so the repository
 * must map them to server ids before they can be sent, and a failed lookup stops the request.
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
    public abstract class UserScheduleHistoryRequestCollectorBase
        : SyncRequestCollectorBase<UserScheduleHistoryRequest, UserScheduleHistoryRealmObjectV1>
    {
        protected UserScheduleHistoryRequestCollectorBase(
            [NotNull] IInboundSyncRepository repository)
            : base(repository)
        { }

        protected override IReadOnlyCollection<UserScheduleHistoryRealmObjectV1> GetAll()
            => this.Repository.GetAllUserScheduleHistoryRealmObjects();

        protected override IReadOnlyCollection<UserScheduleHistoryRealmObjectV1> GetNotSynchronized()
            => this.Repository.GetNotSynchronizedUserScheduleHistoryRealmObjects();

        protected abstract class UserScheduleHistoryRequestProviderBase
            : SyncRequestProvider<UserScheduleHistoryRequest, UserScheduleHistoryRealmObjectV1, UserScheduleHistoryData>
        {
            protected UserScheduleHistoryRequestProviderBase(
                [NotNull] UserScheduleHistoryRealmObjectV1 data,
                [NotNull] IInboundSyncRepository repository,
                bool sendAll)
                : base(data, sendAll, repository)
            { }

            /// <summary>
            /// True while the object has no server id; once AssignServerId stores one, this turns
            /// false.
            /// </summary>
            public override bool DemandsNewServerId => !this.Data.ServerUserScheduleHistoryId.HasValue;

            /// <summary>
            /// The server-issued id is written straight onto the stored object, and the method
            /// reports success in every case.
            /// </summary>
            public override bool AssignServerId(long id)
            {
                this.Data.ServerUserScheduleHistoryId = id;
                return true;
            }

            /// <summary>
            /// With SendAll every field is copied; otherwise only fields named in the change set
            /// are copied, and the server id and ClientUpdatedAt are set in either case. Example:
            /// SendAll false and only ScheduleId changed gives a request holding
            /// UserScheduleHistoryId, ScheduleId and ClientUpdatedAt, with the rest left as the
            /// request had them. Returns false when a client id can't be resolved.
            /// </summary>
            protected override bool SetRequestProperties(UserScheduleHistoryRequest request, IDataChangeSet<UserScheduleHistoryData> changeSet)
            {
                // Reads the server id with .Value, so the object must already have one; a null id
                // throws InvalidOperationException here.
                request.UserScheduleHistoryId = new UserScheduleHistoryId(this.Data.ServerUserScheduleHistoryId.Value);
                if (this.SendAll || changeSet.HasChanged(nameof(UserScheduleHistoryData.CalendarId)))
                {
                    // The stored CalendarId is a client-side id and has to be mapped to the
                    // server's CalendarId before it is sent.
                    var clientId = new ClientCalendarId(this.Data.CalendarId);
                    var resolved = this.Repository.ResolveClientCalendarIdOrNull(clientId);
                    // A missing mapping ends the method after reporting which id type failed;
                    // fields already set stay on the request, and the ScheduleId step is never
                    // reached.
                    if (resolved is null)
                    {
                        this.OnFailedToCreateRequest($"ID resolving failed: {nameof(ClientCalendarId)}");
                        return false;
                    }

                    request.CalendarId = new RequestProperty<CalendarId>(resolved.Value);
                }
                if (this.SendAll || changeSet.HasChanged(nameof(UserScheduleHistoryData.ScheduleId)))
                {
                    var clientId = new ClientScheduleId(this.Data.ScheduleId);
                    var resolved = this.Repository.ResolveClientScheduleIdOrNull(clientId);
                    if (resolved is null)
                    {
                        this.OnFailedToCreateRequest($"ID resolving failed: {nameof(ClientScheduleId)}");
                        return false;
                    }

                    request.ScheduleId = new RequestProperty<ScheduleId>(resolved.Value);
                }
                if (this.SendAll || changeSet.HasChanged(nameof(UserScheduleHistoryData.ClientCreatedAt)))
                    request.ClientCreatedAt = new RequestProperty<JstClientDateTime>(RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.ClientCreatedAt));
                // A null deletion time is still sent, as a RequestProperty holding null, rather
                // than being skipped.
                if (this.SendAll || changeSet.HasChanged(nameof(UserScheduleHistoryData.ClientDeletedAt)))
                    request.ClientDeletedAt = new RequestProperty<JstClientDateTime?>(this.Data.ClientDeletedAt.HasValue
                        ? RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.ClientDeletedAt.Value)
                        : default(JstClientDateTime?));

                // Set on every request, whatever SendAll or the change set say.
                request.ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.ClientUpdatedAt);

                return true;
            }

            /// <summary>
            /// The handler gets the local id and the current update time as values, so later edits
            /// to the object don't change what it holds.
            /// </summary>
            protected override IInboundSyncCompletionHandler CreateCompletionHandler()
                => new UserScheduleHistoryRequestCompletionHandler(this.Data.UserScheduleHistoryId, this.Data.ClientUpdatedAt);

            protected class UserScheduleHistoryRequestCompletionHandler
                : SyncRequestCompletionHandlerBase<UserScheduleHistoryRealmObjectV1, UserScheduleHistoryId>
            {
                public UserScheduleHistoryRequestCompletionHandler(long clientId, DateTimeOffset originalUpdatedAt)
                    : base(clientId, originalUpdatedAt)
                { }

                /// <summary>
                /// A null rejected-id set yields null here instead of throwing.
                /// </summary>
                protected override HashSet<UserScheduleHistoryId> SelectRejectedIds(UserDataObjectIdSet rejectedIds)
                    => rejectedIds?.UserScheduleHistory;

                /// <summary>
                /// Wraps the stored server id in its typed id, or returns null when the object
                /// never received one.
                /// </summary>
                protected override UserScheduleHistoryId? SelectServerId(UserScheduleHistoryRealmObjectV1 data)
                    => data.ServerUserScheduleHistoryId is { } id ? new UserScheduleHistoryId(id) : default(UserScheduleHistoryId?);
            }
        }
    }
}
