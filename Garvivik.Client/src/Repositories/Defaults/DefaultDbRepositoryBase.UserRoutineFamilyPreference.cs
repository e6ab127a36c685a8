/*
 * Reads and writes local Realm records for user routine family preferences and user schedule
 * histories, and looks up read-only calendar preferences. Inserts fill in a missing id from
 * IssueAndGetId, copy the data object's fields onto a new Realm object, mark it NotAdded for sync
 * and add it. Updates find the object by primary key, overwrite its fields and mark it Modified,
 * or hand off to the insert when insertIfNotExists is set. Deletion is soft: a row stays stored
 * with ClientDeletedAt set, and lookups skip such rows by adding a deleted-at filter unless told
 * otherwise. Routine family preferences keep (UserId, RoutineFamilyType, RoutineFamilyId) unique
 * among live rows on both insert and update.
 */
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Garvivik.Client.Repositories.Defaults
{
    internal abstract partial class DefaultDbRepositoryBase : IDbRepository, IDisposable, IInboundSyncRepositoryImpl
    {
        /// <summary>
        /// Returns the single read-only calendar preference for the calendar id, across all users,
        /// as a data object, or null when QuerySingleRealm finds nothing; with ignoreDeleted left
        /// true, soft-deleted rows are excluded.
        /// </summary>
        protected UserReadOnlyCalendarPreferenceData? GetUserReadOnlyCalendarPreferenceDataByReadOnlyCalendarIdOrNull(ReadOnlyCalendarId readOnlyCalendarId, bool ignoreDeleted = true)
        {
            // ProfilerSession may be null, so the scope and its description are both
            // null-conditional; the using declaration keeps the scope open until the method
            // returns, so it times the whole query and conversion.
            using var _ = ProfilerSession?.Profile(nameof(GetUserReadOnlyCalendarPreferenceDataByReadOnlyCalendarIdOrNull), Diagnostics.ProfilerCategory.RealmRawAccess);
            _?.SetDescription($"readOnlyCalendarId={readOnlyCalendarId}");

            // The typed id is unwrapped into a local before the lambda is built, so the expression
            // tree compares the stored column with a captured plain value rather than calling
            // UnsafeGetValue inside the query.
            var readOnlyCalendarId_ = ReadOnlyCalendarId.UnsafeGetValue(readOnlyCalendarId);
            Expression<Func<UserReadOnlyCalendarPreferenceRealmObjectV1, bool>> filter = x => x.ReadOnlyCalendarId == readOnlyCalendarId_;
            // With ignoreDeleted true, the deleted-at check is passed as a second filter next to
            // the id filter; with false, soft-deleted rows can be returned too.
            Expression<Func<UserReadOnlyCalendarPreferenceRealmObjectV1, bool>>[] filters = ignoreDeleted ? new[] { filter, UserReadOnlyCalendarPreferenceDeletedAtCheck } : new[] { filter };
            return QuerySingleRealm(filters)?.ToData();
        }

        /// <summary>
        /// Same lookup as above, narrowed to one user, so it matches on both UserId and
        /// ReadOnlyCalendarId.
        /// </summary>
        private UserReadOnlyCalendarPreferenceData? GetUserReadOnlyCalendarPreferenceDataByUserIdAndReadOnlyCalendarIdOrNull(UserId userId, ReadOnlyCalendarId readOnlyCalendarId, bool ignoreDeleted = true)
        {
            using var _ = ProfilerSession?.Profile(nameof(GetUserReadOnlyCalendarPreferenceDataByUserIdAndReadOnlyCalendarIdOrNull), Diagnostics.ProfilerCategory.RealmRawAccess);
            _?.SetDescription($"userId={userId}, readOnlyCalendarId={readOnlyCalendarId}");

            var userId_ = UserId.UnsafeGetValue(userId);
            var readOnlyCalendarId_ = ReadOnlyCalendarId.UnsafeGetValue(readOnlyCalendarId);
            Expression<Func<UserReadOnlyCalendarPreferenceRealmObjectV1, bool>> filter = x => x.UserId == userId_ && x.ReadOnlyCalendarId == readOnlyCalendarId_;
            Expression<Func<UserReadOnlyCalendarPreferenceRealmObjectV1, bool>>[] filters = ignoreDeleted ? new[] { filter, UserReadOnlyCalendarPreferenceDeletedAtCheck } : new[] { filter };
            return QuerySingleRealm(filters)?.ToData();
        }

        /// <summary>
        /// Returns the id the row was stored under. When the caller passes a default id, a new one
        /// is issued and also written back into data, so the caller's object carries the stored id
        /// afterwards.
        /// </summary>
        protected ClientUserRoutineFamilyPreferenceId InsertData([NotNull] UserRoutineFamilyPreferenceData data)
        {
            using var _ = ProfilerSession?.Profile("InsertUserRoutineFamilyPreferenceData", Diagnostics.ProfilerCategory.RealmRawAccess);
            _?.SetDescription($"data={data}");

            // For example, data arriving with a default id gets IssueAndGetId's value, say 42,
            // which is used for the Realm primary key and returned.
            if (data.UserRoutineFamilyPreferenceId == default)
            {
                data.UserRoutineFamilyPreferenceId = new ClientUserRoutineFamilyPreferenceId(IssueAndGetId());
            }

            // 制約情報: 制約: UserId, RoutineFamilyType, RoutineFamilyId。
            if ((GetUserRoutineFamilyPreferenceDataByUserIdAndRoutineFamilyTypeAndRoutineFamilyIdOrNull(data.UserId, data.RoutineFamilyType, data.RoutineFamilyId, ignoreDeleted: true)?.UserRoutineFamilyPreferenceId).Select(x => x != default) == true)
            {
                // Reached when a live row with the same user, family type and family id already
                // has a non-default id; a null lookup result makes the comparison false. The id
                // issued above has already been written into data by then.
                throw new InvalidOperationException("Unique constraint violation: UserId, RoutineFamilyType, RoutineFamilyId");
            }

            var realm = Realm;
            // Server id stays null and the state is NotAdded because this row exists only locally
            // until sync assigns a server id.
            var item = new UserRoutineFamilyPreferenceRealmObjectV1
            {
                UserRoutineFamilyPreferenceId = ClientUserRoutineFamilyPreferenceId.UnsafeGetValue(data.UserRoutineFamilyPreferenceId),
                ServerUserRoutineFamilyPreferenceId = null,
                UserId = UserId.UnsafeGetValue(data.UserId),
                RoutineFamilyType = (int)data.RoutineFamilyType,
                RoutineFamilyId = AnyOfObjectId<ClientRoutineId, ClientAnomalyRoutineId>.UnsafeGetValue(data.RoutineFamilyId),
                Color = data.Color.Select(x => RealmConvert.ColorToInt(x)),
                IsStarred = data.IsStarred,
                ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt),
                ClientDeletedAt = data.ClientDeletedAt.Select(x => RealmConvert.JstClientDateTimeToDateTimeOffset(x)),
                SynchronizationState = (int)SynchronizationState.NotAdded,
            };

            // realm.Add is called with no write scope of its own, so the caller is expected to be
            // inside a Realm write transaction.
            realm.Add(item);
            return data.UserRoutineFamilyPreferenceId;
        }

        /// <summary>
        /// Overwrites every mapped field of the stored row except its id and server id. A missing
        /// row is inserted when insertIfNotExists is true, which leaves it in the NotAdded state
        /// rather than Modified; otherwise it throws ArgumentException naming the id.
        /// </summary>
        protected void UpdateData([NotNull] UserRoutineFamilyPreferenceData data, bool insertIfNotExists = false)
        {
            using var _ = ProfilerSession?.Profile("UpdateUserRoutineFamilyPreferenceData", Diagnostics.ProfilerCategory.RealmRawAccess);
            _?.SetDescription($"data={data}, insertIfNotExists={insertIfNotExists}");

            // Looks the row up by primary key, using the raw value of the client id.
            var item = Realm.Find<UserRoutineFamilyPreferenceRealmObjectV1>(ClientUserRoutineFamilyPreferenceId.UnsafeGetValue(data.UserRoutineFamilyPreferenceId));

            if (item is null)
            {
                if (insertIfNotExists)
                {
                    InsertData(data);
                    return;
                }
                else
                {
                    throw new ArgumentException(data.UserRoutineFamilyPreferenceId.ToString() + " が見つかりませんでした。");
                }
            }

            item.UserId = UserId.UnsafeGetValue(data.UserId);
            item.RoutineFamilyType = (int)data.RoutineFamilyType;
            item.RoutineFamilyId = AnyOfObjectId<ClientRoutineId, ClientAnomalyRoutineId>.UnsafeGetValue(data.RoutineFamilyId);
            item.Color = data.Color.Select(x => RealmConvert.ColorToInt(x));
            item.IsStarred = data.IsStarred;
            item.ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt);
            item.ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt);
            item.ClientDeletedAt = data.ClientDeletedAt.Select(x => RealmConvert.JstClientDateTimeToDateTimeOffset(x));
            // 再度検索条件を満たかチェック。
            if ((GetUserRoutineFamilyPreferenceDataByUserIdAndRoutineFamilyTypeAndRoutineFamilyIdOrNull(data.UserId, data.RoutineFamilyType, data.RoutineFamilyId, ignoreDeleted: true)?.UserRoutineFamilyPreferenceId).Select(x => x != data.UserRoutineFamilyPreferenceId) == true)
            {
                // The recheck runs after the new values are assigned, so it uses the updated key
                // fields; it throws only if the live row found under that key is a different
                // record. The fields above have already been written when this throws.
                throw new InvalidOperationException("Unique constraint violation: UserId, RoutineFamilyType, RoutineFamilyId");
            }
            // The sync state changes to Modified only after the uniqueness recheck passes.
            item.SynchronizationState = (int)SynchronizationState.Modified;
        }

        #region クエリ
        /// <summary>
        /// Shared filter that keeps only rows without a deletion timestamp; methods add it to their
        /// filter array when ignoreDeleted is true.
        /// </summary>
        private static Expression<Func<UserRoutineFamilyPreferenceRealmObjectV1, bool>> UserRoutineFamilyPreferenceDeletedAtCheck { get; }
            = x => x.ClientDeletedAt == null;

        /// <summary>
        /// Primary-key selector handed to QueryRealm along with the caller's filter and ordering.
        /// </summary>
        private static Expression<Func<UserRoutineFamilyPreferenceRealmObjectV1, long>> UserRoutineFamilyPreferenceIdSelector { get; }
            = x => x.UserRoutineFamilyPreferenceId;

        /// <summary>
        /// Both filter and orderBy are optional. Rows come back in orderMode order and are turned
        /// into data objects with ToData, which runs as the result is enumerated.
        /// </summary>
        protected IEnumerable<UserRoutineFamilyPreferenceData> EnumerateUserRoutineFamilyPreferenceData(Expression<Func<UserRoutineFamilyPreferenceRealmObjectV1, bool>>? filter = null, Expression<Func<UserRoutineFamilyPreferenceRealmObjectV1, object>>? orderBy = null, OrderMode orderMode = OrderMode.Ascending, bool ignoreDeleted = true)
        {
            using var _ = ProfilerSession?.Profile(nameof(EnumerateUserRoutineFamilyPreferenceData), Diagnostics.ProfilerCategory.RealmRawAccess);
            _?.SetDescription($"filter=" + filter?.Body.Describe() + $", orderBy=" + orderBy?.Body.Describe());

            Expression<Func<UserRoutineFamilyPreferenceRealmObjectV1, bool>>[] filters = ignoreDeleted ? new[] { filter!, UserRoutineFamilyPreferenceDeletedAtCheck } : new[] { filter! };
            return QueryRealm<UserRoutineFamilyPreferenceRealmObjectV1, long>(filters, orderBy, orderMode, UserRoutineFamilyPreferenceIdSelector).Select(x => x.ToData());
        }

        /// <summary>
        /// Matches on family type and family id only, so it is not limited to one user and returns
        /// whatever single row QuerySingleRealm picks.
        /// </summary>
        protected UserRoutineFamilyPreferenceData? GetUserRoutineFamilyPreferenceDataByRoutineFamilyTypeAndRoutineFamilyIdOrNull(RoutineFamilyType routineFamilyType, AnyOfObjectId<ClientRoutineId, ClientAnomalyRoutineId> routineFamilyId, bool ignoreDeleted = true)
        {
            using var _ = ProfilerSession?.Profile(nameof(GetUserRoutineFamilyPreferenceDataByRoutineFamilyTypeAndRoutineFamilyIdOrNull), Diagnostics.ProfilerCategory.RealmRawAccess);
            _?.SetDescription($"routineFamilyType={routineFamilyType}, routineFamilyId={routineFamilyId}");

            var routineFamilyType_ = (int)routineFamilyType;
            var routineFamilyId_ = AnyOfObjectId<ClientRoutineId, ClientAnomalyRoutineId>.UnsafeGetValue(routineFamilyId);
            Expression<Func<UserRoutineFamilyPreferenceRealmObjectV1, bool>> filter = x => x.RoutineFamilyType == routineFamilyType_ && x.RoutineFamilyId == routineFamilyId_;
            Expression<Func<UserRoutineFamilyPreferenceRealmObjectV1, bool>>[] filters = ignoreDeleted ? new[] { filter, UserRoutineFamilyPreferenceDeletedAtCheck } : new[] { filter };
            return QuerySingleRealm(filters)?.ToData();
        }

        /// <summary>
        /// Lookup on the full unique key; InsertData and UpdateData use it with ignoreDeleted true,
        /// so soft-deleted rows never count as conflicts.
        /// </summary>
        private UserRoutineFamilyPreferenceData? GetUserRoutineFamilyPreferenceDataByUserIdAndRoutineFamilyTypeAndRoutineFamilyIdOrNull(UserId userId, RoutineFamilyType routineFamilyType, AnyOfObjectId<ClientRoutineId, ClientAnomalyRoutineId> routineFamilyId, bool ignoreDeleted = true)
        {
            using var _ = ProfilerSession?.Profile(nameof(GetUserRoutineFamilyPreferenceDataByUserIdAndRoutineFamilyTypeAndRoutineFamilyIdOrNull), Diagnostics.ProfilerCategory.RealmRawAccess);
            _?.SetDescription($"userId={userId}, routineFamilyType={routineFamilyType}, routineFamilyId={routineFamilyId}");

            var userId_ = UserId.UnsafeGetValue(userId);
            var routineFamilyType_ = (int)routineFamilyType;
            var routineFamilyId_ = AnyOfObjectId<ClientRoutineId, ClientAnomalyRoutineId>.UnsafeGetValue(routineFamilyId);
            Expression<Func<UserRoutineFamilyPreferenceRealmObjectV1, bool>> filter = x => x.UserId == userId_ && x.RoutineFamilyType == routineFamilyType_ && x.RoutineFamilyId == routineFamilyId_;
            Expression<Func<UserRoutineFamilyPreferenceRealmObjectV1, bool>>[] filters = ignoreDeleted ? new[] { filter, UserRoutineFamilyPreferenceDeletedAtCheck } : new[] { filter };
            return QuerySingleRealm(filters)?.ToData();
        }
        #endregion

        /// <summary>
        /// Same insert flow as the preference overload, but with no uniqueness check: any number of
        /// history rows may share user, calendar and schedule.
        /// </summary>
        protected ClientUserScheduleHistoryId InsertData([NotNull] UserScheduleHistoryData data)
        {
            using var _ = ProfilerSession?.Profile("InsertUserScheduleHistoryData", Diagnostics.ProfilerCategory.RealmRawAccess);
            _?.SetDescription($"data={data}");

            if (data.UserScheduleHistoryId == default)
            {
                data.UserScheduleHistoryId = new ClientUserScheduleHistoryId(IssueAndGetId());
            }

            var realm = Realm;
            var item = new UserScheduleHistoryRealmObjectV1
            {
                UserScheduleHistoryId = ClientUserScheduleHistoryId.UnsafeGetValue(data.UserScheduleHistoryId),
                ServerUserScheduleHistoryId = null,
                UserId = UserId.UnsafeGetValue(data.UserId),
                CalendarId = ClientCalendarId.UnsafeGetValue(data.CalendarId),
                ScheduleId = ClientScheduleId.UnsafeGetValue(data.ScheduleId),
                ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt),
                ClientDeletedAt = data.ClientDeletedAt.Select(x => RealmConvert.JstClientDateTimeToDateTimeOffset(x)),
                SynchronizationState = (int)SynchronizationState.NotAdded,
            };

            realm.Add(item);
            return data.UserScheduleHistoryId;
        }

        /// <summary>
        /// Same update flow as the preference overload, but with no uniqueness recheck before the
        /// state becomes Modified.
        /// </summary>
        protected void UpdateData([NotNull] UserScheduleHistoryData data, bool insertIfNotExists = false)
        {
            using var _ = ProfilerSession?.Profile("UpdateUserScheduleHistoryData", Diagnostics.ProfilerCategory.RealmRawAccess);
            _?.SetDescription($"data={data}, insertIfNotExists={insertIfNotExists}");

            var item = Realm.Find<UserScheduleHistoryRealmObjectV1>(ClientUserScheduleHistoryId.UnsafeGetValue(data.UserScheduleHistoryId));

            if (item is null)
            {
                if (insertIfNotExists)
                {
                    InsertData(data);
                    return;
                }
                else
                {
                    throw new ArgumentException(data.UserScheduleHistoryId.ToString() + " が見つかりませんでした。");
                }
            }

            item.UserId = UserId.UnsafeGetValue(data.UserId);
            item.CalendarId = ClientCalendarId.UnsafeGetValue(data.CalendarId);
            item.ScheduleId = ClientScheduleId.UnsafeGetValue(data.ScheduleId);
            item.ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt);
            item.ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt);
            item.ClientDeletedAt = data.ClientDeletedAt.Select(x => RealmConvert.JstClientDateTimeToDateTimeOffset(x));
            item.SynchronizationState = (int)SynchronizationState.Modified;
        }

        /// <summary>
        /// Soft-deletes a history row by setting ClientUpdatedAt and ClientDeletedAt to the same
        /// converted timestamp and marking it Modified for sync.
        /// </summary>
        protected void DeleteUserScheduleHistory(ClientUserScheduleHistoryId id, JstClientDateTime updatedAt)
        {
            using var _ = ProfilerSession?.Profile(nameof(DeleteUserScheduleHistory), Diagnostics.ProfilerCategory.RealmRawAccess);
            _?.SetDescription($"id={id}, updatedAt={updatedAt}");

            var realm = Realm;
            var id_ = ClientUserScheduleHistoryId.UnsafeGetValue(id);
            // The property pattern matches only a found row whose ClientDeletedAt is still null,
            // so a missing or already deleted row is silently left as it is and its timestamps are
            // kept.
            if (realm.Find<UserScheduleHistoryRealmObjectV1>(id_) is { ClientDeletedAt: null } item)
            {
                var updatedAtDto = RealmConvert.JstClientDateTimeToDateTimeOffset(updatedAt);
                item.ClientUpdatedAt = updatedAtDto;
                item.ClientDeletedAt = updatedAtDto;
                item.SynchronizationState = (int)SynchronizationState.Modified;
            }
        }

        /// <summary>
        /// Finds by primary key. With nullIfDeleted true a soft-deleted row yields null; with false
        /// it is returned like any other row.
        /// </summary>
        protected UserScheduleHistoryData? GetUserScheduleHistoryDataOrNull(ClientUserScheduleHistoryId id, bool nullIfDeleted = true)
        {
            using var _ = ProfilerSession?.Profile(nameof(GetUserScheduleHistoryDataOrNull), Diagnostics.ProfilerCategory.RealmRawAccess);
            _?.SetDescription($"id={id}, nullIfDeleted={nullIfDeleted}");

            var realm = Realm;
            var id_ = ClientUserScheduleHistoryId.UnsafeGetValue(id);
            return realm.Find<UserScheduleHistoryRealmObjectV1>(id_) is { } item
                && (!nullIfDeleted || item.ClientDeletedAt is null)
                    ? item.ToData()
                    : null;
        }

        /// <summary>
        /// throwIfDeleted is passed through as nullIfDeleted, so with true a soft-deleted row
        /// becomes null and then throws like a missing one; with false it is returned.
        /// </summary>
        [NotNull]
        protected UserScheduleHistoryData GetUserScheduleHistoryData(ClientUserScheduleHistoryId id, bool throwIfDeleted = true) => GetUserScheduleHistoryDataOrNull(id, throwIfDeleted) ?? throw new ArgumentException(id.ToString() + " が見つかりませんでした。");

        #region クエリ
        /// <summary>
        /// Deleted-at filter for history rows, the same shape as the one used for routine family
        /// preferences.
        /// </summary>
        private static Expression<Func<UserScheduleHistoryRealmObjectV1, bool>> UserScheduleHistoryDeletedAtCheck { get; }
            = x => x.ClientDeletedAt == null;

        /// <summary>
        /// Primary-key selector for history rows, mirroring the one used for preference queries.
        /// </summary>
        private static Expression<Func<UserScheduleHistoryRealmObjectV1, long>> UserScheduleHistoryIdSelector { get; }
            = x => x.UserScheduleHistoryId;
        #endregion
    }
}
