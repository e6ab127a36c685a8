/*
 * Provides Realm-backed record access for three kinds of user data: default calendar label
 * definition preferences (lookups only), default schedule reminder preferences, and external
 * schedule histories. Each method opens an optional profiler scope and records its arguments. It
 * then unwraps typed ids, enum values and JST client times into the raw values the Realm objects
 * store, and either builds expression conditions for QueryRealm/QuerySingleRealm or goes straight
 * to Realm.Find/Realm.Add. Deletion is soft: ClientDeletedAt is stamped, and the enumerators drop
 * such rows through lazily cached static expressions. Inserts mark rows NotAdded, while updates
 * and deletes mark them Modified; Realm requires these writes to run inside a write transaction
 * the caller has opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Subjects;
using JetBrains.Annotations;
using Garvivik.Client.Diagnostics;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Realms;

namespace Garvivik.Client.Repositories.Defaults
{
    internal abstract partial class DefaultDbRepositoryBase
    {
        /// <summary>
        /// 条件に合致する「UserDefaultCalendarLabelDefinitionPreference」を列挙します。
        /// </summary>
        /// <param name="filter">条件。</param>
        /// <param name="orderBy">取得順序。</param>
        /// <param name="orderMode">昇順/降順。</param>
        /// <param name="ignoreDeleted">削除済みを無視するか。</param>
        /// <returns>条件に合致したレコード情報。</returns>
        protected IEnumerable<UserDefaultCalendarLabelDefinitionPreferenceData> EnumerateUserDefaultCalendarLabelDefinitionPreferenceData(
            Expression<Func<UserDefaultCalendarLabelDefinitionPreferenceRealmObjectV1, bool>> filter = null,
            Expression<Func<UserDefaultCalendarLabelDefinitionPreferenceRealmObjectV1, object>> orderBy = null,
            OrderMode orderMode = OrderMode.Ascending,
            bool ignoreDeleted = true)
        {
            // ProfilerSession may be null, so profiler may be null too; every profiler call uses
            // ?. and the using statement accepts a null resource, so profiling never changes the
            // result.
            using (var profiler = ProfilerSession?.Profile(nameof(EnumerateUserDefaultCalendarLabelDefinitionPreferenceData), ProfilerCategory.RealmRawAccess))
            {
                // Describe renders each expression body as text for the profile; a null filter or
                // orderBy just contributes an empty segment, e.g. "filter=, orderBy=".
                profiler?.SetDescription("filter=" + filter?.Body.Describe() + ", orderBy=" + orderBy?.Body.Describe());
                // With ignoreDeleted the cached not-deleted check is appended as a second
                // condition. A null filter is still placed in the array as a null entry and handed
                // to QueryRealm unchanged.
                var conditions = ignoreDeleted ? new[] { filter, UserDefaultCalendarLabelDefinitionPreferenceDeletedAtCheck } : new[] { filter };
                // Select is deferred, so ToData runs only when the caller enumerates the result.
                // That happens after this using block has already disposed the profiler, so the
                // measured time covers building the query rather than materialising the rows.
                return QueryRealm(conditions, orderBy, orderMode, UserDefaultCalendarLabelDefinitionPreferenceIdSelector).Select(x => x.ToData());
            }
        }

        /// <summary>
        /// ユーザーID＋DefaultCalendarLabelTarget＋ClientCalendarLabelDefinitionIdによってレコードを取得します。
        /// </summary>
        /// <param name="userId">ユーザーID。</param>
        /// <param name="defaultCalendarLabelTarget">DefaultCalendarLabelTarget。</param>
        /// <param name="calendarLabelDefinitionId">ClientCalendarLabelDefinitionId。</param>
        /// <param name="ignoreDeleted">削除済みを無視するか。</param>
        /// <returns>レコード情報。存在しない場合はnull。</returns>
        protected UserDefaultCalendarLabelDefinitionPreferenceData GetUserDefaultCalendarLabelDefinitionPreferenceDataByUserIdAndDefaultCalendarLabelTargetAndCalendarLabelDefinitionIdOrNull(UserId userId,
                                                                                                                                                                           DefaultCalendarLabelTarget defaultCalendarLabelTarget,
                                                                                                                                                                           ClientCalendarLabelDefinitionId calendarLabelDefinitionId,
                                                                                                                                                                           bool ignoreDeleted = true)
        {
            using (var profiler = ProfilerSession?.Profile(nameof(GetUserDefaultCalendarLabelDefinitionPreferenceDataByUserIdAndDefaultCalendarLabelTargetAndCalendarLabelDefinitionIdOrNull), ProfilerCategory.RealmRawAccess))
            {
                // Interpolation uses each value's ToString, so the profile shows the typed ids and
                // the enum name rather than the raw stored numbers.
                profiler?.SetDescription($"userId={userId}, defaultCalendarLabelTarget={defaultCalendarLabelTarget}, calendarLabelDefinitionId={calendarLabelDefinitionId}");
                // The id types and the enum are unwrapped into locals first, so the condition
                // below compares the stored fields against plain captured values rather than
                // against typed wrappers.
                var userId_ = UserId.UnsafeGetValue(userId);
                // The Realm object keeps DefaultCalendarLabelTarget as an int, so the enum must be
                // cast to match the stored field.
                var defaultCalendarLabelTarget_ = (int)defaultCalendarLabelTarget;
                var calendarLabelDefinitionId_ = ClientCalendarLabelDefinitionId.UnsafeGetValue(calendarLabelDefinitionId);
                // All three keys must match together; the lookup is meant to identify at most one
                // preference per user, target and label definition.
                Expression<Func<UserDefaultCalendarLabelDefinitionPreferenceRealmObjectV1, bool>> condition =
                    x => x.UserId == userId_ && x.DefaultCalendarLabelTarget == defaultCalendarLabelTarget_ && x.CalendarLabelDefinitionId == calendarLabelDefinitionId_;
                var conditions = ignoreDeleted ? new[] { condition, UserDefaultCalendarLabelDefinitionPreferenceDeletedAtCheck } : new[] { condition };
                // The null-conditional makes a missing row come back as null instead of throwing,
                // which matches the OrNull contract.
                return QuerySingleRealm(conditions, false)?.ToData();
            }
        }

        /// <summary>
        /// レコード情報をもとに、レコードを追加します。
        /// </summary>
        /// <param name="data">レコード情報。「<see cref="UserDefaultScheduleReminderPreferenceData.UserDefaultScheduleReminderPreferenceId"/> == null」の場合は自動的に割り振ります。</param>
        protected ClientUserDefaultScheduleReminderPreferenceId InsertData([NotNull] UserDefaultScheduleReminderPreferenceData data)
        {
            using (var profiler = ProfilerSession?.Profile("InsertUserDefaultScheduleReminderPreferenceData", ProfilerCategory.RealmRawAccess))
            {
                profiler?.SetDescription($"data={data}");
                // A default id means the caller has not assigned one. A fresh id is then issued
                // and written back into data, so the caller's object, the stored row and the
                // return value all carry the same id.
                if (data.UserDefaultScheduleReminderPreferenceId == default)
                {
                    data.UserDefaultScheduleReminderPreferenceId = new ClientUserDefaultScheduleReminderPreferenceId(IssueAndGetId());
                }
                // Realm.Add stores a new managed object, so this call must run inside an open
                // write transaction.
                Realm.Add(new UserDefaultScheduleReminderPreferenceRealmObjectV1
                {
                    UserDefaultScheduleReminderPreferenceId = ClientUserDefaultScheduleReminderPreferenceId.UnsafeGetValue(data.UserDefaultScheduleReminderPreferenceId),
                    ServerUserDefaultScheduleReminderPreferenceId = null,
                    UserId = UserId.UnsafeGetValue(data.UserId),
                    MarginMinutes = data.MarginMinutes.MarginMinutesToInt(),
                    ClientCreatedAt = data.ClientCreatedAt.JstClientDateTimeToDateTimeOffset(),
                    ClientUpdatedAt = data.ClientUpdatedAt.JstClientDateTimeToDateTimeOffset(),
                    ClientDeletedAt = data.ClientDeletedAt?.JstClientDateTimeToDateTimeOffset(),
                    SynchronizationState = (int)SynchronizationState.NotAdded,
                });
                // The id returned is either the one the caller supplied or the one issued above.
                return data.UserDefaultScheduleReminderPreferenceId;
            }
        }

        /// <summary>
        /// レコード情報をもとに、レコードを更新します。
        /// </summary>
        /// <param name="data">レコード情報。</param>
        /// <param name="insertIfNotExists">データが存在しない場合は自動的に追加するのかどうか。</param>
        protected void UpdateData([NotNull] UserDefaultScheduleReminderPreferenceData data, bool insertIfNotExists = false)
        {
            using (var profiler = ProfilerSession?.Profile("UpdateUserDefaultScheduleReminderPreferenceData", ProfilerCategory.RealmRawAccess))
            {
                profiler?.SetDescription($"data={data}, insertIfNotExists={insertIfNotExists}");
                // Realm.Find looks the row up by primary key and returns null when no row has that
                // key.
                var target = Realm.Find<UserDefaultScheduleReminderPreferenceRealmObjectV1>(ClientUserDefaultScheduleReminderPreferenceId.UnsafeGetValue(data.UserDefaultScheduleReminderPreferenceId));
                if (target == null)
                {
                    if (!insertIfNotExists)
                    {
                        // With insertIfNotExists false, a missing row is an error and nothing is
                        // written.
                        throw new ArgumentException(data.UserDefaultScheduleReminderPreferenceId + " が見つかりませんでした。");
                    }
                    // The upsert path goes through InsertData, so the new row starts as NotAdded
                    // rather than Modified.
                    InsertData(data);
                }
                else
                {
                    // Every stored field except the primary key and the server id is overwritten
                    // from data, so the server link is kept. A null ClientDeletedAt in data also
                    // clears an earlier soft delete.
                    target.UserId = UserId.UnsafeGetValue(data.UserId);
                    target.MarginMinutes = data.MarginMinutes.MarginMinutesToInt();
                    target.ClientCreatedAt = data.ClientCreatedAt.JstClientDateTimeToDateTimeOffset();
                    target.ClientUpdatedAt = data.ClientUpdatedAt.JstClientDateTimeToDateTimeOffset();
                    target.ClientDeletedAt = data.ClientDeletedAt?.JstClientDateTimeToDateTimeOffset();
                    // The row is flagged Modified whatever state it had before this update.
                    target.SynchronizationState = (int)SynchronizationState.Modified;
                }
            }
        }

        /// <summary>
        /// 削除済みにします。
        /// </summary>
        protected void DeleteUserDefaultScheduleReminderPreference(ClientUserDefaultScheduleReminderPreferenceId id, JstClientDateTime updatedAt)
        {
            using (var profiler = ProfilerSession?.Profile(nameof(DeleteUserDefaultScheduleReminderPreference), ProfilerCategory.RealmRawAccess))
            {
                profiler?.SetDescription($"id={id}, updatedAt={updatedAt}");
                var target = Realm.Find<UserDefaultScheduleReminderPreferenceRealmObjectV1>(ClientUserDefaultScheduleReminderPreferenceId.UnsafeGetValue(id));
                // Missing rows and rows that are already deleted are left alone. Repeated deletes
                // therefore keep the first deletion time instead of moving it forward.
                if (target == null || target.ClientDeletedAt.HasValue)
                {
                    return;
                }
                var time = updatedAt.JstClientDateTimeToDateTimeOffset();
                // One timestamp fills both fields. For example, updatedAt 10:00 JST gives
                // ClientDeletedAt == ClientUpdatedAt == 10:00+09:00 after the JST conversion.
                target.ClientDeletedAt = target.ClientUpdatedAt = time;
                target.SynchronizationState = (int)SynchronizationState.Modified;
            }
        }

        /// <summary>
        /// The expression is built on first access and reused afterwards. For the nullable
        /// ClientDeletedAt, comparing with default means the row has no deletion time, i.e. it is
        /// live.
        /// </summary>
        private static Expression<Func<UserDefaultScheduleReminderPreferenceRealmObjectV1, bool>> UserDefaultScheduleReminderPreferenceDeletedAtCheck
            => _userDefaultScheduleReminderPreferenceDeletedAtCheck ?? (_userDefaultScheduleReminderPreferenceDeletedAtCheck = x => x.ClientDeletedAt == default);

        /// <summary>
        /// The primary-key selector is handed to QueryRealm next to the caller's orderBy on every
        /// enumeration of this record kind.
        /// </summary>
        private static Expression<Func<UserDefaultScheduleReminderPreferenceRealmObjectV1, long>> UserDefaultScheduleReminderPreferenceIdSelector
            => _userDefaultScheduleReminderPreferenceIdSelector ?? (_userDefaultScheduleReminderPreferenceIdSelector = x => x.UserDefaultScheduleReminderPreferenceId);

        /// <summary>
        /// 条件に合致する「UserDefaultScheduleReminderPreference」を列挙します。
        /// </summary>
        /// <param name="filter">条件。</param>
        /// <param name="orderBy">取得順序。</param>
        /// <param name="orderMode">昇順/降順。</param>
        /// <param name="ignoreDeleted">削除済みを無視するか。</param>
        /// <returns>条件に合致したレコード情報。</returns>
        protected IEnumerable<UserDefaultScheduleReminderPreferenceData> EnumerateUserDefaultScheduleReminderPreferenceData(
            Expression<Func<UserDefaultScheduleReminderPreferenceRealmObjectV1, bool>> filter = null,
            Expression<Func<UserDefaultScheduleReminderPreferenceRealmObjectV1, object>> orderBy = null,
            OrderMode orderMode = OrderMode.Ascending,
            bool ignoreDeleted = true)
        {
            using (var profiler = ProfilerSession?.Profile(nameof(EnumerateUserDefaultScheduleReminderPreferenceData), ProfilerCategory.RealmRawAccess))
            {
                profiler?.SetDescription("filter=" + filter?.Body.Describe() + ", orderBy=" + orderBy?.Body.Describe());
                // Same condition assembly as the calendar label enumerator, using this record
                // kind's cached check and selector.
                var conditions = ignoreDeleted ? new[] { filter, UserDefaultScheduleReminderPreferenceDeletedAtCheck } : new[] { filter };
                // As above, ToData is deferred until the caller enumerates, which is after the
                // profiler scope has closed.
                return QueryRealm(conditions, orderBy, orderMode, UserDefaultScheduleReminderPreferenceIdSelector).Select(x => x.ToData());
            }
        }

        /// <summary>
        /// ユーザーIDによってレコードを取得します。。
        /// </summary>
        /// <param name="userId"> ユーザーID。</param>
        /// <param name="filter">条件。</param>
        /// <param name="orderBy">取得順序。</param>
        /// <param name="orderMode">昇順/降順。</param>
        /// <returns>パフォーマンス最適化された、条件に合致したレコード情報。</returns>
        protected IEnumerable<UserDefaultScheduleReminderPreferenceData> EnumerateUserDefaultScheduleReminderPreferenceDataByUserId(
            UserId userId,
            Expression<Func<UserDefaultScheduleReminderPreferenceRealmObjectV1, bool>> filter = null,
            Expression<Func<UserDefaultScheduleReminderPreferenceRealmObjectV1, object>> orderBy = null,
            OrderMode orderMode = OrderMode.Ascending)
        {
            using (var profiler = ProfilerSession?.Profile(nameof(EnumerateUserDefaultScheduleReminderPreferenceDataByUserId), ProfilerCategory.RealmRawAccess))
            {
                // Unlike the other enumerators, this one logs userId as well, because it adds its
                // own user condition.
                profiler?.SetDescription($"userId={userId}, filter={filter?.Body.Describe()}, orderBy={orderBy?.Body.Describe()}");
                var userId_ = UserId.UnsafeGetValue(userId);
                // The user condition comes first, and deleted rows are always excluded because
                // this method has no ignoreDeleted switch. A null filter is passed through as a
                // null array entry.
                return QueryRealm(new[] { x => x.UserId == userId_, filter, UserDefaultScheduleReminderPreferenceDeletedAtCheck }, orderBy, orderMode, UserDefaultScheduleReminderPreferenceIdSelector).Select(x => x.ToData());
            }
        }

        /// <summary>
        /// レコード情報をもとに、レコードを追加します。
        /// </summary>
        /// <param name="data">レコード情報。「<see cref="UserExternalScheduleHistoryData.UserExternalScheduleHistoryId"/> == null」の場合は自動的に割り振ります。</param>
        protected ClientUserExternalScheduleHistoryId InsertData([NotNull] UserExternalScheduleHistoryData data)
        {
            using (var profiler = ProfilerSession?.Profile("InsertUserExternalScheduleHistoryData", ProfilerCategory.RealmRawAccess))
            {
                profiler?.SetDescription($"data={data}");
                // As in the reminder insert, a default id triggers issuing a new one, which is
                // written back into data before the row is built.
                if (data.UserExternalScheduleHistoryId == default)
                {
                    data.UserExternalScheduleHistoryId = new ClientUserExternalScheduleHistoryId(IssueAndGetId());
                }
                // The stored object keeps CalendarType as an int and ExternalCalendarId as its raw
                // value, while ScheduleIdentifier is copied as is.
                Realm.Add(new UserExternalScheduleHistoryRealmObjectV1
                {
                    UserExternalScheduleHistoryId = ClientUserExternalScheduleHistoryId.UnsafeGetValue(data.UserExternalScheduleHistoryId),
                    ServerUserExternalScheduleHistoryId = null,
                    UserId = UserId.UnsafeGetValue(data.UserId),
                    CalendarType = (int)data.CalendarType,
                    ExternalCalendarId = ClientExternalCalendarId.UnsafeGetValue(data.ExternalCalendarId),
                    ScheduleIdentifier = data.ScheduleIdentifier,
                    ClientCreatedAt = data.ClientCreatedAt.JstClientDateTimeToDateTimeOffset(),
                    ClientUpdatedAt = data.ClientUpdatedAt.JstClientDateTimeToDateTimeOffset(),
                    ClientDeletedAt = data.ClientDeletedAt?.JstClientDateTimeToDateTimeOffset(),
                    SynchronizationState = (int)SynchronizationState.NotAdded,
                });
                // The caller gets back the id the row was actually stored under.
                return data.UserExternalScheduleHistoryId;
            }
        }

        /// <summary>
        /// レコード情報をもとに、レコードを更新します。
        /// </summary>
        /// <param name="data">レコード情報。</param>
        /// <param name="insertIfNotExists">データが存在しない場合は自動的に追加するのかどうか。</param>
        protected void UpdateData([NotNull] UserExternalScheduleHistoryData data, bool insertIfNotExists = false)
        {
            using (var profiler = ProfilerSession?.Profile("UpdateUserExternalScheduleHistoryData", ProfilerCategory.RealmRawAccess))
            {
                profiler?.SetDescription($"data={data}, insertIfNotExists={insertIfNotExists}");
                // The row is looked up by the primary key taken from data; a default id only finds
                // a row if one was stored under that raw value.
                var target = Realm.Find<UserExternalScheduleHistoryRealmObjectV1>(ClientUserExternalScheduleHistoryId.UnsafeGetValue(data.UserExternalScheduleHistoryId));
                if (target == null)
                {
                    if (!insertIfNotExists)
                    {
                        // The message puts the typed id in front of the Japanese "not found" text.
                        throw new ArgumentException(data.UserExternalScheduleHistoryId + " が見つかりませんでした。");
                    }
                    // The missing row is inserted with NotAdded state; if data's id is default, a
                    // new id is issued and written back into data.
                    InsertData(data);
                }
                else
                {
                    // All stored fields except the key and the server id are replaced, including
                    // ScheduleIdentifier and CalendarType.
                    target.UserId = UserId.UnsafeGetValue(data.UserId);
                    target.CalendarType = (int)data.CalendarType;
                    target.ExternalCalendarId = ClientExternalCalendarId.UnsafeGetValue(data.ExternalCalendarId);
                    target.ScheduleIdentifier = data.ScheduleIdentifier;
                    target.ClientCreatedAt = data.ClientCreatedAt.JstClientDateTimeToDateTimeOffset();
                    target.ClientUpdatedAt = data.ClientUpdatedAt.JstClientDateTimeToDateTimeOffset();
                    target.ClientDeletedAt = data.ClientDeletedAt?.JstClientDateTimeToDateTimeOffset();
                    // Every update marks the row Modified, even when the field values did not
                    // change.
                    target.SynchronizationState = (int)SynchronizationState.Modified;
                }
            }
        }

        /// <summary>
        /// 削除済みにします。
        /// </summary>
        protected void DeleteUserExternalScheduleHistory(ClientUserExternalScheduleHistoryId id, JstClientDateTime updatedAt)
        {
            using (var profiler = ProfilerSession?.Profile(nameof(DeleteUserExternalScheduleHistory), ProfilerCategory.RealmRawAccess))
            {
                profiler?.SetDescription($"id={id}, updatedAt={updatedAt}");
                var target = Realm.Find<UserExternalScheduleHistoryRealmObjectV1>(ClientUserExternalScheduleHistoryId.UnsafeGetValue(id));
                // An absent or already-deleted history row makes this a silent no-op; no exception
                // is thrown.
                if (target == null || target.ClientDeletedAt.HasValue)
                {
                    return;
                }
                var time = updatedAt.JstClientDateTimeToDateTimeOffset();
                // Deletion and last update share one instant, so ClientUpdatedAt also advances to
                // the deletion time.
                target.ClientDeletedAt = target.ClientUpdatedAt = time;
                target.SynchronizationState = (int)SynchronizationState.Modified;
            }
        }

        /// <summary>
        /// IDによってレコードを取得します。
        /// </summary>
        /// <param name="id">ID。</param>
        /// <param name="nullIfDeleted">削除済みならnullを返すかどうか。</param>
        /// <returns>レコード情報。存在しない場合はnull。</returns>
        protected UserExternalScheduleHistoryData GetUserExternalScheduleHistoryDataOrNull(ClientUserExternalScheduleHistoryId id, bool nullIfDeleted = true)
        {
            using (var profiler = ProfilerSession?.Profile(nameof(GetUserExternalScheduleHistoryDataOrNull), ProfilerCategory.RealmRawAccess))
            {
                profiler?.SetDescription($"id={id}, nullIfDeleted={nullIfDeleted}");
                var target = Realm.Find<UserExternalScheduleHistoryRealmObjectV1>(ClientUserExternalScheduleHistoryId.UnsafeGetValue(id));
                // && binds tighter than ||, so the result is null when the row is missing, or when
                // nullIfDeleted is true and the row has a deletion time. A deleted row is
                // converted only when nullIfDeleted is false.
                return target == null || nullIfDeleted && target.ClientDeletedAt.HasValue ? null : target.ToData();
            }
        }

        /// <summary>
        /// IDによってレコードを取得します。
        /// </summary>
        /// <param name="id">ID。</param>
        /// <param name="throwIfDeleted">削除済みなら例外をスローするのかどうか。</param>
        /// <returns>レコード情報。</returns>
        [NotNull]
        protected UserExternalScheduleHistoryData GetUserExternalScheduleHistoryData(ClientUserExternalScheduleHistoryId id, bool throwIfDeleted = true)
        {
            // throwIfDeleted is passed as nullIfDeleted. With true, a deleted row comes back as
            // null and so throws below; with false, a deleted row is returned normally.
            var data = GetUserExternalScheduleHistoryDataOrNull(id, throwIfDeleted);
            if (data == null)
            {
                // Missing rows and deleted rows (when throwIfDeleted is true) raise the same
                // ArgumentException, so callers cannot tell the two cases apart from the message.
                throw new ArgumentException(id + " が見つかりませんでした。");
            }
            return data;
        }

        /// <summary>
        /// Cached live-row check for history records, built once and reused by the history
        /// enumerator when ignoreDeleted is true.
        /// </summary>
        private static Expression<Func<UserExternalScheduleHistoryRealmObjectV1, bool>> UserExternalScheduleHistoryDeletedAtCheck
            => _userExternalScheduleHistoryDeletedAtCheck ?? (_userExternalScheduleHistoryDeletedAtCheck = x => x.ClientDeletedAt == default);

        /// <summary>
        /// Cached primary-key selector for history records; like the other selectors, it returns
        /// the raw long key.
        /// </summary>
        private static Expression<Func<UserExternalScheduleHistoryRealmObjectV1, long>> UserExternalScheduleHistoryIdSelector
            => _userExternalScheduleHistoryIdSelector ?? (_userExternalScheduleHistoryIdSelector = x => x.UserExternalScheduleHistoryId);

        /// <summary>
        /// 条件に合致する「UserExternalScheduleHistory」を列挙します。
        /// </summary>
        /// <param name="filter">条件。</param>
        /// <param name="orderBy">取得順序。</param>
        /// <param name="orderMode">昇順/降順。</param>
        /// <param name="ignoreDeleted">削除済みを無視するか。</param>
        /// <returns>条件に合致したレコード情報。</returns>
        protected System.Collections.Generic.IEnumerable<UserExternalScheduleHistoryData> EnumerateUserExternalScheduleHistoryData(
            Expression<Func<UserExternalScheduleHistoryRealmObjectV1, bool>> filter = null,
            Expression<Func<UserExternalScheduleHistoryRealmObjectV1, object>> orderBy = null,
            OrderMode orderMode = OrderMode.Ascending,
            bool ignoreDeleted = true)
        {
            using (var profiler = ProfilerSession?.Profile(nameof(EnumerateUserExternalScheduleHistoryData), ProfilerCategory.RealmRawAccess))
            {
                // The profile description carries only the filter and orderBy text; orderMode and
                // ignoreDeleted are not recorded.
                profiler?.SetDescription("filter=" + filter?.Body.Describe() + ", orderBy=" + orderBy?.Body.Describe());
                // With ignoreDeleted false the filter stands alone, so soft-deleted histories are
                // returned too.
                var conditions = ignoreDeleted ? new[] { filter, UserExternalScheduleHistoryDeletedAtCheck } : new[] { filter };
                // The conversion to UserExternalScheduleHistoryData is deferred until enumeration,
                // as in the other enumerators.
                return QueryRealm(conditions, orderBy, orderMode, UserExternalScheduleHistoryIdSelector).Select(x => x.ToData());
            }
        }
    }
}
