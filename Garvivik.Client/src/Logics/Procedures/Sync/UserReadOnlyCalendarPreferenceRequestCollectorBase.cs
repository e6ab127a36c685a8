/*
 * Builds synchronization requests for per-user preferences on read-only calendars. The collector
 * pulls either all such records or only the unsynchronized ones from the inbound sync repository.
 * The nested provider copies one record into a UserReadOnlyCalendarPreferenceRequest. The nested
 * completion handler picks these ids out of a rejected-id set and reads a record's server id. A
 * server id must be assigned through AssignServerId before SetRequestProperties runs, because that
 * method reads the id without a null check.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared;
using Garvivik.Shared.Collections.Generic;
using Garvivik.Shared.Requests.Synchronization;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public abstract class UserReadOnlyCalendarPreferenceRequestCollectorBase :
        SyncRequestCollectorBase<UserReadOnlyCalendarPreferenceRequest, UserReadOnlyCalendarPreferenceRealmObjectV1>
    {
        protected UserReadOnlyCalendarPreferenceRequestCollectorBase([NotNull] IInboundSyncRepository repository) : base(repository)
        {
        }

        protected override IReadOnlyCollection<UserReadOnlyCalendarPreferenceRealmObjectV1> GetAll()
        {
            return Repository.GetAllUserReadOnlyCalendarPreferenceRealmObjects();
        }

        protected override IReadOnlyCollection<UserReadOnlyCalendarPreferenceRealmObjectV1> GetNotSynchronized()
        {
            return Repository.GetNotSynchronizedUserReadOnlyCalendarPreferenceRealmObjects();
        }

        protected abstract class UserReadOnlyCalendarPreferenceRequestProviderBase :
            SyncRequestProvider<UserReadOnlyCalendarPreferenceRequest, UserReadOnlyCalendarPreferenceRealmObjectV1, UserReadOnlyCalendarPreferenceData>
        {
            protected UserReadOnlyCalendarPreferenceRequestProviderBase([NotNull] UserReadOnlyCalendarPreferenceRealmObjectV1 data,
                                                         [NotNull] IInboundSyncRepository repository, bool sendAll) : base(data, sendAll, repository)
            {
            }

            /// <summary>
            /// True exactly while the record has no server id; AssignServerId sets one and so turns
            /// this false.
            /// </summary>
            public override bool DemandsNewServerId => !Data.ServerUserReadOnlyCalendarPreferenceId.HasValue;

            /// <summary>
            /// Always reports success and overwrites any server id already stored.
            /// </summary>
            public override bool AssignServerId(long id)
            {
                Data.ServerUserReadOnlyCalendarPreferenceId = id;
                return true;
            }

            protected override bool SetRequestProperties(UserReadOnlyCalendarPreferenceRequest request,
                                                         IDataChangeSet<UserReadOnlyCalendarPreferenceData> changeSet)
            {
                // Precondition: the server id must already be assigned; if it is null, .Value
                // throws InvalidOperationException.
                request.UserReadOnlyCalendarPreferenceId = new UserReadOnlyCalendarPreferenceId(Data.ServerUserReadOnlyCalendarPreferenceId!.Value);

                if (SendAll || changeSet.HasChanged(nameof(UserReadOnlyCalendarPreferenceData.ReadOnlyCalendarId)))
                {
                    // The calendar id is wrapped directly, with no repository lookup, so no field
                    // here can fail and the method always returns true.
                    request.ReadOnlyCalendarId = new RequestProperty<ReadOnlyCalendarId>(
                        new ReadOnlyCalendarId(Data.ReadOnlyCalendarId));
                }

                if (SendAll || changeSet.HasChanged(nameof(UserReadOnlyCalendarPreferenceData.Color)))
                {
                    // The stored int is converted by IntToColor; this colour is not nullable.
                    request.Color = new RequestProperty<Shared.Media.Color>(
                        Data.Color.IntToColor());
                }

                if (SendAll || changeSet.HasChanged(nameof(UserReadOnlyCalendarPreferenceData.ClientCreatedAt)))
                {
                    request.ClientCreatedAt = new RequestProperty<JstClientDateTime>(
                        Data.ClientCreatedAt.DateTimeOffsetToJstClientDateTime());
                }

                if (SendAll || changeSet.HasChanged(nameof(UserReadOnlyCalendarPreferenceData.ClientDeletedAt)))
                {
                    // A null ClientDeletedAt still sets the property, wrapping null, when the
                    // field is included.
                    request.ClientDeletedAt = new RequestProperty<JstClientDateTime?>(
                        Data.ClientDeletedAt?.DateTimeOffsetToJstClientDateTime());
                }

                // Set on every request, regardless of SendAll or the change set.
                request.ClientUpdatedAt = Data.ClientUpdatedAt.DateTimeOffsetToJstClientDateTime();
                return true;
            }

            protected override IInboundSyncCompletionHandler CreateCompletionHandler()
            {
                // Passes the local id and the update time as read at this moment; later edits to
                // Data do not change the handler's copy.
                return new UserReadOnlyCalendarPreferenceRequestCompletionHandler(Data.UserReadOnlyCalendarPreferenceId,
                    Data.ClientUpdatedAt);
            }

            protected class UserReadOnlyCalendarPreferenceRequestCompletionHandler :
                SyncRequestCompletionHandlerBase<UserReadOnlyCalendarPreferenceRealmObjectV1, UserReadOnlyCalendarPreferenceId>
            {
                public UserReadOnlyCalendarPreferenceRequestCompletionHandler(long clientId, System.DateTimeOffset originalUpdatedAt) : base(clientId, originalUpdatedAt)
                {
                }

                protected override HashSet<UserReadOnlyCalendarPreferenceId> SelectRejectedIds(UserDataObjectIdSet rejectedIds)
                {
                    // The null-conditional makes a null id set yield null instead of throwing.
                    return rejectedIds?.UserReadOnlyCalendarPreference;
                }

                protected override UserReadOnlyCalendarPreferenceId? SelectServerId(UserReadOnlyCalendarPreferenceRealmObjectV1 data)
                {
                    // A record without a server id yields null; otherwise the long? is unwrapped
                    // and wrapped in the typed id.
                    return data.ServerUserReadOnlyCalendarPreferenceId != null
                        ? new UserReadOnlyCalendarPreferenceId((long) data.ServerUserReadOnlyCalendarPreferenceId)
                        : (UserReadOnlyCalendarPreferenceId?) null;
                }
            }
        }
    }
}
