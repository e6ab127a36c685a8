/*
 * Builds synchronization requests for schedule template position records and handles the server's
 * reply. The collector gives its base either every position record or only those the repository
 * lists as not synchronized. A position has no server id field of its own here: the provider never
 * asks for one, refuses AssignServerId, and names the request by the parent template's resolved
 * server id. Fields enter a ScheduleTemplatePositionRequest when SendAll is set or the change set
 * names them, and the completion handler is keyed by the parent template's client id.
 */
using System;
using System.Collections.Generic;
using Garvivik.Client.Repositories;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared;
using Garvivik.Client.Logics.Procedures.Sync;
using Garvivik.Shared.Collections.Generic;
using Garvivik.Shared.Requests.Synchronization;
using JetBrains.Annotations;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public abstract class ScheduleTemplatePositionRequestCollectorBase :
        SyncRequestCollectorBase<ScheduleTemplatePositionRequest, ScheduleTemplatePositionRealmObjectV1>
    {
        protected ScheduleTemplatePositionRequestCollectorBase(
            [NotNull] IInboundSyncRepository repository) : base(repository)
        {
        }

        protected override IReadOnlyCollection<ScheduleTemplatePositionRealmObjectV1> GetAll()
        {
            return Repository.GetAllScheduleTemplatePositionRealmObjects();
        }

        protected override IReadOnlyCollection<ScheduleTemplatePositionRealmObjectV1> GetNotSynchronized()
        {
            return Repository.GetNotSynchronizedScheduleTemplatePositionRealmObjects();
        }

        protected abstract class ScheduleTemplatePositionRequestProviderBase :
            SyncRequestProvider<ScheduleTemplatePositionRequest, ScheduleTemplatePositionRealmObjectV1, ScheduleTemplatePositionData>
        {
            protected ScheduleTemplatePositionRequestProviderBase(
                [NotNull] ScheduleTemplatePositionRealmObjectV1 data,
                [NotNull] IInboundSyncRepository repository,
                bool sendAll) :
                base(data, sendAll, repository)
            {
            }

            public override bool DemandsNewServerId
            {
                // Always false, so the id-assignment step is never requested for a position.
                get { return false; }
            }

            public override bool AssignServerId(long id)
            {
                // Given DemandsNewServerId is false, reaching this is outside the expected flow,
                // and it throws NotSupportedException.
                throw new NotSupportedException();
            }

            protected override bool SetRequestProperties(
                ScheduleTemplatePositionRequest request,
                IDataChangeSet<ScheduleTemplatePositionData> changeSet)
            {
                // No unconditional id line precedes this block, so the parent template id reaches
                // the request only when SendAll is set or ScheduleTemplateId changed.
                if (SendAll || changeSet.HasChanged(nameof(Data.ScheduleTemplateId)))
                {
                    var clientServerId = Repository.ResolveClientScheduleTemplateIdOrNull(
                        new ClientScheduleTemplateId(Data.ScheduleTemplateId));
                    if (!clientServerId.HasValue)
                    {
                        // Without a server id for the parent, false ends the build before Position
                        // or the timestamps are written.
                        OnFailedToCreateRequest("ID resolving failed: ClientScheduleTemplateId");
                        return false;
                    }

                    // Assigned as a plain ScheduleTemplateId rather than wrapped in
                    // RequestProperty, unlike the fields below.
                    request.ScheduleTemplateId = clientServerId.Value;
                }

                if (SendAll || changeSet.HasChanged(nameof(Data.Position)))
                {
                    // Copied as is; a position of 3 is written as RequestProperty<int>(3).
                    request.Position = new RequestProperty<int>(Data.Position);
                }

                if (SendAll || changeSet.HasChanged(nameof(Data.ClientCreatedAt)))
                {
                    request.ClientCreatedAt = new RequestProperty<JstClientDateTime>(
                        RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientCreatedAt));
                }

                if (SendAll || changeSet.HasChanged(nameof(Data.ClientDeletedAt)))
                {
                    // A null deletion time is still wrapped and assigned, so clearing it is
                    // written into the request instead of being left unassigned.
                    request.ClientDeletedAt = new RequestProperty<JstClientDateTime?>(
                        Data.ClientDeletedAt.HasValue
                            ? RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientDeletedAt.Value)
                            : (JstClientDateTime?)null);
                }

                // Outside every SendAll or change check, so each successful build carries the
                // update time.
                request.ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientUpdatedAt);

                return true;
            }

            protected override IInboundSyncCompletionHandler CreateCompletionHandler()
            {
                // The key passed is the parent template's client id, matching the handler's
                // ScheduleTemplateId key type; both values are copied now.
                return new ScheduleTemplatePositionRequestCompletionHandler(Data.ScheduleTemplateId, Data.ClientUpdatedAt);
            }

            protected class ScheduleTemplatePositionRequestCompletionHandler :
                SyncRequestCompletionHandlerBase<ScheduleTemplatePositionRealmObjectV1, ScheduleTemplateId>
            {
                public ScheduleTemplatePositionRequestCompletionHandler(long clientId, DateTimeOffset originalUpdatedAt) :
                    base(clientId, originalUpdatedAt)
                {
                }

                protected override HashSet<ScheduleTemplateId> SelectRejectedIds(UserDataObjectIdSet rejectedIds)
                {
                    // Null-conditional, so a missing rejected-id set yields null rather than an
                    // exception.
                    return rejectedIds?.ScheduleTemplatePosition;
                }

                protected override ScheduleTemplateId? SelectServerId(ScheduleTemplatePositionRealmObjectV1 data)
                {
                    // Reads the parent template's server id held on the position record, or null
                    // while that template has none.
                    return data.ServerScheduleTemplateId.HasValue
                        ? new ScheduleTemplateId(data.ServerScheduleTemplateId.Value)
                        : (ScheduleTemplateId?)null;
                }
            }
        }
    }
}
