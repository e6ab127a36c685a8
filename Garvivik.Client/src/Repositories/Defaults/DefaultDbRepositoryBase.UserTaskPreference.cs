/*
 * Reads and writes user task family positions, user task preferences and user theme statuses in
 * the Realm database, and supports inbound sync for anomaly routines. Each method opens a profiler
 * scope when a ProfilerSession exists, then turns its arguments into Realm filter expressions.
 * Those filters, with a soft-delete check added where asked, go to the shared QueryRealm or
 * QuerySingleRealm helpers, and the results are mapped back with ToData. Inserts issue an id when
 * none is set and add rows marked for upload. Updates find the row by primary key, copy every
 * field over, enforce the UserId and TaskId uniqueness rule, and then mark the row as modified.
 * The cached static filter and key-selector expressions are shared by every query of the same
 * kind.
 */
using JetBrains.Annotations;
using Garvivik.Client.Diagnostics;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Media;
using Realms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Garvivik.Client.Repositories.Defaults
{
    /// <summary>
    /// DB にアクセスするための <see cref="IDbRepository"/> のデフォルト実装のベースクラスです。
    /// </summary>
    internal abstract partial class DefaultDbRepositoryBase : IDbRepository, IDisposable, IInboundSyncRepositoryImpl
    {
        #region UserTaskFamilyPosition

        /// <summary>
        /// すべての <see cref="UserTaskFamilyPositionData"/> を取得します。
        /// </summary>
        protected IEnumerable<UserTaskFamilyPositionData> EnumerateUserTaskFamilyPositionData(
            Expression<Func<UserTaskFamilyPositionRealmObjectV1, bool>>? filter = null,
            Expression<Func<UserTaskFamilyPositionRealmObjectV1, object>>? orderBy = null,
            OrderMode orderMode = OrderMode.Ascending,
            bool ignoreDeleted = true)
        {
            // The scope is disposed when the method returns, and it is null when ProfilerSession
            // is null, so profiling costs nothing when it is off.
            using var _ = ProfilerSession?.Profile("EnumerateUserTaskFamilyPositionData", ProfilerCategory.RealmRawAccess);
            // The Describe calls build text from expression trees, so they run only when a
            // profiler scope is active.
            if (_ != null)
                _.SetDescription($"filter={filter?.Body.Describe()}, orderBy={orderBy?.Body.Describe()}");

            // When filter is null the array holds a null entry, which QueryRealm receives as is.
            // With ignoreDeleted false, soft-deleted rows are returned too.
            var filters = ignoreDeleted
                ? new[] { filter, UserTaskFamilyPositionDeletedAtCheck }
                : new[] { filter };

            // The Select is deferred, so each realm object is converted by ToData only as the
            // caller enumerates.
            return QueryRealm(filters, orderBy, orderMode, UserTaskFamilyPositionIdSelector)
                .Select(x => x.ToData());
        }

        /// <summary>
        /// 指定したタスクファミリ ID から <see cref="UserTaskFamilyPositionData"/> を取得します。
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// >= 2 個のデータが存在する場合にスローされます。
        /// </exception>
        protected UserTaskFamilyPositionData? GetUserTaskFamilyPositionDataByTaskFamilyTypeAndTaskFamilyIdOrNull(
            TaskFamilyType taskFamilyType,
            AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId> taskFamilyId,
            bool ignoreDeleted = true)
        {
            using var _ = ProfilerSession?.Profile("GetUserTaskFamilyPositionDataByTaskFamilyTypeAndTaskFamilyIdOrNull", ProfilerCategory.RealmRawAccess);
            if (_ != null)
                _.SetDescription($"taskFamilyType={taskFamilyType}, taskFamilyId={taskFamilyId}");

            // The enum and the id wrapper are reduced to the raw int and stored values of the
            // realm columns and captured as locals, so the filter compares plain fields with plain
            // constants.
            var taskFamilyType_ = (int)taskFamilyType;
            var taskFamilyId_ = AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId>.UnsafeGetValue(taskFamilyId);

            Expression<Func<UserTaskFamilyPositionRealmObjectV1, bool>> innerFilter = x =>
                x.TaskFamilyType == taskFamilyType_ &&
                x.TaskFamilyId == taskFamilyId_;

            var filter = ignoreDeleted
                ? new[] { innerFilter, UserTaskFamilyPositionDeletedAtCheck }
                : new[] { innerFilter };

            // When no row matches, QuerySingleRealm yields null and the null-conditional turns the
            // result into null instead of calling ToData.
            return QuerySingleRealm(filter)
                ?.ToData();
        }

        /// <summary>
        /// This is the same lookup as above, narrowed to one user, so equal task family keys under
        /// different users do not collide.
        /// </summary>
        private UserTaskFamilyPositionData? GetUserTaskFamilyPositionDataByUserIdAndTaskFamilyTypeAndTaskFamilyIdOrNull(
            UserId userId,
            TaskFamilyType taskFamilyType,
            AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId> taskFamilyId,
            bool ignoreDeleted = true)
        {
            using var _ = ProfilerSession?.Profile("GetUserTaskFamilyPositionDataByUserIdAndTaskFamilyTypeAndTaskFamilyIdOrNull", ProfilerCategory.RealmRawAccess);
            if (_ != null)
                _.SetDescription($"userId={userId}, taskFamilyType={taskFamilyType}, taskFamilyId={taskFamilyId}");

            var userId_ = UserId.UnsafeGetValue(userId);
            var taskFamilyType_ = (int)taskFamilyType;
            var taskFamilyId_ = AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId>.UnsafeGetValue(taskFamilyId);

            Expression<Func<UserTaskFamilyPositionRealmObjectV1, bool>> innerFilter = x =>
                x.UserId == userId_ &&
                x.TaskFamilyType == taskFamilyType_ &&
                x.TaskFamilyId == taskFamilyId_;

            var filter = ignoreDeleted
                ? new[] { innerFilter, UserTaskFamilyPositionDeletedAtCheck }
                : new[] { innerFilter };

            return QuerySingleRealm(filter)
                ?.ToData();
        }
        #endregion

        #region UserTaskPreference

        /// <summary>
        /// <see cref="UserTaskPreferenceData"/> を挿入します。
        /// </summary>
        /// <returns>挿入された行の <see cref="ClientUserTaskPreferenceId"/>。</returns>
        /// <exception cref="InvalidOperationException">
        /// <para>タスク ID とユーザ ID のペアに被りがあった場合にスローされます。</para>
        /// </exception>
        protected ClientUserTaskPreferenceId InsertData([NotNull] UserTaskPreferenceData data)
        {
            using var _ = ProfilerSession?.Profile("InsertUserTaskPreferenceData", ProfilerCategory.RealmRawAccess);
            if (_ != null)
                _.SetDescription($"data={data}");

            // An unset id is replaced with a freshly issued one and written back into the caller's
            // data object, so the returned id and data.UserTaskPreferenceId stay the same value.
            if (data.UserTaskPreferenceId == default)
                data.UserTaskPreferenceId = new ClientUserTaskPreferenceId(IssueAndGetId());

            // UNIQUE 制約バイオレーションチェック

            if ((GetUserTaskPreferenceDataByUserIdAndTaskIdOrNull(
                data.UserId,
                data.TaskId)?.UserTaskPreferenceId)
                .Select(x => x != default(ClientUserTaskPreferenceId))
                .GetValueOrDefault())
            {
                // The check looks up a live row with the same UserId and TaskId. A missing row
                // gives null, which GetValueOrDefault turns into false, and any found row with a
                // non-default id throws. Soft-deleted rows are skipped by that lookup, so they
                // never block a new insert.
                throw new InvalidOperationException("Unique constraint violation: UserId, TaskId");
            }

            // New rows start with no server id and in the Modified state, which marks them as
            // local changes. Add with update false throws if the primary key already exists. Like
            // all Realm writes, it needs a write transaction, and none is opened in this method.
            Realm.Add(new UserTaskPreferenceRealmObjectV1
            {
                UserTaskPreferenceId = ClientUserTaskPreferenceId.UnsafeGetValue(data.UserTaskPreferenceId),
                ServerUserTaskPreferenceId = null,
                UserId = UserId.UnsafeGetValue(data.UserId),
                TaskId = ClientTaskId.UnsafeGetValue(data.TaskId),
                Color = data.Color.HasValue ? RealmConvert.ColorToInt(data.Color.Value) : default(int?),
                IsStarred = data.IsStarred,
                ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt),
                ClientDeletedAt = data.ClientDeletedAt.HasValue ? RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value) : default(DateTimeOffset?),
                SynchronizationState = (int)SynchronizationState.Modified,
            }, false);
            // This is the id written at the start of the method when the caller left it unset.
            return data.UserTaskPreferenceId;
        }

        /// <summary>
        /// <see cref="UserTaskPreferenceData"/> を更新します。
        /// </summary>
        protected void UpdateData([NotNull] UserTaskPreferenceData data, bool insertIfNotExists = false)
        {
            using var _ = ProfilerSession?.Profile("UpdateUserTaskPreferenceData", ProfilerCategory.RealmRawAccess);
            if (_ != null)
                _.SetDescription($"data={data}, insertIfNotExists={insertIfNotExists}");

            // Find looks the row up by its primary key, the same raw id value that InsertData
            // stores.
            var obj = Realm.Find<UserTaskPreferenceRealmObjectV1>(ClientUserTaskPreferenceId.UnsafeGetValue(data.UserTaskPreferenceId));
            if (obj == null)
            {
                // With insertIfNotExists the call becomes a full InsertData, including its own id
                // issuing and uniqueness check.
                if (!insertIfNotExists)
                    throw new ArgumentException($"{data.UserTaskPreferenceId} が見つかりませんでした。");

                InsertData(data);
                return;
            }

            // Every field, ClientCreatedAt included, is overwritten from data. The row's own id
            // and server id are left unchanged.
            obj.UserId = UserId.UnsafeGetValue(data.UserId);
            obj.TaskId = ClientTaskId.UnsafeGetValue(data.TaskId);
            obj.Color = data.Color.HasValue ? RealmConvert.ColorToInt(data.Color.Value) : default(int?);
            obj.IsStarred = data.IsStarred;
            obj.ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt);
            obj.ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt);
            obj.ClientDeletedAt = data.ClientDeletedAt.HasValue ? RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value) : default(DateTimeOffset?);

            // UNIQUE 制約バイオレーションチェック

            if ((GetUserTaskPreferenceDataByUserIdAndTaskIdOrNull(
                data.UserId,
                data.TaskId)?.UserTaskPreferenceId)
                .Select(x => x != data.UserTaskPreferenceId)
                .GetValueOrDefault())
            {
                // The fields are already written when this runs, so the lookup can find obj
                // itself. Comparing against data.UserTaskPreferenceId skips that self-match: for
                // example, if id 7 is updated and the lookup returns 7, nothing is thrown, but if
                // it returns 9, another live row holds the pair and the update fails.
                throw new InvalidOperationException("Unique constraint violation: UserId, TaskId");
            }

            // The row is flagged Modified only after the uniqueness check passes.
            obj.SynchronizationState = (int)SynchronizationState.Modified;
        }

        /// <summary>
        /// A row counts as deleted once ClientDeletedAt has a value. The expression is built on
        /// first use and then reused from the static field.
        /// </summary>
        private static Expression<Func<UserTaskPreferenceRealmObjectV1, bool>> UserTaskPreferenceDeletedAtCheck
            => _userTaskPreferenceDeletedAtCheck ??= x => x.ClientDeletedAt == default(DateTimeOffset?);

        /// <summary>
        /// This key selector on the long primary key goes to QueryRealm together with any caller
        /// ordering.
        /// </summary>
        private static Expression<Func<UserTaskPreferenceRealmObjectV1, long>> UserTaskPreferenceIdSelector
            => _userTaskPreferenceIdSelector ??= x => x.UserTaskPreferenceId;

        /// <summary>
        /// すべての <see cref="UserTaskPreferenceData"/> を取得します。
        /// </summary>
        protected IEnumerable<UserTaskPreferenceData> EnumerateUserTaskPreferenceData(
            Expression<Func<UserTaskPreferenceRealmObjectV1, bool>>? filter = null,
            Expression<Func<UserTaskPreferenceRealmObjectV1, object>>? orderBy = null,
            OrderMode orderMode = OrderMode.Ascending,
            bool ignoreDeleted = true)
        {
            // The rules here match the task family position enumeration: a null filter becomes a
            // null array entry, and ignoreDeleted controls the soft-delete check.
            using var _ = ProfilerSession?.Profile("EnumerateUserTaskPreferenceData", ProfilerCategory.RealmRawAccess);
            if (_ != null)
                _.SetDescription($"filter={filter?.Body.Describe()}, orderBy={orderBy?.Body.Describe()}");

            var filters = ignoreDeleted
                ? new[] { filter, UserTaskPreferenceDeletedAtCheck }
                : new[] { filter };

            return QueryRealm(filters, orderBy, orderMode, UserTaskPreferenceIdSelector)
                .Select(x => x.ToData());
        }

        /// <summary>
        /// 指定したタスク ID から <see cref="UserTaskPreferenceData"/> を取得します。
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// >= 2 個のデータが存在する場合にスローされます。
        /// </exception>
        protected UserTaskPreferenceData? GetUserTaskPreferenceDataByTaskIdOrNull(
            ClientTaskId taskId,
            bool ignoreDeleted = true)
        {
            using var _ = ProfilerSession?.Profile("GetUserTaskPreferenceDataByTaskIdOrNull", ProfilerCategory.RealmRawAccess);
            if (_ != null)
                _.SetDescription($"taskId={taskId}");

            // This matches on task id alone, not the user, so rows for the same task under
            // different users all match the filter.
            var taskId_ = ClientTaskId.UnsafeGetValue(taskId);

            Expression<Func<UserTaskPreferenceRealmObjectV1, bool>> innerFilter = x =>
                x.TaskId == taskId_;

            var filter = ignoreDeleted
                ? new[] { innerFilter, UserTaskPreferenceDeletedAtCheck }
                : new[] { innerFilter };

            // The result is null when no row matches.
            return QuerySingleRealm(filter)
                ?.ToData();
        }

        /// <summary>
        /// 指定したユーザのタスク ID から <see cref="UserTaskPreferenceData"/> を取得します。
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// >= 2 個のデータが存在する場合にスローされます。
        /// </exception>
        private UserTaskPreferenceData? GetUserTaskPreferenceDataByUserIdAndTaskIdOrNull(
            UserId userId,
            ClientTaskId taskId,
            bool ignoreDeleted = true)
        {
            using var _ = ProfilerSession?.Profile("GetUserTaskPreferenceDataByUserIdAndTaskIdOrNull", ProfilerCategory.RealmRawAccess);
            if (_ != null)
                _.SetDescription($"userId={userId}, taskId={taskId}");

            // Both ids are unwrapped to raw column values before they are captured by the filter.
            // Insert and update rely on this exact pair lookup for their uniqueness checks.
            var userId_ = UserId.UnsafeGetValue(userId);
            var taskId_ = ClientTaskId.UnsafeGetValue(taskId);

            Expression<Func<UserTaskPreferenceRealmObjectV1, bool>> innerFilter = x =>
                x.UserId == userId_ &&
                x.TaskId == taskId_;

            var filter = ignoreDeleted
                ? new[] { innerFilter, UserTaskPreferenceDeletedAtCheck }
                : new[] { innerFilter };

            return QuerySingleRealm(filter)
                ?.ToData();
        }
        #endregion

        #region UserThemeStatus

        /// <summary>
        /// <see cref="UserThemeStatusData"/> を挿入します。
        /// </summary>
        /// <returns>挿入された行の <see cref="ClientUserThemeStatusId"/>。</returns>
        protected ClientUserThemeStatusId InsertData([NotNull] UserThemeStatusData data)
        {
            using var _ = ProfilerSession?.Profile("InsertUserThemeStatusData", ProfilerCategory.RealmRawAccess);
            if (_ != null)
                _.SetDescription($"data={data}");

            // An unset id is issued here and written back into data, as in the preference insert.
            // No UserId or ThemeId duplicate check runs, so only a primary key conflict in Add can
            // reject the row.
            if (data.UserThemeStatusId == default)
                data.UserThemeStatusId = new ClientUserThemeStatusId(IssueAndGetId());

            // ActivatedAt and UsableUntil are converted as server times, while the Client
            // timestamps are converted as client times.
            Realm.Add(new UserThemeStatusRealmObjectV1
            {
                UserThemeStatusId = ClientUserThemeStatusId.UnsafeGetValue(data.UserThemeStatusId),
                ServerUserThemeStatusId = null,
                UserId = UserId.UnsafeGetValue(data.UserId),
                ThemeId = ThemeId.UnsafeGetValue(data.ThemeId),
                Name = data.Name,
                Reason = (int)data.Reason,
                ThemeCommodityId = data.ThemeCommodityId.HasValue ? ThemeCommodityId.UnsafeGetValue(data.ThemeCommodityId.Value) : default(int?),
                ThemeCommoditySKUId = data.ThemeCommoditySKUId.HasValue ? ThemeCommoditySKUId.UnsafeGetValue(data.ThemeCommoditySKUId.Value) : default(int?),
                ActivatedAt = RealmConvert.JstServerDateTimeToDateTimeOffset(data.ActivatedAt),
                Status = (int)data.Status,
                UsableUntil = data.UsableUntil.HasValue ? RealmConvert.JstServerDateTimeToDateTimeOffset(data.UsableUntil.Value) : default(DateTimeOffset?),
                ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt),
                ClientDeletedAt = data.ClientDeletedAt.HasValue ? RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value) : default(DateTimeOffset?),
            }, false);
            // The returned id is the one written into data above.
            return data.UserThemeStatusId;
        }

        /// <summary>
        /// The soft-delete rule is the same as for preferences: any ClientDeletedAt value hides the
        /// row.
        /// </summary>
        private static Expression<Func<UserThemeStatusRealmObjectV1, bool>> UserThemeStatusDeletedAtCheck
            => _userThemeStatusDeletedAtCheck ??= x => x.ClientDeletedAt == default(DateTimeOffset?);

        private static Expression<Func<UserThemeStatusRealmObjectV1, long>> UserThemeStatusIdSelector
            => _userThemeStatusIdSelector ??= x => x.UserThemeStatusId;

        /// <summary>
        /// すべての <see cref="UserThemeStatusData"/> を取得します。
        /// </summary>
        protected IEnumerable<UserThemeStatusData> EnumerateUserThemeStatusDataByUserId(
            UserId userId,
            Expression<Func<UserThemeStatusRealmObjectV1, bool>>? filter = null,
            Expression<Func<UserThemeStatusRealmObjectV1, object>>? orderBy = null,
            OrderMode orderMode = OrderMode.Ascending)
        {
            // There is no ignoreDeleted parameter, so soft-deleted theme statuses are always
            // excluded here.
            using var _ = ProfilerSession?.Profile("EnumerateUserThemeStatusDataByUserId", ProfilerCategory.RealmRawAccess);
            if (_ != null)
                _.SetDescription($"userId={userId}, filter={filter?.Body.Describe()}, orderBy={orderBy?.Body.Describe()}");

            var userId_ = UserId.UnsafeGetValue(userId);

            Expression<Func<UserThemeStatusRealmObjectV1, bool>> innerFilter = x => x.UserId == userId_;

            // The user filter comes first and the deleted check is always included. A null caller
            // filter still reaches QueryRealm as an array entry.
            var filters = new[] { innerFilter, filter, UserThemeStatusDeletedAtCheck };

            return QueryRealm(filters, orderBy, orderMode, UserThemeStatusIdSelector)
                .Select(x => x.ToData());
        }
        #endregion

        #region IInboundSyncRepositoryImpl

        AnomalyRoutineId? IInboundSyncRepositoryImpl.ResolveClientAnomalyRoutineIdOrNull(ClientAnomalyRoutineId id)
        {
            // A default client id returns null without querying the database.
            if (id == default)
                return default;

            // The lookup uses the raw client id as the primary key.
            var row = Realm.Find<AnomalyRoutineRealmObjectV1>(ClientAnomalyRoutineId.UnsafeGetValue(id));
            // Null is returned both when the row is missing and when it has no server id yet, so
            // callers cannot tell the two cases apart.
            return row?.ServerAnomalyRoutineId is long v ? new AnomalyRoutineId(v) : default(AnomalyRoutineId?);
        }

        /// <summary>
        /// Every row not in the Synchronized state is included, whether Modified or any other
        /// state. ToArray takes a fixed array of the current matches, so later state changes do not
        /// add items to or drop items from the list.
        /// </summary>
        IReadOnlyList<AnomalyRoutineRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedAnomalyRoutineRealmObjects()
            => Realm.All<AnomalyRoutineRealmObjectV1>().Where(x => x.SynchronizationState != (int)SynchronizationState.Synchronized).ToArray();

        #endregion
    }
}
