/*
 * Collectors turn stored Realm records into sync request providers, and each nested provider turns
 * one record into one outgoing request. CollectRequestProviders picks every record or only the
 * unsynchronized ones, then wraps each record in a provider that carries the same sendAll flag.
 * While building a request, a provider always fills the record's server ID. It fills every other
 * field either always (sendAll) or only when the change set reports that field changed.
 * Client-side references are translated into server IDs through the repository. Each completion
 * handler captures the record's client ID and its update timestamp at build time.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared;
using Garvivik.Shared.Collections.Generic;
using Garvivik.Shared.Requests.Synchronization;
using Realms;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    /// <summary>
    /// Holds only the repository that every typed collector below reads its records from.
    /// </summary>
    public abstract class SyncRequestCollectorBase
    {
        [NotNull]
        protected IInboundSyncRepository Repository { get; }

        protected SyncRequestCollectorBase([NotNull] IInboundSyncRepository repository)
        {
            Repository = repository;
        }
    }

    public abstract class SyncRequestCollectorBase<TRequest, TRealmObject> : SyncRequestCollectorBase
        where TRequest : SynchronizationRequestBase
        where TRealmObject : RealmObject, ISyncRealmObject
    {
        protected SyncRequestCollectorBase([NotNull] IInboundSyncRepository repository)
            : base(repository)
        {
        }

        /// <summary>
        /// With sendAll true it takes every record and fills every field. With sendAll false it
        /// takes only unsynchronized records and fills only the changed fields.
        /// </summary>
        public virtual IReadOnlyCollection<SyncRequestProvider<TRequest>> CollectRequestProviders(
            bool sendAll)
        {
            var data = sendAll ? GetAll() : GetNotSynchronized();
            // ToArray creates each provider exactly once. Providers keep per-instance state from
            // request creation, and re-enumerating a lazy Select would build fresh providers that
            // lack that state.
            return data
                // ReSharper disable once ConvertClosureToMethodGroup
                .Select(x => CreateRequestProvider(x, sendAll))
                .ToArray();
        }

        protected abstract IReadOnlyCollection<TRealmObject> GetAll();

        protected abstract IReadOnlyCollection<TRealmObject> GetNotSynchronized();

        protected abstract SyncRequestProvider<TRequest> CreateRequestProvider(TRealmObject data, bool sendAll);
    }

    /// <summary>
    /// Fixes the record source to the repository's anomaly routine queries. Subclasses still decide
    /// how each record becomes a provider.
    /// </summary>
    public abstract class AnomalyRoutineRequestCollectorBase
        : SyncRequestCollectorBase<AnomalyRoutineRequest, AnomalyRoutineRealmObjectV1>
    {
        protected AnomalyRoutineRequestCollectorBase([NotNull] IInboundSyncRepository repository)
            : base(repository)
        {
        }

        protected override IReadOnlyCollection<AnomalyRoutineRealmObjectV1> GetAll() => 
            Repository.GetAllAnomalyRoutineRealmObjects();

        protected override IReadOnlyCollection<AnomalyRoutineRealmObjectV1> GetNotSynchronized() =>
            Repository.GetNotSynchronizedAnomalyRoutineRealmObjects();

        protected abstract class AnomalyRoutineRequestProviderBase
            : SyncRequestProvider<AnomalyRoutineRequest, AnomalyRoutineRealmObjectV1, AnomalyRoutineData>
        {
            protected AnomalyRoutineRequestProviderBase(
                [NotNull] AnomalyRoutineRealmObjectV1 data, 
                [NotNull] IInboundSyncRepository repository, 
                bool sendAll)
                : base(data, sendAll, repository)
            {
            }

            /// <summary>
            /// Only a record with no server ID asks for one, so a record that already has an ID
            /// never takes another.
            /// </summary>
            public override bool DemandsNewServerId => !Data.ServerAnomalyRoutineId.HasValue;

            /// <summary>
            /// Writes the ID straight onto the Realm record and always accepts it, so every
            /// demanded ID uses up one slot of the collection's index.
            /// </summary>
            public override bool AssignServerId(long id)
            {
                Data.ServerAnomalyRoutineId = id;

                return true;
            }

            protected override bool SetRequestProperties(
                AnomalyRoutineRequest request, 
                IDataChangeSet<AnomalyRoutineData> changeSet)
            {
                // The server ID is sent whether or not sendAll is set. Reading .Value requires the
                // ID to exist, which the collection's assignment step ensures for records that
                // lacked one.
                request.AnomalyRoutineId = new AnomalyRoutineId(Data.ServerAnomalyRoutineId.Value);

                // Every field below follows the same rule: it is included on sendAll or when the
                // change set marks it changed. Otherwise it stays at the fresh request's default.
                if (SendAll || changeSet.HasChanged(nameof(AnomalyRoutineData.RoutineId)))
                {
                    // The record stores the referenced routine by its client ID, and the request
                    // needs the server ID. If that routine has no server ID yet, the record cannot
                    // be sent in this run.
                    var serverRoutineId = Repository.ResolveClientRoutineIdOrNull(new ClientRoutineId(Data.RoutineId));
                    if (!serverRoutineId.HasValue)
                    {
                        // Returning false makes CreateRequestOrNull return null and withholds this
                        // record's completion handler. Fields already set here go unused because
                        // the request is discarded.
                        OnFailedToCreateRequest($"ID resolving failed: {nameof(ClientRoutineId)}");
                        return false;
                    }

                    request.RoutineId = new RequestProperty<RoutineId>(serverRoutineId.Value);
                }

                if (SendAll || changeSet.HasChanged(nameof(AnomalyRoutineData.RepeatOrder)))
                {
                    request.RepeatOrder = 
                        new RequestProperty<RepeatOrder>(RealmConvert.IntToRepeatOrder(Data.RepeatOrder));
                }

                if (SendAll || changeSet.HasChanged(nameof(AnomalyRoutineData.IsActive)))
                {
                    request.IsActive = new RequestProperty<bool>(Data.IsActive);
                }

                if (SendAll || changeSet.HasChanged(nameof(AnomalyRoutineData.AnomalyRoutineType)))
                {
                    // A direct cast, so any stored integer passes through unchanged as the enum
                    // value.
                    request.AnomalyRoutineType =
                        new RequestProperty<AnomalyRoutineType>((AnomalyRoutineType)Data.AnomalyRoutineType);
                }

                if (SendAll || changeSet.HasChanged(nameof(AnomalyRoutineData.Title)))
                {
                    request.Title = new RequestProperty<string>(Data.Title);
                }

                if (SendAll || changeSet.HasChanged(nameof(AnomalyRoutineData.StartDate)))
                {
                    request.StartDate = new RequestProperty<UserDate>(RealmConvert.DateTimeOffsetToUserDate(Data.StartDate));
                }

                if (SendAll || changeSet.HasChanged(nameof(AnomalyRoutineData.StartTime)))
                {
                    // A missing start time is sent as a RequestProperty holding null, which
                    // differs from leaving the property unset.
                    request.StartTime =
                        new RequestProperty<UserTime?>(Data.StartTime.HasValue
                            ? RealmConvert.IntToUserTime(Data.StartTime.Value)
                            : default(UserTime?));
                }

                if (SendAll || changeSet.HasChanged(nameof(AnomalyRoutineData.EndTime)))
                {
                    request.EndTime =
                        new RequestProperty<UserTime?>(Data.EndTime.HasValue
                            ? RealmConvert.IntToUserTime(Data.EndTime.Value)
                            : default(UserTime?));
                }

                if (SendAll || changeSet.HasChanged(nameof(AnomalyRoutineData.IsAllDay)))
                {
                    // IsAllDay is already nullable in storage and is passed through as it is.
                    request.IsAllDay = new RequestProperty<bool?>(Data.IsAllDay);
                }

                if (SendAll || changeSet.HasChanged(nameof(AnomalyRoutineData.Attributes)))
                {
                    // Like the routine type, the stored integer is cast directly with no range
                    // check.
                    request.Attributes = new RequestProperty<AnomalyRoutineAttributes>((AnomalyRoutineAttributes)Data.Attributes);
                }

                if (SendAll || changeSet.HasChanged(nameof(AnomalyRoutineData.ClientCreatedAt)))
                {
                    request.ClientCreatedAt = 
                        new RequestProperty<JstClientDateTime>(RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientCreatedAt));
                }

                if (SendAll || changeSet.HasChanged(nameof(AnomalyRoutineData.ClientDeletedAt)))
                {
                    // When included, a null deletion time is sent as an explicit empty value, not
                    // omitted.
                    request.ClientDeletedAt =
                        new RequestProperty<JstClientDateTime?>(Data.ClientDeletedAt.HasValue
                            ? RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientDeletedAt.Value)
                            : default(JstClientDateTime?));
                }

                // The update time is set on every request regardless of sendAll or the change set,
                // and it is not wrapped in a RequestProperty.
                request.ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientUpdatedAt);

                // True tells the base class to return this request and later supply a completion
                // handler.
                return true;
            }

            /// <summary>
            /// Captures the local AnomalyRoutineId and ClientUpdatedAt as they are at request build
            /// time. The handler receives them as clientId and originalUpdatedAt.
            /// </summary>
            protected override IInboundSyncCompletionHandler CreateCompletionHandler() =>
                new AnomalyRoutineRequestCompletionHandler(Data.AnomalyRoutineId, Data.ClientUpdatedAt);

            protected class AnomalyRoutineRequestCompletionHandler
                : SyncRequestCompletionHandlerBase<AnomalyRoutineRealmObjectV1, AnomalyRoutineId>
            {
                public AnomalyRoutineRequestCompletionHandler(
                    long clientId, 
                    System.DateTimeOffset originalUpdatedAt) 
                    : base(clientId, originalUpdatedAt)
                {
                }

                /// <summary>
                /// Picks the anomaly routine entries from the rejected-ID set, and yields null when
                /// the set itself is null.
                /// </summary>
                protected override HashSet<AnomalyRoutineId> SelectRejectedIds(
                    UserDataObjectIdSet rejectedIds) =>
                    rejectedIds?.AnomalyRoutine;

                /// <summary>
                /// Yields the record's server ID, or null when none has been assigned.
                /// </summary>
                protected override AnomalyRoutineId? SelectServerId(AnomalyRoutineRealmObjectV1 data) =>
                    data.ServerAnomalyRoutineId.HasValue
                        ? new AnomalyRoutineId(data.ServerAnomalyRoutineId.Value)
                        : default(AnomalyRoutineId?);
            }
        }
    }

    /// <summary>
    /// Same structure as the anomaly routine collector, applied to reminder records and requests.
    /// </summary>
    public abstract class AnomalyRoutineReminderRequestCollectorBase
        : SyncRequestCollectorBase<AnomalyRoutineReminderRequest, AnomalyRoutineReminderRealmObjectV1>
    {
        protected AnomalyRoutineReminderRequestCollectorBase([NotNull] IInboundSyncRepository repository)
            : base(repository)
        {
        }

        protected override IReadOnlyCollection<AnomalyRoutineReminderRealmObjectV1> GetAll() => 
            Repository.GetAllAnomalyRoutineReminderRealmObjects();

        protected override IReadOnlyCollection<AnomalyRoutineReminderRealmObjectV1> GetNotSynchronized() =>
            Repository.GetNotSynchronizedAnomalyRoutineReminderRealmObjects();

        protected abstract class AnomalyRoutineReminderRequestProviderBase
            : SyncRequestProvider<AnomalyRoutineReminderRequest, AnomalyRoutineReminderRealmObjectV1, AnomalyRoutineReminderData>
        {
            protected AnomalyRoutineReminderRequestProviderBase(
                [NotNull] AnomalyRoutineReminderRealmObjectV1 data,
                [NotNull] IInboundSyncRepository repository,
                bool sendAll)
                : base(data, sendAll, repository)
            {
            }

            /// <summary>
            /// Asks for an ID only when the reminder has no server ID; the assigned ID is always
            /// accepted.
            /// </summary>
            public override bool DemandsNewServerId => !Data.ServerAnomalyRoutineReminderId.HasValue;

            public override bool AssignServerId(long id)
            {
                Data.ServerAnomalyRoutineReminderId = id;

                return true;
            }

            protected override bool SetRequestProperties(
                AnomalyRoutineReminderRequest request, 
                IDataChangeSet<AnomalyRoutineReminderData> changeSet)
            {
                // Sent unconditionally, and it relies on the assignment step having filled the
                // server ID first.
                request.AnomalyRoutineReminderId = new AnomalyRoutineReminderId(Data.ServerAnomalyRoutineReminderId.Value);

                if (SendAll || changeSet.HasChanged(nameof(AnomalyRoutineReminderData.AnomalyRoutineId)))
                {
                    // The parent anomaly routine must already have a server ID. Otherwise the
                    // reminder yields no request and no completion handler in this run.
                    var serverAnomalyRoutineId =
                        Repository.ResolveClientAnomalyRoutineIdOrNull(new ClientAnomalyRoutineId(Data.AnomalyRoutineId));
                    if (!serverAnomalyRoutineId.HasValue)
                    {
                        OnFailedToCreateRequest($"ID resolving failed: {nameof(ClientAnomalyRoutineId)}");
                        return false;
                    }

                    request.AnomalyRoutineId = new RequestProperty<AnomalyRoutineId>(serverAnomalyRoutineId.Value);
                }

                if (SendAll || changeSet.HasChanged(nameof(AnomalyRoutineReminderData.AnomalyRoutineReminderType)))
                {
                    // A direct integer-to-enum cast, so any stored value passes through.
                    request.AnomalyRoutineReminderType =
                        new RequestProperty<AnomalyRoutineReminderType>(
                            (AnomalyRoutineReminderType)Data.AnomalyRoutineReminderType);
                }

                if (SendAll || changeSet.HasChanged(nameof(AnomalyRoutineReminderData.MarginMinutes)))
                {
                    // Stored as an int and converted to MarginMinutes by RealmConvert.
                    request.MarginMinutes =
                        new RequestProperty<MarginMinutes>(RealmConvert.IntToMarginMinutes(Data.MarginMinutes));
                }

                if (SendAll || changeSet.HasChanged(nameof(AnomalyRoutineReminderData.ClientCreatedAt)))
                {
                    request.ClientCreatedAt =
                        new RequestProperty<JstClientDateTime>(RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientCreatedAt));
                }

                if (SendAll || changeSet.HasChanged(nameof(AnomalyRoutineReminderData.ClientDeletedAt)))
                {
                    request.ClientDeletedAt =
                        new RequestProperty<JstClientDateTime?>(Data.ClientDeletedAt.HasValue
                            ? RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientDeletedAt.Value)
                            : default(JstClientDateTime?));
                }

                // Always present on the request, independent of sendAll and the change set.
                request.ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientUpdatedAt);

                return true;
            }

            /// <summary>
            /// Snapshot of the reminder's client ID and update time, taken when the request is
            /// built.
            /// </summary>
            protected override IInboundSyncCompletionHandler CreateCompletionHandler() =>
                new AnomalyRoutineReminderRequestCompletionHandler(Data.AnomalyRoutineReminderId, Data.ClientUpdatedAt);

            protected class AnomalyRoutineReminderRequestCompletionHandler
                : SyncRequestCompletionHandlerBase<AnomalyRoutineReminderRealmObjectV1, AnomalyRoutineReminderId>
            {
                public AnomalyRoutineReminderRequestCompletionHandler(
                    long clientId,
                    System.DateTimeOffset originalUpdatedAt)
                    : base(clientId, originalUpdatedAt)
                {
                }

                /// <summary>
                /// Selects the reminder entries of the rejected-ID set, giving null when the set is
                /// null.
                /// </summary>
                protected override HashSet<AnomalyRoutineReminderId> SelectRejectedIds(
                    UserDataObjectIdSet rejectedIds) => 
                    rejectedIds?.AnomalyRoutineReminder;

                protected override AnomalyRoutineReminderId? SelectServerId(AnomalyRoutineReminderRealmObjectV1 data) =>
                    data.ServerAnomalyRoutineReminderId.HasValue
                        ? new AnomalyRoutineReminderId(data.ServerAnomalyRoutineReminderId.Value)
                        : default(AnomalyRoutineReminderId?);
            }
        }
    }
}
