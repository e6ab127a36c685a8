/*
 * Reads and writes Realm rows for attachment file sets, calendars, calendar label definitions and
 * calendar sets, mapping between the *Data models and the *RealmObjectV1 rows. Single lookups go
 * by primary key through Realm.Find and turn the row into data with ToData. Enumerations build an
 * array of predicates, optionally adding a check that hides rows with ClientDeletedAt set, and
 * hand it to QueryRealm with a key selector. Inserts issue a new id when the caller left it
 * default and mark rows NotAdded, while updates and the soft delete mark them Modified. Writes use
 * Realm.Add or setters on managed objects, so callers must be inside a Realm write transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using JetBrains.Annotations;
using Garvivik.Client.Diagnostics;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Realms;

namespace Garvivik.Client.Repositories.Defaults
{
    // ReSharper disable once ClassNeverInstantiated.Global
    // ReSharper disable once InconsistentNaming
    internal abstract partial class DefaultDbRepositoryBase : IDbRepository, IInboundSyncRepositoryImpl
    {
        /// <summary>
        /// Returns null when no row has this key, and also when the row is soft-deleted and
        /// nullIfDeleted is true. For a row whose ClientDeletedAt is set, the default call gives
        /// null, while passing false gives its data.
        /// </summary>
        protected AttachmentFileSetData? GetAttachmentFileSetDataOrNull(ClientAttachmentFileSetId id, bool nullIfDeleted = true)
        {
            // When ProfilerSession is null, __block is null, the using disposes nothing and the
            // description below is skipped; the same pattern opens every profiled method here.
            using var __block = ProfilerSession?.Profile(nameof(GetAttachmentFileSetDataOrNull), ProfilerCategory.RealmRawAccess);
            __block?.SetDescription($"{nameof(id)}={id}, {nameof(nullIfDeleted)}={nullIfDeleted}");

            // UnsafeGetValue unwraps the typed id into the raw key stored in the row; Realm.Find
            // returns null when no row has that primary key.
            var data = Realm.Find<AttachmentFileSetRealmObjectV1>(ClientAttachmentFileSetId.UnsafeGetValue(id));
            return (data != null && (!nullIfDeleted || data.ClientDeletedAt == null)) ? data.ToData() : null;
        }

        /// <summary>
        /// throwIfDeleted is passed straight through as nullIfDeleted. With true, a soft-deleted
        /// row comes back null and so raises the ArgumentException below; with false it is returned
        /// like a live row.
        /// </summary>
        [NotNull]
        protected AttachmentFileSetData GetAttachmentFileSetData(ClientAttachmentFileSetId id, bool throwIfDeleted = true)
        {
            var v = GetAttachmentFileSetDataOrNull(id, throwIfDeleted);
            if (v == null) throw new ArgumentException($"{id} が見つかりませんでした。");
            return v;
        }

        #pragma warning disable format
        /// <summary>
        /// Each expression is built on first access through ??= and reused afterwards, so every
        /// enumeration shares one instance rather than building a new lambda per call.
        /// </summary>
        private static Expression<Func<AttachmentFileSetRealmObjectV1, bool>> AttachmentFileSetDeletedAtCheck =>
            _attachmentFileSetDeletedAtCheck ??= x => x.ClientDeletedAt == null;
        private static Expression<Func<AttachmentFileSetRealmObjectV1, long>> AttachmentFileSetIdSelector =>
            _attachmentFileSetIdSelector ??= x => x.AttachmentFileSetId;
        #pragma warning restore

        /// <summary>
        /// filter narrows the rows and orderBy with orderMode sorts them, while ignoreDeleted true
        /// drops rows that have ClientDeletedAt set. The Select is deferred, so ToData runs only as
        /// the caller enumerates the result.
        /// </summary>
        protected IEnumerable<AttachmentFileSetData> EnumerateAttachmentFileSetData(
            Expression<Func<AttachmentFileSetRealmObjectV1, bool>>? filter = null,
            Expression<Func<AttachmentFileSetRealmObjectV1, object>>? orderBy = null,
            OrderMode orderMode = OrderMode.Ascending, bool ignoreDeleted = true)
        {
            using var __block = ProfilerSession?.Profile(nameof(EnumerateAttachmentFileSetData), ProfilerCategory.RealmRawAccess);
            __block?.SetDescription($"{nameof(filter)}={filter?.Body.Describe()}, {nameof(orderBy)}={orderBy?.Body.Describe()}");

            // filter may be null, yet it keeps its slot in the array; with ignoreDeleted true the
            // array holds two entries (filter and the deleted check), otherwise only filter.
            var preprocessExpressions = ignoreDeleted
                ? new Expression<Func<AttachmentFileSetRealmObjectV1, bool>>?[] { filter, AttachmentFileSetDeletedAtCheck }
                : new Expression<Func<AttachmentFileSetRealmObjectV1, bool>>?[] { filter };
            return this
                .QueryRealm(preprocessExpressions, orderBy, orderMode, AttachmentFileSetIdSelector)
                .Select(x => x.ToData());
        }

        /// <summary>
        /// Stores a new calendar row from data and returns its id.
        /// </summary>
        [NotNull]
        protected ClientCalendarId InsertData([NotNull] CalendarData data)
        {
            using var __block = ProfilerSession?.Profile("InsertCalendarData", ProfilerCategory.RealmRawAccess);
            __block?.SetDescription($"{nameof(data)}={data}");

            // A default id is replaced by a freshly issued one and written back into the caller's
            // data object, so after the call data.CalendarId holds the stored key.
            if (data.CalendarId == default) data.CalendarId = new ClientCalendarId(IssueAndGetId());
            // The new row has no server id yet and starts as NotAdded; a null ClientDeletedAt on
            // data stays null, while a set value is converted like the other timestamps.
            Realm.Add(new CalendarRealmObjectV1
            {
                CalendarId = ClientCalendarId.UnsafeGetValue(data.CalendarId),
                ServerCalendarId = null,
                Name = data.Name,
                DefaultColor = RealmConvert.ColorToInt(data.DefaultColor),
                Attributes = (int) data.Attributes,
                ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt),
                ClientDeletedAt = data.ClientDeletedAt.HasValue ? RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value) : (DateTimeOffset?) null,
                SynchronizationState = (int) SynchronizationState.NotAdded,
            });
            // Returns the same id now stored on data, whether the caller supplied it or it was
            // issued above.
            return data.CalendarId;
        }

        /// <summary>
        /// A missing key throws ArgumentException unless insertIfNotExists is true, in which case
        /// the call delegates to InsertData and the row ends up NotAdded rather than Modified.
        /// </summary>
        protected void UpdateData([NotNull] CalendarData data, bool insertIfNotExists = false)
        {
            using var __block = ProfilerSession?.Profile("UpdateCalendarData", ProfilerCategory.RealmRawAccess);
            __block?.SetDescription($"{nameof(data)}={data}, {nameof(insertIfNotExists)}={insertIfNotExists}");

            var row = Realm.Find<CalendarRealmObjectV1>(ClientCalendarId.UnsafeGetValue(data.CalendarId));
            if (row == null && !insertIfNotExists) throw new ArgumentException($"{data.CalendarId} が見つかりませんでした。");
            if (row == null)
            {
                InsertData(data);
                return;
            }

            // Every mapped column is overwritten from data, including ClientCreatedAt and
            // ClientDeletedAt, so passing a null ClientDeletedAt clears an earlier soft delete.
            row.Name = data.Name;
            row.DefaultColor = RealmConvert.ColorToInt(data.DefaultColor);
            row.Attributes = (int) data.Attributes;
            row.ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt);
            row.ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt);
            row.ClientDeletedAt = data.ClientDeletedAt.HasValue ? RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value) : (DateTimeOffset?) null;
            // The state becomes Modified regardless of the state the row had before.
            row.SynchronizationState = (int) SynchronizationState.Modified;
        }

        #pragma warning disable format
        private static Expression<Func<CalendarRealmObjectV1, bool>> CalendarDeletedAtCheck =>
            _calendarDeletedAtCheck ??= x => x.ClientDeletedAt == null;
        private static Expression<Func<CalendarRealmObjectV1, long>> CalendarIdSelector =>
            _calendarIdSelector ??= x => x.CalendarId;
        #pragma warning restore

        /// <summary>
        /// Works like EnumerateAttachmentFileSetData for calendar rows: optional filter and sort,
        /// soft-deleted rows hidden unless ignoreDeleted is false, and a deferred ToData
        /// projection.
        /// </summary>
        protected IEnumerable<CalendarData> EnumerateCalendarData(
            Expression<Func<CalendarRealmObjectV1, bool>>? filter = null,
            Expression<Func<CalendarRealmObjectV1, object>>? orderBy = null,
            OrderMode orderMode = OrderMode.Ascending, bool ignoreDeleted = true)
        {
            using var __block = ProfilerSession?.Profile(nameof(EnumerateCalendarData), ProfilerCategory.RealmRawAccess);
            __block?.SetDescription($"{nameof(filter)}={filter?.Body.Describe()}, {nameof(orderBy)}={orderBy?.Body.Describe()}");

            var preprocessExpressions = ignoreDeleted
                ? new Expression<Func<CalendarRealmObjectV1, bool>>?[] { filter, CalendarDeletedAtCheck }
                : new Expression<Func<CalendarRealmObjectV1, bool>>?[] { filter };
            return this
                .QueryRealm(preprocessExpressions, orderBy, orderMode, CalendarIdSelector)
                .Select(x => x.ToData());
        }

        /// <summary>
        /// Stores a new label definition row tied to data.CalendarId and returns its id; a default
        /// id is issued and written back into data, just as for calendars.
        /// </summary>
        [NotNull]
        protected ClientCalendarLabelDefinitionId InsertData([NotNull] CalendarLabelDefinitionData data)
        {
            using var __block = ProfilerSession?.Profile("InsertCalendarLabelDefinitionData", ProfilerCategory.RealmRawAccess);
            __block?.SetDescription($"{nameof(data)}={data}");

            if (data.CalendarLabelDefinitionId == default) data.CalendarLabelDefinitionId = new ClientCalendarLabelDefinitionId(IssueAndGetId());
            Realm.Add(new CalendarLabelDefinitionRealmObjectV1
            {
                CalendarLabelDefinitionId = ClientCalendarLabelDefinitionId.UnsafeGetValue(data.CalendarLabelDefinitionId),
                ServerCalendarLabelDefinitionId = null,
                CalendarId = ClientCalendarId.UnsafeGetValue(data.CalendarId),
                Name = data.Name,
                Color = RealmConvert.ColorToInt(data.Color),
                Attributes = (int) data.Attributes,
                ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt),
                ClientDeletedAt = data.ClientDeletedAt.HasValue ? RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value) : (DateTimeOffset?) null,
                SynchronizationState = (int) SynchronizationState.NotAdded,
            });
            return data.CalendarLabelDefinitionId;
        }

        /// <summary>
        /// Same contract as the calendar UpdateData: throw on a missing key unless
        /// insertIfNotExists, which delegates to InsertData instead.
        /// </summary>
        protected void UpdateData([NotNull] CalendarLabelDefinitionData data, bool insertIfNotExists = false)
        {
            using var __block = ProfilerSession?.Profile("UpdateCalendarLabelDefinitionData", ProfilerCategory.RealmRawAccess);
            __block?.SetDescription($"{nameof(data)}={data}, {nameof(insertIfNotExists)}={insertIfNotExists}");

            var row = Realm.Find<CalendarLabelDefinitionRealmObjectV1>(ClientCalendarLabelDefinitionId.UnsafeGetValue(data.CalendarLabelDefinitionId));
            if (row == null && !insertIfNotExists) throw new ArgumentException($"{data.CalendarLabelDefinitionId} が見つかりませんでした。");
            if (row == null)
            {
                InsertData(data);
                return;
            }

            // CalendarId is rewritten too, so an update can move a label definition to another
            // calendar.
            row.CalendarId = ClientCalendarId.UnsafeGetValue(data.CalendarId);
            row.Name = data.Name;
            row.Color = RealmConvert.ColorToInt(data.Color);
            row.Attributes = (int) data.Attributes;
            row.ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt);
            row.ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt);
            row.ClientDeletedAt = data.ClientDeletedAt.HasValue ? RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value) : (DateTimeOffset?) null;
            row.SynchronizationState = (int) SynchronizationState.Modified;
        }

        /// <summary>
        /// Soft delete: ClientUpdatedAt and ClientDeletedAt both get updatedAt and the row is
        /// marked Modified. A missing or already deleted row is left untouched, so repeating the
        /// call keeps the first deletion time and raises no error.
        /// </summary>
        protected void DeleteCalendarLabelDefinition(ClientCalendarLabelDefinitionId id, JstClientDateTime updatedAt)
        {
            using var __block = ProfilerSession?.Profile(nameof(DeleteCalendarLabelDefinition), ProfilerCategory.RealmRawAccess);
            __block?.SetDescription($"{nameof(id)}={id}, {nameof(updatedAt)}={updatedAt}");

            var row = Realm.Find<CalendarLabelDefinitionRealmObjectV1>(ClientCalendarLabelDefinitionId.UnsafeGetValue(id));
            if (row != null && row.ClientDeletedAt == null)
            {
                var value = RealmConvert.JstClientDateTimeToDateTimeOffset(updatedAt);
                row.ClientUpdatedAt = value;
                row.ClientDeletedAt = value;
                row.SynchronizationState = (int)SynchronizationState.Modified;
            }
        }

        /// <summary>
        /// Returns null for a missing key, and for a soft-deleted row when nullIfDeleted is true.
        /// </summary>
        protected CalendarLabelDefinitionData? GetCalendarLabelDefinitionDataOrNull(ClientCalendarLabelDefinitionId id, bool nullIfDeleted = true)
        {
            using var __block = ProfilerSession?.Profile(nameof(GetCalendarLabelDefinitionDataOrNull), ProfilerCategory.RealmRawAccess);
            __block?.SetDescription($"{nameof(id)}={id}, {nameof(nullIfDeleted)}={nullIfDeleted}");

            var data = Realm.Find<CalendarLabelDefinitionRealmObjectV1>(ClientCalendarLabelDefinitionId.UnsafeGetValue(id));
            return (data != null && (!nullIfDeleted || data.ClientDeletedAt == null)) ? data.ToData() : null;
        }

        /// <summary>
        /// Passes throwIfDeleted as nullIfDeleted, so with true a soft-deleted definition throws
        /// ArgumentException just like a missing one.
        /// </summary>
        [NotNull]
        protected CalendarLabelDefinitionData GetCalendarLabelDefinitionData(ClientCalendarLabelDefinitionId id, bool throwIfDeleted = true)
        {
            var v = GetCalendarLabelDefinitionDataOrNull(id, throwIfDeleted);
            if (v == null) throw new ArgumentException($"{id} が見つかりませんでした。");
            return v;
        }

        #pragma warning disable format
        private static Expression<Func<CalendarLabelDefinitionRealmObjectV1, bool>> CalendarLabelDefinitionDeletedAtCheck =>
            _calendarLabelDefinitionDeletedAtCheck ??= x => x.ClientDeletedAt == null;
        private static Expression<Func<CalendarLabelDefinitionRealmObjectV1, long>> CalendarLabelDefinitionIdSelector =>
            _calendarLabelDefinitionIdSelector ??= x => x.CalendarLabelDefinitionId;
        #pragma warning restore

        /// <summary>
        /// filter, sort and ignoreDeleted behave as in the other enumerations; converted data is
        /// produced lazily through ToData.
        /// </summary>
        protected IEnumerable<CalendarLabelDefinitionData> EnumerateCalendarLabelDefinitionData(
            Expression<Func<CalendarLabelDefinitionRealmObjectV1, bool>>? filter = null,
            Expression<Func<CalendarLabelDefinitionRealmObjectV1, object>>? orderBy = null,
            OrderMode orderMode = OrderMode.Ascending, bool ignoreDeleted = true)
        {
            using var __block = ProfilerSession?.Profile(nameof(EnumerateCalendarLabelDefinitionData), ProfilerCategory.RealmRawAccess);
            __block?.SetDescription($"{nameof(filter)}={filter?.Body.Describe()}, {nameof(orderBy)}={orderBy?.Body.Describe()}");

            var preprocessExpressions = ignoreDeleted
                ? new Expression<Func<CalendarLabelDefinitionRealmObjectV1, bool>>?[] { filter, CalendarLabelDefinitionDeletedAtCheck }
                : new Expression<Func<CalendarLabelDefinitionRealmObjectV1, bool>>?[] { filter };
            return this
                .QueryRealm(preprocessExpressions, orderBy, orderMode, CalendarLabelDefinitionIdSelector)
                .Select(x => x.ToData());
        }

        /// <summary>
        /// Restricts results to one calendar and always hides soft-deleted definitions, because
        /// this overload has no ignoreDeleted switch.
        /// </summary>
        protected IEnumerable<CalendarLabelDefinitionData> EnumerateCalendarLabelDefinitionDataByCalendarId(
            ClientCalendarId calendarId,
            Expression<Func<CalendarLabelDefinitionRealmObjectV1, bool>>? filter = null,
            Expression<Func<CalendarLabelDefinitionRealmObjectV1, object>>? orderBy = null,
            OrderMode orderMode = OrderMode.Ascending)
        {
            using var __block = ProfilerSession?.Profile(nameof(EnumerateCalendarLabelDefinitionDataByCalendarId), ProfilerCategory.RealmRawAccess);
            __block?.SetDescription($"{nameof(calendarId)}={calendarId}, {nameof(filter)}={filter?.Body.Describe()}, {nameof(orderBy)}={orderBy?.Body.Describe()}");

            // The id is unwrapped into a local long so the predicate compares the row's long
            // CalendarId column with a plain value captured by the lambda.
            var calendarId_ = ClientCalendarId.UnsafeGetValue(calendarId);
            // The array holds three predicates: the calendar match, the caller's filter (possibly
            // null) and the deleted check.
            return this
                .QueryRealm(new Expression<Func<CalendarLabelDefinitionRealmObjectV1, bool>>?[] { x => x.CalendarId == calendarId_, filter, CalendarLabelDefinitionDeletedAtCheck }, orderBy, orderMode, CalendarLabelDefinitionIdSelector)
                .Select(x => x.ToData());
        }
        
        /// <summary>
        /// Stores a new calendar set row owned by data.UserId; a default CalendarSetId is replaced
        /// by an issued id and written back into data.
        /// </summary>
        [NotNull]
        protected ClientCalendarSetId InsertData([NotNull] CalendarSetData data)
        {
            using var __block = ProfilerSession?.Profile("InsertCalendarSetData", ProfilerCategory.RealmRawAccess);
            __block?.SetDescription($"{nameof(data)}={data}");

            if (data.CalendarSetId == default) data.CalendarSetId = new ClientCalendarSetId(IssueAndGetId());
            // As with the other inserts, the row starts with no server id and NotAdded state, and
            // a null ClientDeletedAt stays null.
            Realm.Add(new CalendarSetRealmObjectV1
            {
                CalendarSetId = ClientCalendarSetId.UnsafeGetValue(data.CalendarSetId),
                ServerCalendarSetId = null,
                UserId = UserId.UnsafeGetValue(data.UserId),
                Name = data.Name,
                Attributes = (int) data.Attributes,
                ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt),
                ClientDeletedAt = data.ClientDeletedAt.HasValue ? RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value) : (DateTimeOffset?) null,
                SynchronizationState = (int) SynchronizationState.NotAdded,
            });
            // Returns the id now held on data, whether it was supplied or issued above.
            return data.CalendarSetId;
        }
    }
}
