/*
 * Stores and reads three kinds of per-user records (stamp set positions, stamp set statuses and
 * task family positions) in a Realm database as part of a partial repository class. Writes turn
 * the data objects into Realm objects by unwrapping typed ids, casting enums to int and converting
 * JST date-times to DateTimeOffset; reads go back through ToData. Records are soft-deleted through
 * ClientDeletedAt, and queries skip such rows unless told otherwise. Both position kinds enforce a
 * uniqueness rule among live rows on insert and update and record a SynchronizationState. Adding
 * objects or setting managed properties needs an open Realm write transaction, which callers must
 * provide.
 */
using Garvivik.Client.Diagnostics;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Realms;
using JetBrains.Annotations;
using IClock = Garvivik.Client.IClock;

namespace Garvivik.Client.Repositories.Defaults
{
    internal abstract partial class DefaultDbRepositoryBase : IDbRepository, IInboundSyncRepositoryImpl
    {
        #region UserStampSetPosition

        /// <summary>
        /// Inserts a stamp set position and returns its client id, which is either the caller's own
        /// id or a freshly issued one. The data object is changed in place when an id is issued, so
        /// the caller sees the same id afterwards.
        /// </summary>
        protected ClientUserStampSetPositionId InsertData([NotNull] UserStampSetPositionData data)
        {
            // When ProfilerSession is null the whole expression is null, and using on a null
            // resource does nothing, so profiling is optional and never affects the result.
            using (ProfilerSession?.Profile("InsertUserStampSetPositionData", ProfilerCategory.RealmRawAccess)
                ?.SetDescription($"{nameof(data)}={data}"))
            {
                // A default id means the caller left the id for this method to fill. For example,
                // if IssueAndGetId returns 42, data.UserStampSetPositionId becomes 42 and 42 is
                // returned.
                if (data.UserStampSetPositionId == default)
                    data.UserStampSetPositionId = new ClientUserStampSetPositionId(IssueAndGetId());
                // The pair (UserId, StampSetId) must be unique among rows whose ClientDeletedAt is
                // null. If such a row exists and its id is not default, the insert throws before
                // anything is added. If no row matches, GetValueOrDefault yields false and the
                // insert goes on.
                if ((GetUserStampSetPositionDataByUserIdAndStampSetIdOrNull(data.UserId,
                            data.StampSetId, true)?.UserStampSetPositionId)
                    .Select(x => x != default).GetValueOrDefault())
                    throw new InvalidOperationException("Unique constraint violation: UserId, StampSetId");
                // New rows have no server id yet and start as NotAdded, which marks them as
                // created locally and not yet synchronized.
                var o = new UserStampSetPositionRealmObjectV1
                {
                    UserStampSetPositionId = ClientUserStampSetPositionId.UnsafeGetValue(data
                        .UserStampSetPositionId),
                    ServerUserStampSetPositionId = null,
                    UserId = UserId.UnsafeGetValue(data.UserId),
                    StampSetId = StampSetId.UnsafeGetValue(data.StampSetId),
                    Position = data.Position,
                    Hidden = data.Hidden,
                    DownloadedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.DownloadedAt),
                    ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt),
                    ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt),
                    ClientDeletedAt = data.ClientDeletedAt != null
                        ? RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value)
                        : null as DateTimeOffset?,
                    SynchronizationState = (int)SynchronizationState.NotAdded
                };
                // Realm only accepts Add inside a write transaction, so the caller must have one
                // open.
                Realm.Add(o);

                // This returns the id held on data, which covers both the caller-supplied id and
                // the one issued above.
                return data.UserStampSetPositionId;
            }
        }

        /// <summary>
        /// Overwrites an existing stamp set position that is found by its client id. When the row
        /// is missing, it inserts instead if insertIfNotExists is set, and otherwise throws
        /// ArgumentException.
        /// </summary>
        protected void UpdateData([NotNull] UserStampSetPositionData data, bool insertIfNotExists = false)
        {
            using (ProfilerSession?.Profile("UpdateUserStampSetPositionData", ProfilerCategory.RealmRawAccess)
                ?.SetDescription($"{nameof(data)}={data}, {nameof(insertIfNotExists)}={insertIfNotExists}"))
            {
                // The lookup uses the primary key, so it finds the row whether or not it is
                // soft-deleted.
                var o = Realm.Find<UserStampSetPositionRealmObjectV1>(ClientUserStampSetPositionId.UnsafeGetValue(
                    data
                        .UserStampSetPositionId));
                if (o == null)
                {
                    // The insert path leaves the row as NotAdded rather than Modified, because the
                    // row was never stored before.
                    if (insertIfNotExists)
                    {
                        InsertData(data);
                        return;
                    }

                    throw new ArgumentException($"{data.UserStampSetPositionId} が見つかりませんでした。");
                }

                // ServerUserStampSetPositionId is not touched here, so an update keeps any server
                // id the row already has.
                o.UserId = UserId.UnsafeGetValue(data.UserId);
                o.StampSetId = StampSetId.UnsafeGetValue(data.StampSetId);
                o.Position = data.Position;
                o.Hidden = data.Hidden;
                o.DownloadedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.DownloadedAt);
                o.ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt);
                o.ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt);
                o.ClientDeletedAt = data.ClientDeletedAt != null
                    ? RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value)
                    : null as DateTimeOffset?;
                // The check runs after the new fields are written, so the query can see this same
                // row. It throws only when the live row holding the pair has a different id. For
                // example, when updating row 7 to a pair that live row 9 already holds, 9 != 7 and
                // the update throws. If the match is row 7 itself, it proceeds.
                if ((GetUserStampSetPositionDataByUserIdAndStampSetIdOrNull(data.UserId, data.StampSetId, true)
                        ?.UserStampSetPositionId)
                    .Select(x => x != data.UserStampSetPositionId).GetValueOrDefault())
                    throw new InvalidOperationException("Unique constraint violation: UserId, StampSetId");
                // The row is marked Modified only after the uniqueness check passes.
                o.SynchronizationState = (int)SynchronizationState.Modified;
            }
        }

        /// <summary>
        /// The expression is built once on first access and cached in its backing field, so every
        /// query reuses the same expression tree. It keeps only rows that are not soft-deleted.
        /// </summary>
        private static Expression<Func<UserStampSetPositionRealmObjectV1, bool>>
            UserStampSetPositionDeletedAtCheck =>
            _userStampSetPositionDeletedAtCheck ??= x => x.ClientDeletedAt == null;

        /// <summary>
        /// This selector gives QueryRealm the primary key together with the ordering arguments.
        /// </summary>
        private static Expression<Func<UserStampSetPositionRealmObjectV1, long>>
            UserStampSetPositionIdSelector => _userStampSetPositionIdSelector ??= x => x.UserStampSetPositionId;

        /// <summary>
        /// Lists stamp set positions that match an optional filter, in the given order.
        /// Soft-deleted rows are excluded unless ignoreDeleted is false.
        /// </summary>
        protected IEnumerable<UserStampSetPositionData> EnumerateUserStampSetPositionData(
            Expression<Func<UserStampSetPositionRealmObjectV1, bool>> filter = null,
            Expression<Func<UserStampSetPositionRealmObjectV1, object>> orderBy = null,
            OrderMode orderMode = OrderMode.Ascending
            , bool ignoreDeleted = true)
        {
            // The using covers only the return statement. Because LINQ Select is deferred, ToData
            // runs as the caller enumerates, after the profiler scope has closed. The caller's
            // filter goes into the array even when it is null.
            using (ProfilerSession?.Profile("EnumerateUserStampSetPositionData",
                    ProfilerCategory.RealmRawAccess)?
                .SetDescription($"{nameof(filter)}={filter?.Body.Describe()}, " +
                                $"{nameof(orderBy)}={orderBy?.Body.Describe()}"))
                return QueryRealm(
                        ignoreDeleted
                            ? new[]
                            {
                                filter, UserStampSetPositionDeletedAtCheck,
                            }
                            : new[] {filter},
                        orderBy,
                        orderMode,
                        UserStampSetPositionIdSelector)
                    .Select(x => x.ToData());
        }

        /// <summary>
        /// Returns the live position for a stamp set, with no user condition in the filter, or null
        /// when QuerySingleRealm finds nothing.
        /// </summary>
        protected UserStampSetPositionData GetUserStampSetPositionDataByStampSetIdOrNull(StampSetId stampSetId,
            bool ignoreDeleted = true)
        {
            using (ProfilerSession?.Profile("GetUserStampSetPositionDataByStampSetIdOrNull",
                    ProfilerCategory.RealmRawAccess)
                ?.SetDescription($"{nameof(stampSetId)}={stampSetId}"))
            {
                // The id is unwrapped into a local first, so the expression compares the stored
                // field against a plain captured value instead of calling UnsafeGetValue inside
                // the tree.
                var stampSetId_ = StampSetId.UnsafeGetValue(stampSetId);
                Expression<Func<UserStampSetPositionRealmObjectV1, bool>> filter = x => x.StampSetId == stampSetId_;
                return QuerySingleRealm<UserStampSetPositionRealmObjectV1>(ignoreDeleted
                        ? new[]
                        {
                            filter, UserStampSetPositionDeletedAtCheck,
                        }
                        : new[] {filter}
                )?.ToData();
            }
        }

        /// <summary>
        /// Looks up the position for one user and stamp set pair. The insert and update methods use
        /// it to enforce pair uniqueness, always with ignoreDeleted true, so soft-deleted rows
        /// never block a pair.
        /// </summary>
        private UserStampSetPositionData GetUserStampSetPositionDataByUserIdAndStampSetIdOrNull(UserId userId,
            StampSetId stampSetId, bool ignoreDeleted = true)
        {
            using (ProfilerSession?.Profile("GetUserStampSetPositionDataByUserIdAndStampSetIdOrNull",
                    ProfilerCategory.RealmRawAccess)
                ?.SetDescription($"{nameof(userId)}={userId}, " +
                                 $"{nameof(stampSetId)}={stampSetId}"))
            {
                var userId_ = UserId.UnsafeGetValue(userId);
                var stampSetId_ = StampSetId.UnsafeGetValue(stampSetId);
                Expression<Func<UserStampSetPositionRealmObjectV1, bool>> filter = x =>
                    x.UserId == userId_ &&
                    x.StampSetId == stampSetId_;
                return QuerySingleRealm<UserStampSetPositionRealmObjectV1>(ignoreDeleted
                        ? new[]
                        {
                            filter, UserStampSetPositionDeletedAtCheck,
                        }
                        : new[] {filter}
                )?.ToData();
            }
        }

        #endregion

        #region UserStampSetStatus

        /// <summary>
        /// Inserts a stamp set status and returns its client id, issuing one into data when the id
        /// is default. Unlike the position methods it runs no uniqueness check and sets no
        /// SynchronizationState.
        /// </summary>
        protected ClientUserStampSetStatusId InsertData([NotNull] UserStampSetStatusData data)
        {
            using (ProfilerSession?.Profile("InsertUserStampSetStatusData", ProfilerCategory.RealmRawAccess)
                ?.SetDescription($"{nameof(data)}={data}"))
            {
                // Same id issuing as for positions: a default id is replaced in place on data by
                // IssueAndGetId.
                if (data.UserStampSetStatusId == default)
                    data.UserStampSetStatusId = new ClientUserStampSetStatusId(IssueAndGetId());
                // ActivatedAt and UsableUntil are converted as server JST times, while the Client*
                // stamps use the client conversion. Enums are stored as int, and the optional
                // commodity and SKU ids stay null when absent.
                var o = new UserStampSetStatusRealmObjectV1
                {
                    UserStampSetStatusId = ClientUserStampSetStatusId.UnsafeGetValue(data.UserStampSetStatusId),
                    ServerUserStampSetStatusId = null,
                    UserId = UserId.UnsafeGetValue(data.UserId),
                    StampSetId = StampSetId.UnsafeGetValue(data.StampSetId),
                    Name = data.Name,
                    Reason = (int)data.Reason,
                    StampSetCommodityId = data.StampSetCommodityId != null
                        ? StampSetCommodityId.UnsafeGetValue(data.StampSetCommodityId.Value)
                        : null as int?,
                    StampSetCommoditySKUId = data.StampSetCommoditySKUId != null
                        ? StampSetCommoditySKUId.UnsafeGetValue(data.StampSetCommoditySKUId.Value)
                        : null as int?,
                    ActivatedAt = RealmConvert.JstServerDateTimeToDateTimeOffset(data.ActivatedAt),
                    Status = (int)data.Status,
                    UsableUntil =
                    data.UsableUntil != null
                        ? RealmConvert.JstServerDateTimeToDateTimeOffset(data.UsableUntil.Value)
                        : null as DateTimeOffset?,
                    ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt),
                    ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt),
                    ClientDeletedAt =
                        data.ClientDeletedAt != null
                            ? RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value)
                            : null as DateTimeOffset?
                };
                // Like the other inserts, this needs an open write transaction.
                Realm.Add(o);

                return data.UserStampSetStatusId;
            }
        }

        /// <summary>
        /// This is the cached soft-delete filter for status rows, built on first access.
        /// </summary>
        private static Expression<Func<UserStampSetStatusRealmObjectV1, bool>>
            UserStampSetStatusDeletedAtCheck =>
            _userStampSetStatusDeletedAtCheck ??= x => x.ClientDeletedAt == null;

        /// <summary>
        /// This is the primary key selector that is passed to QueryRealm for status rows.
        /// </summary>
        private static Expression<Func<UserStampSetStatusRealmObjectV1, long>>
            UserStampSetStatusIdSelector => _userStampSetStatusIdSelector ??= x => x.UserStampSetStatusId;

        /// <summary>
        /// Lists a user's statuses, always without soft-deleted rows, narrowed further by an
        /// optional filter and sorted by orderBy.
        /// </summary>
        protected IEnumerable<UserStampSetStatusData> EnumerateUserStampSetStatusDataByUserId(UserId userId,
            Expression<Func<UserStampSetStatusRealmObjectV1, bool>> filter = null,
            Expression<Func<UserStampSetStatusRealmObjectV1, object>> orderBy = null,
            OrderMode orderMode = OrderMode.Ascending)
        {
            using (ProfilerSession?.Profile("EnumerateUserStampSetStatusDataByUserId",
                    ProfilerCategory.RealmRawAccess)?.SetDescription($"{nameof(userId)}={userId}, " +
                                                                     $"{nameof(filter)}={filter?.Body.Describe()}, " +
                                                                     $"{nameof(orderBy)}={orderBy?.Body.Describe()}"))
            {
                var userId_ = UserId.UnsafeGetValue(userId);
                // The user condition, the caller's filter (possibly null) and the soft-delete
                // check are all passed in one array. ToData is deferred until enumeration, as in
                // the position listing.
                return QueryRealm(new[]
                        {
                            x => x.UserId == userId_,
                            filter,
                            UserStampSetStatusDeletedAtCheck
                        },
                        orderBy,
                        orderMode,
                        UserStampSetStatusIdSelector)
                    .Select(x => x.ToData());
            }
        }

        #endregion

        #region UserTaskFamilyPosition

        /// <summary>
        /// Inserts a task family position and returns its client id, issuing one into data when the
        /// id is default.
        /// </summary>
        protected ClientUserTaskFamilyPositionId InsertData([NotNull] UserTaskFamilyPositionData data)
        {
            using (ProfilerSession?.Profile("InsertUserTaskFamilyPositionData", ProfilerCategory.RealmRawAccess)
                ?.SetDescription($"{nameof(data)}={data}"))
            {
                if (data.UserTaskFamilyPositionId == default)
                    data.UserTaskFamilyPositionId = new ClientUserTaskFamilyPositionId(IssueAndGetId());
                // The uniqueness key is (UserId, TaskFamilyType, TaskFamilyId) among live rows,
                // and ProjectId is not part of it. A found row with a non-default id makes the
                // insert throw before Add.
                if ((GetUserTaskFamilyPositionDataByUserIdAndTaskFamilyTypeAndTaskFamilyIdOrNull(data.UserId,
                        data.TaskFamilyType, data.TaskFamilyId, true)?.UserTaskFamilyPositionId)
                    .Select(x => x != default).GetValueOrDefault())
                    throw new InvalidOperationException(
                        "Unique constraint violation: UserId, TaskFamilyType, TaskFamilyId");
                // TaskFamilyId holds one of three id kinds, unwrapped to its raw value.
                // TaskFamilyType is stored beside it as an int, so equal raw ids of different
                // kinds stay distinct in the key.
                var o = new UserTaskFamilyPositionRealmObjectV1
                {
                    UserTaskFamilyPositionId = ClientUserTaskFamilyPositionId.UnsafeGetValue(data
                        .UserTaskFamilyPositionId),
                    ServerUserTaskFamilyPositionId = null,
                    UserId = UserId.UnsafeGetValue(data.UserId),
                    ProjectId = ClientProjectId.UnsafeGetValue(data.ProjectId),
                    Position = data.Position,
                    TaskFamilyType = (int)data.TaskFamilyType,
                    TaskFamilyId = AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId>
                        .UnsafeGetValue(data.TaskFamilyId),
                    ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt),
                    ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt),
                    ClientDeletedAt = data.ClientDeletedAt != null
                        ? RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value)
                        : null as DateTimeOffset?,
                    SynchronizationState = (int)SynchronizationState.NotAdded
                };
                Realm.Add(o);

                return data.UserTaskFamilyPositionId;
            }
        }

        /// <summary>
        /// Overwrites a task family position found by primary key. Missing rows are inserted when
        /// insertIfNotExists is set, and otherwise it throws ArgumentException. The server id is
        /// left as it was.
        /// </summary>
        protected void UpdateData([NotNull] UserTaskFamilyPositionData data, bool insertIfNotExists = false)
        {
            using (ProfilerSession?.Profile("UpdateUserTaskFamilyPositionData", ProfilerCategory.RealmRawAccess)
                ?.SetDescription($"{nameof(data)}={data}, {nameof(insertIfNotExists)}={insertIfNotExists}"))
            {
                var o = Realm.Find<UserTaskFamilyPositionRealmObjectV1>(ClientUserTaskFamilyPositionId
                    .UnsafeGetValue(
                        data
                            .UserTaskFamilyPositionId));
                if (o == null)
                {
                    if (insertIfNotExists)
                    {
                        InsertData(data);
                        return;
                    }

                    throw new ArgumentException($"{data.UserTaskFamilyPositionId} が見つかりませんでした。");
                }

                // Setting properties on a managed Realm object also requires the caller's write
                // transaction.
                o.UserId = UserId.UnsafeGetValue(data.UserId);
                o.ProjectId = ClientProjectId.UnsafeGetValue(data.ProjectId);
                o.Position = data.Position;
                o.TaskFamilyType = (int)data.TaskFamilyType;
                o.TaskFamilyId =
                    AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId>
                        .UnsafeGetValue(data.TaskFamilyId);
                o.ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt);
                o.ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt);
                o.ClientDeletedAt = data.ClientDeletedAt != null
                    ? RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value)
                    : null as DateTimeOffset?;
                // As with stamp set positions, the check runs after the fields are written and
                // throws only when a different live row holds the same user, type and id triple.
                if ((GetUserTaskFamilyPositionDataByUserIdAndTaskFamilyTypeAndTaskFamilyIdOrNull(data.UserId,
                            data.TaskFamilyType, data.TaskFamilyId, true)
                        ?.UserTaskFamilyPositionId)
                    .Select(x => x != data.UserTaskFamilyPositionId).GetValueOrDefault())
                    throw new InvalidOperationException(
                        "Unique constraint violation: UserId, TaskFamilyType, TaskFamilyId");
                // The row becomes Modified only when the uniqueness check has passed.
                o.SynchronizationState = (int)SynchronizationState.Modified;
            }
        }

        /// <summary>
        /// This is the cached soft-delete filter for task family position rows.
        /// </summary>
        private static Expression<Func<UserTaskFamilyPositionRealmObjectV1, bool>>
            UserTaskFamilyPositionDeletedAtCheck =>
            _userTaskFamilyPositionDeletedAtCheck ??= x => x.ClientDeletedAt == null;

        /// <summary>
        /// This is the cached primary key selector for task family position rows.
        /// </summary>
        private static Expression<Func<UserTaskFamilyPositionRealmObjectV1, long>>
            UserTaskFamilyPositionIdSelector => _userTaskFamilyPositionIdSelector ??= x => x.UserTaskFamilyPositionId;

        #endregion
    }
}
