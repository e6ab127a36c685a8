/*
 * Stores widget count metrics rows and two kinds of per-user preference rows in a Realm database,
 * converting between domain data objects and their Realm object classes. The inserts shown mark
 * new rows NotAdded with no server id. Updates and deletes mark rows Modified. A delete only sets
 * ClientDeletedAt and never removes the row. Lookups skip soft-deleted rows by default by adding a
 * cached "ClientDeletedAt is null" expression to the caller's conditions, and composite-key
 * uniqueness is enforced in code by looking up a live row with the same key values.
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
    partial class DefaultDbRepositoryBase
    {
        /// <summary>
        /// Overwrites every stored field of an existing widget count metrics row, found by the
        /// client id in data. When no row has that id and insertIfNotExists is false, it throws
        /// ArgumentException with the id in the message. When insertIfNotExists is true, it hands
        /// data to the InsertData overload for this type and returns without running the uniqueness
        /// check below.
        /// </summary>
        protected void UpdateData([NotNull] UserClientWidgetCountMetricsData data, bool insertIfNotExists = false)
        {
            // ProfilerSession may be null, which makes profilerBlock null and skips every
            // profiling call. The using declaration closes the block whenever the method exits,
            // including when it throws.
            using var profilerBlock = ProfilerSession?.Profile(
                "UpdateUserClientWidgetCountMetricsData",
                ProfilerCategory.RealmRawAccess
            );
            profilerBlock?.SetDescription($"data={data}, insertIfNotExists={insertIfNotExists}");

            // Find works on the primary key, so the typed id is unwrapped to its raw stored value
            // first. A null result means no row has that key, deleted or not.
            var realmObject = Realm.Find<UserClientWidgetCountMetricsRealmObjectV1>(ClientUserClientWidgetCountMetricsId.UnsafeGetValue(data.UserClientWidgetCountMetricsId));
            if (realmObject == null)
            {
                if (!insertIfNotExists)
                {
                    throw new ArgumentException(data.UserClientWidgetCountMetricsId + " が見つかりませんでした。");
                }

                InsertData(data);
                return;
            }

            // Ids are stored as raw values, the enum as its int value, and timestamps as
            // DateTimeOffset through RealmConvert.
            realmObject.UserClientId = UserClientId.UnsafeGetValue(data.UserClientId);
            realmObject.WidgetKind = (int)data.WidgetKind;
            realmObject.Count = data.Count;
            realmObject.ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt);
            realmObject.ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt);
            // A null ClientDeletedAt stays null in storage, and the deleted-at checks treat that
            // as a live row.
            realmObject.ClientDeletedAt = data.ClientDeletedAt.HasValue
                ? RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value)
                : default(DateTimeOffset?);

            // Runs after the new UserClientId and WidgetKind are written and compares the id of
            // the live row found for that pair with data's id. With no live row, or when the row
            // found is this one, there is no throw. If another live row has id 7 while data has id
            // 5, it throws. Deleted rows are ignored because the lookup keeps its default
            // ignoreDeleted.
            if ((GetUserClientWidgetCountMetricsDataByUserClientIdAndWidgetKindOrNull(data.UserClientId, data.WidgetKind)?
                    .UserClientWidgetCountMetricsId)
                .Select(x => x != data.UserClientWidgetCountMetricsId)
                .GetValueOrDefault())
            {
                throw new InvalidOperationException("Unique constraint violation: UserClientId, WidgetKind");
            }

            // Reached only when the uniqueness check passes.
            realmObject.SynchronizationState = (int)SynchronizationState.Modified;
        }

        /// <summary>
        /// Keeps rows whose ClientDeletedAt is null. The expression is built on first access and
        /// reused from the backing field after that.
        /// </summary>
        private static Expression<Func<UserClientWidgetCountMetricsRealmObjectV1, bool>> UserClientWidgetCountMetricsDeletedAtCheck =>
            _userClientWidgetCountMetricsDeletedAtCheck ??= x => x.ClientDeletedAt == default(DateTimeOffset?);

        /// <summary>
        /// 指定した 利用者端末ID, ウィジェット種別 に該当する、
        /// UserClientWidgetCountMetricsData を取得します。
        /// </summary>
        protected UserClientWidgetCountMetricsData? GetUserClientWidgetCountMetricsDataByUserClientIdAndWidgetKindOrNull(
            UserClientId userClientId,
            WidgetKind widgetKind,
            bool ignoreDeleted = true)
        {
            using var profilerBlock = ProfilerSession?.Profile(
                nameof(GetUserClientWidgetCountMetricsDataByUserClientIdAndWidgetKindOrNull),
                ProfilerCategory.RealmRawAccess
            );
            profilerBlock?.SetDescription($"userClientId={userClientId}, widgetKind={widgetKind}");

            // Unwraps the keys into locals so that the query expressions capture plain values that
            // can be compared with the stored columns.
            var userClientIdForQuery = UserClientId.UnsafeGetValue(userClientId);
            var widgetKindForQuery = (int)widgetKind;
            // With ignoreDeleted, the key condition is paired with the deleted-at check so that
            // only a live row can match. Without it, a soft-deleted row with the same pair can
            // also be returned.
            Expression<Func<UserClientWidgetCountMetricsRealmObjectV1, bool>>[] query = ignoreDeleted
                ? new[]
                {
                    x =>
                        x.UserClientId == userClientIdForQuery &&
                        x.WidgetKind == widgetKindForQuery,
                    UserClientWidgetCountMetricsDeletedAtCheck,
                }
                : new Expression<Func<UserClientWidgetCountMetricsRealmObjectV1, bool>>[]
                {
                    x =>
                        x.UserClientId == userClientIdForQuery &&
                        x.WidgetKind == widgetKindForQuery,
                };

            // A missing match stays null through the null-conditional instead of being converted.
            return this.QuerySingleRealm(query)?.ToData();
        }

        /// <summary>
        /// Adds a new reminder preference row and returns its client id. A default id counts as
        /// unassigned, so a new one is issued and written back into data, and the caller's object
        /// holds the id afterwards.
        /// </summary>
        protected ClientUserDefaultAllDayReminderPreferenceId InsertData([NotNull] UserDefaultAllDayReminderPreferenceData data)
        {
            using var profilerBlock = ProfilerSession?.Profile("InsertUserDefaultAllDayReminderPreferenceData", ProfilerCategory.RealmRawAccess);
            profilerBlock?.SetDescription($"data={data}");

            if (data.UserDefaultAllDayReminderPreferenceId == default)
            {
                data.UserDefaultAllDayReminderPreferenceId = new ClientUserDefaultAllDayReminderPreferenceId(IssueAndGetId());
            }

            // With update: false, Realm.Add rejects an object whose primary key already exists
            // instead of overwriting it. The server id starts null and the state NotAdded.
            Realm.Add(
                new UserDefaultAllDayReminderPreferenceRealmObjectV1
                {
                    UserDefaultAllDayReminderPreferenceId = ClientUserDefaultAllDayReminderPreferenceId.UnsafeGetValue(data.UserDefaultAllDayReminderPreferenceId),
                    ServerUserDefaultAllDayReminderPreferenceId = null,
                    UserId = UserId.UnsafeGetValue(data.UserId),
                    MarginMinutes = RealmConvert.MarginMinutesToInt(data.MarginMinutes),
                    ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt),
                    ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt),
                    ClientDeletedAt = data.ClientDeletedAt.HasValue
                        ? RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value)
                        : default(DateTimeOffset?),
                    SynchronizationState = (int)SynchronizationState.NotAdded
                },
                update: false
            );
            return data.UserDefaultAllDayReminderPreferenceId;
        }

        /// <summary>
        /// Uses the same find-or-insert flow as the widget count update but has no uniqueness rule,
        /// so an existing row always has every field overwritten and is marked Modified.
        /// </summary>
        protected void UpdateData([NotNull] UserDefaultAllDayReminderPreferenceData data, bool insertIfNotExists = false)
        {
            using var profilerBlock = ProfilerSession?.Profile(
                "UpdateUserDefaultAllDayReminderPreferenceData",
                ProfilerCategory.RealmRawAccess
            );
            profilerBlock?.SetDescription($"data={data}, insertIfNotExists={insertIfNotExists}");

            var realmObject = Realm.Find<UserDefaultAllDayReminderPreferenceRealmObjectV1>(ClientUserDefaultAllDayReminderPreferenceId.UnsafeGetValue(data.UserDefaultAllDayReminderPreferenceId));
            if (realmObject == null)
            {
                if (!insertIfNotExists)
                {
                    // Thrown only when the row is missing and the caller did not ask for an
                    // insert.
                    throw new ArgumentException(data.UserDefaultAllDayReminderPreferenceId + " が見つかりませんでした。");
                }

                InsertData(data);
                return;
            }

            realmObject.UserId = UserId.UnsafeGetValue(data.UserId);
            realmObject.MarginMinutes = RealmConvert.MarginMinutesToInt(data.MarginMinutes);
            realmObject.ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt);
            realmObject.ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt);
            realmObject.ClientDeletedAt = data.ClientDeletedAt.HasValue
                ? RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value)
                : default(DateTimeOffset?);
            realmObject.SynchronizationState = (int)SynchronizationState.Modified;
        }

        /// <summary>
        /// Soft delete. A missing or already-deleted row is left untouched and the call returns
        /// silently, so repeating it changes nothing.
        /// </summary>
        protected void DeleteUserDefaultAllDayReminderPreference(ClientUserDefaultAllDayReminderPreferenceId id, JstClientDateTime updatedAt)
        {
            using var profilerBlock = ProfilerSession?.Profile(
                "DeleteUserDefaultAllDayReminderPreference",
                ProfilerCategory.RealmRawAccess
            );
            profilerBlock?.SetDescription($"id={id}, updatedAt={updatedAt}");

            var realmObject = Realm.Find<UserDefaultAllDayReminderPreferenceRealmObjectV1>(ClientUserDefaultAllDayReminderPreferenceId.UnsafeGetValue(id));
            if (realmObject == null || realmObject.ClientDeletedAt != null)
            {
                return;
            }

            // The one converted timestamp goes into both ClientUpdatedAt and ClientDeletedAt, so a
            // deleted row's update time equals its deletion time.
            var updatedAtRealm = RealmConvert.JstClientDateTimeToDateTimeOffset(updatedAt);
            realmObject.ClientUpdatedAt = updatedAtRealm;
            realmObject.ClientDeletedAt = updatedAtRealm;
            realmObject.SynchronizationState = (int)SynchronizationState.Modified;
        }

        /// <summary>
        /// Reminder preference version of the deleted-at predicate, cached on first access in the
        /// same way.
        /// </summary>
        private static Expression<Func<UserDefaultAllDayReminderPreferenceRealmObjectV1, bool>> UserDefaultAllDayReminderPreferenceDeletedAtCheck =>
            _userDefaultAllDayReminderPreferenceDeletedAtCheck ??= x => x.ClientDeletedAt == default(DateTimeOffset?);

        /// <summary>
        /// Selects the raw primary key. Both enumeration methods pass it to QueryRealm together
        /// with the caller's orderBy.
        /// </summary>
        private static Expression<Func<UserDefaultAllDayReminderPreferenceRealmObjectV1, long>>
            UserDefaultAllDayReminderPreferenceIdSelector =>
            _userDefaultAllDayReminderPreferenceIdSelector ??= x => x.UserDefaultAllDayReminderPreferenceId;

        /// <summary>
        /// Returns reminder preference rows matching filter, ordered by orderBy in orderMode. The
        /// conversion to data objects is a deferred Select, so it happens as the caller enumerates,
        /// after this method and its profiler block have returned.
        /// </summary>
        protected IEnumerable<UserDefaultAllDayReminderPreferenceData> EnumerateUserDefaultAllDayReminderPreferenceData(
            Expression<Func<UserDefaultAllDayReminderPreferenceRealmObjectV1, bool>>? filter = null,
            Expression<Func<UserDefaultAllDayReminderPreferenceRealmObjectV1, object>>? orderBy = null,
            OrderMode orderMode = OrderMode.Ascending,
            bool ignoreDeleted = true)
        {
            using var profilerBlock = ProfilerSession?.Profile("EnumerateUserDefaultAllDayReminderPreferenceData", ProfilerCategory.RealmRawAccess);
            // Describe turns each expression body into text for the profiler. A null filter or
            // orderBy shows as empty.
            profilerBlock?.SetDescription($"filter={filter?.Body.Describe()}, orderBy={orderBy?.Body.Describe()}");
            // With ignoreDeleted, the deleted-at check is added next to filter. In both branches
            // filter is passed as is, even when null.
            return (ignoreDeleted
                    ? QueryRealm(new[] { filter, UserDefaultAllDayReminderPreferenceDeletedAtCheck },
                        orderBy, orderMode, UserDefaultAllDayReminderPreferenceIdSelector)
                    : QueryRealm(new[] { filter }, orderBy, orderMode, UserDefaultAllDayReminderPreferenceIdSelector))
                .Select(x => x.ToData());
        }

        /// <summary>
        /// Returns one user's reminder preference rows. It has no ignoreDeleted switch, so deleted
        /// rows are always left out.
        /// </summary>
        protected IEnumerable<UserDefaultAllDayReminderPreferenceData> EnumerateUserDefaultAllDayReminderPreferenceDataByUserId(
            UserId userId,
            Expression<Func<UserDefaultAllDayReminderPreferenceRealmObjectV1, bool>>? filter = null,
            Expression<Func<UserDefaultAllDayReminderPreferenceRealmObjectV1, object>>? orderBy = null,
            OrderMode orderMode = OrderMode.Ascending)
        {
            using var profilerBlock = ProfilerSession?.Profile("EnumerateUserDefaultAllDayReminderPreferenceDataByUserId", ProfilerCategory.RealmRawAccess);
            profilerBlock?.SetDescription($"userId={userId}, filter={filter?.Body.Describe()}, orderBy={orderBy?.Body.Describe()}");
            var userIdForQuery = UserId.UnsafeGetValue(userId);
            // Passes three conditions: the user match, the optional caller filter, and the
            // deleted-at check.
            return QueryRealm(new Expression<Func<UserDefaultAllDayReminderPreferenceRealmObjectV1, bool>>[]
                        { x => x.UserId == userIdForQuery, filter, UserDefaultAllDayReminderPreferenceDeletedAtCheck }, orderBy, orderMode,
                    UserDefaultAllDayReminderPreferenceIdSelector)
                .Select(x => x.ToData());
        }

        /// <summary>
        /// Adds a calendar label definition preference row after checking that no live row shares
        /// its UserId, DefaultCalendarLabelTarget and CalendarLabelDefinitionId. It returns the
        /// row's client id.
        /// </summary>
        protected ClientUserDefaultCalendarLabelDefinitionPreferenceId InsertData(
            [NotNull] UserDefaultCalendarLabelDefinitionPreferenceData data)
        {
            using var profilerBlock = ProfilerSession?.Profile("InsertUserDefaultCalendarLabelDefinitionPreferenceData", ProfilerCategory.RealmRawAccess);
            profilerBlock?.SetDescription($"data={data}");

            // A default id counts as unassigned. The issued id is written back into data before
            // the uniqueness lookup runs.
            if (data.UserDefaultCalendarLabelDefinitionPreferenceId == default)
            {
                data.UserDefaultCalendarLabelDefinitionPreferenceId = new ClientUserDefaultCalendarLabelDefinitionPreferenceId(IssueAndGetId());
            }

            //ユニーク制約 : ユーザID, デフォルトカレンダーラベル対象, カレンダーラベル定義id
            if ((GetUserDefaultCalendarLabelDefinitionPreferenceDataByUserIdAndDefaultCalendarLabelTargetAndCalendarLabelDefinitionIdOrNull(
                        data.UserId, data.DefaultCalendarLabelTarget, data.CalendarLabelDefinitionId)?
                    .UserDefaultCalendarLabelDefinitionPreferenceId)
                .Select(x => x != default(ClientUserDefaultCalendarLabelDefinitionPreferenceId))
                .GetValueOrDefault())
            {
                // Any live row found for the key triple has a non-default id and is a conflict,
                // because a new row cannot match itself. When no row is found, the insert goes
                // ahead.
                throw new InvalidOperationException("Unique constraint violation: UserId, DefaultCalendarLabelTarget, CalendarLabelDefinitionId");
            }

            // The check above passed. The row starts with no server id and in NotAdded state, and
            // update: false keeps an existing primary key from being overwritten.
            Realm.Add(
                new UserDefaultCalendarLabelDefinitionPreferenceRealmObjectV1
                {
                    UserDefaultCalendarLabelDefinitionPreferenceId = ClientUserDefaultCalendarLabelDefinitionPreferenceId.UnsafeGetValue(data.UserDefaultCalendarLabelDefinitionPreferenceId),
                    ServerUserDefaultCalendarLabelDefinitionPreferenceId = null,
                    UserId = UserId.UnsafeGetValue(data.UserId),
                    DefaultCalendarLabelTarget = (int)data.DefaultCalendarLabelTarget,
                    CalendarLabelDefinitionId = ClientCalendarLabelDefinitionId.UnsafeGetValue(data.CalendarLabelDefinitionId),
                    IsActive = data.IsActive,
                    ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt),
                    ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt),
                    ClientDeletedAt = data.ClientDeletedAt.HasValue
                        ? RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value)
                        : default(DateTimeOffset?),
                    SynchronizationState = (int)SynchronizationState.NotAdded
                },
                update: false
            );
            return data.UserDefaultCalendarLabelDefinitionPreferenceId;
        }

        /// <summary>
        /// Finds the row by client id and either throws, inserts through the checked InsertData
        /// (which also enforces uniqueness), or overwrites every field and then checks uniqueness.
        /// </summary>
        protected void UpdateData([NotNull] UserDefaultCalendarLabelDefinitionPreferenceData data, bool insertIfNotExists = false)
        {
            using var profilerBlock = ProfilerSession?.Profile(
                "UpdateUserDefaultCalendarLabelDefinitionPreferenceData",
                ProfilerCategory.RealmRawAccess
            );
            profilerBlock?.SetDescription($"data={data}, insertIfNotExists={insertIfNotExists}");

            // The lookup is by primary key only, so a soft-deleted row is found and updated too.
            var realmObject = Realm.Find<UserDefaultCalendarLabelDefinitionPreferenceRealmObjectV1>(
                ClientUserDefaultCalendarLabelDefinitionPreferenceId.UnsafeGetValue(data.UserDefaultCalendarLabelDefinitionPreferenceId));
            if (realmObject == null)
            {
                if (!insertIfNotExists)
                {
                    throw new ArgumentException(data.UserDefaultCalendarLabelDefinitionPreferenceId + " が見つかりませんでした。");
                }

                InsertData(data);
                return;
            }

            realmObject.UserId = UserId.UnsafeGetValue(data.UserId);
            realmObject.DefaultCalendarLabelTarget = (int)data.DefaultCalendarLabelTarget;
            realmObject.CalendarLabelDefinitionId = ClientCalendarLabelDefinitionId.UnsafeGetValue(data.CalendarLabelDefinitionId);
            realmObject.IsActive = data.IsActive;
            realmObject.ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt);
            realmObject.ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt);
            realmObject.ClientDeletedAt = data.ClientDeletedAt.HasValue
                ? RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value)
                : default(DateTimeOffset?);

            //ユニーク制約 : ユーザID, デフォルトカレンダーラベル対象, カレンダーラベル定義id
            if ((GetUserDefaultCalendarLabelDefinitionPreferenceDataByUserIdAndDefaultCalendarLabelTargetAndCalendarLabelDefinitionIdOrNull(
                        data.UserId, data.DefaultCalendarLabelTarget, data.CalendarLabelDefinitionId)?
                    .UserDefaultCalendarLabelDefinitionPreferenceId)
                .Select(x => x != data.UserDefaultCalendarLabelDefinitionPreferenceId)
                .GetValueOrDefault())
            {
                // Raised only when the live row found for the new key triple has an id other than
                // data's, meaning the update would make this row collide with a different one.
                throw new InvalidOperationException("Unique constraint violation: UserId, DefaultCalendarLabelTarget, CalendarLabelDefinitionId");
            }

            // Set only after the uniqueness check passes.
            realmObject.SynchronizationState = (int)SynchronizationState.Modified;
        }

        /// <summary>
        /// Calendar label definition preference version of the deleted-at predicate, built once and
        /// reused.
        /// </summary>
        private static Expression<Func<UserDefaultCalendarLabelDefinitionPreferenceRealmObjectV1, bool>>
            UserDefaultCalendarLabelDefinitionPreferenceDeletedAtCheck =>
            _userDefaultCalendarLabelDefinitionPreferenceDeletedAtCheck ??= x => x.ClientDeletedAt == default(DateTimeOffset?);

        /// <summary>
        /// Selects the raw primary key of a calendar label definition preference row. It is built
        /// once on first access and reused after that.
        /// </summary>
        private static Expression<Func<UserDefaultCalendarLabelDefinitionPreferenceRealmObjectV1, long>>
            UserDefaultCalendarLabelDefinitionPreferenceIdSelector =>
            _userDefaultCalendarLabelDefinitionPreferenceIdSelector ??= x => x.UserDefaultCalendarLabelDefinitionPreferenceId;
    }
}
