/*
 * Builds synchronization requests for routine reminders, using the same collector, provider and
 * completion-handler pattern as the other entity types. Candidate records come from the inbound
 * sync repository. For each record, a provider manages the server ID and copies changed fields
 * into a RoutineReminderRequest, and the completion handler ties the response back to the record.
 * A reminder refers to its routine by the routine's client-side ID, so a request can be built only
 * once the repository can resolve that routine to a server ID.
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
    public abstract class RoutineReminderRequestCollectorBase :
        SyncRequestCollectorBase<RoutineReminderRequest, RoutineReminderRealmObjectV1>
    {
        protected RoutineReminderRequestCollectorBase(
            [NotNull] IInboundSyncRepository repository)
            : base(repository)
        {
        }

        protected override IReadOnlyCollection<RoutineReminderRealmObjectV1> GetAll() =>
            Repository.GetAllRoutineReminderRealmObjects();

        protected override IReadOnlyCollection<RoutineReminderRealmObjectV1> GetNotSynchronized() =>
            Repository.GetNotSynchronizedRoutineReminderRealmObjects();


        protected abstract class RoutineReminderRequestProviderBase :
            SyncRequestProvider<RoutineReminderRequest, RoutineReminderRealmObjectV1, RoutineReminderData>
        {
            protected RoutineReminderRequestProviderBase(
                [NotNull] RoutineReminderRealmObjectV1 data,
                [NotNull] IInboundSyncRepository repository,
                bool sendAll)
                : base(data, sendAll, repository)
            {
            }

            /// <summary>
            /// True while no server ID is stored. The fill step reads the ID with .Value, which
            /// throws when it is absent, so an ID must be assigned first.
            /// </summary>
            public override bool DemandsNewServerId => !Data.ServerRoutineReminderId.HasValue;

            public override bool AssignServerId(long id)
            {
                // Since 'RoutineReminderRequest.RoutineReminderId' has just 'set' method, we can't set back the
                // assigned ID here.

                Data.ServerRoutineReminderId = id;
                // Reports success unconditionally after writing the ID to the stored record.
                return true;
            }

            protected override bool SetRequestProperties(RoutineReminderRequest request,
                IDataChangeSet<RoutineReminderData> changeSet)
            {
                request.RoutineReminderId = new RoutineReminderId(Data.ServerRoutineReminderId.Value);

                if (SendAll || changeSet.HasChanged(nameof(RoutineReminderData.RoutineId)))
                {
                    // Example: a reminder whose RoutineId is 42 points at client routine 42. If
                    // that routine has no server ID yet, the lookup returns null and this request
                    // cannot be built.
                    var serverValue = Repository.ResolveClientRoutineIdOrNull(new ClientRoutineId(Data.RoutineId));
                    if (!serverValue.HasValue)
                    {
                        // Reports the failure and returns false, so no request is produced. At
                        // this point RoutineReminderId has already been written to the request,
                        // and none of the later fields have been set.
                        OnFailedToCreateRequest("ID resolving failed: ClientRoutineId");
                        return false;
                    }

                    request.RoutineId = new RequestProperty<RoutineId>(serverValue.Value);
                }

                if (SendAll || changeSet.HasChanged(nameof(RoutineReminderData.RoutineReminderType)))
                {
                    // The stored integer is cast straight to the enum. C# does no range check on
                    // such casts, so an undefined stored value passes through unchanged.
                    request.RoutineReminderType = new RequestProperty<RoutineReminderType>(
                        (RoutineReminderType) Data.RoutineReminderType);
                }

                if (SendAll || changeSet.HasChanged(nameof(RoutineReminderData.MarginMinutes)))
                {
                    // Stored as a plain int and converted through RealmConvert into the
                    // MarginMinutes request type.
                    request.MarginMinutes =
                        new RequestProperty<MarginMinutes>(RealmConvert.IntToMarginMinutes(Data.MarginMinutes));
                }

                if (SendAll || changeSet.HasChanged(nameof(RoutineReminderData.ClientCreatedAt)))
                {
                    request.ClientCreatedAt = new RequestProperty<JstClientDateTime>(
                        RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientCreatedAt));
                }

                if (SendAll || changeSet.HasChanged(nameof(RoutineReminderData.ClientDeletedAt)))
                {
                    // A null deletion time is sent as an explicit null inside the RequestProperty
                    // rather than being left unassigned.
                    request.ClientDeletedAt = new RequestProperty<JstClientDateTime?>(
                        Data.ClientDeletedAt.HasValue
                            ? RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientDeletedAt.Value)
                            : (JstClientDateTime?) null);
                }

                // This must be the last.
                request.ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientUpdatedAt);
                return true;
            }

            /// <summary>
            /// The handler gets the client-side RoutineReminderId and the ClientUpdatedAt value as
            /// of this call.
            /// </summary>
            protected override IInboundSyncCompletionHandler CreateCompletionHandler() =>
                new RoutineReminderRequestCompletionHandler(Data.RoutineReminderId, Data.ClientUpdatedAt);


            protected class RoutineReminderRequestCompletionHandler :
                SyncRequestCompletionHandlerBase<RoutineReminderRealmObjectV1, RoutineReminderId>
            {
                public RoutineReminderRequestCompletionHandler(long clientId, DateTimeOffset originalUpdatedAt)
                    : base(clientId, originalUpdatedAt)
                {
                }

                /// <summary>
                /// Selects the reminder IDs from the rejected set; a null rejected set yields null.
                /// </summary>
                protected override HashSet<RoutineReminderId>
                    SelectRejectedIds(UserDataObjectIdSet? rejectedIds) =>
                    rejectedIds?.RoutineReminder;

                /// <summary>
                /// Returns the typed server ID, or null when none has been assigned yet.
                /// </summary>
                protected override RoutineReminderId?
                    SelectServerId(RoutineReminderRealmObjectV1 data) =>
                    data.ServerRoutineReminderId.HasValue
                        ? new RoutineReminderId(data.ServerRoutineReminderId.Value)
                        : (RoutineReminderId?) null;
            }
        }
    }
}
