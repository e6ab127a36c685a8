/*
 * Builds synchronization requests for routines from their locally stored records, using the shared
 * collector, provider and completion-handler pattern. The collector supplies candidate records
 * from the inbound sync repository. For each record, a provider tracks whether the routine still
 * needs a server ID, stores one when it is assigned, and copies timing, repeat and lifecycle
 * fields into a RoutineRequest. Stored values are mostly plain integers and DateTimeOffset values,
 * which are turned into typed request values by enum casts or through RealmConvert. The completion
 * handler links the server's response to the record by its client ID and by the ClientUpdatedAt
 * value captured when the handler was created.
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
    public abstract class RoutineRequestCollectorBase :
        SyncRequestCollectorBase<RoutineRequest, RoutineRealmObjectV1>
    {
        protected RoutineRequestCollectorBase(
            [NotNull] IInboundSyncRepository repository)
            : base(repository)
        {
        }

        /// <summary>
        /// Full candidate set, as opposed to the not-synchronized subset below; the base collector
        /// decides which one is used.
        /// </summary>
        protected override IReadOnlyCollection<RoutineRealmObjectV1> GetAll() =>
            Repository.GetAllRoutineRealmObjects();

        protected override IReadOnlyCollection<RoutineRealmObjectV1> GetNotSynchronized() =>
            Repository.GetNotSynchronizedRoutineRealmObjects();


        protected abstract class RoutineRequestProviderBase :
            SyncRequestProvider<RoutineRequest, RoutineRealmObjectV1, RoutineData>
        {
            protected RoutineRequestProviderBase(
                [NotNull] RoutineRealmObjectV1 data,
                [NotNull] IInboundSyncRepository repository,
                bool sendAll)
                : base(data, sendAll, repository)
            {
            }

            /// <summary>
            /// True while the routine has no server ID, which must be assigned before
            /// SetRequestProperties runs.
            /// </summary>
            public override bool DemandsNewServerId => !Data.ServerRoutineId.HasValue;

            public override bool AssignServerId(long id)
            {
                // Since 'RoutineRequest.RoutineId' has just 'set' method, we can't set back the assigned ID here.

                Data.ServerRoutineId = id;
                // Always succeeds. The ID is kept on the stored record, and the request built
                // later reads it from there.
                return true;
            }

            protected override bool SetRequestProperties(RoutineRequest request,
                IDataChangeSet<RoutineData> changeSet)
            {
                // Precondition: the server ID must already exist, since .Value throws
                // InvalidOperationException on an empty nullable.
                request.RoutineId = new RoutineId(Data.ServerRoutineId.Value);

                // Every block below follows one rule: copy the field when SendAll is set or the
                // change set names it. With SendAll false and only Title changed, the request
                // carries RoutineId, Title and ClientUpdatedAt, and every other property stays
                // unassigned.
                if (SendAll || changeSet.HasChanged(nameof(RoutineData.CreatorUserId)))
                {
                    request.CreatorUserId = new RequestProperty<UserId>(new UserId(Data.CreatorUserId));
                }

                if (SendAll || changeSet.HasChanged(nameof(RoutineData.RoutineType)))
                {
                    // Plain cast from the stored int, so undefined values are not rejected here;
                    // RoutineReminderType, Attributes, RepeatType and FinishType are handled the
                    // same way.
                    request.RoutineType = new RequestProperty<RoutineType>((RoutineType) Data.RoutineType);
                }

                if (SendAll || changeSet.HasChanged(nameof(RoutineData.Title)))
                {
                    request.Title = new RequestProperty<string?>(Data.Title);
                }

                if (SendAll || changeSet.HasChanged(nameof(RoutineData.StartTime)))
                {
                    // A null start time is still sent, wrapped as a RequestProperty holding null,
                    // so clearing the time goes out as an explicit null rather than being omitted.
                    // EndTime follows the same pattern.
                    request.StartTime = new RequestProperty<UserTime?>(
                        Data.StartTime.HasValue ? RealmConvert.IntToUserTime(Data.StartTime.Value) : (UserTime?) null);
                }

                if (SendAll || changeSet.HasChanged(nameof(RoutineData.EndTime)))
                {
                    request.EndTime = new RequestProperty<UserTime?>(
                        Data.EndTime.HasValue ? RealmConvert.IntToUserTime(Data.EndTime.Value) : (UserTime?) null);
                }

                if (SendAll || changeSet.HasChanged(nameof(RoutineData.IsAllDay)))
                {
                    request.IsAllDay = new RequestProperty<bool>(Data.IsAllDay);
                }

                if (SendAll || changeSet.HasChanged(nameof(RoutineData.TimeZone)))
                {
                    // Passed through as the stored nullable int with no conversion, as are the
                    // repeat parameters and RepeatCount.
                    request.TimeZone = new RequestProperty<int?>(Data.TimeZone);
                }

                if (SendAll || changeSet.HasChanged(nameof(RoutineData.Attributes)))
                {
                    request.Attributes = new RequestProperty<RoutineAttributes>((RoutineAttributes) Data.Attributes);
                }

                if (SendAll || changeSet.HasChanged(nameof(RoutineData.Interval)))
                {
                    request.Interval = new RequestProperty<int>(Data.Interval);
                }

                if (SendAll || changeSet.HasChanged(nameof(RoutineData.RepeatType)))
                {
                    request.RepeatType = new RequestProperty<RepeatType>((RepeatType) Data.RepeatType);
                }

                if (SendAll || changeSet.HasChanged(nameof(RoutineData.RepeatParameter1)))
                {
                    request.RepeatParameter1 = new RequestProperty<int?>(Data.RepeatParameter1);
                }

                if (SendAll || changeSet.HasChanged(nameof(RoutineData.RepeatParameter2)))
                {
                    request.RepeatParameter2 = new RequestProperty<int?>(Data.RepeatParameter2);
                }

                if (SendAll || changeSet.HasChanged(nameof(RoutineData.RepeatStartsOn)))
                {
                    // RepeatStartsOn is a non-nullable stored DateTimeOffset reduced to a UserDate
                    // through RealmConvert. RepeatEndsOn below is optional and maps null to null.
                    request.RepeatStartsOn = new RequestProperty<UserDate>(
                        RealmConvert.DateTimeOffsetToUserDate(Data.RepeatStartsOn));
                }

                if (SendAll || changeSet.HasChanged(nameof(RoutineData.FinishType)))
                {
                    request.FinishType = new RequestProperty<RepeatFinishType>((RepeatFinishType) Data.FinishType);
                }

                if (SendAll || changeSet.HasChanged(nameof(RoutineData.RepeatCount)))
                {
                    request.RepeatCount = new RequestProperty<int?>(Data.RepeatCount);
                }

                if (SendAll || changeSet.HasChanged(nameof(RoutineData.RepeatEndsOn)))
                {
                    request.RepeatEndsOn = new RequestProperty<UserDate?>(
                        Data.RepeatEndsOn.HasValue
                            ? RealmConvert.DateTimeOffsetToUserDate(Data.RepeatEndsOn.Value)
                            : (UserDate?) null);
                }

                if (SendAll || changeSet.HasChanged(nameof(RoutineData.ClientCreatedAt)))
                {
                    request.ClientCreatedAt = new RequestProperty<JstClientDateTime>(
                        RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientCreatedAt));
                }

                if (SendAll || changeSet.HasChanged(nameof(RoutineData.ClientDeletedAt)))
                {
                    // An undeleted routine sends an explicit null deletion time whenever this
                    // field is included.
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
            /// The handler is given the client-side RoutineId and the ClientUpdatedAt value read at
            /// the time the handler is created.
            /// </summary>
            protected override IInboundSyncCompletionHandler CreateCompletionHandler() =>
                new RoutineRequestCompletionHandler(Data.RoutineId, Data.ClientUpdatedAt);


            protected class RoutineRequestCompletionHandler :
                SyncRequestCompletionHandlerBase<RoutineRealmObjectV1, RoutineId>
            {
                public RoutineRequestCompletionHandler(long clientId, DateTimeOffset originalUpdatedAt)
                    : base(clientId, originalUpdatedAt)
                {
                }

                /// <summary>
                /// Takes the routine ID set from the response's rejected IDs; yields null when no
                /// rejected set is supplied.
                /// </summary>
                protected override HashSet<RoutineId>
                    SelectRejectedIds(UserDataObjectIdSet? rejectedIds) =>
                    rejectedIds?.Routine;

                /// <summary>
                /// Wraps the stored raw server ID as a RoutineId, or yields null if the record was
                /// never assigned one.
                /// </summary>
                protected override RoutineId?
                    SelectServerId(RoutineRealmObjectV1 data) =>
                    data.ServerRoutineId.HasValue
                        ? new RoutineId(data.ServerRoutineId.Value)
                        : (RoutineId?) null;
            }
        }
    }
}
