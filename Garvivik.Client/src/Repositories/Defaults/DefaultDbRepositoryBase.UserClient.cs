/*
 * Converts several user-related Realm object types to and from their data objects: app
 * preferences, attachment file preferences, user clients, client preferences and widget count
 * metrics. Reads use either a primary-key lookup with Realm.Find or the shared QueryRealm and
 * QuerySingleRealm helpers. Those helpers receive an array of predicates, which includes a cached
 * ClientDeletedAt == null check unless deleted rows are requested. Writes go straight to the Realm
 * instance, unwrapping id wrappers with UnsafeGetValue, converting client times with
 * JstClientDateTimeToDateTimeOffset and recording a SynchronizationState on each row. Inserts
 * guarded by a composite key first look for a live row with the same key and throw
 * InvalidOperationException on a clash.
 */
using Realms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using JetBrains.Annotations;
using Garvivik.Client.Diagnostics;
using Garvivik.Shared;
using Garvivik.Shared.Linq;

namespace Garvivik.Client.Repositories.Defaults
{
    /// <summary>
    /// デフォルト実装
    /// </summary>
    internal abstract partial class DefaultDbRepositoryBase : IDbRepository, IInboundSyncRepositoryImpl
    {
        /// <summary>
        /// The key selector expression is built on first use and stored in a static field, so later
        /// calls reuse the same expression tree instead of rebuilding it.
        /// </summary>
        private static Expression<Func<UserAppPreferenceRealmObjectV1, int>> UserAppPreferenceIdSelector => _userAppPreferenceIdSelector ?? (_userAppPreferenceIdSelector = x => x.UserId);

        #region Enumerate
        /// <summary>
        /// Enumerates user app preferences. The caller's filter and ordering are handed to
        /// QueryRealm together with the id selector, and each resulting realm object is mapped with
        /// ToData.
        /// </summary>
        protected IEnumerable<UserAppPreferenceData> EnumerateUserAppPreferenceData(Expression<Func<UserAppPreferenceRealmObjectV1, bool>> filter = null, Expression<Func<UserAppPreferenceRealmObjectV1, object>> orderBy = null, OrderMode orderMode = OrderMode.Ascending, bool ignoreDeleted = true)
        {
            // The profiler session may be null, in which case p is null and every profiling call
            // below is skipped by the null-conditional operator.
            using var p = ProfilerSession?.Profile(nameof(EnumerateUserAppPreferenceData), ProfilerCategory.RealmRawAccess);
            p?.SetDescription("filter=" + filter?.Body.Describe() + ", orderBy=" + orderBy?.Body.Describe());
            // With ignoreDeleted true, the soft-delete predicate is passed next to the caller's
            // filter so rows with ClientDeletedAt set are left out. The filter itself may be null
            // and is placed in the array as it is.
            var expressions = ignoreDeleted ? new[] { filter, UserAppPreferenceDeletedAtCheck } : new[] { filter };
            // The profiler scope is disposed when this method returns, so any work done later
            // while the caller enumerates the result is not measured by it.
            return QueryRealm(expressions, orderBy, orderMode, UserAppPreferenceIdSelector).Select(x => x.ToData());
        }
        #endregion Enumerate



        #region Insert Operations


/// <seealso cref="UpdateData(UserAttachmentFilePreferenceData, bool)"/>
        protected ClientUserAttachmentFilePreferenceId InsertData([NotNull] UserAttachmentFilePreferenceData data)
        {
            // Adds a new attachment file preference row and returns its client-side id. If the
            // data has no id yet, one is issued first and written back into data, so the caller's
            // object carries the same id that is returned.
            using var p = ProfilerSession?.Profile("InsertUserAttachmentFilePreferenceData", ProfilerCategory.RealmRawAccess);
            p?.SetDescription($"data={data}");

            // A default id means no id was assigned; IssueAndGetId supplies a fresh value that is
            // wrapped in the typed id.
            if (data.UserAttachmentFilePreferenceId == default) data.UserAttachmentFilePreferenceId = new ClientUserAttachmentFilePreferenceId(IssueAndGetId());

            // Only live rows count for the (UserId, AttachmentFileId) pair, because ignoreDeleted
            // is true here. A soft-deleted row with the same pair therefore does not block this
            // insert.
            var sameKeyData = GetUserAttachmentFilePreferenceDataByUserIdAndAttachmentFileIdOrNull(data.UserId, data.AttachmentFileId, true);
            // Throws only when a matching live row was found and its id is not default. A null
            // result from the lookup leaves the comparison false, so the insert goes ahead.
            if ((sameKeyData?.UserAttachmentFilePreferenceId).Select(x => x != default) == true) throw new InvalidOperationException("Unique constraint violation: UserId, AttachmentFileId");

            // The row starts with no server id and the NotAdded state, marking it as created on
            // the client and not yet known to the server.
            Realm.Add(new UserAttachmentFilePreferenceRealmObjectV1()
            {
                UserAttachmentFilePreferenceId = ClientUserAttachmentFilePreferenceId.UnsafeGetValue(data.UserAttachmentFilePreferenceId), 
                ServerUserAttachmentFilePreferenceId = null, 
                UserId = UserId.UnsafeGetValue(data.UserId), 
                AttachmentFileId = ClientAttachmentFileId.UnsafeGetValue(data.AttachmentFileId), 
                AdditionalInformationKey = data.AdditionalInformationKey, 
                ClientCreatedAt = data.ClientCreatedAt.JstClientDateTimeToDateTimeOffset(), 
                ClientUpdatedAt = data.ClientUpdatedAt.JstClientDateTimeToDateTimeOffset(), 
                ClientDeletedAt = data.ClientDeletedAt?.JstClientDateTimeToDateTimeOffset(), 
                SynchronizationState = (int)SynchronizationState.NotAdded,
            });
            return data.UserAttachmentFilePreferenceId;
        }
        #endregion Insert Operations

        #region Update Operations


/// <summary>
        /// データを更新します。
        /// </summary>
        /// <param name="data">更新データ</param>
        /// <param name="insertIfNotExists">データが存在しなかった場合に新規作成する（コンフリクト・ロストアップデート対策）</param>
/// <seealso cref="InsertData(UserAttachmentFilePreferenceData)"/>
        protected void UpdateData([NotNull] UserAttachmentFilePreferenceData data, bool insertIfNotExists = false)
        {
            using var p = ProfilerSession?.Profile("UpdateUserAttachmentFilePreferenceData", ProfilerCategory.RealmRawAccess);
            p?.SetDescription($"data={data}, insertIfNotExists={insertIfNotExists}");

            // The row is located by its client-side primary key. A default id in data finds
            // nothing and falls into the branch below.
            var current = Realm.Find<UserAttachmentFilePreferenceRealmObjectV1>(ClientUserAttachmentFilePreferenceId.UnsafeGetValue(data.UserAttachmentFilePreferenceId));
            if (current == null)
            {
                if (insertIfNotExists)
                {
                    // InsertData runs its own id issuing and uniqueness check, so an upsert
                    // through this path follows the same rules as a direct insert.
                    InsertData(data);
                    return;
                }
                else
                {
                    // Without insertIfNotExists, a missing row is an error rather than a silent
                    // no-op.
                    throw new ArgumentException(data.UserAttachmentFilePreferenceId + " が見つかりませんでした。");
                }
            }
            
            // The id fields, ServerUserAttachmentFilePreferenceId and the primary key are not
            // touched here. Only the key pair, the information key and the timestamps are
            // overwritten.
            current.UserId = UserId.UnsafeGetValue(data.UserId);
            current.AttachmentFileId = ClientAttachmentFileId.UnsafeGetValue(data.AttachmentFileId);
            current.AdditionalInformationKey = data.AdditionalInformationKey;
            current.ClientCreatedAt = data.ClientCreatedAt.JstClientDateTimeToDateTimeOffset();
            current.ClientUpdatedAt = data.ClientUpdatedAt.JstClientDateTimeToDateTimeOffset();
            current.ClientDeletedAt = data.ClientDeletedAt?.JstClientDateTimeToDateTimeOffset();

            // This runs after the new values are written, so the updated row itself can match the
            // pair. It is excluded by comparing ids below, and only a different live row with the
            // same pair causes the throw.
            var sameKeyData = GetUserAttachmentFilePreferenceDataByUserIdAndAttachmentFileIdOrNull(data.UserId, data.AttachmentFileId, true);
            if ((sameKeyData?.UserAttachmentFilePreferenceId).Select(x => x != data.UserAttachmentFilePreferenceId) == true) throw new InvalidOperationException("Unique constraint violation: UserId, AttachmentFileId");

            // This update sets the row to Synchronized, while the client preference update further
            // down sets Modified.
            current.SynchronizationState = (int)SynchronizationState.Synchronized;
        }
        #endregion Update Operations


        /// <summary>
        /// The soft-delete check and the key selector for attachment file preferences are cached
        /// the same way as the app preference selector.
        /// </summary>
        private static Expression<Func<UserAttachmentFilePreferenceRealmObjectV1, bool>> UserAttachmentFilePreferenceDeletedAtCheck => _userAttachmentFilePreferenceDeletedAtCheck ?? (_userAttachmentFilePreferenceDeletedAtCheck = x => (x.ClientDeletedAt == null));
        private static Expression<Func<UserAttachmentFilePreferenceRealmObjectV1, long>> UserAttachmentFilePreferenceIdSelector => _userAttachmentFilePreferenceIdSelector ?? (_userAttachmentFilePreferenceIdSelector = x => x.UserAttachmentFilePreferenceId);

        #region Enumerate
        /// <summary>
        /// Same query pattern as the app preference enumeration, applied to attachment file
        /// preferences and ordered through their own id selector.
        /// </summary>
        protected IEnumerable<UserAttachmentFilePreferenceData> EnumerateUserAttachmentFilePreferenceData(Expression<Func<UserAttachmentFilePreferenceRealmObjectV1, bool>> filter = null, Expression<Func<UserAttachmentFilePreferenceRealmObjectV1, object>> orderBy = null, OrderMode orderMode = OrderMode.Ascending, bool ignoreDeleted = true)
        {
            using var p = ProfilerSession?.Profile(nameof(EnumerateUserAttachmentFilePreferenceData), ProfilerCategory.RealmRawAccess);
            p?.SetDescription("filter=" + filter?.Body.Describe() + ", orderBy=" + orderBy?.Body.Describe());
            var expressions = ignoreDeleted ? new[] { filter, UserAttachmentFilePreferenceDeletedAtCheck } : new[] { filter };
            return QueryRealm(expressions, orderBy, orderMode, UserAttachmentFilePreferenceIdSelector).Select(x => x.ToData());
        }

        /// <param name="attachmentFileId">画像・動画などのID</param>
        /// <param name="ignoreDeleted">削除済みのデータを省略する場合はtrue</param>
        protected UserAttachmentFilePreferenceData GetUserAttachmentFilePreferenceDataByUserIdAndAttachmentFileIdOrNull(UserId userId, ClientAttachmentFileId attachmentFileId, bool ignoreDeleted = true)
        {
            // Looks up the single row for a (UserId, AttachmentFileId) pair, or returns null when
            // there is none. The insert and update methods above rely on it for their uniqueness
            // checks.
            using var p = ProfilerSession?.Profile(nameof(GetUserAttachmentFilePreferenceDataByUserIdAndAttachmentFileIdOrNull), ProfilerCategory.RealmRawAccess);
            p?.SetDescription($"userId={userId}, attachmentFileId={attachmentFileId}");
            // The wrapped ids are unwrapped into locals before the expression is built, so the
            // captured values are the raw stored values that the realm object properties hold.
            var userId_ = UserId.UnsafeGetValue(userId);
            var attachmentFileId_ = ClientAttachmentFileId.UnsafeGetValue(attachmentFileId);
            Expression<Func<UserAttachmentFilePreferenceRealmObjectV1, bool>> basic = x => x.UserId == userId_ && x.AttachmentFileId == attachmentFileId_;

            // Example: with ignoreDeleted false, a soft-deleted row for the pair can still be
            // returned; with true, only a live row can be.
            var expressions = ignoreDeleted ? new[] { basic, UserAttachmentFilePreferenceDeletedAtCheck } : new[] { basic };
            var realm = QuerySingleRealm<UserAttachmentFilePreferenceRealmObjectV1>(expressions, false);
            // Returns null when no row matched, otherwise the mapped data object.
            return realm?.ToData();			
        }
        #endregion Enumerate


        /// <summary>
        /// Primary-key lookup for a user client. It returns null when the row is absent, and also
        /// when it is soft-deleted while nullIfDeleted is true.
        /// </summary>
        protected UserClientData GetUserClientDataOrNull(UserClientId id, bool nullIfDeleted = true)
        {
            using var p = ProfilerSession?.Profile(nameof(GetUserClientDataOrNull), ProfilerCategory.RealmRawAccess);
            p?.SetDescription($"id={id}, nullIfDeleted={nullIfDeleted}");
            var realm = Realm.Find<UserClientRealmObjectV1>(UserClientId.UnsafeGetValue(id));
            if (realm == null) return null;
            if (realm.ClientDeletedAt != null && nullIfDeleted) return null;
            return realm.ToData();
        }

        /// <summary>
        /// Throwing wrapper around GetUserClientDataOrNull. It never returns null, because every
        /// null result becomes an ArgumentException naming the id.
        /// </summary>
        [NotNull]
        protected UserClientData GetUserClientData(UserClientId id, bool throwIfDeleted = true)
        {
            // throwIfDeleted is passed as nullIfDeleted, so a deleted row turns into null and
            // raises the same exception as a missing one. With throwIfDeleted false, deleted rows
            // are returned.
            var data = GetUserClientDataOrNull(id, throwIfDeleted);
            if (data == null) throw new ArgumentException(id + " が見つかりませんでした。");
            return data;
        }
        /// <summary>
        /// Cached soft-delete check and key selector for user clients, used by
        /// EnumerateUserClientData.
        /// </summary>
        private static Expression<Func<UserClientRealmObjectV1, bool>> UserClientDeletedAtCheck => _userClientDeletedAtCheck ?? (_userClientDeletedAtCheck = x => (x.ClientDeletedAt == null));
        private static Expression<Func<UserClientRealmObjectV1, long>> UserClientIdSelector => _userClientIdSelector ?? (_userClientIdSelector = x => x.UserClientId);

        #region Enumerate
        protected IEnumerable<UserClientData> EnumerateUserClientData(Expression<Func<UserClientRealmObjectV1, bool>> filter = null, Expression<Func<UserClientRealmObjectV1, object>> orderBy = null, OrderMode orderMode = OrderMode.Ascending, bool ignoreDeleted = true)
        {
            using var p = ProfilerSession?.Profile(nameof(EnumerateUserClientData), ProfilerCategory.RealmRawAccess);
            p?.SetDescription("filter=" + filter?.Body.Describe() + ", orderBy=" + orderBy?.Body.Describe());
            var expressions = ignoreDeleted ? new[] { filter, UserClientDeletedAtCheck } : new[] { filter };
            return QueryRealm(expressions, orderBy, orderMode, UserClientIdSelector).Select(x => x.ToData());
        }
        #endregion Enumerate

        #region Insert Operations

        /// <seealso cref="UpdateData(UserClientPreferenceData, bool)"/>
        protected void InsertData([NotNull] UserClientPreferenceData data)
        {
            // Adds a client preference row keyed by UserClientId, so there is one row per user
            // client. No id is issued and no composite-key check is made; the caller supplies the
            // key.
            using var p = ProfilerSession?.Profile("InsertUserClientPreferenceData", ProfilerCategory.RealmRawAccess);
            p?.SetDescription($"data={data}");

            // Enum-typed settings are stored as their int values. The row starts in the NotAdded
            // state.
            Realm.Add(new UserClientPreferenceRealmObjectV1()
            {
                UserClientId = UserClientId.UnsafeGetValue(data.UserClientId),
                ThemeId = ThemeId.UnsafeGetValue(data.ThemeId),
                AnnouncementEnabled = data.AnnouncementEnabled,
                PromotionEnabled = data.PromotionEnabled,
                PasscodeEnabled = data.PasscodeEnabled,
                CalendarBandSize = (int)data.CalendarBandSize,
                Attributes = (int)data.Attributes,
                BiometricLockStatus = (int)data.BiometricLockStatus,
                ClientCreatedAt = data.ClientCreatedAt.JstClientDateTimeToDateTimeOffset(),
                ClientUpdatedAt = data.ClientUpdatedAt.JstClientDateTimeToDateTimeOffset(),
                ClientDeletedAt = data.ClientDeletedAt?.JstClientDateTimeToDateTimeOffset(),
                SynchronizationState = (int)SynchronizationState.NotAdded,
            });
        }
        #endregion Insert Operations

        #region Update Operations

        /// <summary>
        /// データを更新します。
        /// </summary>
        /// <param name="data">更新データ</param>
        /// <param name="insertIfNotExists">データが存在しなかった場合に新規作成する（コンフリクト・ロストアップデート対策）</param>
        /// <seealso cref="InsertData(UserClientPreferenceData)"/>
        protected void UpdateData([NotNull] UserClientPreferenceData data, bool insertIfNotExists = false)
        {
            // Overwrites an existing client preference, found by its UserClientId key. If the row
            // is missing, it is inserted when insertIfNotExists is true and otherwise an
            // ArgumentException is thrown.
            using var p = ProfilerSession?.Profile("UpdateUserClientPreferenceData", ProfilerCategory.RealmRawAccess);
            p?.SetDescription($"data={data}, insertIfNotExists={insertIfNotExists}");

            var current = Realm.Find<UserClientPreferenceRealmObjectV1>(UserClientId.UnsafeGetValue(data.UserClientId));
            if (current == null)
            {
                if (insertIfNotExists)
                {
                    InsertData(data);
                    return;
                }
                else
                {
                    throw new ArgumentException(data.UserClientId + " が見つかりませんでした。");
                }
            }

            // UserClientId is not reassigned, because it is the key the row was found by.
            current.ThemeId = ThemeId.UnsafeGetValue(data.ThemeId);
            current.AnnouncementEnabled = data.AnnouncementEnabled;
            current.PromotionEnabled = data.PromotionEnabled;
            current.PasscodeEnabled = data.PasscodeEnabled;
            current.CalendarBandSize = (int)data.CalendarBandSize;
            current.Attributes = (int)data.Attributes;
            current.BiometricLockStatus = (int)data.BiometricLockStatus;
            current.ClientCreatedAt = data.ClientCreatedAt.JstClientDateTimeToDateTimeOffset();
            current.ClientUpdatedAt = data.ClientUpdatedAt.JstClientDateTimeToDateTimeOffset();
            current.ClientDeletedAt = data.ClientDeletedAt?.JstClientDateTimeToDateTimeOffset();

            // Every successful update marks the row Modified, so the next sync sends it. This
            // includes updates where nothing actually changed.
            current.SynchronizationState = (int)SynchronizationState.Modified;
        }
        #endregion Update Operations

        /// <summary>
        /// Primary-key lookup for a client preference, with the same null rules as
        /// GetUserClientDataOrNull.
        /// </summary>
        protected UserClientPreferenceData GetUserClientPreferenceDataOrNull(UserClientId id, bool nullIfDeleted = true)
        {
            using var p = ProfilerSession?.Profile(nameof(GetUserClientPreferenceDataOrNull), ProfilerCategory.RealmRawAccess);
            p?.SetDescription($"id={id}, nullIfDeleted={nullIfDeleted}");
            var realm = Realm.Find<UserClientPreferenceRealmObjectV1>(UserClientId.UnsafeGetValue(id));
            if (realm == null) return null;
            if (realm.ClientDeletedAt != null && nullIfDeleted) return null;
            return realm.ToData();
        }

        [NotNull]
        protected UserClientPreferenceData GetUserClientPreferenceData(UserClientId id, bool throwIfDeleted = true)
        {
            // Same rule as GetUserClientData: throwIfDeleted is forwarded as nullIfDeleted, so
            // deleted and missing rows both throw.
            var data = GetUserClientPreferenceDataOrNull(id, throwIfDeleted);
            if (data == null) throw new ArgumentException(id + " が見つかりませんでした。");
            return data;
        }


        #region Insert Operations


/// <seealso cref="UpdateData(UserClientWidgetCountMetricsData)"/>
        protected ClientUserClientWidgetCountMetricsId InsertData([NotNull] UserClientWidgetCountMetricsData data)
        {
            // Adds a widget count metrics row, issuing an id when data has none and writing it
            // back into data. Live rows are unique per (UserClientId, WidgetKind).
            using var p = ProfilerSession?.Profile("InsertUserClientWidgetCountMetricsData", ProfilerCategory.RealmRawAccess);
            p?.SetDescription($"data={data}");

            if (data.UserClientWidgetCountMetricsId == default) data.UserClientWidgetCountMetricsId = new ClientUserClientWidgetCountMetricsId(IssueAndGetId());

            // Only live rows take part in the uniqueness check. The insert throws when a live row
            // with the same user client and widget kind has a non-default id.
            var sameKeyData = GetUserClientWidgetCountMetricsDataByUserClientIdAndWidgetKindOrNull(data.UserClientId, data.WidgetKind, true);
            if ((sameKeyData?.UserClientWidgetCountMetricsId).Select(x => x != default) == true) throw new InvalidOperationException("Unique constraint violation: UserClientId, WidgetKind");

            // WidgetKind is stored as its int value, and the row starts with no server id and the
            // NotAdded state.
            Realm.Add(new UserClientWidgetCountMetricsRealmObjectV1()
            {
                UserClientWidgetCountMetricsId = ClientUserClientWidgetCountMetricsId.UnsafeGetValue(data.UserClientWidgetCountMetricsId), 
                ServerUserClientWidgetCountMetricsId = null, 
                UserClientId = UserClientId.UnsafeGetValue(data.UserClientId), 
                WidgetKind = (int)data.WidgetKind, 
                Count = data.Count, 
                ClientCreatedAt = data.ClientCreatedAt.JstClientDateTimeToDateTimeOffset(), 
                ClientUpdatedAt = data.ClientUpdatedAt.JstClientDateTimeToDateTimeOffset(), 
                ClientDeletedAt = data.ClientDeletedAt?.JstClientDateTimeToDateTimeOffset(), 
                SynchronizationState = (int)SynchronizationState.NotAdded,
            });
            return data.UserClientWidgetCountMetricsId;
        }
        #endregion Insert Operations
    }
}
