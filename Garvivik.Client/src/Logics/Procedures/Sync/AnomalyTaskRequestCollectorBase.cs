/*
 * Builds synchronization requests for anomaly task records. The collector reads either every
 * stored task or only the unsynchronized ones from the inbound sync repository. The nested
 * provider fills an AnomalyTaskRequest from one stored record, copying a field only when SendAll
 * is set or the change set lists it. Client ids for the routine, an optional project and an
 * optional attachment file set are mapped to server ids, and an unmapped id stops the method with
 * false. A completion handler keyed by the routine id is supplied for the request.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared;
using Garvivik.Shared.Collections.Generic;
using Garvivik.Shared.Media;
using Garvivik.Shared.Requests.Synchronization;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public abstract class AnomalyTaskRequestCollectorBase : SyncRequestCollectorBase<AnomalyTaskRequest, AnomalyTaskRealmObjectV1>
    {
        protected AnomalyTaskRequestCollectorBase([NotNull] IInboundSyncRepository repository) : base(repository) { }

        protected override IReadOnlyCollection<AnomalyTaskRealmObjectV1> GetAll() => Repository.GetAllAnomalyTaskRealmObjects();

        /// <summary>
        /// Limits the source to records the repository reports as not yet synchronized; GetAll
        /// above returns every task for full resends.
        /// </summary>
        protected override IReadOnlyCollection<AnomalyTaskRealmObjectV1> GetNotSynchronized() => Repository.GetNotSynchronizedAnomalyTaskRealmObjects();

        protected abstract class AnomalyTaskRequestProviderBase : SyncRequestProvider<AnomalyTaskRequest, AnomalyTaskRealmObjectV1, AnomalyTaskData>
        {
            protected AnomalyTaskRequestProviderBase(
                [NotNull] AnomalyTaskRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll)
                : base(data, sendAll, repository) { }

            /// <summary>
            /// Tasks never ask for a new server id, so AssignServerId throws NotSupportedException
            /// instead of storing one.
            /// </summary>
            public override bool DemandsNewServerId => false;

            public override bool AssignServerId(long id) => throw new System.NotSupportedException();

            protected override bool SetRequestProperties(AnomalyTaskRequest request, IDataChangeSet<AnomalyTaskData> changeSet)
            {
                // Every block shares one gate: SendAll, or the field named in the change set. With
                // SendAll false and only Comment changed, the request gets just Comment and
                // ClientUpdatedAt.
                if(SendAll || changeSet.HasChanged(nameof(AnomalyTaskData.AnomalyRoutineId)))
                {
                    // The routine reference is always resolved when it is copied, with no null
                    // branch. A null result reports the failure and returns false.
                    var idOrNull = Repository.ResolveClientAnomalyRoutineIdOrNull(new ClientAnomalyRoutineId(Data.AnomalyRoutineId));
                    if(!idOrNull.HasValue)
                    {
                        OnFailedToCreateRequest("ID resolving failed: ClientAnomalyRoutineId");
                        return false;
                    }
                    request.AnomalyRoutineId = idOrNull.Value;
                }
                if(SendAll || changeSet.HasChanged(nameof(AnomalyTaskData.IsActive)))
                    request.IsActive = new RequestProperty<bool>(Data.IsActive);
                // Project is optional. A present client id is mapped through the repository, and
                // an absent one is sent as an explicit null.
                if(SendAll || changeSet.HasChanged(nameof(AnomalyTaskData.ProjectId)))
                {
                    if(Data.ProjectId.HasValue)
                    {
                        var idOrNull = Repository.ResolveClientProjectIdOrNull(new ClientProjectId(Data.ProjectId.Value));
                        if(!idOrNull.HasValue)
                        {
                            // An assigned project that cannot be mapped fails the request instead
                            // of falling back to null. Fields written before this point remain on
                            // the request object.
                            OnFailedToCreateRequest("ID resolving failed: ClientProjectId");
                            return false;
                        }
                        request.ProjectId = new RequestProperty<ProjectId?>(idOrNull.Value);
                    }
                    else
                    {
                        request.ProjectId = new RequestProperty<ProjectId?>(null);
                    }
                }
                // CalendarColor is stored as an integer and converted by RealmConvert.IntToColor;
                // null stays null inside the property.
                if(SendAll || changeSet.HasChanged(nameof(AnomalyTaskData.CalendarColor)))
                    request.CalendarColor = new RequestProperty<Color?>(Data.CalendarColor.HasValue ? RealmConvert.IntToColor(Data.CalendarColor.Value) : new Color?());
                // The stored Attributes value is cast directly to AnomalyTaskAttributes, with no
                // validation in this method.
                if(SendAll || changeSet.HasChanged(nameof(AnomalyTaskData.Attributes)))
                    request.Attributes = new RequestProperty<AnomalyTaskAttributes>((AnomalyTaskAttributes)Data.Attributes);
                if(SendAll || changeSet.HasChanged(nameof(AnomalyTaskData.Comment)))
                    request.Comment = new RequestProperty<string>(Data.Comment);
                if(SendAll || changeSet.HasChanged(nameof(AnomalyTaskData.Location)))
                    request.Location = new RequestProperty<string>(Data.Location);
                // The attachment set is handled like the project: resolve when present, fail on an
                // unmapped id, and wrap null when absent.
                if(SendAll || changeSet.HasChanged(nameof(AnomalyTaskData.AttachmentFileSetId)))
                {
                    if(Data.AttachmentFileSetId.HasValue)
                    {
                        var idOrNull = Repository.ResolveClientAttachmentFileSetIdOrNull(new ClientAttachmentFileSetId(Data.AttachmentFileSetId.Value));
                        if(!idOrNull.HasValue)
                        {
                            OnFailedToCreateRequest("ID resolving failed: ClientAttachmentFileSetId");
                            return false;
                        }
                        request.AttachmentFileSetId = new RequestProperty<AttachmentFileSetId?>(idOrNull.Value);
                    }
                    else
                    {
                        request.AttachmentFileSetId = new RequestProperty<AttachmentFileSetId?>(null);
                    }
                }
                if(SendAll || changeSet.HasChanged(nameof(AnomalyTaskData.ClientCreatedAt)))
                    request.ClientCreatedAt = new RequestProperty<JstClientDateTime>(RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientCreatedAt));
                // A missing deletion time is still assigned, as a null-valued property, so a
                // cleared deletion goes out whenever the field changed.
                if(SendAll || changeSet.HasChanged(nameof(AnomalyTaskData.ClientDeletedAt)))
                    request.ClientDeletedAt = new RequestProperty<JstClientDateTime?>(
                        Data.ClientDeletedAt.HasValue ? RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientDeletedAt.Value) : new JstClientDateTime?());

                // Written regardless of SendAll or the change set, so every successful request
                // carries the record's current client update time.
                request.ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientUpdatedAt);
                return true;
            }

            /// <summary>
            /// The handler receives the routine's client id and the ClientUpdatedAt value read when
            /// the handler is created.
            /// </summary>
            protected override IInboundSyncCompletionHandler CreateCompletionHandler() => new AnomalyTaskRequestCompletionHandler(Data.AnomalyRoutineId, Data.ClientUpdatedAt);

            protected class AnomalyTaskRequestCompletionHandler : SyncRequestCompletionHandlerBase<AnomalyTaskRealmObjectV1, AnomalyRoutineId>
            {
                public AnomalyTaskRequestCompletionHandler(long clientId, System.DateTimeOffset originalUpdatedAt) : base(clientId, originalUpdatedAt) { }

                /// <summary>
                /// Picks the task entry of the rejected-id set; a null set gives null through the
                /// null-conditional operator.
                /// </summary>
                protected override HashSet<AnomalyRoutineId> SelectRejectedIds(UserDataObjectIdSet rejectedIds) => rejectedIds?.AnomalyTask;

                /// <summary>
                /// Wraps the record's stored server routine id, or returns null when the record has
                /// none.
                /// </summary>
                protected override AnomalyRoutineId? SelectServerId(AnomalyTaskRealmObjectV1 data) =>
                    data.ServerAnomalyRoutineId.HasValue ? new AnomalyRoutineId(data.ServerAnomalyRoutineId.Value) : new AnomalyRoutineId?();
            }
        }
    }
}
