/*
 * Builds synchronization requests for schedule template reminder records and handles the server's
 * reply. The collector gives its base every reminder record or only those the repository lists as
 * not synchronized. A nested provider reports whether its record still lacks a server id, stores
 * one through AssignServerId, and then fills a ScheduleTemplateReminderRequest with all fields or
 * only the changed ones. The parent template reference is mapped from its client id to a server
 * id, and the stored margin is converted to MarginMinutes. A completion handler, keyed by the
 * reminder's client id and update time, matches the server's answer back to the record.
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
    public abstract class ScheduleTemplateReminderRequestCollectorBase :
        SyncRequestCollectorBase<ScheduleTemplateReminderRequest, ScheduleTemplateReminderRealmObjectV1>
    {
        protected ScheduleTemplateReminderRequestCollectorBase(
            [NotNull] IInboundSyncRepository repository) : base(repository)
        {
        }

        protected override IReadOnlyCollection<ScheduleTemplateReminderRealmObjectV1> GetAll()
        {
            return Repository.GetAllScheduleTemplateReminderRealmObjects();
        }

        protected override IReadOnlyCollection<ScheduleTemplateReminderRealmObjectV1> GetNotSynchronized()
        {
            return Repository.GetNotSynchronizedScheduleTemplateReminderRealmObjects();
        }

        protected abstract class ScheduleTemplateReminderRequestProviderBase :
            SyncRequestProvider<ScheduleTemplateReminderRequest, ScheduleTemplateReminderRealmObjectV1, ScheduleTemplateReminderData>
        {
            protected ScheduleTemplateReminderRequestProviderBase(
                [NotNull] ScheduleTemplateReminderRealmObjectV1 data,
                [NotNull] IInboundSyncRepository repository,
                bool sendAll) :
                base(data, sendAll, repository)
            {
            }

            public override bool DemandsNewServerId
            {
                // True until a server id is stored on the record; after AssignServerId it is
                // false, so only unidentified reminders ask for an id.
                get { return !(Data.ServerScheduleTemplateReminderId.HasValue); }
            }

            public override bool AssignServerId(long id)
            {
                // Stores the id on the record, where the request builder and SelectServerId read
                // it back; true reports the assignment was accepted.
                Data.ServerScheduleTemplateReminderId = id;
                return true;
            }

            protected override bool SetRequestProperties(
                ScheduleTemplateReminderRequest request,
                IDataChangeSet<ScheduleTemplateReminderData> changeSet)
            {
                // Needs the server id to be set first, since .Value on an empty nullable throws
                // InvalidOperationException; a stored 7 becomes ScheduleTemplateReminderId(7).
                request.ScheduleTemplateReminderId = new ScheduleTemplateReminderId(Data.ServerScheduleTemplateReminderId.Value);

                // Each field is written only when SendAll is set or the change set names it;
                // otherwise it stays unassigned on the request.
                if (SendAll || changeSet.HasChanged(nameof(Data.ScheduleTemplateId)))
                {
                    // The parent template is known locally by its client id; the request needs the
                    // server's id, which the repository resolves or reports as null.
                    var clientServerId = Repository.ResolveClientScheduleTemplateIdOrNull(
                        new ClientScheduleTemplateId(Data.ScheduleTemplateId));
                    if (!clientServerId.HasValue)
                    {
                        // False stops the build here, before the margin and timestamps are
                        // written.
                        OnFailedToCreateRequest("ID resolving failed: ClientScheduleTemplateId");
                        return false;
                    }

                    request.ScheduleTemplateId = new RequestProperty<ScheduleTemplateId>(clientServerId.Value);
                }

                if (SendAll || changeSet.HasChanged(nameof(Data.MarginMinutes)))
                {
                    // The margin is stored as a plain int on the record and goes through
                    // RealmConvert.IntToMarginMinutes to get the request's MarginMinutes type.
                    request.MarginMinutes = new RequestProperty<MarginMinutes>(
                        RealmConvert.IntToMarginMinutes(Data.MarginMinutes));
                }

                if (SendAll || changeSet.HasChanged(nameof(Data.ClientCreatedAt)))
                {
                    request.ClientCreatedAt = new RequestProperty<JstClientDateTime>(
                        RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientCreatedAt));
                }

                if (SendAll || changeSet.HasChanged(nameof(Data.ClientDeletedAt)))
                {
                    // A null deletion time is still wrapped and assigned, so a change to null is
                    // written rather than left unassigned.
                    request.ClientDeletedAt = new RequestProperty<JstClientDateTime?>(
                        Data.ClientDeletedAt.HasValue
                            ? RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientDeletedAt.Value)
                            : (JstClientDateTime?)null);
                }

                // Not guarded by SendAll or the change set, so every successful build writes the
                // update time.
                request.ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientUpdatedAt);

                return true;
            }

            protected override IInboundSyncCompletionHandler CreateCompletionHandler()
            {
                // The client id and update time are value types copied into the handler now, so
                // later edits to the record do not alter them.
                return new ScheduleTemplateReminderRequestCompletionHandler(Data.ScheduleTemplateReminderId, Data.ClientUpdatedAt);
            }

            protected class ScheduleTemplateReminderRequestCompletionHandler :
                SyncRequestCompletionHandlerBase<ScheduleTemplateReminderRealmObjectV1, ScheduleTemplateReminderId>
            {
                public ScheduleTemplateReminderRequestCompletionHandler(long clientId, DateTimeOffset originalUpdatedAt) :
                    base(clientId, originalUpdatedAt)
                {
                }

                protected override HashSet<ScheduleTemplateReminderId> SelectRejectedIds(UserDataObjectIdSet rejectedIds)
                {
                    // Null-conditional: with no rejected-id set given, the result is null instead
                    // of an exception.
                    return rejectedIds?.ScheduleTemplateReminder;
                }

                protected override ScheduleTemplateReminderId? SelectServerId(ScheduleTemplateReminderRealmObjectV1 data)
                {
                    // Yields the typed server id, or null if the reminder was never assigned one.
                    return data.ServerScheduleTemplateReminderId.HasValue
                        ? new ScheduleTemplateReminderId(data.ServerScheduleTemplateReminderId.Value)
                        : (ScheduleTemplateReminderId?)null;
                }
            }
        }
    }
}
