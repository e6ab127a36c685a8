/*
 * Realm-backed insert, update, soft-delete and query operations for three record kinds: calendar
 * sets, calendar set items and calendar set item positions. Item and position writes enforce
 * uniqueness of the (CalendarSetId, ItemType, ItemId) triple among records that are not
 * soft-deleted. Every update overwrites all stored fields from the data object and then marks the
 * record Modified for synchronization. Enumeration adds a not-deleted filter by default, hands the
 * filters to QueryRealm together with an id selector, and maps each row through ToData. Realm
 * requires the Add calls and property assignments here to run inside a write transaction, so
 * callers must open one first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Garvivik.Client.Diagnostics;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Realms;

namespace Garvivik.Client.Repositories.Defaults
{
    internal abstract partial class DefaultDbRepositoryBase : IDbRepository, IInboundSyncRepositoryImpl
    {
        #region Realm Operations (Calendar Set)

        #region Update

        /// <summary>
        /// Overwrites the user, name, attributes and timestamps of the calendar set whose primary
        /// key is data's CalendarSetId. If no such record exists, it throws ArgumentException. With
        /// insertIfNotExists set, it instead calls the InsertData overload for CalendarSetData and
        /// returns without touching any other state.
        /// </summary>
        protected void UpdateData([NotNull] CalendarSetData data, bool insertIfNotExists = false)
        {
            // ProfilerSession may be null, so profiling is optional; the using declaration
            // disposes the profile when the method exits, including when it throws.
            using var profile = ProfilerSession?
                .Profile("UpdateCalendarSetData", ProfilerCategory.RealmRawAccess);
            profile?.SetDescription($"{nameof(data)}={data}, {nameof(insertIfNotExists)}={insertIfNotExists}");

            // Realm.Find looks up by primary key, which is the raw long unwrapped from the typed
            // id.
            var obj = Realm.Find<CalendarSetRealmObjectV1>(ClientCalendarSetId.UnsafeGetValue(data.CalendarSetId));
            if (obj == null)
            {
                if (!insertIfNotExists)
                    throw new ArgumentException(data.CalendarSetId + " が見つかりませんでした。");

                InsertData(data);
                return;
            }

            obj.UserId            = UserId.UnsafeGetValue(data.UserId);
            obj.Name              = data.Name;
            obj.Attributes        = (int)data.Attributes;
            obj.ClientCreatedAt   = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt);
            obj.ClientUpdatedAt   = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt);
            // A null ClientDeletedAt in data clears any stored deletion mark, so this overwrite
            // can also restore a soft-deleted set.
            obj.ClientDeletedAt   = data.ClientDeletedAt.HasValue ? RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value) : default(DateTimeOffset?);
            // This is set unconditionally, so a record still in the NotAdded state also becomes
            // Modified after an update.
            obj.SynchronizationState = (int)SynchronizationState.Modified;
        }

        #endregion

        #region Get/Enumerate

        /// <summary>
        /// Filter that keeps only rows with no ClientDeletedAt. It is built on first access, stored
        /// in a static field and reused afterwards.
        /// </summary>
        private static System.Linq.Expressions.Expression<Func<CalendarSetRealmObjectV1, bool>> CalendarSetDeletedAtCheck
        {
            get
            {
                // x.ClientDeletedAt == null
                return _calendarSetDeletedAtCheck ??= x => x.ClientDeletedAt == default;
            }
        }

        /// <summary>
        /// Lambda mapping a row to its CalendarSetId, handed to QueryRealm as its last argument. It
        /// is cached in a static field in the same way as the deleted-at check.
        /// </summary>
        private static System.Linq.Expressions.Expression<Func<CalendarSetRealmObjectV1, long>> CalendarSetIdSelector
        {
            get { return _calendarSetIdSelector ??= x => x.CalendarSetId; }
        }

        /// <summary>
        /// Returns calendar sets matching filter, ordered by orderBy in orderMode. With
        /// ignoreDeleted true (the default), soft-deleted rows are excluded by adding
        /// CalendarSetDeletedAtCheck as a second filter. Rows are converted to CalendarSetData by
        /// ToData one at a time as the caller enumerates the result.
        /// </summary>
        protected IEnumerable<CalendarSetData> EnumerateCalendarSetData(
            System.Linq.Expressions.Expression<Func<CalendarSetRealmObjectV1, bool>> filter = null,
            System.Linq.Expressions.Expression<Func<CalendarSetRealmObjectV1, object>> orderBy = null,
            OrderMode orderMode = OrderMode.Ascending,
            bool ignoreDeleted = true
        )
        {
            using var profile = ProfilerSession?
                .Profile("EnumerateCalendarSetData", ProfilerCategory.RealmRawAccess);
            profile?.SetDescription($"{nameof(filter)}={filter?.Body.Describe()}, {nameof(orderBy)}={orderBy?.Body.Describe()}");
            // filter goes into the array even when it is null. With ignoreDeleted true, the array
            // is { filter, deleted-at check }; otherwise it is { filter }.
            System.Linq.Expressions.Expression<Func<CalendarSetRealmObjectV1, bool>>[]
                filters =
                    ignoreDeleted ?
                    new[] { filter, CalendarSetDeletedAtCheck } :
                    new[] { filter }
                ;

            return QueryRealm(filters, orderBy, orderMode, CalendarSetIdSelector).Select(x => x.ToData());
        }

        #endregion

        #endregion

        #region Realm Operations (CalendarSetItem)

        #region Insert

        /// <summary>
        /// Adds a new calendar set item and returns its id. A default CalendarSetItemId is replaced
        /// with a freshly issued one, and that id is written back into the caller's data object.
        /// The insert is refused when a live item already uses the same (CalendarSetId, ItemType,
        /// ItemId).
        /// </summary>
        protected ClientCalendarSetItemId InsertData([NotNull] CalendarSetItemData data)
        {
            using var profile = ProfilerSession?
                .Profile("InsertCalendarSetItemData", ProfilerCategory.RealmRawAccess);
            profile?.SetDescription($"{nameof(data)}={data}");

            // Assigning the id before the uniqueness check ensures the returned id and the stored
            // primary key are the same value.
            if (data.CalendarSetItemId == default)
                data.CalendarSetItemId = new ClientCalendarSetItemId(IssueAndGetId());

            // insert しようとしているレコードと (CalendarSetId, ItemType, ItemId) で衝突するデータがないか調べます。
            if ((GetCalendarSetItemDataByCalendarSetIdAndItemTypeAndItemIdOrNull(
                    data.CalendarSetId,
                    data.ItemType,
                    data.ItemId,
                    true
                )?.CalendarSetItemId).Select(x => x != default).GetValueOrDefault()
            )
            {
                // The lookup passes ignoreDeleted true, so a soft-deleted item with the same
                // triple does not block this insert; only a live match with a non-default id
                // throws.
                throw new InvalidOperationException("Unique constraint violation: CalendarSetId, ItemType, ItemId");
            }

            var realm = Realm;

            // A new item starts with no server id and in the NotAdded state. Color becomes an int
            // through RealmConvert.ColorToInt, or null when data has no color.
            var obj = new CalendarSetItemRealmObjectV1
            {
                CalendarSetItemId        = ClientCalendarSetItemId.UnsafeGetValue(data.CalendarSetItemId),
                ServerCalendarSetItemId  = null,
                CalendarSetId            = ClientCalendarSetId    .UnsafeGetValue(data.CalendarSetId),
                ItemType                 = (int)data.ItemType,
                ItemId                   = AnyOfObjectId<
                    ClientCalendarLabelDefinitionId,
                    ClientExternalCalendarId,
                    ClientProjectId,
                    ReadOnlyCalendarId
                >.UnsafeGetValue(data.ItemId),
                IsVisible                = data.IsVisible,
                Color                    = data.Color.HasValue ? RealmConvert.ColorToInt(data.Color.Value) : default(int?),
                ClientCreatedAt          = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt),
                ClientUpdatedAt          = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt),
                ClientDeletedAt          = data.ClientDeletedAt.HasValue ? RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value) : default(DateTimeOffset?),
                SynchronizationState     = (int)SynchronizationState.NotAdded
            };

            realm.Add(obj);
            // The id returned is the one in data after any issuing above, so the caller can use it
            // without reading data again.
            return data.CalendarSetItemId;
        }

        #endregion

        #region Update

        /// <summary>
        /// Overwrites every field of the existing item with data's values, then checks the
        /// uniqueness rule, then marks the item Modified. A missing record throws
        /// ArgumentException, unless insertIfNotExists is set, in which case the method delegates
        /// to InsertData, whose own uniqueness check applies.
        /// </summary>
        protected void UpdateData([NotNull] CalendarSetItemData data, bool insertIfNotExists = false)
        {
            using var profile = ProfilerSession?
                .Profile("UpdateCalendarSetItemData", ProfilerCategory.RealmRawAccess);
            profile?.SetDescription($"{nameof(data)}={data}, {nameof(insertIfNotExists)}={insertIfNotExists}");

            var obj = Realm.Find<CalendarSetItemRealmObjectV1>(ClientCalendarSetItemId.UnsafeGetValue(data.CalendarSetItemId));
            if (obj == null)
            {
                if (!insertIfNotExists)
                    throw new ArgumentException(data.CalendarSetItemId + " が見つかりませんでした。");

                InsertData(data);
                return;
            }

            // The fields, including the triple, are assigned before the uniqueness check. The
            // check therefore runs against the new values, and if it throws, these assignments
            // have already been made on the object.
            obj.CalendarSetId            = ClientCalendarSetId    .UnsafeGetValue(data.CalendarSetId);
            obj.ItemType                 = (int)data.ItemType;
            obj.ItemId                   = AnyOfObjectId<
                ClientCalendarLabelDefinitionId,
                ClientExternalCalendarId,
                ClientProjectId,
                ReadOnlyCalendarId
            >.UnsafeGetValue(data.ItemId);
            obj.IsVisible                = data.IsVisible;
            obj.Color                    = data.Color.HasValue ? RealmConvert.ColorToInt(data.Color.Value) : default(int?);
            obj.ClientCreatedAt          = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt);
            obj.ClientUpdatedAt          = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt);
            obj.ClientDeletedAt          = data.ClientDeletedAt.HasValue ? RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value) : default(DateTimeOffset?);

            // unique constraint violation check
            if ((GetCalendarSetItemDataByCalendarSetIdAndItemTypeAndItemIdOrNull(
                    data.CalendarSetId,
                    data.ItemType,
                    data.ItemId,
                    true
                )?.CalendarSetItemId).Select(x => x != data.CalendarSetItemId).GetValueOrDefault()
            )
            {
                throw new InvalidOperationException("Unique constraint violation: CalendarSetId, ItemType, ItemId");
            }

            // 変更が予期されるC#側プロパティへの値の再代入のたび synchronizationState == 1(INSERTED状態) への変更が打ち消されてしまう(C#の原理上避けられない処理)ので、
            // CalendarSetItemRealmObjectV1::SynchronizationState のC#側実装がインクリメントする形にしても、
            // データの変更が行われてもインクリメントされないという問題がある
            // それをさける目的で、ここで明示的に synchronizationState == 2(UPDATED状態) を代入するようにする
            obj.SynchronizationState     = (int)SynchronizationState.Modified;
        }

        #endregion

        #region Delete

        /// <summary>
        /// Soft-deletes an item by stamping both ClientUpdatedAt and ClientDeletedAt with updatedAt
        /// and marking the item Modified. The record stays in Realm, so enumeration with
        /// ignoreDeleted false still returns it.
        /// </summary>
        protected void DeleteCalendarSetItem(ClientCalendarSetItemId id, JstClientDateTime updatedAt)
        {
            using var profile = ProfilerSession?
                .Profile("DeleteCalendarSetItem", ProfilerCategory.RealmRawAccess);
            profile?.SetDescription($"{nameof(id)}={id}, {nameof(updatedAt)}={updatedAt}");
            var obj = Realm.Find<CalendarSetItemRealmObjectV1>(ClientCalendarSetItemId.UnsafeGetValue(id));
            // A missing id or an item that is already deleted returns silently. Repeating the call
            // therefore changes nothing and keeps the first deletion timestamp.
            if (obj == null || obj.ClientDeletedAt != null)
                return;

            // The same converted timestamp is used for both fields, so a deleted item's update
            // time equals its deletion time.
            var d = RealmConvert.JstClientDateTimeToDateTimeOffset(updatedAt);
            obj.ClientUpdatedAt = d;
            obj.ClientDeletedAt = d;
            // 変更が予期されるC#側プロパティへの値の再代入のたび synchronizationState == 1(INSERTED状態) への変更が打ち消されてしまう(C#の原理上避けられない処理)ので、
            // CalendarSetItemRealmObjectV1::SynchronizationState のC#側実装がインクリメントする形にしても、
            // データの変更が行われてもインクリメントされないという問題がある
            // それをさける目的で、ここで明示的に synchronizationState == 2(UPDATED状態) を代入するようにする
            obj.SynchronizationState     = (int)SynchronizationState.Modified;
        }

        #endregion

        #region Get/Enumerate

        /// <summary>
        /// Cached filter keeping only items with no ClientDeletedAt. It is used both by enumeration
        /// and by the triple lookup that backs the uniqueness checks.
        /// </summary>
        private static System.Linq.Expressions.Expression<Func<CalendarSetItemRealmObjectV1, bool>> CalendarSetItemDeletedAtCheck
        {
            get
            {
                // x.ClientDeletedAt == null
                return _calendarSetItemDeletedAtCheck ??= x => x.ClientDeletedAt == default;
            }
        }

        /// <summary>
        /// Cached lambda mapping an item row to its CalendarSetItemId, passed to QueryRealm.
        /// </summary>
        private static System.Linq.Expressions.Expression<Func<CalendarSetItemRealmObjectV1, long>> CalendarSetItemIdSelector
        {
            get { return _calendarSetItemIdSelector ??= x => x.CalendarSetItemId; }
        }

        /// <summary>
        /// Returns items matching filter, ordered by orderBy in orderMode, excluding soft-deleted
        /// ones unless ignoreDeleted is false. Each row is mapped to CalendarSetItemData by ToData
        /// as the caller enumerates.
        /// </summary>
        protected IEnumerable<CalendarSetItemData> EnumerateCalendarSetItemData(
            System.Linq.Expressions.Expression<Func<CalendarSetItemRealmObjectV1, bool>> filter = null,
            System.Linq.Expressions.Expression<Func<CalendarSetItemRealmObjectV1, object>> orderBy = null,
            OrderMode orderMode = OrderMode.Ascending,
            bool ignoreDeleted = true
        )
        {
            using var profile = ProfilerSession?
                .Profile("EnumerateCalendarSetItemData", ProfilerCategory.RealmRawAccess);
            profile?.SetDescription($"{nameof(filter)}={filter?.Body.Describe()}, {nameof(orderBy)}={orderBy?.Body.Describe()}");
            System.Linq.Expressions.Expression<Func<CalendarSetItemRealmObjectV1, bool>>[]
                filters =
                    ignoreDeleted ?
                    new[] { filter, CalendarSetItemDeletedAtCheck } :
                    new[] { filter }
                ;

            return QueryRealm(filters, orderBy, orderMode, CalendarSetItemIdSelector).Select(x => x.ToData());
        }

        /// <summary>
        /// Returns the item with the given calendar set, item type and item id, or null when
        /// QuerySingleRealm finds nothing. Live records only are considered unless ignoreDeleted is
        /// false. The insert and update methods in this file call it with true to enforce the
        /// uniqueness rule.
        /// </summary>
        protected CalendarSetItemData GetCalendarSetItemDataByCalendarSetIdAndItemTypeAndItemIdOrNull(
            ClientCalendarSetId calendarSetId,
            CalendarSetItemType itemType,
            AnyOfObjectId<
                ClientCalendarLabelDefinitionId,
                ClientExternalCalendarId,
                ClientProjectId,
                ReadOnlyCalendarId
            > itemId,
            bool ignoreDeleted = true)
        {
            using var profile = ProfilerSession?
                .Profile("GetCalendarSetItemDataByCalendarSetIdAndItemTypeAndItemIdOrNull", ProfilerCategory.RealmRawAccess);
            profile?.SetDescription($"{nameof(calendarSetId)}={calendarSetId}, {nameof(itemType)}={itemType}, {nameof(itemId)}={itemId}");
            // The typed ids and the enum are unwrapped into locals so the lambda compares the
            // stored primitive fields against plain captured values.
            var calendarSetId_     = ClientCalendarSetId.UnsafeGetValue(calendarSetId);
            var itemType_          = (int)itemType;
            var itemId_            = AnyOfObjectId<
                ClientCalendarLabelDefinitionId,
                ClientExternalCalendarId,
                ClientProjectId,
                ReadOnlyCalendarId
            >.UnsafeGetValue(itemId);

            // x.CalendarSetId == calendarSetId_ && x.ItemType == itemType_ && x.ItemId == itemId_
            System.Linq.Expressions.Expression<Func<CalendarSetItemRealmObjectV1, bool>> filter =
                x => x.CalendarSetId == calendarSetId_ && x.ItemType == itemType_ && x.ItemId == itemId_;
            // The triple filter always comes first; the deleted-at check is appended only when
            // ignoreDeleted is true.
            System.Linq.Expressions.Expression<Func<CalendarSetItemRealmObjectV1, bool>>[] filters =
                ignoreDeleted ?
                new[] { filter, CalendarSetItemDeletedAtCheck } :
                new[] { filter }
            ;

            return QuerySingleRealm(filters, false)?.ToData();
        }

        #endregion

        #endregion

        #region Realm Operations(CalendarSetItemPosition)

        #region Insert

        /// <summary>
        /// Adds a new position record and returns its id, following the same steps as the item
        /// insert. A default id is replaced with an issued one and written back into data, and the
        /// insert is refused when a live position already has the same (CalendarSetId, ItemType,
        /// ItemId).
        /// </summary>
        protected ClientCalendarSetItemPositionId InsertData([NotNull] CalendarSetItemPositionData data)
        {
            using var profile = ProfilerSession?
                .Profile("InsertCalendarSetItemPositionData", ProfilerCategory.RealmRawAccess);
            profile?.SetDescription($"{nameof(data)}={data}");

            if (data.CalendarSetItemPositionId == default)
                data.CalendarSetItemPositionId = new ClientCalendarSetItemPositionId(IssueAndGetId());

            // insert しようとしているレコードと (CalendarSetId, ItemType, ItemId) で衝突するデータがないか調べます。
            if ((GetCalendarSetItemPositionDataByCalendarSetIdAndItemTypeAndItemIdOrNull(
                    data.CalendarSetId,
                    data.ItemType,
                    data.ItemId,
                    true
                )?.CalendarSetItemPositionId).Select(x => x != default).GetValueOrDefault()
            )
            {
                // Soft-deleted positions are excluded by the lookup, so only a live position with
                // the same triple throws here.
                throw new InvalidOperationException("Unique constraint violation: CalendarSetId, ItemType, ItemId");
            }

            var realm = Realm;

            // A new position starts with no server id and in the NotAdded state, with Position
            // copied unchanged from data.
            var obj = new CalendarSetItemPositionRealmObjectV1
            {
                CalendarSetItemPositionId = ClientCalendarSetItemPositionId.UnsafeGetValue(data.CalendarSetItemPositionId),
                ServerCalendarSetItemPositionId = null,
                CalendarSetId = ClientCalendarSetId.UnsafeGetValue(data.CalendarSetId),
                ItemType = (int)data.ItemType,
                ItemId = AnyOfObjectId<
                    ClientCalendarLabelDefinitionId,
                    ClientExternalCalendarId,
                    ClientProjectId,
                    ReadOnlyCalendarId
                >.UnsafeGetValue(data.ItemId),
                Position = data.Position,
                ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt),
                ClientDeletedAt = data.ClientDeletedAt.HasValue ? RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value) : default(DateTimeOffset?),
                SynchronizationState = (int)SynchronizationState.NotAdded
            };

            realm.Add(obj);
            return data.CalendarSetItemPositionId;
        }

        #endregion

        #region Update

        /// <summary>
        /// Overwrites every field of the existing position, checks the triple against other live
        /// positions, then marks the position Modified. A missing record throws ArgumentException
        /// unless insertIfNotExists is set, in which case the method falls back to InsertData.
        /// </summary>
        protected void UpdateData([NotNull] CalendarSetItemPositionData data, bool insertIfNotExists = false)
        {
            using var profile = ProfilerSession?
                .Profile("UpdateCalendarSetItemPositionData", ProfilerCategory.RealmRawAccess);
            profile?.SetDescription($"{nameof(data)}={data}, {nameof(insertIfNotExists)}={insertIfNotExists}");

            var obj = Realm.Find<CalendarSetItemPositionRealmObjectV1>(ClientCalendarSetItemPositionId.UnsafeGetValue(data.CalendarSetItemPositionId));
            if (obj == null)
            {
                if (!insertIfNotExists)
                    throw new ArgumentException(data.CalendarSetItemPositionId + " が見つかりませんでした。");

                InsertData(data);
                return;
            }

            // As with items, these assignments happen before the uniqueness check, so the check
            // sees the new triple.
            obj.CalendarSetId = ClientCalendarSetId.UnsafeGetValue(data.CalendarSetId);
            obj.ItemType      = (int)data.ItemType;
            obj.ItemId        = AnyOfObjectId<
                ClientCalendarLabelDefinitionId,
                ClientExternalCalendarId,
                ClientProjectId,
                ReadOnlyCalendarId
            >.UnsafeGetValue(data.ItemId);
            obj.Position        = data.Position;
            obj.ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt);
            obj.ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt);
            obj.ClientDeletedAt = data.ClientDeletedAt.HasValue ? RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value) : default(DateTimeOffset?);

            // unique constraint violation check
            if ((GetCalendarSetItemPositionDataByCalendarSetIdAndItemTypeAndItemIdOrNull(
                    data.CalendarSetId,
                    data.ItemType,
                    data.ItemId,
                    true
                )?.CalendarSetItemPositionId).Select(x => x != data.CalendarSetItemPositionId).GetValueOrDefault()
            )
            {
                throw new InvalidOperationException("Unique constraint violation: CalendarSetId, ItemType, ItemId");
            }

            // 変更が予期されるC#側プロパティへの値の再代入のたび state == 1(INSERT状態) への変更が打ち消されてしまう(C#の原理上避けられない処理)ので、
            // CalendarSetItemPositionRealmObjectV1::State のC#側実装がインクリメントする形にしても、
            // データの変更が行われてもインクリメントされないという問題がある
            // それをさける目的で、ここで明示的に synchronizationState == 2(UPDATE状態) を代入するようにする
            obj.SynchronizationState = (int)SynchronizationState.Modified;
        }

        #endregion

        #region Get/Enumerate

        /// <summary>
        /// Cached filter keeping only positions with no ClientDeletedAt. It is shared by
        /// enumeration and the position triple lookup.
        /// </summary>
        private static System.Linq.Expressions.Expression<Func<CalendarSetItemPositionRealmObjectV1, bool>> CalendarSetItemPositionDeletedAtCheck
        {
            get
            {
                // x.ClientDeletedAt == null
                return _calendarSetItemPositionDeletedAtCheck ??= x => x.ClientDeletedAt == default;
            }
        }

        /// <summary>
        /// Cached lambda mapping a position row to its CalendarSetItemPositionId, passed to
        /// QueryRealm.
        /// </summary>
        private static System.Linq.Expressions.Expression<Func<CalendarSetItemPositionRealmObjectV1, long>> CalendarSetItemPositionIdSelector
        {
            get { return _calendarSetItemPositionIdSelector ??= x => x.CalendarSetItemPositionId; }
        }

        /// <summary>
        /// Returns positions matching filter, ordered by orderBy in orderMode, excluding
        /// soft-deleted ones by default. Rows are mapped to CalendarSetItemPositionData by ToData
        /// as the caller enumerates.
        /// </summary>
        protected IEnumerable<CalendarSetItemPositionData> EnumerateCalendarSetItemPositionData(
            System.Linq.Expressions.Expression<Func<CalendarSetItemPositionRealmObjectV1, bool>> filter = null,
            System.Linq.Expressions.Expression<Func<CalendarSetItemPositionRealmObjectV1, object>> orderBy = null,
            OrderMode orderMode = OrderMode.Ascending,
            bool ignoreDeleted = true
        )
        {
            using var profile = ProfilerSession?
                .Profile("EnumerateCalendarSetItemPositionData", ProfilerCategory.RealmRawAccess);
            profile?.SetDescription($"{nameof(filter)}={filter?.Body.Describe()}, {nameof(orderBy)}={orderBy?.Body.Describe()}");
            // filter is kept even when null; the deleted-at check is appended only when
            // ignoreDeleted is true.
            System.Linq.Expressions.Expression<Func<CalendarSetItemPositionRealmObjectV1, bool>>[]
                filters =
                    ignoreDeleted ?
                    new[] { filter, CalendarSetItemPositionDeletedAtCheck } :
                    new[] { filter }
                ;

            return QueryRealm(filters, orderBy, orderMode, CalendarSetItemPositionIdSelector).Select(x => x.ToData());
        }

        #endregion

        #endregion
    }
}
