/*
 * Builds synchronization requests for locally stored routine task records. The collector reads all
 * task records or only unsynchronized ones from the inbound sync repository. A provider derived
 * from the nested base fills one RoutineTaskRequest per record, copying a field only on a full
 * send or when the change set marks it changed. The routine, project and attachment file set ids
 * are stored as client ids and must each resolve to a server id through the repository, or the
 * request is abandoned. A completion handler built from the client routine id and update timestamp
 * selects the task entries among the server's rejected ids.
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
    public abstract class RoutineTaskRequestCollectorBase : SyncRequestCollectorBase<RoutineTaskRequest, RoutineTaskRealmObjectV1>
    {
        protected RoutineTaskRequestCollectorBase([NotNull] IInboundSyncRepository repository)
            : base(repository)
        {
        }

        /// <summary>
        /// Record source used when every routine task must be sent.
        /// </summary>
        protected override IReadOnlyCollection<RoutineTaskRealmObjectV1> GetAll() =>
            this.Repository.GetAllRoutineTaskRealmObjects();

        /// <summary>
        /// Record source limited to tasks the repository reports as not synchronized.
        /// </summary>
        protected override IReadOnlyCollection<RoutineTaskRealmObjectV1> GetNotSynchronized() =>
            this.Repository.GetNotSynchronizedRoutineTaskRealmObjects();

        protected abstract class RoutineTaskRequestProviderBase
            : SyncRequestProvider<RoutineTaskRequest, RoutineTaskRealmObjectV1, RoutineTaskData>
        {
            protected RoutineTaskRequestProviderBase(
                [NotNull] RoutineTaskRealmObjectV1 data,
                [NotNull] IInboundSyncRepository repository,
                bool sendAll)
                : base(data, sendAll, repository)
            {
            }

            /// <summary>
            /// A task has no server id of its own; it is identified through its routine's server
            /// id, so none is requested.
            /// </summary>
            public override bool DemandsNewServerId => false;

            /// <summary>
            /// Throws NotSupportedException if called, since DemandsNewServerId is false.
            /// </summary>
            public override bool AssignServerId(long id) => throw new NotSupportedException();

            /// <summary>
            /// Copies a field when SendAll is true or the change set reports it changed. Three
            /// lookups can fail: routine, project and attachment set. Each failure calls
            /// OnFailedToCreateRequest and returns false, leaving the fields after it unset.
            /// </summary>
            protected override bool SetRequestProperties(RoutineTaskRequest request,
                IDataChangeSet< RoutineTaskData> changeSet)
            {
                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.RoutineId)))
                {
                    var routineId = this.Repository.ResolveClientRoutineIdOrNull(new ClientRoutineId(this.Data.RoutineId));
                    if (routineId == null)
                    {
                        this.OnFailedToCreateRequest("ID resolving failed: ClientRoutineId");
                        return false;
                    }

                    // Plain value assignment, unlike the RequestProperty-wrapped fields below.
                    request.RoutineId = routineId.Value;
                }

                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.IsActive)))
                {
                    request.IsActive = new RequestProperty<bool>(this.Data.IsActive);
                }

                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.ProjectId)))
                {
                    // The stored project id is a client id; a null result means the repository has
                    // no server id for it.
                    var projectId = this.Repository.ResolveClientProjectIdOrNull(new ClientProjectId(this.Data.ProjectId));
                    if (projectId == null)
                    {
                        this.OnFailedToCreateRequest("ID resolving failed: ClientProjectId");
                        return false;
                    }

                    request.ProjectId = new RequestProperty<ProjectId>(projectId.Value);
                }

                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.Attributes)))
                {
                    // The stored integer is cast straight to RoutineTaskAttributes without
                    // checking its range.
                    request.Attributes = new RequestProperty<RoutineTaskAttributes>((RoutineTaskAttributes)this.Data.Attributes);
                }

                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.CalendarColor)))
                {
                    // A null calendar color is sent as an explicit null; otherwise the int is
                    // converted by RealmConvert.IntToColor.
                    request.CalendarColor = new RequestProperty<Shared.Media.Color?>(this.Data.CalendarColor == null ? (Shared.Media.Color?)null : RealmConvert.IntToColor(this.Data.CalendarColor.Value));
                }

                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.Comment)))
                {
                    request.Comment = new RequestProperty<string>(this.Data.Comment);
                }

                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.Location)))
                {
                    request.Location = new RequestProperty<string>(this.Data.Location);
                }

                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.AttachmentFileSetId)))
                {
                    // Only a non-null attachment set id is looked up; null is forwarded as an
                    // explicit null so the server can clear it.
                    if (this.Data.AttachmentFileSetId != null)
                    {
                        var attachmentFileSetId = this.Repository.ResolveClientAttachmentFileSetIdOrNull(new ClientAttachmentFileSetId(this.Data.AttachmentFileSetId.Value));
                        if (attachmentFileSetId == null)
                        {
                            this.OnFailedToCreateRequest("ID resolving failed: ClientAttachmentFileSetId");
                            return false;
                        }

                        request.AttachmentFileSetId = new RequestProperty<AttachmentFileSetId?>(attachmentFileSetId.Value);
                    }
                    else
                    {
                        request.AttachmentFileSetId = new RequestProperty<AttachmentFileSetId?>(null);
                    }
                }

                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.ClientCreatedAt)))
                {
                    // Client timestamps are converted to JstClientDateTime before sending.
                    request.ClientCreatedAt = new RequestProperty<JstClientDateTime>(this.Data.ClientCreatedAt.DateTimeOffsetToJstClientDateTime());
                }

                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.ClientDeletedAt)))
                {
                    // A null deletion time becomes an explicit null property.
                    request.ClientDeletedAt = new RequestProperty<JstClientDateTime?>(this.Data.ClientDeletedAt == null ? (JstClientDateTime?)null : this.Data.ClientDeletedAt.Value.DateTimeOffsetToJstClientDateTime());
                }

                // Set on every successful call, whatever the change set holds.
                request.ClientUpdatedAt = this.Data.ClientUpdatedAt.DateTimeOffsetToJstClientDateTime();
                return true;
            }

            /// <summary>
            /// The handler receives the client routine id and the ClientUpdatedAt value captured
            /// when the request is built.
            /// </summary>
            protected override IInboundSyncCompletionHandler CreateCompletionHandler()
                => new RoutineTaskRequestCompletionHandler(this.Data.RoutineId, this.Data.ClientUpdatedAt);
            
            protected class RoutineTaskRequestCompletionHandler
                : SyncRequestCompletionHandlerBase<RoutineTaskRealmObjectV1, RoutineId>
            {
                public RoutineTaskRequestCompletionHandler(long clientId, DateTimeOffset originalUpdatedAt)
                    : base(clientId, originalUpdatedAt)
                {
                }

                /// <summary>
                /// Picks the routine task set; a null rejectedIds yields null.
                /// </summary>
                protected override HashSet<RoutineId> SelectRejectedIds(UserDataObjectIdSet rejectedIds) => rejectedIds?.RoutineTask;

                /// <summary>
                /// Matches by the routine's server id, null until the routine has one.
                /// </summary>
                protected override RoutineId? SelectServerId(RoutineTaskRealmObjectV1 data) => data.ServerRoutineId == null ? (RoutineId?)null : new RoutineId(data.ServerRoutineId.Value);
            }
        }
    }
}
