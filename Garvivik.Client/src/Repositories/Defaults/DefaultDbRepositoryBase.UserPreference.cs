/*
 * Converts domain data records for user plan status, user preferences, user read-only calendar
 * preferences and external schedule history to and from their Realm objects, as one part of a
 * partial repository class. Each method first opens an optional profiler block, then either writes
 * through Realm.Add or Realm.Find, or builds a query with QueryRealm from an array of filter
 * expressions, an optional order and an id selector, mapping each result through ToData.
 * Soft-delete predicates and id selectors are built once and cached in static backing fields.
 * Inserts assign an id from IssueAndGetId when the record carries the default id, and write that
 * id back into the caller's record. For read-only calendar preferences, the (UserId,
 * ReadOnlyCalendarId) pair is kept unique by explicit lookups before the write is accepted.
 */
using JetBrains.Annotations;
using Garvivik.Client.Diagnostics;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Garvivik.Client.Repositories.Defaults {
    internal abstract partial class DefaultDbRepositoryBase : IDbRepository, IDisposable, IInboundSyncRepositoryImpl {
        /// <summary>
        /// Yields live history rows that match both the calendar type and the external calendar id,
        /// narrowed further by the optional filter. The array passed to QueryRealm holds a null
        /// entry when no filter is given. The soft-delete check always takes part, so rows with
        /// ClientDeletedAt set are never returned here.
        /// </summary>
        protected IEnumerable<UserExternalScheduleHistoryData> EnumerateUserExternalScheduleHistoryDataByCalendarTypeAndExternalCalendarId(
            ExternalCalendarType calendarType,
            ClientExternalCalendarId externalCalendarId,
            Expression<Func<UserExternalScheduleHistoryRealmObjectV1, bool>> filter = null,
            Expression<Func<UserExternalScheduleHistoryRealmObjectV1, object>> orderBy = null,
            OrderMode orderMode = OrderMode.Ascending) {
            // With a null ProfilerSession the block is null and `using` skips disposal. Select is
            // deferred, so the ToData mapping runs while the caller enumerates, after this block
            // has already been disposed; the profile covers only building the query.
            using var profilerBlock = ProfilerSession?.Profile(nameof(EnumerateUserExternalScheduleHistoryDataByCalendarTypeAndExternalCalendarId), ProfilerCategory.RealmRawAccess);
            profilerBlock?.SetDescription($"calendarType={calendarType}, externalCalendarId={externalCalendarId}, filter={filter?.Body.Describe()}, orderBy={orderBy?.Body.Describe()}");

            // The wrapper ids are reduced to their stored primitive forms before the lambda, so
            // the expression tree compares Realm properties against plain captured values.
            var calendarType_ = (int)calendarType;
            var externalCalendarId_ = ClientExternalCalendarId.UnsafeGetValue(externalCalendarId);
            return QueryRealm(
                    new Expression<Func<UserExternalScheduleHistoryRealmObjectV1, bool>>[] {
                        x => x.CalendarType == calendarType_ && x.ExternalCalendarId == externalCalendarId_,
                        filter,
                        UserExternalScheduleHistoryDeletedAtCheck,
                    },
                    orderBy,
                    orderMode,
                    UserExternalScheduleHistoryIdSelector)
                .Select(x => x.ToData());
        }

        /// <summary>
        /// Stores a new plan status row and returns its client id. ServerUserPlanStatusId always
        /// starts null. Optional fields (PlanCommodityId, ClientDeletedAt) are stored as null when
        /// absent, and enums are stored as their int values.
        /// </summary>
        protected ClientUserPlanStatusId InsertData([NotNull] UserPlanStatusData data) {
            using var profilerBlock = ProfilerSession?.Profile("InsertUserPlanStatusData", ProfilerCategory.RealmRawAccess);
            profilerBlock?.SetDescription($"data={data}");

            // A record still holding the default id (equal to new ClientUserPlanStatusId()) gets a
            // fresh id, and that id is written back into data. A caller-chosen id is kept as is.
            if (data.UserPlanStatusId == new ClientUserPlanStatusId())
                data.UserPlanStatusId = new ClientUserPlanStatusId(IssueAndGetId());

            Realm.Add(
                new UserPlanStatusRealmObjectV1 {
                    UserPlanStatusId = ClientUserPlanStatusId.UnsafeGetValue(data.UserPlanStatusId),
                    ServerUserPlanStatusId = null,
                    UserId = UserId.UnsafeGetValue(data.UserId),
                    PlanId = PlanId.UnsafeGetValue(data.PlanId),
                    Reason = (int)data.Reason,
                    PlanCommodityId = data.PlanCommodityId.HasValue ? PlanCommodityId.UnsafeGetValue(data.PlanCommodityId.Value) : null,
                    ActivatedAt = RealmConvert.JstServerDateTimeToDateTimeOffset(data.ActivatedAt),
                    ValidUntil = RealmConvert.JstServerDateTimeToDateTimeOffset(data.ValidUntil),
                    AssignedService = (int)data.AssignedService,
                    Attributes = (int)data.Attributes,
                    ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt),
                    ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt),
                    ClientDeletedAt = data.ClientDeletedAt.HasValue ? RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value) : null,
                });

            return data.UserPlanStatusId;
        }

        /// <summary>
        /// A row counts as live exactly when ClientDeletedAt is null. The expression is created on
        /// first access and reused afterward.
        /// </summary>
        private static Expression<Func<UserPlanStatusRealmObjectV1, bool>> UserPlanStatusDeletedAtCheck =>
            _userPlanStatusDeletedAtCheck ?? (_userPlanStatusDeletedAtCheck = x => x.ClientDeletedAt == default(DateTimeOffset?));

        /// <summary>
        /// Selects the long primary key that is handed to QueryRealm as the id selector for plan
        /// status queries.
        /// </summary>
        private static Expression<Func<UserPlanStatusRealmObjectV1, long>> UserPlanStatusIdSelector =>
            _userPlanStatusIdSelector ?? (_userPlanStatusIdSelector = x => x.UserPlanStatusId);

        /// <summary>
        /// Yields the live plan status rows of one user, optionally narrowed by filter and ordered
        /// by orderBy in orderMode. Soft-deleted rows are always excluded.
        /// </summary>
        protected IEnumerable<UserPlanStatusData> EnumerateUserPlanStatusDataByUserId(
            UserId userId,
            Expression<Func<UserPlanStatusRealmObjectV1, bool>> filter = null,
            Expression<Func<UserPlanStatusRealmObjectV1, object>> orderBy = null,
            OrderMode orderMode = OrderMode.Ascending) {
            using var profilerBlock = ProfilerSession?.Profile(nameof(EnumerateUserPlanStatusDataByUserId), ProfilerCategory.RealmRawAccess);
            profilerBlock?.SetDescription($"userId={userId}, filter={filter?.Body.Describe()}, orderBy={orderBy?.Body.Describe()}");

            var userId_ = UserId.UnsafeGetValue(userId);
            return QueryRealm(
                    new Expression<Func<UserPlanStatusRealmObjectV1, bool>>[] { x => x.UserId == userId_, filter, UserPlanStatusDeletedAtCheck },
                    orderBy,
                    orderMode,
                    UserPlanStatusIdSelector)
                .Select(x => x.ToData());
        }

        /// <summary>
        /// Preferences are keyed by UserId alone, so no id is issued here; UpdateData and
        /// GetUserPreferenceDataOrNull find rows by that same key. A new row starts as NotAdded,
        /// whereas UpdateData marks rows as Modified.
        /// </summary>
        protected void InsertData([NotNull] UserPreferenceData data) {
            using var profilerBlock = ProfilerSession?.Profile("InsertUserPreferenceData", ProfilerCategory.RealmRawAccess);
            profilerBlock?.SetDescription($"data={data}");

            Realm.Add(
                new UserPreferenceRealmObjectV1 {
                    UserId = UserId.UnsafeGetValue(data.UserId),
                    HeadDayOfWeek = (int)data.HeadDayOfWeek,
                    InitialCalendarType = (int)data.InitialCalendarType,
                    MonthlyCalendarType = (int)data.MonthlyCalendarType,
                    ShowRokuyo = data.ShowRokuyo,
                    DefaultCalendarType = (int)data.DefaultCalendarType,
                    DefaultExternalCalendarKey = data.DefaultExternalCalendarKey,
                    DefaultScheduleType = (int)data.DefaultScheduleType,
                    TasksVisibility = (int)data.TasksVisibility,
                    AlldayEventAppearance = (int)data.AlldayEventAppearance,
                    NormalEventAppearance = (int)data.NormalEventAppearance,
                    StampScheduleShowType = (int)data.StampScheduleShowType,
                    HolidayDayOfWeeks = (int)data.HolidayDayOfWeeks,
                    StarredTaskListName = data.StarredTaskListName,
                    ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt),
                    ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt),
                    ClientDeletedAt = data.ClientDeletedAt.HasValue ? RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value) : null,
                    SynchronizationState = (int)SynchronizationState.NotAdded,
                });
        }

        /// <summary>
        /// Overwrites every stored field except the UserId key, including ClientCreatedAt, so the
        /// caller must pass the original creation time to keep it. When no row exists,
        /// insertIfNotExists chooses between inserting (state NotAdded) and throwing
        /// ArgumentException.
        /// </summary>
        protected void UpdateData([NotNull] UserPreferenceData data, bool insertIfNotExists = false) {
            using var profilerBlock = ProfilerSession?.Profile("UpdateUserPreferenceData", ProfilerCategory.RealmRawAccess);
            profilerBlock?.SetDescription($"data={data}, insertIfNotExists={insertIfNotExists}");

            var stored = Realm.Find<UserPreferenceRealmObjectV1>(UserId.UnsafeGetValue(data.UserId));
            if (stored == null) {
                if (insertIfNotExists)
                    InsertData(data);
                else
                    throw new ArgumentException(data.UserId + " が見つかりませんでした。");
                // Returning here keeps the field copy below from running against a null stored
                // object.
                return;
            }

            stored.HeadDayOfWeek = (int)data.HeadDayOfWeek;
            stored.InitialCalendarType = (int)data.InitialCalendarType;
            stored.MonthlyCalendarType = (int)data.MonthlyCalendarType;
            stored.ShowRokuyo = data.ShowRokuyo;
            stored.DefaultCalendarType = (int)data.DefaultCalendarType;
            stored.DefaultExternalCalendarKey = data.DefaultExternalCalendarKey;
            stored.DefaultScheduleType = (int)data.DefaultScheduleType;
            stored.TasksVisibility = (int)data.TasksVisibility;
            stored.AlldayEventAppearance = (int)data.AlldayEventAppearance;
            stored.NormalEventAppearance = (int)data.NormalEventAppearance;
            stored.StampScheduleShowType = (int)data.StampScheduleShowType;
            stored.HolidayDayOfWeeks = (int)data.HolidayDayOfWeeks;
            stored.StarredTaskListName = data.StarredTaskListName;
            stored.ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt);
            stored.ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt);
            // Passing a null ClientDeletedAt clears an earlier soft delete on the stored row.
            stored.ClientDeletedAt = data.ClientDeletedAt.HasValue ? RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value) : null;
            // Set after every update, even on a row that was still NotAdded, which then becomes
            // Modified.
            stored.SynchronizationState = (int)SynchronizationState.Modified;
        }

        /// <param name="nullIfDeleted">True の場合、id で指定されたデータが存在しても、それが論理削除済みであった場合は null を返す。false の場合、id で指定されたデータが存在しなければ null を返す。</param>
        protected UserPreferenceData GetUserPreferenceDataOrNull(UserId id, bool nullIfDeleted = true) {
            using var profilerBlock = ProfilerSession?.Profile(nameof(GetUserPreferenceDataOrNull), ProfilerCategory.RealmRawAccess);
            profilerBlock?.SetDescription($"id={id}, nullIfDeleted={nullIfDeleted}");

            var result = Realm.Find<UserPreferenceRealmObjectV1>(UserId.UnsafeGetValue(id));
            // && binds tighter than ||, so the result is null when the row is missing, or when it
            // is soft-deleted and nullIfDeleted is true. For example, a deleted row read with
            // nullIfDeleted=false still returns its data.
            return result == null || nullIfDeleted && result.ClientDeletedAt.HasValue ? null : result.ToData();
        }

        /// <exception cref="ArgumentException">id で指定されたデータが見つからなかった場合</exception>
        [NotNull]
        protected UserPreferenceData GetUserPreferenceData(UserId id, bool throwIfDeleted = true) {
            // throwIfDeleted is passed as nullIfDeleted, so with the default true a soft-deleted
            // row comes back as null and is reported through the same ArgumentException as a
            // missing one.
            var result = GetUserPreferenceDataOrNull(id, throwIfDeleted);
            if (result == null)
                throw new ArgumentException(id + " が見つかりませんでした。");
            return result;
        }

        /// <summary>
        /// Soft-delete predicate for preferences, cached after first use; live rows have a null
        /// ClientDeletedAt.
        /// </summary>
        private static Expression<Func<UserPreferenceRealmObjectV1, bool>> UserPreferenceDeletedAtCheck => _userPreferenceDeletedAtCheck ?? (
            _userPreferenceDeletedAtCheck = x => x.ClientDeletedAt == default(DateTimeOffset?));

        /// <summary>
        /// The preference key is the int UserId, unlike the long ids selected for the other row
        /// types.
        /// </summary>
        private static Expression<Func<UserPreferenceRealmObjectV1, int>> UserPreferenceIdSelector => _userPreferenceIdSelector ?? (
            _userPreferenceIdSelector = x => x.UserId);

        /// <summary>
        /// Yields preferences across all users. With ignoreDeleted false, only the optional filter
        /// applies and soft-deleted rows are included. The profiler description does not record
        /// ignoreDeleted.
        /// </summary>
        protected IEnumerable<UserPreferenceData> EnumerateUserPreferenceData(
            Expression<Func<UserPreferenceRealmObjectV1, bool>> filter = null,
            Expression<Func<UserPreferenceRealmObjectV1, object>> orderBy = null,
            OrderMode orderMode = OrderMode.Ascending,
            bool ignoreDeleted = true) {
            using var profilerBlock = ProfilerSession?.Profile(nameof(EnumerateUserPreferenceData), ProfilerCategory.RealmRawAccess);
            profilerBlock?.SetDescription($"filter={filter?.Body.Describe()}, orderBy={orderBy?.Body.Describe()}");

            var filters = ignoreDeleted
                ? new[] { filter, UserPreferenceDeletedAtCheck }
                : new[] { filter };
            return QueryRealm(filters, orderBy, orderMode, UserPreferenceIdSelector)
                    .Select(x => x.ToData());
        }

        /// <summary>
        /// Issues an id when the record holds the default one, then refuses a second row for the
        /// same (UserId, ReadOnlyCalendarId) pair. The id is issued and written into data before
        /// the uniqueness check, so a rejected insert has already called IssueAndGetId.
        /// </summary>
        protected ClientUserReadOnlyCalendarPreferenceId InsertData([NotNull] UserReadOnlyCalendarPreferenceData data) {
            using var profilerBlock = ProfilerSession?.Profile("InsertUserReadOnlyCalendarPreferenceData", ProfilerCategory.RealmRawAccess);
            profilerBlock?.SetDescription($"data={data}");

            if (data.UserReadOnlyCalendarPreferenceId == default)
                data.UserReadOnlyCalendarPreferenceId = new ClientUserReadOnlyCalendarPreferenceId(IssueAndGetId());

            // The lookup's ?. yields a nullable id, and Select maps it to a nullable bool. For
            // example, an existing row with a non-default id gives true and throws; no matching
            // row gives null, GetValueOrDefault turns that into false, and the insert goes ahead.
            if ((GetUserReadOnlyCalendarPreferenceDataByUserIdAndReadOnlyCalendarIdOrNull(data.UserId, data.ReadOnlyCalendarId, true)?.UserReadOnlyCalendarPreferenceId)
                .Select(x => x != default(ClientUserReadOnlyCalendarPreferenceId)).GetValueOrDefault())
                throw new InvalidOperationException("Unique constraint violation: UserId, ReadOnlyCalendarId");

            Realm.Add(
                new UserReadOnlyCalendarPreferenceRealmObjectV1 {
                    UserReadOnlyCalendarPreferenceId = ClientUserReadOnlyCalendarPreferenceId.UnsafeGetValue(data.UserReadOnlyCalendarPreferenceId),
                    ServerUserReadOnlyCalendarPreferenceId = null,
                    UserId = UserId.UnsafeGetValue(data.UserId),
                    ReadOnlyCalendarId = ReadOnlyCalendarId.UnsafeGetValue(data.ReadOnlyCalendarId),
                    Color = RealmConvert.ColorToInt(data.Color),
                    ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt),
                    ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt),
                    ClientDeletedAt = data.ClientDeletedAt.HasValue ? RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value) : null,
                    SynchronizationState = (int)SynchronizationState.NotAdded,
                });

            return data.UserReadOnlyCalendarPreferenceId;
        }

        /// <summary>
        /// Finds the row by its client id and rewrites its fields, including UserId and
        /// ReadOnlyCalendarId, so an update can move a row to another user or calendar. When the
        /// row is missing, insertIfNotExists chooses between inserting and throwing
        /// ArgumentException.
        /// </summary>
        protected void UpdateData([NotNull] UserReadOnlyCalendarPreferenceData data, bool insertIfNotExists = false) {
            using var profilerBlock = ProfilerSession?.Profile("UpdateUserReadOnlyCalendarPreferenceData", ProfilerCategory.RealmRawAccess);
            profilerBlock?.SetDescription($"data={data}, insertIfNotExists={insertIfNotExists}");

            var stored = Realm.Find<UserReadOnlyCalendarPreferenceRealmObjectV1>(ClientUserReadOnlyCalendarPreferenceId.UnsafeGetValue(data.UserReadOnlyCalendarPreferenceId));
            if (stored == null) {
                if (insertIfNotExists)
                    InsertData(data);
                else
                    throw new ArgumentException(data.UserReadOnlyCalendarPreferenceId + " が見つかりませんでした。");
                // Returning here keeps the field writes below from running against a null stored
                // object.
                return;
            }

            stored.UserId = UserId.UnsafeGetValue(data.UserId);
            stored.ReadOnlyCalendarId = ReadOnlyCalendarId.UnsafeGetValue(data.ReadOnlyCalendarId);
            stored.Color = RealmConvert.ColorToInt(data.Color);
            stored.ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt);
            stored.ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt);
            stored.ClientDeletedAt = data.ClientDeletedAt.HasValue ? RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value) : null;

            // Runs after the new key values are written. If the lookup returns a row whose id
            // differs from this one, the pair is already taken. For example, moving row 7 onto a
            // pair held by row 9 gives 9 != 7, so it throws; finding row 7 itself gives false and
            // passes. On a throw, the field writes above have already been applied.
            if ((GetUserReadOnlyCalendarPreferenceDataByUserIdAndReadOnlyCalendarIdOrNull(data.UserId, data.ReadOnlyCalendarId, true)?.UserReadOnlyCalendarPreferenceId)
                .Select(x => x != data.UserReadOnlyCalendarPreferenceId).GetValueOrDefault())
                throw new InvalidOperationException("Unique constraint violation: UserId, ReadOnlyCalendarId");

            // Reached only when the uniqueness check passes, so a rejected update leaves
            // SynchronizationState unchanged.
            stored.SynchronizationState = (int)SynchronizationState.Modified;
        }

        /// <summary>
        /// Live read-only calendar preferences have a null ClientDeletedAt; the expression is
        /// cached after first access.
        /// </summary>
        private static Expression<Func<UserReadOnlyCalendarPreferenceRealmObjectV1, bool>> UserReadOnlyCalendarPreferenceDeletedAtCheck =>
            _userReadOnlyCalendarPreferenceDeletedAtCheck ?? (_userReadOnlyCalendarPreferenceDeletedAtCheck = x => x.ClientDeletedAt == default(DateTimeOffset?));

        /// <summary>
        /// Selects the long client id used as the id selector for read-only calendar preference
        /// queries.
        /// </summary>
        private static Expression<Func<UserReadOnlyCalendarPreferenceRealmObjectV1, long>> UserReadOnlyCalendarPreferenceIdSelector =>
            _userReadOnlyCalendarPreferenceIdSelector ?? (_userReadOnlyCalendarPreferenceIdSelector = x => x.UserReadOnlyCalendarPreferenceId);

        /// <summary>
        /// Yields read-only calendar preferences across all users and calendars, excluding
        /// soft-deleted rows unless ignoreDeleted is false. The ToData mapping is deferred until
        /// the result is enumerated.
        /// </summary>
        protected IEnumerable<UserReadOnlyCalendarPreferenceData> EnumerateUserReadOnlyCalendarPreferenceData(
            Expression<Func<UserReadOnlyCalendarPreferenceRealmObjectV1, bool>> filter = null,
            Expression<Func<UserReadOnlyCalendarPreferenceRealmObjectV1, object>> orderBy = null,
            OrderMode orderMode = OrderMode.Ascending,
            bool ignoreDeleted = true) {
            using var profilerBlock = ProfilerSession?.Profile(nameof(EnumerateUserReadOnlyCalendarPreferenceData), ProfilerCategory.RealmRawAccess);
            profilerBlock?.SetDescription($"filter={filter?.Body.Describe()}, orderBy={orderBy?.Body.Describe()}");

            var filters = ignoreDeleted
                ? new[] { filter, UserReadOnlyCalendarPreferenceDeletedAtCheck }
                : new[] { filter };
            return QueryRealm(filters, orderBy, orderMode, UserReadOnlyCalendarPreferenceIdSelector)
                .Select(x => x.ToData());
        }
    }
}
