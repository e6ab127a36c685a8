/*
 * Builds synchronization requests for external-schedule-history records kept in the local inbound
 * sync repository. The collector reads either every record or only the unsynchronized ones. The
 * nested provider turns one record into a UserExternalScheduleHistoryRequest. The nested
 * completion handler picks this type's ids out of a rejected-id set and reads a record's server
 * id. A record must get a server id before its request is filled: DemandsNewServerId reports when
 * one is missing, AssignServerId stores it, and SetRequestProperties then reads it with no null
 * check.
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
    public abstract class UserExternalScheduleHistoryRequestCollectorBase :
        SyncRequestCollectorBase<UserExternalScheduleHistoryRequest, UserExternalScheduleHistoryRealmObjectV1>
    {
        protected UserExternalScheduleHistoryRequestCollectorBase([NotNull] IInboundSyncRepository repository) : base(repository)
        {
        }

        /// <summary>
        /// Returns the repository's full list with no filtering; GetNotSynchronized below returns
        /// the narrower list of records not yet synchronized.
        /// </summary>
        protected override IReadOnlyCollection<UserExternalScheduleHistoryRealmObjectV1> GetAll()
        {
            return Repository.GetAllUserExternalScheduleHistoryRealmObjects();
        }

        protected override IReadOnlyCollection<UserExternalScheduleHistoryRealmObjectV1> GetNotSynchronized()
        {
            return Repository.GetNotSynchronizedUserExternalScheduleHistoryRealmObjects();
        }

        protected abstract class UserExternalScheduleHistoryRequestProviderBase :
            SyncRequestProvider<UserExternalScheduleHistoryRequest, UserExternalScheduleHistoryRealmObjectV1, UserExternalScheduleHistoryData>
        {
            protected UserExternalScheduleHistoryRequestProviderBase([NotNull] UserExternalScheduleHistoryRealmObjectV1 data,
                                                         [NotNull] IInboundSyncRepository repository, bool sendAll) : base(data, sendAll, repository)
            {
            }

            /// <summary>
            /// True exactly while the record has no server id; once AssignServerId sets one, this
            /// turns false.
            /// </summary>
            public override bool DemandsNewServerId => !Data.ServerUserExternalScheduleHistoryId.HasValue;

            /// <summary>
            /// Always reports success; the id is written straight onto the record and replaces any
            /// earlier value.
            /// </summary>
            public override bool AssignServerId(long id)
            {
                Data.ServerUserExternalScheduleHistoryId = id;
                return true;
            }

            /// <summary>
            /// Fills the request from Data; each field is set only when SendAll is true or the
            /// change set names it, and other fields stay unset. Example: with SendAll false and
            /// only ScheduleIdentifier changed, the request carries the id, ScheduleIdentifier and
            /// ClientUpdatedAt and nothing else.
            /// </summary>
            protected override bool SetRequestProperties(UserExternalScheduleHistoryRequest request,
                                                         IDataChangeSet<UserExternalScheduleHistoryData> changeSet)
            {
                // Precondition: the server id must already be assigned; if it is null, .Value
                // throws InvalidOperationException, because the ! only silences the compiler.
                request.UserExternalScheduleHistoryId = new UserExternalScheduleHistoryId(Data.ServerUserExternalScheduleHistoryId!.Value);

                if (SendAll || changeSet.HasChanged(nameof(UserExternalScheduleHistoryData.CalendarType)))
                {
                    // The stored number is cast to the enum without a range check, so an undefined
                    // number passes through as an undefined enum value.
                    request.CalendarType = new RequestProperty<ExternalCalendarType>(
                        (ExternalCalendarType) Data.CalendarType);
                }

                if (SendAll || changeSet.HasChanged(nameof(UserExternalScheduleHistoryData.ExternalCalendarId)))
                {
                    // The local calendar id is translated to its server-side id through the
                    // repository; a null result means no mapping was found.
                    var resolvedId = Repository.ResolveClientExternalCalendarIdOrNull(
                        new ClientExternalCalendarId(Data.ExternalCalendarId));
                    if (!resolvedId.HasValue)
                    {
                        // Reports the failure and returns false; CalendarType, if set above, stays
                        // on the request, and the fields below are not filled.
                        OnFailedToCreateRequest("ID resolving failed: ClientExternalCalendarId");
                        return false;
                    }

                    request.ExternalCalendarId = new RequestProperty<ExternalCalendarId>(
                        resolvedId.Value);
                }

                if (SendAll || changeSet.HasChanged(nameof(UserExternalScheduleHistoryData.ScheduleIdentifier)))
                {
                    request.ScheduleIdentifier = new RequestProperty<string>(
                        Data.ScheduleIdentifier);
                }

                if (SendAll || changeSet.HasChanged(nameof(UserExternalScheduleHistoryData.ClientCreatedAt)))
                {
                    request.ClientCreatedAt = new RequestProperty<JstClientDateTime>(
                        Data.ClientCreatedAt.DateTimeOffsetToJstClientDateTime());
                }

                if (SendAll || changeSet.HasChanged(nameof(UserExternalScheduleHistoryData.ClientDeletedAt)))
                {
                    // A null ClientDeletedAt still sets the property, wrapping null, so a cleared
                    // deletion time is sent whenever that field is included.
                    request.ClientDeletedAt = new RequestProperty<JstClientDateTime?>(
                        Data.ClientDeletedAt?.DateTimeOffsetToJstClientDateTime());
                }

                // Set on every request, regardless of SendAll or the change set.
                request.ClientUpdatedAt = Data.ClientUpdatedAt.DateTimeOffsetToJstClientDateTime();
                return true;
            }

            protected override IInboundSyncCompletionHandler CreateCompletionHandler()
            {
                // Passes the local id and the update time as read now; DateTimeOffset is a value
                // type, so later edits to Data do not change what the handler holds.
                return new UserExternalScheduleHistoryRequestCompletionHandler(Data.UserExternalScheduleHistoryId,
                    Data.ClientUpdatedAt);
            }

            protected class UserExternalScheduleHistoryRequestCompletionHandler :
                SyncRequestCompletionHandlerBase<UserExternalScheduleHistoryRealmObjectV1, UserExternalScheduleHistoryId>
            {
                public UserExternalScheduleHistoryRequestCompletionHandler(long clientId, System.DateTimeOffset originalUpdatedAt) : base(clientId, originalUpdatedAt)
                {
                }

                protected override HashSet<UserExternalScheduleHistoryId> SelectRejectedIds(UserDataObjectIdSet rejectedIds)
                {
                    // The null-conditional makes a null id set yield null instead of throwing.
                    return rejectedIds?.UserExternalScheduleHistory;
                }

                protected override UserExternalScheduleHistoryId? SelectServerId(UserExternalScheduleHistoryRealmObjectV1 data)
                {
                    // A record without a server id yields null; otherwise the cast unwraps the
                    // long? and the value is wrapped in the typed id.
                    return data.ServerUserExternalScheduleHistoryId != null
                        ? new UserExternalScheduleHistoryId((long) data.ServerUserExternalScheduleHistoryId)
                        : (UserExternalScheduleHistoryId?) null;
                }
            }
        }
    }
}
