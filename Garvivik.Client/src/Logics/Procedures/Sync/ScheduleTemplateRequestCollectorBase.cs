/*
 * Builds synchronization requests for schedule template records and handles the server's reply.
 * The collector gives its base every template record or only those the repository lists as not
 * synchronized. A nested provider reports whether its record still lacks a server id, stores one
 * through AssignServerId, and then fills a ScheduleTemplateRequest with all fields or only the
 * changed ones. The owning calendar is mapped from a client id to a server id, and stored integers
 * become UserTime and Color values through RealmConvert. A completion handler, keyed by the
 * template's client id and update time, matches the server's answer back to the record.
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
using Garvivik.Shared.Media;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public abstract class ScheduleTemplateRequestCollectorBase :
        SyncRequestCollectorBase<ScheduleTemplateRequest, ScheduleTemplateRealmObjectV1>
    {
        protected ScheduleTemplateRequestCollectorBase(
            [NotNull] IInboundSyncRepository repository) : base(repository)
        {
        }

        protected override IReadOnlyCollection<ScheduleTemplateRealmObjectV1> GetAll()
        {
            return Repository.GetAllScheduleTemplateRealmObjects();
        }

        protected override IReadOnlyCollection<ScheduleTemplateRealmObjectV1> GetNotSynchronized()
        {
            return Repository.GetNotSynchronizedScheduleTemplateRealmObjects();
        }

        protected abstract class ScheduleTemplateRequestProviderBase :
            SyncRequestProvider<ScheduleTemplateRequest, ScheduleTemplateRealmObjectV1, ScheduleTemplateData>
        {
            protected ScheduleTemplateRequestProviderBase(
                [NotNull] ScheduleTemplateRealmObjectV1 data,
                [NotNull] IInboundSyncRepository repository,
                bool sendAll) :
                base(data, sendAll, repository)
            {
            }

            public override bool DemandsNewServerId
            {
                // True while the template has no server id; once one is stored it turns false, so
                // a template asks for an id only once it is assigned nothing.
                get { return !(Data.ServerScheduleTemplateId.HasValue); }
            }

            public override bool AssignServerId(long id)
            {
                // Writes the server id onto the record, where the request builder and
                // SelectServerId read it; true reports the assignment was accepted.
                Data.ServerScheduleTemplateId = id;
                return true;
            }

            protected override bool SetRequestProperties(
                ScheduleTemplateRequest request,
                IDataChangeSet<ScheduleTemplateData> changeSet)
            {
                // Needs the server id already set, since .Value on an empty nullable throws
                // InvalidOperationException; a stored 15 becomes ScheduleTemplateId(15).
                request.ScheduleTemplateId = new ScheduleTemplateId(Data.ServerScheduleTemplateId.Value);

                // Each field is written only when SendAll is set or the change set names it;
                // unchanged fields stay unassigned on the request.
                if (SendAll || changeSet.HasChanged(nameof(Data.CalendarId)))
                {
                    // The template holds its calendar's client-side id; the request needs the
                    // server's id, which the repository resolves or returns as null.
                    var clientServerId = Repository.ResolveClientCalendarIdOrNull(
                        new ClientCalendarId(Data.CalendarId));
                    if (!clientServerId.HasValue)
                    {
                        // False ends the build before any title, time, color or timestamp is
                        // written.
                        OnFailedToCreateRequest("ID resolving failed: ClientCalendarId");
                        return false;
                    }

                    request.CalendarId = new RequestProperty<CalendarId>(clientServerId.Value);
                }

                if (SendAll || changeSet.HasChanged(nameof(Data.TemplateTitle)))
                {
                    // Strings are wrapped as they are, so a null title is still assigned as a
                    // property holding null.
                    request.TemplateTitle = new RequestProperty<string>(Data.TemplateTitle);
                }

                if (SendAll || changeSet.HasChanged(nameof(Data.ScheduleTitle)))
                {
                    request.ScheduleTitle = new RequestProperty<string>(Data.ScheduleTitle);
                }

                if (SendAll || changeSet.HasChanged(nameof(Data.StartTime)))
                {
                    // A stored int goes through RealmConvert.IntToUserTime; a missing start time
                    // becomes a null UserTime that is still assigned, not skipped.
                    request.StartTime = new RequestProperty<UserTime?>(Data.StartTime.HasValue
                        ? RealmConvert.IntToUserTime(Data.StartTime.Value)
                        : (UserTime?)null);
                }

                if (SendAll || changeSet.HasChanged(nameof(Data.EndTime)))
                {
                    // Same conversion and null handling as the start time; the two are checked for
                    // change separately, so one may be sent without the other.
                    request.EndTime = new RequestProperty<UserTime?>(Data.EndTime.HasValue
                        ? RealmConvert.IntToUserTime(Data.EndTime.Value)
                        : (UserTime?)null);
                }

                if (SendAll || changeSet.HasChanged(nameof(Data.IsAllDay)))
                {
                    // The nullable flag is passed through unchanged, null included.
                    request.IsAllDay = new RequestProperty<bool?>(Data.IsAllDay);
                }

                if (SendAll || changeSet.HasChanged(nameof(Data.DefaultColor)))
                {
                    // A stored int goes through RealmConvert.IntToColor; no default color is
                    // written as a null Color.
                    request.DefaultColor = new RequestProperty<Color?>(Data.DefaultColor.HasValue
                        ? RealmConvert.IntToColor(Data.DefaultColor.Value)
                        : (Color?)null);
                }

                if (SendAll || changeSet.HasChanged(nameof(Data.Comment)))
                {
                    request.Comment = new RequestProperty<string>(Data.Comment);
                }

                if (SendAll || changeSet.HasChanged(nameof(Data.Location)))
                {
                    request.Location = new RequestProperty<string>(Data.Location);
                }

                if (SendAll || changeSet.HasChanged(nameof(Data.ClientCreatedAt)))
                {
                    request.ClientCreatedAt = new RequestProperty<JstClientDateTime>(
                        RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientCreatedAt));
                }

                if (SendAll || changeSet.HasChanged(nameof(Data.ClientDeletedAt)))
                {
                    // A null deletion time is still wrapped and assigned, so a change to null is
                    // written rather than skipped.
                    request.ClientDeletedAt = new RequestProperty<JstClientDateTime?>(
                        Data.ClientDeletedAt.HasValue
                            ? RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientDeletedAt.Value)
                            : (JstClientDateTime?)null);
                }

                // Outside every SendAll or change check, so each successful build writes the
                // update time.
                request.ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientUpdatedAt);

                return true;
            }

            protected override IInboundSyncCompletionHandler CreateCompletionHandler()
            {
                // The client id and update time are value types copied into the handler now, so
                // later edits to the record do not alter them.
                return new ScheduleTemplateRequestCompletionHandler(Data.ScheduleTemplateId, Data.ClientUpdatedAt);
            }

            protected class ScheduleTemplateRequestCompletionHandler :
                SyncRequestCompletionHandlerBase<ScheduleTemplateRealmObjectV1, ScheduleTemplateId>
            {
                public ScheduleTemplateRequestCompletionHandler(long clientId, DateTimeOffset originalUpdatedAt) :
                    base(clientId, originalUpdatedAt)
                {
                }

                protected override HashSet<ScheduleTemplateId> SelectRejectedIds(UserDataObjectIdSet rejectedIds)
                {
                    // Null-conditional: a missing rejected-id set yields null rather than an
                    // exception.
                    return rejectedIds?.ScheduleTemplate;
                }

                protected override ScheduleTemplateId? SelectServerId(ScheduleTemplateRealmObjectV1 data)
                {
                    // Yields the typed server id, or null if the template was never assigned one.
                    return data.ServerScheduleTemplateId.HasValue
                        ? new ScheduleTemplateId(data.ServerScheduleTemplateId.Value)
                        : (ScheduleTemplateId?)null;
                }
            }
        }
    }
}
