/*
 * Prepares outgoing sync requests for four kinds of stored record: calendar sets, calendar set
 * items, calendar set item positions and daily reminder preferences. Each kind follows the same
 * three-part shape. A collector reads records from the IInboundSyncRepository, either all of them
 * or only those reported as not synchronized. A nested provider tracks whether its record still
 * lacks a server id, stores one when it is given, and fills a request with the record's server id,
 * the changed fields (or all fields when SendAll is set) and the client update time. A nested
 * completion handler, built from the record's client id and update time, picks this kind's ids out
 * of a rejected-id set and reads a record's server id.
 */
using System;
using System.Collections.Generic;
using Garvivik.Client.Repositories;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared;
using Garvivik.Shared.Media;
using Garvivik.Shared.Requests;
using Garvivik.Shared.Requests.Synchronization;
using JetBrains.Annotations;
using Garvivik.Shared.Collections.Generic;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    /// <summary>
    /// Binds the generic collector to calendar set requests and records. The two repository queries
    /// below feed it records, and the nested provider and handler hold the per-record logic.
    /// </summary>
    public abstract class CalendarSetRequestCollectorBase :
        SyncRequestCollectorBase<
            CalendarSetRequest,
            CalendarSetRealmObjectV1
        >
    {
        protected CalendarSetRequestCollectorBase(
            [NotNull] IInboundSyncRepository repository
        ) : base(repository)
        { }

        /// <summary>
        /// Returns every calendar set record, including ones already synchronized.
        /// GetNotSynchronized below narrows this to the records the repository reports as pending.
        /// </summary>
        protected override IReadOnlyCollection<CalendarSetRealmObjectV1> GetAll()
            => this.Repository.GetAllCalendarSetRealmObjects();

        protected override IReadOnlyCollection<CalendarSetRealmObjectV1> GetNotSynchronized()
            => this.Repository.GetNotSynchronizedCalendarSetRealmObjects();

        /// <summary>
        /// Wraps one calendar set record, exposed as Data, for building one request. The
        /// constructor takes repository before sendAll but hands them to the base in the order
        /// data, sendAll, repository.
        /// </summary>
        protected abstract class CalendarSetRequestProviderBase :
            SyncRequestProvider<
                CalendarSetRequest,
                CalendarSetRealmObjectV1,
                CalendarSetData
            >
        {
            protected CalendarSetRequestProviderBase(
                [NotNull] CalendarSetRealmObjectV1 data,
                [NotNull] IInboundSyncRepository repository,
                bool sendAll
            ) : base(data, sendAll, repository)
            {

            }

            /// <summary>
            /// True while the record has no server calendar set id. After AssignServerId stores
            /// one, this turns false.
            /// </summary>
            public override bool DemandsNewServerId
                => !this.Data.ServerCalendarSetId.HasValue;

            /// <summary>
            /// Writes the server-issued id straight onto the record and always reports success. A
            /// second call replaces the earlier id.
            /// </summary>
            public override bool AssignServerId(long id)
            {
                this.Data.ServerCalendarSetId = id;
                return true;
            }

            /// <summary>
            /// Fills the request in place and returns whether it can be used. Each optional field
            /// is set only when SendAll is true or the change set reports that property under its
            /// nameof name; other fields are left as the request already had them. Example: with
            /// SendAll false and only Name changed, the request gets CalendarSetId, Name and
            /// ClientUpdatedAt, while Attributes, ClientCreatedAt and ClientDeletedAt stay
            /// untouched.
            /// </summary>
            protected override bool SetRequestProperties(
                CalendarSetRequest request,
                IDataChangeSet<CalendarSetData> changeSet
            )
            {
                // Reading .Value throws InvalidOperationException when the record has no server
                // id. A server id must therefore already be assigned, meaning DemandsNewServerId
                // is false, before this runs.
                request.CalendarSetId = new CalendarSetId(this.Data.ServerCalendarSetId.Value);
                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.Name)))
                {
                    request.Name = new RequestProperty<string>(this.Data.Name);
                }
                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.Attributes)))
                {
                    // The stored attributes value is cast to the CalendarSetAttributes enum with
                    // no range check. A stored number outside the enum passes through unchanged.
                    request.Attributes = new RequestProperty<CalendarSetAttributes>((CalendarSetAttributes)this.Data.Attributes);
                }
                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.ClientCreatedAt)))
                {
                    request.ClientCreatedAt = new RequestProperty<JstClientDateTime>(RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.ClientCreatedAt));
                }
                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.ClientDeletedAt)))
                {
                    // A missing deletion time is still sent when it changed, as a property whose
                    // value is null. Clearing the deletion time is therefore distinct from leaving
                    // the field out.
                    request.ClientDeletedAt = new RequestProperty<JstClientDateTime?>(this.Data.ClientDeletedAt.HasValue
                        ? RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.ClientDeletedAt.Value)
                        : default(JstClientDateTime?));
                }
                // Set on every request, changed or not, and assigned directly rather than wrapped
                // in a RequestProperty.
                request.ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.ClientUpdatedAt);
                return true;
            }

            /// <summary>
            /// Copies the client-side id and the update time at the moment the request is built.
            /// The handler keeps the send-time values even if the record is edited afterwards.
            /// </summary>
            protected override IInboundSyncCompletionHandler CreateCompletionHandler()
                => new CalendarSetRequestCompletionHandler(this.Data.CalendarSetId, this.Data.ClientUpdatedAt);

            /// <summary>
            /// Adapts the generic completion handler to calendar sets. It tells the base where this
            /// kind's rejected ids live and how to read a record's server id.
            /// </summary>
            protected class CalendarSetRequestCompletionHandler
                :
                SyncRequestCompletionHandlerBase<
                    CalendarSetRealmObjectV1, CalendarSetId
                >
            {
                public CalendarSetRequestCompletionHandler(
                    long clientId,
                    DateTimeOffset originalUpdatedAt
                ) : base(clientId, originalUpdatedAt)
                {
                }

                /// <summary>
                /// When the rejected-id set is null, the null-conditional yields null instead of
                /// throwing. Otherwise the CalendarSet member is returned as is.
                /// </summary>
                protected override HashSet<CalendarSetId> SelectRejectedIds(
                    UserDataObjectIdSet rejectedIds
                ) => rejectedIds?.CalendarSet;

                /// <summary>
                /// Returns null for a record that still lacks a server id. Otherwise it wraps the
                /// raw long in a CalendarSetId.
                /// </summary>
                protected override CalendarSetId? SelectServerId(
                    CalendarSetRealmObjectV1 data
                ) => data.ServerCalendarSetId.HasValue
                    ? new CalendarSetId(data.ServerCalendarSetId.Value)
                    : (CalendarSetId?)null;
            }
        }
    }

    /// <summary>
    /// Same collector shape as for calendar sets, applied to calendar set item records.
    /// </summary>
    public abstract class CalendarSetItemRequestCollectorBase :
        SyncRequestCollectorBase<
            CalendarSetItemRequest,
            CalendarSetItemRealmObjectV1
        >
    {
        protected CalendarSetItemRequestCollectorBase(
            [NotNull] IInboundSyncRepository repository
        ) : base(repository)
        { }

        protected override IReadOnlyCollection<CalendarSetItemRealmObjectV1> GetAll()
            => this.Repository.GetAllCalendarSetItemRealmObjects();

        protected override IReadOnlyCollection<CalendarSetItemRealmObjectV1> GetNotSynchronized()
            => this.Repository.GetNotSynchronizedCalendarSetItemRealmObjects();

        /// <summary>
        /// Unlike the calendar set provider, this one must translate the item's references to other
        /// objects into server ids before its request is complete.
        /// </summary>
        protected abstract class CalendarSetItemRequestProviderBase :
            SyncRequestProvider<
                CalendarSetItemRequest,
                CalendarSetItemRealmObjectV1,
                CalendarSetItemData
            >
        {
            protected CalendarSetItemRequestProviderBase(
                [NotNull] CalendarSetItemRealmObjectV1 data,
                [NotNull] IInboundSyncRepository repository,
                bool sendAll
            ) : base(data, sendAll, repository)
            {

            }

            /// <summary>
            /// True while the item has no server id of its own. This says nothing about whether its
            /// parent set or target object has one.
            /// </summary>
            public override bool DemandsNewServerId
                => !this.Data.ServerCalendarSetItemId.HasValue;

            public override bool AssignServerId(long id)
            {
                this.Data.ServerCalendarSetItemId = id;
                return true;
            }

            protected override bool SetRequestProperties(
                CalendarSetItemRequest request,
                IDataChangeSet<CalendarSetItemData> changeSet
            )
            {
                // Same precondition as for sets: the item itself must already have a server id, or
                // .Value throws.
                request.CalendarSetItemId = new CalendarSetItemId(this.Data.ServerCalendarSetItemId.Value);
                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.CalendarSetId)))
                {
                    // The record stores the parent set's client-side id. The repository maps it to
                    // the server-side CalendarSetId, or returns null when it cannot.
                    var __id = this.Repository.ResolveClientCalendarSetIdOrNull(new ClientCalendarSetId(this.Data.CalendarSetId));
                    if (!__id.HasValue)
                    {
                        // Reports the failure through the base and returns false instead of
                        // sending an unresolved id. Fields already written to the request object
                        // stay on it.
                        this.OnFailedToCreateRequest("ID resolving failed: ClientCalendarSetId");
                        return false;
                    }
                    request.CalendarSetId = new RequestProperty<CalendarSetId>(__id.Value);
                }
                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.ItemType)))
                {
                    request.ItemType = new RequestProperty<CalendarSetItemType>((CalendarSetItemType)this.Data.ItemType);
                }
                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.ItemId)))
                {
                    // ItemId can refer to one of four id kinds, and the current ItemType is passed
                    // to select which. ItemType is read from the record even when only ItemId
                    // changed, so the two must agree. ReadOnlyCalendarId appears unchanged on both
                    // the client and server side of the union, while the other three switch from
                    // client id types to server id types.
                    var __id = this.Repository.ResolveClientAnyOfObjectIdOrNull(new AnyOfObjectId<ClientCalendarLabelDefinitionId, ClientExternalCalendarId, ClientProjectId, ReadOnlyCalendarId>(this.Data.ItemId), (CalendarSetItemType)this.Data.ItemType);
                    if (!__id.HasValue)
                    {
                        // Same early exit as for the parent set: an item reference that cannot be
                        // resolved abandons the whole request.
                        this.OnFailedToCreateRequest("ID resolving failed: AnyOfObjectId<ClientCalendarLabelDefinitionId, ClientExternalCalendarId, ClientProjectId, ReadOnlyCalendarId>");
                        return false;
                    }
                    request.ItemId = new RequestProperty<AnyOfObjectId<CalendarLabelDefinitionId, ExternalCalendarId, ProjectId, ReadOnlyCalendarId>>(__id.Value);
                }
                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.IsVisible)))
                {
                    request.IsVisible = new RequestProperty<bool>(this.Data.IsVisible);
                }
                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.Color)))
                {
                    // A stored integer color is converted by RealmConvert.IntToColor. A null color
                    // is sent as a null value, not omitted.
                    request.Color = new RequestProperty<Color?>(this.Data.Color.HasValue
                        ? RealmConvert.IntToColor(this.Data.Color.Value)
                        : default(Color?));
                }
                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.ClientCreatedAt)))
                {
                    request.ClientCreatedAt = new RequestProperty<JstClientDateTime>(RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.ClientCreatedAt));
                }
                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.ClientDeletedAt)))
                {
                    request.ClientDeletedAt = new RequestProperty<JstClientDateTime?>(this.Data.ClientDeletedAt.HasValue
                        ? RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.ClientDeletedAt.Value)
                        : default(JstClientDateTime?));
                }
                // Reached only after every needed reference has resolved, so a request that
                // returns true carries no client-side ids in place of server ids.
                request.ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.ClientUpdatedAt);
                return true;
            }

            /// <summary>
            /// Passes the item's client-side id together with the update time as it stood when the
            /// request was built.
            /// </summary>
            protected override IInboundSyncCompletionHandler CreateCompletionHandler()
                => new CalendarSetItemRequestCompletionHandler(this.Data.CalendarSetItemId, this.Data.ClientUpdatedAt);

            protected class CalendarSetItemRequestCompletionHandler
                :
                SyncRequestCompletionHandlerBase<
                    CalendarSetItemRealmObjectV1, CalendarSetItemId
                >
            {
                public CalendarSetItemRequestCompletionHandler(
                    long clientId,
                    DateTimeOffset originalUpdatedAt
                ) : base(clientId, originalUpdatedAt)
                {
                }

                /// <summary>
                /// Null-safe in the same way as the set handler, selecting the CalendarSetItem
                /// member.
                /// </summary>
                protected override HashSet<CalendarSetItemId> SelectRejectedIds(
                    UserDataObjectIdSet rejectedIds
                ) => rejectedIds?.CalendarSetItem;

                protected override CalendarSetItemId? SelectServerId(
                    CalendarSetItemRealmObjectV1 data
                ) => data.ServerCalendarSetItemId.HasValue
                    ? new CalendarSetItemId(data.ServerCalendarSetItemId.Value)
                    : (CalendarSetItemId?)null;
            }
        }
    }

    /// <summary>
    /// Collector for item position records. These repeat the item's set and item references and add
    /// an integer Position.
    /// </summary>
    public abstract class CalendarSetItemPositionRequestCollectorBase :
        SyncRequestCollectorBase<
            CalendarSetItemPositionRequest,
            CalendarSetItemPositionRealmObjectV1
        >
    {
        protected CalendarSetItemPositionRequestCollectorBase(
            [NotNull] IInboundSyncRepository repository
        ) : base(repository)
        { }

        protected override IReadOnlyCollection<CalendarSetItemPositionRealmObjectV1> GetAll()
            => this.Repository.GetAllCalendarSetItemPositionRealmObjects();

        protected override IReadOnlyCollection<CalendarSetItemPositionRealmObjectV1> GetNotSynchronized()
            => this.Repository.GetNotSynchronizedCalendarSetItemPositionRealmObjects();

        protected abstract class CalendarSetItemPositionRequestProviderBase :
            SyncRequestProvider<
                CalendarSetItemPositionRequest,
                CalendarSetItemPositionRealmObjectV1,
                CalendarSetItemPositionData
            >
        {
            protected CalendarSetItemPositionRequestProviderBase(
                [NotNull] CalendarSetItemPositionRealmObjectV1 data,
                [NotNull] IInboundSyncRepository repository,
                bool sendAll
            ) : base(data, sendAll, repository)
            {

            }

            /// <summary>
            /// True while the position record has no server id yet.
            /// </summary>
            public override bool DemandsNewServerId
                => !this.Data.ServerCalendarSetItemPositionId.HasValue;

            public override bool AssignServerId(long id)
            {
                this.Data.ServerCalendarSetItemPositionId = id;
                return true;
            }

            protected override bool SetRequestProperties(
                CalendarSetItemPositionRequest request,
                IDataChangeSet<CalendarSetItemPositionData> changeSet
            )
            {
                // Throws if no server position id has been assigned, just as in the other
                // providers.
                request.CalendarSetItemPositionId = new CalendarSetItemPositionId(this.Data.ServerCalendarSetItemPositionId.Value);
                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.CalendarSetId)))
                {
                    // The position's parent set reference is resolved through the same repository
                    // lookup as an item's, with the same failure path.
                    var __id = this.Repository.ResolveClientCalendarSetIdOrNull(new ClientCalendarSetId(this.Data.CalendarSetId));
                    if (!__id.HasValue)
                    {
                        this.OnFailedToCreateRequest("ID resolving failed: ClientCalendarSetId");
                        return false;
                    }
                    request.CalendarSetId = new RequestProperty<CalendarSetId>(__id.Value);
                }
                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.ItemType)))
                {
                    request.ItemType = new RequestProperty<CalendarSetItemType>((CalendarSetItemType)this.Data.ItemType);
                }
                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.ItemId)))
                {
                    // The target object is resolved using the record's current ItemType, exactly
                    // as for items. A null result ends the request with false.
                    var __id = this.Repository.ResolveClientAnyOfObjectIdOrNull(new AnyOfObjectId<ClientCalendarLabelDefinitionId, ClientExternalCalendarId, ClientProjectId, ReadOnlyCalendarId>(this.Data.ItemId), (CalendarSetItemType)this.Data.ItemType);
                    if (!__id.HasValue)
                    {
                        this.OnFailedToCreateRequest("ID resolving failed: AnyOfObjectId<ClientCalendarLabelDefinitionId, ClientExternalCalendarId, ClientProjectId, ReadOnlyCalendarId>");
                        return false;
                    }
                    request.ItemId = new RequestProperty<AnyOfObjectId<CalendarLabelDefinitionId, ExternalCalendarId, ProjectId, ReadOnlyCalendarId>>(__id.Value);
                }
                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.Position)))
                {
                    // Position is sent as the raw int, with no conversion or bounds check.
                    request.Position = new RequestProperty<int>(this.Data.Position);
                }
                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.ClientCreatedAt)))
                {
                    request.ClientCreatedAt = new RequestProperty<JstClientDateTime>(RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.ClientCreatedAt));
                }
                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.ClientDeletedAt)))
                {
                    request.ClientDeletedAt = new RequestProperty<JstClientDateTime?>(this.Data.ClientDeletedAt.HasValue
                        ? RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.ClientDeletedAt.Value)
                        : default(JstClientDateTime?));
                }
                // Always stamped, even when SendAll is false and nothing else changed.
                request.ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.ClientUpdatedAt);
                return true;
            }

            /// <summary>
            /// Captures the position record's client id and update time for the completion handler.
            /// </summary>
            protected override IInboundSyncCompletionHandler CreateCompletionHandler()
                => new CalendarSetItemPositionRequestCompletionHandler(this.Data.CalendarSetItemPositionId, this.Data.ClientUpdatedAt);

            protected class CalendarSetItemPositionRequestCompletionHandler
                :
                SyncRequestCompletionHandlerBase<
                    CalendarSetItemPositionRealmObjectV1, CalendarSetItemPositionId
                >
            {
                public CalendarSetItemPositionRequestCompletionHandler(
                    long clientId,
                    DateTimeOffset originalUpdatedAt
                ) : base(clientId, originalUpdatedAt)
                {
                }

                /// <summary>
                /// Selects the CalendarSetItemPosition member, or null when no rejected-id set was
                /// supplied.
                /// </summary>
                protected override HashSet<CalendarSetItemPositionId> SelectRejectedIds(
                    UserDataObjectIdSet rejectedIds
                ) => rejectedIds?.CalendarSetItemPosition;

                /// <summary>
                /// Null when the position record has no server id, otherwise a wrapped
                /// CalendarSetItemPositionId.
                /// </summary>
                protected override CalendarSetItemPositionId? SelectServerId(
                    CalendarSetItemPositionRealmObjectV1 data
                ) => data.ServerCalendarSetItemPositionId.HasValue
                    ? new CalendarSetItemPositionId(data.ServerCalendarSetItemPositionId.Value)
                    : (CalendarSetItemPositionId?)null;
            }
        }
    }

    /// <summary>
    /// Collector for daily reminder preference records. These reference no other synchronized
    /// objects, so their provider never resolves ids or returns false.
    /// </summary>
    public abstract class DailyReminderPreferenceRequestCollectorBase :
        SyncRequestCollectorBase<
            DailyReminderPreferenceRequest,
            DailyReminderPreferenceRealmObjectV1
        >
    {
        protected DailyReminderPreferenceRequestCollectorBase(
            [NotNull] IInboundSyncRepository repository
        ) : base(repository)
        { }

        protected override IReadOnlyCollection<DailyReminderPreferenceRealmObjectV1> GetAll()
            => this.Repository.GetAllDailyReminderPreferenceRealmObjects();

        protected override IReadOnlyCollection<DailyReminderPreferenceRealmObjectV1> GetNotSynchronized()
            => this.Repository.GetNotSynchronizedDailyReminderPreferenceRealmObjects();

        protected abstract class DailyReminderPreferenceRequestProviderBase :
            SyncRequestProvider<
                DailyReminderPreferenceRequest,
                DailyReminderPreferenceRealmObjectV1,
                DailyReminderPreferenceData
            >
        {
            protected DailyReminderPreferenceRequestProviderBase(
                [NotNull] DailyReminderPreferenceRealmObjectV1 data,
                [NotNull] IInboundSyncRepository repository,
                bool sendAll
            ) : base(data, sendAll, repository)
            {

            }

            /// <summary>
            /// True while the preference record has no server id.
            /// </summary>
            public override bool DemandsNewServerId
                => !this.Data.ServerDailyReminderPreferenceId.HasValue;

            public override bool AssignServerId(long id)
            {
                this.Data.ServerDailyReminderPreferenceId = id;
                return true;
            }

            protected override bool SetRequestProperties(
                DailyReminderPreferenceRequest request,
                IDataChangeSet<DailyReminderPreferenceData> changeSet
            )
            {
                // Needs an assigned server preference id, or .Value throws.
                request.DailyReminderPreferenceId = new DailyReminderPreferenceId(this.Data.ServerDailyReminderPreferenceId.Value);
                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.UserClientId)))
                {
                    // The raw user client id is wrapped in UserClientId directly. It is not looked
                    // up through the repository the way set and item references are.
                    request.UserClientId = new RequestProperty<UserClientId>(new UserClientId(this.Data.UserClientId));
                }
                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.IsEnabled)))
                {
                    // IsEnabled is nullable, so a null stored value is sent as a null property
                    // value.
                    request.IsEnabled = new RequestProperty<bool?>(this.Data.IsEnabled);
                }
                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.Ringtone)))
                {
                    // The ringtone string is copied as stored, including null or empty values.
                    request.Ringtone = new RequestProperty<string>(this.Data.Ringtone);
                }
                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.MarginMinutes)))
                {
                    // Stored minutes are converted by RealmConvert.IntToMarginMinutes. Any limits
                    // on allowed values are decided inside that conversion, not here.
                    request.MarginMinutes = new RequestProperty<MarginMinutes>(RealmConvert.IntToMarginMinutes(this.Data.MarginMinutes));
                }
                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.ClientCreatedAt)))
                {
                    request.ClientCreatedAt = new RequestProperty<JstClientDateTime>(RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.ClientCreatedAt));
                }
                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.ClientDeletedAt)))
                {
                    request.ClientDeletedAt = new RequestProperty<JstClientDateTime?>(this.Data.ClientDeletedAt.HasValue
                        ? RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.ClientDeletedAt.Value)
                        : default(JstClientDateTime?));
                }
                // The update time is sent unconditionally, as for every other kind in this file.
                request.ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.ClientUpdatedAt);
                return true;
            }

            /// <summary>
            /// Captures the preference's client id and update time when the request is built.
            /// </summary>
            protected override IInboundSyncCompletionHandler CreateCompletionHandler()
                => new DailyReminderPreferenceRequestCompletionHandler(this.Data.DailyReminderPreferenceId, this.Data.ClientUpdatedAt);

            protected class DailyReminderPreferenceRequestCompletionHandler
                :
                SyncRequestCompletionHandlerBase<
                    DailyReminderPreferenceRealmObjectV1, DailyReminderPreferenceId
                >
            {
                public DailyReminderPreferenceRequestCompletionHandler(
                    long clientId,
                    DateTimeOffset originalUpdatedAt
                ) : base(clientId, originalUpdatedAt)
                {
                }

                /// <summary>
                /// Selects the DailyReminderPreference member, or null when the rejected-id set is
                /// null.
                /// </summary>
                protected override HashSet<DailyReminderPreferenceId> SelectRejectedIds(
                    UserDataObjectIdSet rejectedIds
                ) => rejectedIds?.DailyReminderPreference;

                /// <summary>
                /// Null when the record has no server id, otherwise a wrapped
                /// DailyReminderPreferenceId.
                /// </summary>
                protected override DailyReminderPreferenceId? SelectServerId(
                    DailyReminderPreferenceRealmObjectV1 data
                ) => data.ServerDailyReminderPreferenceId.HasValue
                    ? new DailyReminderPreferenceId(data.ServerDailyReminderPreferenceId.Value)
                    : (DailyReminderPreferenceId?)null;
            }
        }
    }
}
