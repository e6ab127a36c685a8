/*
 * Builds synchronization requests for locally stored schedule template label records and handles
 * the server's reply to them. The collector gives its base two record sets: every label record, or
 * only those the repository lists as not synchronized. A nested provider wraps one record, reports
 * whether it still lacks a server id, stores one through AssignServerId, and fills a
 * ScheduleTemplateLabelRequest with every field or only the changed ones. References to the parent
 * template and label definition are mapped from client ids to server ids before they enter the
 * request. A completion handler, keyed by the record's client id and update time, then matches the
 * server's answer back to the record.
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
    public abstract class ScheduleTemplateLabelRequestCollectorBase :
        SyncRequestCollectorBase<ScheduleTemplateLabelRequest, ScheduleTemplateLabelRealmObjectV1>
    {
        protected ScheduleTemplateLabelRequestCollectorBase(
            [NotNull] IInboundSyncRepository repository) : base(repository)
        {
        }

        protected override IReadOnlyCollection<ScheduleTemplateLabelRealmObjectV1> GetAll()
        {
            return Repository.GetAllScheduleTemplateLabelRealmObjects();
        }

        protected override IReadOnlyCollection<ScheduleTemplateLabelRealmObjectV1> GetNotSynchronized()
        {
            return Repository.GetNotSynchronizedScheduleTemplateLabelRealmObjects();
        }

        protected abstract class ScheduleTemplateLabelRequestProviderBase :
            SyncRequestProvider<ScheduleTemplateLabelRequest, ScheduleTemplateLabelRealmObjectV1, ScheduleTemplateLabelData>
        {
            protected ScheduleTemplateLabelRequestProviderBase(
                [NotNull] ScheduleTemplateLabelRealmObjectV1 data,
                [NotNull] IInboundSyncRepository repository,
                bool sendAll) :
                base(data, sendAll, repository)
            {
            }

            public override bool DemandsNewServerId
            {
                // True while the record has no server id; once AssignServerId stores one this
                // turns false, so a record asks for an id only until it has one.
                get { return !(Data.ServerScheduleTemplateLabelId.HasValue); }
            }

            public override bool AssignServerId(long id)
            {
                // Writes the server-issued id onto the record itself, where SetRequestProperties
                // and SelectServerId later read it; true reports the assignment was accepted.
                Data.ServerScheduleTemplateLabelId = id;
                return true;
            }

            protected override bool SetRequestProperties(
                ScheduleTemplateLabelRequest request,
                IDataChangeSet<ScheduleTemplateLabelData> changeSet)
            {
                // Needs the server id to be present already: .Value on an empty nullable throws
                // InvalidOperationException. For example, a stored id 42 becomes
                // ScheduleTemplateLabelId(42).
                request.ScheduleTemplateLabelId = new ScheduleTemplateLabelId(Data.ServerScheduleTemplateLabelId.Value);

                // Each field follows one rule: it is written when SendAll is set or the change set
                // names it, and is otherwise left unassigned on the request.
                if (SendAll || changeSet.HasChanged(nameof(Data.ScheduleTemplateId)))
                {
                    // The record holds the parent template's client-side id, but the request needs
                    // the server's id, which the repository can only supply once the parent has
                    // one.
                    var clientServerId = Repository.ResolveClientScheduleTemplateIdOrNull(
                        new ClientScheduleTemplateId(Data.ScheduleTemplateId));
                    if (!clientServerId.HasValue)
                    {
                        // Returning false stops the build before any later field is filled, so the
                        // label definition, flags and timestamps are not written.
                        OnFailedToCreateRequest("ID resolving failed: ClientScheduleTemplateId");
                        return false;
                    }

                    request.ScheduleTemplateId = new RequestProperty<ScheduleTemplateId>(clientServerId.Value);
                }

                if (SendAll || changeSet.HasChanged(nameof(Data.CalendarLabelDefinitionId)))
                {
                    // Same mapping as above, for the label definition the record points to.
                    var clientServerId = Repository.ResolveClientCalendarLabelDefinitionIdOrNull(
                        new ClientCalendarLabelDefinitionId(Data.CalendarLabelDefinitionId));
                    if (!clientServerId.HasValue)
                    {
                        OnFailedToCreateRequest("ID resolving failed: ClientCalendarLabelDefinitionId");
                        return false;
                    }

                    request.CalendarLabelDefinitionId = new RequestProperty<CalendarLabelDefinitionId>(clientServerId.Value);
                }

                if (SendAll || changeSet.HasChanged(nameof(Data.IsActive)))
                {
                    request.IsActive = new RequestProperty<bool>(Data.IsActive);
                }

                if (SendAll || changeSet.HasChanged(nameof(Data.ClientCreatedAt)))
                {
                    request.ClientCreatedAt = new RequestProperty<JstClientDateTime>(
                        RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientCreatedAt));
                }

                if (SendAll || changeSet.HasChanged(nameof(Data.ClientDeletedAt)))
                {
                    // A null deletion time is still wrapped and assigned, so a change back to null
                    // is written into the request rather than skipped like an unchanged field.
                    request.ClientDeletedAt = new RequestProperty<JstClientDateTime?>(
                        Data.ClientDeletedAt.HasValue
                            ? RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientDeletedAt.Value)
                            : (JstClientDateTime?)null);
                }

                // Outside every SendAll or change check, so the update time is written on each
                // successful build.
                request.ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientUpdatedAt);

                return true;
            }

            protected override IInboundSyncCompletionHandler CreateCompletionHandler()
            {
                // The client id and update time are copied into the handler now; both are value
                // types, so later edits to the record do not change what the handler holds.
                return new ScheduleTemplateLabelRequestCompletionHandler(Data.ScheduleTemplateLabelId, Data.ClientUpdatedAt);
            }

            protected class ScheduleTemplateLabelRequestCompletionHandler :
                SyncRequestCompletionHandlerBase<ScheduleTemplateLabelRealmObjectV1, ScheduleTemplateLabelId>
            {
                public ScheduleTemplateLabelRequestCompletionHandler(long clientId, DateTimeOffset originalUpdatedAt) :
                    base(clientId, originalUpdatedAt)
                {
                }

                protected override HashSet<ScheduleTemplateLabelId> SelectRejectedIds(UserDataObjectIdSet rejectedIds)
                {
                    // The null-conditional returns null instead of throwing when no rejected-id
                    // set is given.
                    return rejectedIds?.ScheduleTemplateLabel;
                }

                protected override ScheduleTemplateLabelId? SelectServerId(ScheduleTemplateLabelRealmObjectV1 data)
                {
                    // Turns the stored server id into the typed id, or null when the record was
                    // never given one.
                    return data.ServerScheduleTemplateLabelId.HasValue
                        ? new ScheduleTemplateLabelId(data.ServerScheduleTemplateLabelId.Value)
                        : (ScheduleTemplateLabelId?)null;
                }
            }
        }
    }
}
