/*
 * Turns locally stored user task family position objects into UserTaskFamilyPositionRequest
 * synchronization requests. The collector reads objects from the IInboundSyncRepository, either
 * all of them or only those the repository reports as not synchronized. The nested provider fills
 * a request from one object, mapping the client project id and the task family id to server ids
 * through the repository. The task family id can name one of three kinds of object, and the stored
 * TaskFamilyType chooses which kind the repository resolves. A failed lookup stops the request.
 * The completion handler is built from the object's local id and update time.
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
    public abstract class UserTaskFamilyPositionRequestCollectorBase
        : SyncRequestCollectorBase<UserTaskFamilyPositionRequest, UserTaskFamilyPositionRealmObjectV1>
    {
        protected UserTaskFamilyPositionRequestCollectorBase(
            [NotNull] IInboundSyncRepository repository)
            : base(repository)
        { }

        protected override IReadOnlyCollection<UserTaskFamilyPositionRealmObjectV1> GetAll()
            => this.Repository.GetAllUserTaskFamilyPositionRealmObjects();

        protected override IReadOnlyCollection<UserTaskFamilyPositionRealmObjectV1> GetNotSynchronized()
            => this.Repository.GetNotSynchronizedUserTaskFamilyPositionRealmObjects();

        protected abstract class UserTaskFamilyPositionRequestProviderBase
            : SyncRequestProvider<UserTaskFamilyPositionRequest, UserTaskFamilyPositionRealmObjectV1, UserTaskFamilyPositionData>
        {
            protected UserTaskFamilyPositionRequestProviderBase(
                [NotNull] UserTaskFamilyPositionRealmObjectV1 data,
                [NotNull] IInboundSyncRepository repository,
                bool sendAll)
                : base(data, sendAll, repository)
            { }

            /// <summary>
            /// True until a server id has been stored through AssignServerId.
            /// </summary>
            public override bool DemandsNewServerId => !this.Data.ServerUserTaskFamilyPositionId.HasValue;

            /// <summary>
            /// Stores the server-issued id on the object and reports success in every case.
            /// </summary>
            public override bool AssignServerId(long id)
            {
                this.Data.ServerUserTaskFamilyPositionId = id;
                return true;
            }

            /// <summary>
            /// Copies all fields under SendAll, otherwise only changed ones; the server id and
            /// ClientUpdatedAt are always set. Returns false if either the project id or the task
            /// family id can't be mapped. Example: SendAll false with only Position changed needs
            /// no lookup and yields UserTaskFamilyPositionId, Position and ClientUpdatedAt.
            /// </summary>
            protected override bool SetRequestProperties(UserTaskFamilyPositionRequest request, IDataChangeSet<UserTaskFamilyPositionData> changeSet)
            {
                // Requires an existing server id; .Value throws InvalidOperationException when it
                // is null.
                request.UserTaskFamilyPositionId = new UserTaskFamilyPositionId(this.Data.ServerUserTaskFamilyPositionId.Value);
                if (this.SendAll || changeSet.HasChanged(nameof(UserTaskFamilyPositionData.ProjectId)))
                {
                    var clientId = new ClientProjectId(this.Data.ProjectId);
                    var resolved = this.Repository.ResolveClientProjectIdOrNull(clientId);
                    // A failed project lookup ends the method before Position, the type and the
                    // family id are looked at, leaving only fields set earlier on the request.
                    if (resolved is null)
                    {
                        this.OnFailedToCreateRequest($"ID resolving failed: {nameof(ClientProjectId)}");
                        return false;
                    }

                    request.ProjectId = new RequestProperty<ProjectId>(resolved.Value);
                }
                if (this.SendAll || changeSet.HasChanged(nameof(UserTaskFamilyPositionData.Position)))
                    request.Position = new RequestProperty<int>(this.Data.Position);
                if (this.SendAll || changeSet.HasChanged(nameof(UserTaskFamilyPositionData.TaskFamilyType)))
                    request.TaskFamilyType = new RequestProperty<TaskFamilyType>((TaskFamilyType)this.Data.TaskFamilyType);
                if (this.SendAll || changeSet.HasChanged(nameof(UserTaskFamilyPositionData.TaskFamilyId)))
                {
                    // The client id may point to a task, a routine or an anomaly routine, so it is
                    // wrapped in a three-way id.
                    var clientId = new AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId>(this.Data.TaskFamilyId);
                    // The lookup always uses the current stored TaskFamilyType, even when only
                    // TaskFamilyId changed and the type itself is not sent.
                    var resolved = this.Repository.ResolveClientAnyOfObjectIdOrNull(clientId, (TaskFamilyType)this.Data.TaskFamilyType);
                    // A null result means no server id could be found for that kind and id; the
                    // request is abandoned with a fixed message naming the three-way id type.
                    if (resolved is null)
                    {
                        this.OnFailedToCreateRequest("ID resolving failed: AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId>");
                        return false;
                    }

                    // The resolved three-way server id is sent, its kind matching the one chosen
                    // by TaskFamilyType.
                    request.TaskFamilyId = new RequestProperty<AnyOfObjectId<TaskId, RoutineId, AnomalyRoutineId>>(resolved.Value);
                }
                if (this.SendAll || changeSet.HasChanged(nameof(UserTaskFamilyPositionData.ClientCreatedAt)))
                    request.ClientCreatedAt = new RequestProperty<JstClientDateTime>(RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.ClientCreatedAt));
                // A null ClientDeletedAt is sent as a RequestProperty holding null rather than
                // being left out.
                if (this.SendAll || changeSet.HasChanged(nameof(UserTaskFamilyPositionData.ClientDeletedAt)))
                    request.ClientDeletedAt = new RequestProperty<JstClientDateTime?>(this.Data.ClientDeletedAt.HasValue
                        ? RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.ClientDeletedAt.Value)
                        : default(JstClientDateTime?));

                // Written on every request, whatever SendAll or the change set say.
                request.ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.ClientUpdatedAt);

                return true;
            }

            /// <summary>
            /// The handler gets the local id and the update time as values read at this moment.
            /// </summary>
            protected override IInboundSyncCompletionHandler CreateCompletionHandler()
                => new UserTaskFamilyPositionRequestCompletionHandler(this.Data.UserTaskFamilyPositionId, this.Data.ClientUpdatedAt);

            protected class UserTaskFamilyPositionRequestCompletionHandler
                : SyncRequestCompletionHandlerBase<UserTaskFamilyPositionRealmObjectV1, UserTaskFamilyPositionId>
            {
                public UserTaskFamilyPositionRequestCompletionHandler(long clientId, DateTimeOffset originalUpdatedAt)
                    : base(clientId, originalUpdatedAt)
                { }

                /// <summary>
                /// Returns null rather than throwing when no rejected-id set is given.
                /// </summary>
                protected override HashSet<UserTaskFamilyPositionId> SelectRejectedIds(UserDataObjectIdSet rejectedIds)
                    => rejectedIds?.UserTaskFamilyPosition;

                /// <summary>
                /// Yields the typed server id, or null if the object never received one.
                /// </summary>
                protected override UserTaskFamilyPositionId? SelectServerId(UserTaskFamilyPositionRealmObjectV1 data)
                    => data.ServerUserTaskFamilyPositionId is { } id ? new UserTaskFamilyPositionId(id) : default(UserTaskFamilyPositionId?);
            }
        }
    }
}
