/*
 * Reads and writes Realm rows for three per-user record kinds (schedule history, special object
 * references, stamp history) and converts between Realm objects and their data objects. Enumerate
 * methods join an optional caller filter with a not-deleted check and pass it to the shared
 * QueryRealm helper. Single lookups go through QuerySingleRealm. Insert and update write fields
 * onto Realm objects and enforce a uniqueness rule on (UserId, ObjectReferenceType) or (UserId,
 * StampId) by running the private lookups. Writes call Realm.Add or set managed properties
 * directly, so callers must already be inside a Realm write transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using JetBrains.Annotations;
using Garvivik.Client.Data;
using Garvivik.Client.Diagnostics;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Realms;

namespace Garvivik.Client.Repositories.Defaults
{
    internal abstract partial class DefaultDbRepositoryBase : IDbRepository, IInboundSyncRepositoryImpl
    {
        /// <summary>
        /// The profiler block is disposed when this method returns, but the Select is deferred, so
        /// ToData runs later during enumeration and is not timed here. When ignoreDeleted is true,
        /// the filter array also holds the deleted-at check; the filter entry itself may be null.
        /// </summary>
        protected IEnumerable<UserScheduleHistoryData> EnumerateUserScheduleHistoryData(Expression<Func<UserScheduleHistoryRealmObjectV1, bool>>? filter = null, Expression<Func<UserScheduleHistoryRealmObjectV1, object>>? orderBy = null, OrderMode orderMode = OrderMode.Ascending, bool ignoreDeleted = true)
        {
            using var profilerBlock = ProfilerSession?.Profile(nameof(EnumerateUserScheduleHistoryData), ProfilerCategory.RealmRawAccess);
            profilerBlock?.SetDescription($"filter={filter?.Body.Describe()}, orderBy={orderBy?.Body.Describe()}");

            return QueryRealm(ignoreDeleted ? new[] { filter, UserScheduleHistoryDeletedAtCheck } : new[] { filter }, orderBy, orderMode, UserScheduleHistoryIdSelector)
                .Select(x => x.ToData());
        }

        /// <summary>
        /// The expression tree is built on first access and cached in the static backing field by
        /// ??=, so every call shares one instance. A row counts as live only while ClientDeletedAt
        /// is still its default.
        /// </summary>
        private static Expression<Func<UserSpecialObjectReferenceRealmObjectV1, bool>> UserSpecialObjectReferenceDeletedAtCheck => _userSpecialObjectReferenceDeletedAtCheck ??= (x) => x.ClientDeletedAt == default;
        /// <summary>
        /// Passed to QueryRealm beside the ordering arguments; it selects the long primary key of
        /// the row.
        /// </summary>
        private static Expression<Func<UserSpecialObjectReferenceRealmObjectV1, long>> UserSpecialObjectReferenceIdSelector => _userSpecialObjectReferenceIdSelector ??= (x) => x.UserSpecialObjectReferenceId;

        /// <param name="orderBy">null の場合はモデル作成順。</param>
        protected IEnumerable<UserSpecialObjectReferenceData> EnumerateUserSpecialObjectReferenceData(Expression<Func<UserSpecialObjectReferenceRealmObjectV1, bool>>? filter = null, Expression<Func<UserSpecialObjectReferenceRealmObjectV1, object>>? orderBy = null, OrderMode orderMode = OrderMode.Ascending, bool ignoreDeleted = true)
        {
            using var profilerBlock = ProfilerSession?.Profile(nameof(EnumerateUserSpecialObjectReferenceData), ProfilerCategory.RealmRawAccess);
            profilerBlock?.SetDescription($"filter={filter?.Body.Describe()}, orderBy={orderBy?.Body.Describe()}");

            // Same composition as the other Enumerate methods, so soft-deleted rows are dropped
            // unless ignoreDeleted is false.
            return QueryRealm(ignoreDeleted ? new[] { filter, UserSpecialObjectReferenceDeletedAtCheck } : new[] { filter }, orderBy, orderMode, UserSpecialObjectReferenceIdSelector)
                .Select(x => x.ToData());
        }

        /// <summary>
        /// Matches on the reference type alone, not on user, so the row returned depends on what
        /// QuerySingleRealm does when more than one user's row matches.
        /// </summary>
        protected UserSpecialObjectReferenceData? GetUserSpecialObjectReferenceDataByObjectReferenceTypeOrNull(SpecialObjectReferenceType objectReferenceType, bool ignoreDeleted = true)
        {
            using var profilerBlock = ProfilerSession?.Profile(nameof(GetUserSpecialObjectReferenceDataByObjectReferenceTypeOrNull), ProfilerCategory.RealmRawAccess);
            profilerBlock?.SetDescription($"{nameof(objectReferenceType)}={objectReferenceType}");

            // The enum is cast into a local because the Realm column stores an int, and the
            // expression must compare int to int against a captured variable.
            var objectReferenceType_ = (int)objectReferenceType;
            return QuerySingleRealm<UserSpecialObjectReferenceRealmObjectV1>(ignoreDeleted ? new Expression<Func<UserSpecialObjectReferenceRealmObjectV1, bool>>[]
            {
                x => x.ObjectReferenceType == objectReferenceType_,
                UserSpecialObjectReferenceDeletedAtCheck,
            } : new Expression<Func<UserSpecialObjectReferenceRealmObjectV1, bool>>[]
            {
                x => x.ObjectReferenceType == objectReferenceType_,
            }, false)?.ToData();
        }
        /// <summary>
        /// Backs the uniqueness checks in InsertData and UpdateData. Both pass ignoreDeleted true,
        /// so soft-deleted rows never count as duplicates.
        /// </summary>
        private UserSpecialObjectReferenceData? GetUserSpecialObjectReferenceDataByUserIdAndObjectReferenceTypeOrNull(UserId userId, SpecialObjectReferenceType objectReferenceType, bool ignoreDeleted = true)
        {
            using var profilerBlock = ProfilerSession?.Profile(nameof(GetUserSpecialObjectReferenceDataByUserIdAndObjectReferenceTypeOrNull), ProfilerCategory.RealmRawAccess);
            profilerBlock?.SetDescription($"{nameof(userId)}={userId}, {nameof(objectReferenceType)}={objectReferenceType}");

            // Both keys are unwrapped into plain locals before the expression captures them, so
            // the query compares raw column values.
            var userId_ = userId.UnsafeGetValue();
            var objectReferenceType_ = (int)objectReferenceType;
            return QuerySingleRealm<UserSpecialObjectReferenceRealmObjectV1>(ignoreDeleted ? new Expression<Func<UserSpecialObjectReferenceRealmObjectV1, bool>>[]
            {
                x => x.UserId == userId_ && x.ObjectReferenceType == objectReferenceType_,
                UserSpecialObjectReferenceDeletedAtCheck,
            } : new Expression<Func<UserSpecialObjectReferenceRealmObjectV1, bool>>[]
            {
                x => x.UserId == userId_ && x.ObjectReferenceType == objectReferenceType_,
            }, false)?.ToData();
        }

        protected ClientUserSpecialObjectReferenceId InsertData([NotNull] UserSpecialObjectReferenceData data)
        {
            using var profilerBlock = ProfilerSession?.Profile("InsertUserSpecialObjectReferenceData", ProfilerCategory.RealmRawAccess);
            profilerBlock?.SetDescription($"{nameof(data)}={data}");

            // A default id is replaced with a freshly issued one. This writes back into the
            // caller's data object, so the caller sees the new id even if the method later throws.
            if (data.UserSpecialObjectReferenceId == default) data.UserSpecialObjectReferenceId = new ClientUserSpecialObjectReferenceId(IssueAndGetId());

            // If no live row exists, the lookup yields null and GetValueOrDefault gives false, so
            // the insert proceeds. A live row with the same user and type yields its non-default
            // id, which maps to true and triggers the throw.
            if ((GetUserSpecialObjectReferenceDataByUserIdAndObjectReferenceTypeOrNull(data.UserId, data.ObjectReferenceType, true)?.UserSpecialObjectReferenceId).Select(x => x != default).GetValueOrDefault()) throw new InvalidOperationException("Unique constraint violation: UserId, ObjectReferenceType");

            var realm = this.Realm;
            // The server-side id starts at default. Dates pass through the JST converter, and a
            // null ClientDeletedAt stays null.
            var realmObject = new UserSpecialObjectReferenceRealmObjectV1
            {
                UserSpecialObjectReferenceId = data.UserSpecialObjectReferenceId.UnsafeGetValue(),
                ServerUserSpecialObjectReferenceId = default,
                UserId = data.UserId.UnsafeGetValue(),
                ObjectReferenceType = (int)data.ObjectReferenceType,
                ObjectId = data.ObjectId.UnsafeGetValue(),
                ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt),
                ClientDeletedAt = data.ClientDeletedAt.HasValue ? RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value) : default(DateTimeOffset?),
            };
            // Passing false for update makes Realm reject an object whose primary key already
            // exists instead of overwriting it.
            realm.Add(realmObject, false);
            return data.UserSpecialObjectReferenceId;
        }

        /// <summary>
        /// With insertIfNotExists true, a missing row is handed to InsertData, including its id
        /// assignment and uniqueness check. Otherwise a missing id throws ArgumentException.
        /// </summary>
        protected void UpdateData([NotNull] UserSpecialObjectReferenceData data, bool insertIfNotExists = false)
        {
            using var profilerBlock = ProfilerSession?.Profile("UpdateUserSpecialObjectReferenceData", ProfilerCategory.RealmRawAccess);
            profilerBlock?.SetDescription($"{nameof(data)}={data}, {nameof(insertIfNotExists)}={insertIfNotExists}");

            var realmObject = Realm.Find<UserSpecialObjectReferenceRealmObjectV1>(data.UserSpecialObjectReferenceId.UnsafeGetValue());
            if (realmObject == null)
            {
                if (insertIfNotExists)
                {
                    InsertData(data);
                    return;
                }
                else throw new ArgumentException($"{data.UserSpecialObjectReferenceId} が見つかりませんでした。");
            }

            // Every mapped field is overwritten from data; partial updates are not supported. The
            // server-side id is the one field left untouched.
            realmObject.UserId = data.UserId.UnsafeGetValue();
            realmObject.ObjectReferenceType = (int)data.ObjectReferenceType;
            realmObject.ObjectId = data.ObjectId.UnsafeGetValue();
            realmObject.ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt);
            realmObject.ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt);
            realmObject.ClientDeletedAt = data.ClientDeletedAt.HasValue ? RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value) : default(DateTimeOffset?);

            // The check runs after the writes, so the query sees this row's new values. If only
            // this row matches, its own id comes back, the comparison is false, and nothing is
            // thrown. If the update sets ClientDeletedAt, this row drops out of the live lookup.
            if ((GetUserSpecialObjectReferenceDataByUserIdAndObjectReferenceTypeOrNull(data.UserId, data.ObjectReferenceType, true)?.UserSpecialObjectReferenceId).Select(x => x != data.UserSpecialObjectReferenceId).GetValueOrDefault()) throw new InvalidOperationException("Unique constraint violation: UserId, ObjectReferenceType");
        }

        /// <summary>
        /// Built once and cached like the other deleted-at checks. It keeps only stamp-history rows
        /// whose ClientDeletedAt is default.
        /// </summary>
        private static Expression<Func<UserStampHistoryRealmObjectV1, bool>> UserStampHistoryDeletedAtCheck => _userStampHistoryDeletedAtCheck ??= (x) => x.ClientDeletedAt == default;
        /// <summary>
        /// The long primary-key selector handed to QueryRealm for stamp-history queries.
        /// </summary>
        private static Expression<Func<UserStampHistoryRealmObjectV1, long>> UserStampHistoryIdSelector => _userStampHistoryIdSelector ??= (x) => x.UserStampHistoryId;

        /// <param name="orderBy">null の場合はモデル作成順。</param>
        protected IEnumerable<UserStampHistoryData> EnumerateUserStampHistoryData(Expression<Func<UserStampHistoryRealmObjectV1, bool>>? filter = null, Expression<Func<UserStampHistoryRealmObjectV1, object>>? orderBy = null, OrderMode orderMode = OrderMode.Ascending, bool ignoreDeleted = true)
        {
            using var profilerBlock = ProfilerSession?.Profile(nameof(EnumerateUserStampHistoryData), ProfilerCategory.RealmRawAccess);
            profilerBlock?.SetDescription($"filter={filter?.Body.Describe()}, orderBy={orderBy?.Body.Describe()}");

            // Same filter composition and deferred ToData mapping as the other Enumerate methods.
            return QueryRealm(ignoreDeleted ? new[] { filter, UserStampHistoryDeletedAtCheck } : new[] { filter }, orderBy, orderMode, UserStampHistoryIdSelector)
                .Select(x => x.ToData());
        }

        /// <summary>
        /// Filters by stamp only, across all users. The second argument to QuerySingleRealm is
        /// false here, as in every lookup in this class.
        /// </summary>
        protected UserStampHistoryData? GetUserStampHistoryDataByStampIdOrNull(StampId stampId, bool ignoreDeleted = true)
        {
            using var profilerBlock = ProfilerSession?.Profile(nameof(GetUserStampHistoryDataByStampIdOrNull), ProfilerCategory.RealmRawAccess);
            profilerBlock?.SetDescription($"{nameof(stampId)}={stampId}");

            var stampId_ = stampId.UnsafeGetValue();
            return QuerySingleRealm<UserStampHistoryRealmObjectV1>(ignoreDeleted ? new Expression<Func<UserStampHistoryRealmObjectV1, bool>>[]
            {
                x => x.StampId == stampId_,
                UserStampHistoryDeletedAtCheck,
            } : new Expression<Func<UserStampHistoryRealmObjectV1, bool>>[]
            {
                x => x.StampId == stampId_,
            }, false)?.ToData();
        }
        /// <summary>
        /// The live-row lookup that the stamp-history InsertData and UpdateData use to enforce one
        /// history row per user and stamp.
        /// </summary>
        private UserStampHistoryData? GetUserStampHistoryDataByUserIdAndStampIdOrNull(UserId userId, StampId stampId, bool ignoreDeleted = true)
        {
            using var profilerBlock = ProfilerSession?.Profile(nameof(GetUserStampHistoryDataByUserIdAndStampIdOrNull), ProfilerCategory.RealmRawAccess);
            profilerBlock?.SetDescription($"{nameof(userId)}={userId}, {nameof(stampId)}={stampId}");

            var userId_ = userId.UnsafeGetValue();
            var stampId_ = stampId.UnsafeGetValue();
            return QuerySingleRealm<UserStampHistoryRealmObjectV1>(ignoreDeleted ? new Expression<Func<UserStampHistoryRealmObjectV1, bool>>[]
            {
                x => x.UserId == userId_ && x.StampId == stampId_,
                UserStampHistoryDeletedAtCheck,
            } : new Expression<Func<UserStampHistoryRealmObjectV1, bool>>[]
            {
                x => x.UserId == userId_ && x.StampId == stampId_,
            }, false)?.ToData();
        }

        protected ClientUserStampHistoryId InsertData([NotNull] UserStampHistoryData data)
        {
            using var profilerBlock = ProfilerSession?.Profile("InsertUserStampHistoryData", ProfilerCategory.RealmRawAccess);
            profilerBlock?.SetDescription($"{nameof(data)}={data}");

            // Assigns an issued id into the caller's object when none was set, exactly as in the
            // special-reference insert.
            if (data.UserStampHistoryId == default) data.UserStampHistoryId = new ClientUserStampHistoryId(IssueAndGetId());

            // A live row with the same UserId and StampId makes this throw before anything is
            // added. Soft-deleted rows are ignored.
            if ((GetUserStampHistoryDataByUserIdAndStampIdOrNull(data.UserId, data.StampId, true)?.UserStampHistoryId).Select(x => x != default).GetValueOrDefault()) throw new InvalidOperationException("Unique constraint violation: UserId, StampId");

            var realm = this.Realm;
            // Unlike the special-reference insert, this one also converts LastUsedAt with the
            // user-time converter rather than the JST one, and marks the row NotAdded.
            var realmObject = new UserStampHistoryRealmObjectV1
            {
                UserStampHistoryId = data.UserStampHistoryId.UnsafeGetValue(),
                ServerUserStampHistoryId = default,
                UserId = data.UserId.UnsafeGetValue(),
                StampId = data.StampId.UnsafeGetValue(),
                LastUsedAt = RealmConvert.UserDateTimeToDateTimeOffset(data.LastUsedAt),
                ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt),
                ClientDeletedAt = data.ClientDeletedAt.HasValue ? RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value) : default(DateTimeOffset?),
                SynchronizationState = (int)SynchronizationState.NotAdded,
            };
            // Realm's update flag is false, so an existing primary key is an error rather than an
            // overwrite.
            realm.Add(realmObject, false);
            return data.UserStampHistoryId;
        }

        /// <summary>
        /// A missing row either goes to InsertData or raises ArgumentException. On the insert path
        /// the early return skips the Modified mark, so the new row keeps NotAdded.
        /// </summary>
        protected void UpdateData([NotNull] UserStampHistoryData data, bool insertIfNotExists = false)
        {
            using var profilerBlock = ProfilerSession?.Profile("UpdateUserStampHistoryData", ProfilerCategory.RealmRawAccess);
            profilerBlock?.SetDescription($"{nameof(data)}={data}, {nameof(insertIfNotExists)}={insertIfNotExists}");

            var realmObject = Realm.Find<UserStampHistoryRealmObjectV1>(data.UserStampHistoryId.UnsafeGetValue());
            if (realmObject == null)
            {
                if (insertIfNotExists)
                {
                    InsertData(data);
                    return;
                }
                else throw new ArgumentException($"{data.UserStampHistoryId} が見つかりませんでした。");
            }

            // Overwrites every mapped field, including LastUsedAt. The server id and
            // synchronization state are left for the lines below.
            realmObject.UserId = data.UserId.UnsafeGetValue();
            realmObject.StampId = data.StampId.UnsafeGetValue();
            realmObject.LastUsedAt = RealmConvert.UserDateTimeToDateTimeOffset(data.LastUsedAt);
            realmObject.ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt);
            realmObject.ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt);
            realmObject.ClientDeletedAt = data.ClientDeletedAt.HasValue ? RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value) : default(DateTimeOffset?);

            // Runs after the writes, so this row compares against its own id and passes when it is
            // the only live match. A different live row for the same user and stamp throws before
            // the state change below.
            if ((GetUserStampHistoryDataByUserIdAndStampIdOrNull(data.UserId, data.StampId, true)?.UserStampHistoryId).Select(x => x != data.UserStampHistoryId).GetValueOrDefault()) throw new InvalidOperationException("Unique constraint violation: UserId, StampId");

            // Set last, so it is reached only after the uniqueness check passes. The state becomes
            // Modified no matter what it was before, including NotAdded.
            realmObject.SynchronizationState = (int)SynchronizationState.Modified;
        }
    }
}
