/*
 * Builds synchronization requests for per-user preferences attached to a routine family. The
 * collector fetches either all records or only the unsynchronized ones from the inbound sync
 * repository. The nested provider fills a UserRoutineFamilyPreferenceRequest from one record. The
 * nested completion handler selects these ids from a rejected-id set and reads a record's server
 * id. A server id must be assigned first. The provider's one failing step is translating the local
 * routine-family id into a server id, and that failure aborts the request.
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
    public abstract class UserRoutineFamilyPreferenceRequestCollectorBase :
        SyncRequestCollectorBase<UserRoutineFamilyPreferenceRequest, UserRoutineFamilyPreferenceRealmObjectV1>
    {
        protected UserRoutineFamilyPreferenceRequestCollectorBase([NotNull] IInboundSyncRepository repository) : base(repository)
        {
        }

        protected override IReadOnlyCollection<UserRoutineFamilyPreferenceRealmObjectV1> GetAll()
        {
            return Repository.GetAllUserRoutineFamilyPreferenceRealmObjects();
        }

        protected override IReadOnlyCollection<UserRoutineFamilyPreferenceRealmObjectV1> GetNotSynchronized()
        {
            return Repository.GetNotSynchronizedUserRoutineFamilyPreferenceRealmObjects();
        }

        protected abstract class UserRoutineFamilyPreferenceRequestProviderBase :
            SyncRequestProvider<UserRoutineFamilyPreferenceRequest, UserRoutineFamilyPreferenceRealmObjectV1, UserRoutineFamilyPreferenceData>
        {
            protected UserRoutineFamilyPreferenceRequestProviderBase([NotNull] UserRoutineFamilyPreferenceRealmObjectV1 data,
                                                         [NotNull] IInboundSyncRepository repository, bool sendAll) : base(data, sendAll, repository)
            {
            }

            /// <summary>
            /// True exactly while the record has no server id; AssignServerId below stores one and
            /// always returns true.
            /// </summary>
            public override bool DemandsNewServerId => !Data.ServerUserRoutineFamilyPreferenceId.HasValue;

            public override bool AssignServerId(long id)
            {
                Data.ServerUserRoutineFamilyPreferenceId = id;
                return true;
            }

            protected override bool SetRequestProperties(UserRoutineFamilyPreferenceRequest request,
                                                         IDataChangeSet<UserRoutineFamilyPreferenceData> changeSet)
            {
                // Precondition: the server id must already be assigned; if it is null, .Value
                // throws InvalidOperationException.
                request.UserRoutineFamilyPreferenceId = new UserRoutineFamilyPreferenceId(Data.ServerUserRoutineFamilyPreferenceId!.Value);

                if (SendAll || changeSet.HasChanged(nameof(UserRoutineFamilyPreferenceData.RoutineFamilyType)))
                {
                    // The stored number is cast to RoutineFamilyType without a range check.
                    request.RoutineFamilyType = new RequestProperty<RoutineFamilyType>(
                        (RoutineFamilyType) Data.RoutineFamilyType);
                }

                if (SendAll || changeSet.HasChanged(nameof(UserRoutineFamilyPreferenceData.RoutineFamilyId)))
                {
                    // The local id is wrapped as an AnyOf of the two client id kinds and resolved
                    // together with the stored RoutineFamilyType; that type is read from Data even
                    // when only the id changed.
                    var resolvedId = Repository.ResolveClientAnyOfObjectIdOrNull(
                        new AnyOfObjectId<ClientRoutineId, ClientAnomalyRoutineId>(Data.RoutineFamilyId),
                        (RoutineFamilyType) Data.RoutineFamilyType);
                    if (!resolvedId.HasValue)
                    {
                        // Reports the failure and returns false; RoutineFamilyType, if set above,
                        // stays on the request, and the later fields are not filled.
                        OnFailedToCreateRequest("ID resolving failed: AnyOfObjectId<ClientRoutineId, ClientAnomalyRoutineId>");
                        return false;
                    }

                    // The resolved value is already the server-side AnyOf of RoutineId and
                    // AnomalyRoutineId, so it is wrapped without further conversion.
                    request.RoutineFamilyId = new RequestProperty<AnyOfObjectId<RoutineId, AnomalyRoutineId>>(
                        resolvedId.Value);
                }

                if (SendAll || changeSet.HasChanged(nameof(UserRoutineFamilyPreferenceData.Color)))
                {
                    // Nullable colour: a null stored value is sent as null, and any other value
                    // goes through IntToColor.
                    request.Color = new RequestProperty<Shared.Media.Color?>(
                        Data.Color?.IntToColor());
                }

                if (SendAll || changeSet.HasChanged(nameof(UserRoutineFamilyPreferenceData.IsStarred)))
                {
                    // The nullable flag is copied as is, null included.
                    request.IsStarred = new RequestProperty<bool?>(
                        Data.IsStarred);
                }

                if (SendAll || changeSet.HasChanged(nameof(UserRoutineFamilyPreferenceData.ClientCreatedAt)))
                {
                    request.ClientCreatedAt = new RequestProperty<JstClientDateTime>(
                        Data.ClientCreatedAt.DateTimeOffsetToJstClientDateTime());
                }

                if (SendAll || changeSet.HasChanged(nameof(UserRoutineFamilyPreferenceData.ClientDeletedAt)))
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
                // Passes the local id and the update time as read now; later edits to Data do not
                // change the handler's copy.
                return new UserRoutineFamilyPreferenceRequestCompletionHandler(Data.UserRoutineFamilyPreferenceId,
                    Data.ClientUpdatedAt);
            }

            protected class UserRoutineFamilyPreferenceRequestCompletionHandler :
                SyncRequestCompletionHandlerBase<UserRoutineFamilyPreferenceRealmObjectV1, UserRoutineFamilyPreferenceId>
            {
                public UserRoutineFamilyPreferenceRequestCompletionHandler(long clientId, System.DateTimeOffset originalUpdatedAt) : base(clientId, originalUpdatedAt)
                {
                }

                protected override HashSet<UserRoutineFamilyPreferenceId> SelectRejectedIds(UserDataObjectIdSet rejectedIds)
                {
                    // The null-conditional makes a null id set yield null instead of throwing.
                    return rejectedIds?.UserRoutineFamilyPreference;
                }

                protected override UserRoutineFamilyPreferenceId? SelectServerId(UserRoutineFamilyPreferenceRealmObjectV1 data)
                {
                    // A record without a server id yields null; otherwise the long? is unwrapped
                    // and wrapped in the typed id.
                    return data.ServerUserRoutineFamilyPreferenceId != null
                        ? new UserRoutineFamilyPreferenceId((long) data.ServerUserRoutineFamilyPreferenceId)
                        : (UserRoutineFamilyPreferenceId?) null;
                }
            }
        }
    }
}
