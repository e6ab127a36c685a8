/*
 * Reads and writes calendar-set item positions, daily reminder preferences and diaries in Realm,
 * mapping each data object to and from its V1 realm object. Each method opens an optional profiler
 * scope, unwraps typed ids with UnsafeGetValue and builds LINQ expression filters. Unless the
 * caller asks to include deleted rows, a cached ClientDeletedAt == null check is added to those
 * filters. Inserts assign an id from IssueAndGetId when none is set, check a unique key by
 * querying first, and store the row as NotAdded with no server id; updates overwrite the fields in
 * place and mark the row Modified, and deletes only stamp ClientDeletedAt. Since Realm.Add and
 * property writes need an open Realm write transaction, callers must already be inside one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Linq;
using JetBrains.Annotations;
using Garvivik.Client.Diagnostics;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Realms;

#nullable enable

namespace Garvivik.Client.Repositories.Defaults
{
    internal abstract partial class DefaultDbRepositoryBase : IDbRepository,
        IInboundSyncRepositoryImpl
    {
        /// <summary>
        /// Finds the one position row for this set, item type and item id; QuerySingleRealm gets
        /// true here and its result is converted without a null check.
        /// </summary>
        protected CalendarSetItemPositionData GetCalendarSetItemPositionDataByCalendarSetIdAndItemTypeAndItemId(
            ClientCalendarSetId calendarSetId,
            CalendarSetItemType itemType,
            AnyOfObjectId<ClientCalendarLabelDefinitionId, ClientExternalCalendarId, ClientProjectId, ReadOnlyCalendarId> itemId,
            bool ignoreDeleted = true)
        {
            // ProfilerSession may be null, so the scope and its description are both
            // null-conditional; the using declaration disposes the scope when the method returns.
            using var _ = ProfilerSession?.Profile(nameof(GetCalendarSetItemPositionDataByCalendarSetIdAndItemTypeAndItemId), ProfilerCategory.RealmRawAccess);
            _?.SetDescription($"{nameof(calendarSetId)}={calendarSetId}, {nameof(itemType)}={itemType}, {nameof(itemId)}={itemId}");
            // The ids and the enum are unwrapped into locals first, so the expression below
            // captures plain values rather than the typed id wrappers.
            var calendarSetId_ = calendarSetId.UnsafeGetValue();
            var itemType_ = (int) itemType;
            var itemId_ = itemId.UnsafeGetValue();
            Expression<Func<CalendarSetItemPositionRealmObjectV1, bool>> filter1 =
                x => x.CalendarSetId == calendarSetId_ && x.ItemType == itemType_ && x.ItemId == itemId_;
            // With ignoreDeleted the deleted-at check joins the key filter and soft-deleted rows
            // are excluded; with false, a deleted row can be returned.
            var filter = ignoreDeleted
                ? new[] { filter1, CalendarSetItemPositionDeletedAtCheck }
                : new[] { filter1 };
            var realmObject = QuerySingleRealm(filter, true);
            return realmObject.ToData();
        }
        /// <summary>
        /// Same lookup as the method above, but it passes false to QuerySingleRealm and returns
        /// null when no row matches.
        /// </summary>
        protected CalendarSetItemPositionData? GetCalendarSetItemPositionDataByCalendarSetIdAndItemTypeAndItemIdOrNull(
            ClientCalendarSetId calendarSetId,
            CalendarSetItemType itemType,
            AnyOfObjectId<ClientCalendarLabelDefinitionId, ClientExternalCalendarId, ClientProjectId, ReadOnlyCalendarId> itemId,
            bool ignoreDeleted = true)
        {
            using var _ = ProfilerSession?.Profile(nameof(GetCalendarSetItemPositionDataByCalendarSetIdAndItemTypeAndItemIdOrNull), ProfilerCategory.RealmRawAccess);
            _?.SetDescription($"{nameof(calendarSetId)}={calendarSetId}, {nameof(itemType)}={itemType}, {nameof(itemId)}={itemId}");
            var calendarSetId_ = calendarSetId.UnsafeGetValue();
            var itemType_ = (int) itemType;
            var itemId_ = itemId.UnsafeGetValue();
            Expression<Func<CalendarSetItemPositionRealmObjectV1, bool>> filter1 =
                x => x.CalendarSetId == calendarSetId_ && x.ItemType == itemType_ && x.ItemId == itemId_;
            var filter = ignoreDeleted
                ? new[] { filter1, CalendarSetItemPositionDeletedAtCheck }
                : new[] { filter1 };
            var realmObject = QuerySingleRealm(filter, false);
            return realmObject?.ToData();
        }
    }

    internal abstract partial class DefaultDbRepositoryBase
    {
        /// <summary>
        /// The unique key is UserId plus UserClientId among non-deleted rows, since the lookup
        /// keeps its default ignoreDeleted; a soft-deleted row with the same key does not block the
        /// insert.
        /// </summary>
        protected ClientDailyReminderPreferenceId InsertData([NotNull] DailyReminderPreferenceData data)
        {
            using var _ = ProfilerSession?.Profile("InsertDailyReminderPreferenceData", ProfilerCategory.RealmRawAccess);
            _?.SetDescription($"{nameof(data)}={data}");
            // A default id is replaced by a new one from IssueAndGetId, written back into the data
            // object so the caller sees the id that was stored.
            if (data.DailyReminderPreferenceId == default)
            {
                data.DailyReminderPreferenceId = new(IssueAndGetId());
            }
            // The lookup yields a nullable id; Select maps it to whether it differs from default,
            // and GetValueOrDefault turns no row into false. E.g. no match gives null, then false,
            // and the insert goes on; a match with id 42 gives true and throws.
            if ((GetDailyReminderPreferenceDataByUserIdAndUserClientIdOrNull(data.UserId, data.UserClientId)?.DailyReminderPreferenceId).Select(x => x != default(ClientDailyReminderPreferenceId)).GetValueOrDefault())
            {
                throw new InvalidOperationException("Unique constraint violation: UserId, UserClientId");
            }
            var realm = Realm;
            // A new row starts with no server id and SynchronizationState NotAdded.
            realm.Add(new DailyReminderPreferenceRealmObjectV1
            {
                DailyReminderPreferenceId = data.DailyReminderPreferenceId.UnsafeGetValue(),
                ServerDailyReminderPreferenceId = null,
                UserId = data.UserId.UnsafeGetValue(),
                UserClientId = data.UserClientId.UnsafeGetValue(),
                IsEnabled = data.IsEnabled,
                Ringtone = data.Ringtone,
                MarginMinutes = data.MarginMinutes.MarginMinutesToInt(),
                ClientCreatedAt = data.ClientCreatedAt.JstClientDateTimeToDateTimeOffset(),
                ClientUpdatedAt = data.ClientUpdatedAt.JstClientDateTimeToDateTimeOffset(),
                ClientDeletedAt = data.ClientDeletedAt?.JstClientDateTimeToDateTimeOffset(),
                SynchronizationState = (int)SynchronizationState.NotAdded,
            });
            return data.DailyReminderPreferenceId;
        }

        /// <summary>
        /// Overwrites every mapped field of an existing row; ServerDailyReminderPreferenceId is
        /// left as it was.
        /// </summary>
        protected void UpdateData([NotNull] DailyReminderPreferenceData data, bool insertIfNotExists = false)
        {
            using var _ = ProfilerSession?.Profile("UpdateDailyReminderPreferenceData", ProfilerCategory.RealmRawAccess);
            _?.SetDescription($"{nameof(data)}={data}, {nameof(insertIfNotExists)}={insertIfNotExists}");
            var realmObject = Realm.Find<DailyReminderPreferenceRealmObjectV1>(data.DailyReminderPreferenceId.UnsafeGetValue());
            // A missing row throws ArgumentException unless insertIfNotExists is set, in which
            // case InsertData runs and the row gets NotAdded rather than Modified.
            if (realmObject == null)
            {
                if (!insertIfNotExists)
                {
                    throw new ArgumentException($"{data.DailyReminderPreferenceId} が見つかりませんでした。");
                }
                InsertData(data);
                return;
            }
            realmObject.UserId = data.UserId.UnsafeGetValue();
            realmObject.UserClientId = data.UserClientId.UnsafeGetValue();
            realmObject.IsEnabled = data.IsEnabled;
            realmObject.Ringtone = data.Ringtone;
            realmObject.MarginMinutes = data.MarginMinutes.MarginMinutesToInt();
            realmObject.ClientCreatedAt = data.ClientCreatedAt.JstClientDateTimeToDateTimeOffset();
            realmObject.ClientUpdatedAt = data.ClientUpdatedAt.JstClientDateTimeToDateTimeOffset();
            realmObject.ClientDeletedAt = data.ClientDeletedAt?.JstClientDateTimeToDateTimeOffset();
            // The uniqueness check runs after the fields are written, so the query may find this
            // row itself; comparing against its own id rather than default keeps that hit from
            // counting. E.g. updating id 42: a hit on 42 passes, a hit on 7 throws, and by then
            // this row's fields have already been changed.
            if ((GetDailyReminderPreferenceDataByUserIdAndUserClientIdOrNull(data.UserId, data.UserClientId)?.DailyReminderPreferenceId).Select(x => x != data.DailyReminderPreferenceId).GetValueOrDefault())
            {
                throw new InvalidOperationException("Unique constraint violation: UserId, UserClientId");
            }
            // Records that the row changed locally after it was added.
            realmObject.SynchronizationState = (int)SynchronizationState.Modified;
        }

        /// <summary>
        /// Built on first use, kept in a static field and reused by every query that skips
        /// soft-deleted rows.
        /// </summary>
        private static Expression<Func<DailyReminderPreferenceRealmObjectV1, bool>> DailyReminderPreferenceDeletedAtCheck =>
            _dailyReminderPreferenceDeletedAtCheck ??= x => x.ClientDeletedAt == null;

        /// <summary>
        /// Handed to QueryRealm together with the caller's ordering as the row's id key.
        /// </summary>
        private static Expression<Func<DailyReminderPreferenceRealmObjectV1, long>> DailyReminderPreferenceIdSelector =>
            _dailyReminderPreferenceIdSelector ??= x => x.DailyReminderPreferenceId;

        /// <summary>
        /// filter and orderBy may be omitted, and a null filter goes into the array as is. The
        /// conversion to data objects is deferred, so it runs while the caller enumerates, after
        /// this method's profiler scope has closed.
        /// </summary>
        protected IEnumerable<DailyReminderPreferenceData> EnumerateDailyReminderPreferenceData(
            Expression<Func<DailyReminderPreferenceRealmObjectV1, bool>>? filter = default,
            Expression<Func<DailyReminderPreferenceRealmObjectV1, object>>? orderBy = default,
            OrderMode orderMode = OrderMode.Ascending,
            bool ignoreDeleted = true)
        {
            using var _ = ProfilerSession?.Profile(nameof(EnumerateDailyReminderPreferenceData), ProfilerCategory.RealmRawAccess);
            _?.SetDescription($"{nameof(filter)}={filter?.Body.Describe()}, {nameof(orderBy)}={orderBy?.Body.Describe()}");
            var filters = ignoreDeleted
                ? new[] { filter, DailyReminderPreferenceDeletedAtCheck }
                : new[] { filter };
            return QueryRealm(filters, orderBy, orderMode, DailyReminderPreferenceIdSelector).Select(x => x.ToData());
        }

        protected DailyReminderPreferenceData? GetDailyReminderPreferenceDataByUserIdAndUserClientIdOrNull(
            UserId userId,
            UserClientId userClientId,
            bool ignoreDeleted = true)
        {
            using var _ = ProfilerSession?.Profile(nameof(GetDailyReminderPreferenceDataByUserIdAndUserClientIdOrNull), ProfilerCategory.RealmRawAccess);
            _?.SetDescription($"{nameof(userId)}={userId}, {nameof(userClientId)}={userClientId}");
            var userId_ = userId.UnsafeGetValue();
            var userClientId_ = userClientId.UnsafeGetValue();
            // Matches on both user keys; the reminder insert and update use this lookup to check
            // their unique key.
            Expression<Func<DailyReminderPreferenceRealmObjectV1, bool>> filter1 = x => x.UserId == userId_ && x.UserClientId == userClientId_;
            var filter = ignoreDeleted
                ? new[] { filter1, DailyReminderPreferenceDeletedAtCheck }
                : new[] { filter1 };
            var realmObject = QuerySingleRealm(filter, false);
            return realmObject?.ToData();
        }

        /// <summary>
        /// When AttachmentFileSetId is set it must not already belong to another non-deleted diary;
        /// a diary without one is not checked.
        /// </summary>
        protected ClientDiaryId InsertData([NotNull] DiaryData data)
        {
            using var _ = ProfilerSession?.Profile("InsertDiaryData", ProfilerCategory.RealmRawAccess);
            _?.SetDescription($"{nameof(data)}={data}");
            if (data.DiaryId == default)
            {
                data.DiaryId = new(IssueAndGetId());
            }
            if (data.AttachmentFileSetId != null)
            {
                // As in the reminder insert, no existing diary gives false and any match throws.
                if ((GetDiaryDataByAttachmentFileSetIdOrNull(data.AttachmentFileSetId.Value)?.DiaryId).Select(x => x != default(ClientDiaryId)).GetValueOrDefault())
                {
                    throw new InvalidOperationException("Unique constraint violation: AttachmentFileSetId");
                }
            }
            var realm = Realm;
            // Date goes through UserDateToDateTimeOffset, while the three client timestamps use
            // the JST client conversion.
            realm.Add(new DiaryRealmObjectV1
            {
                DiaryId = data.DiaryId.UnsafeGetValue(),
                ServerDiaryId = null,
                DiarybookId = data.DiarybookId.UnsafeGetValue(),
                CreatorUserId = data.CreatorUserId.UnsafeGetValue(),
                Date = data.Date.UserDateToDateTimeOffset(),
                Body = data.Body,
                AttachmentFileSetId = data.AttachmentFileSetId?.UnsafeGetValue(),
                ClientCreatedAt = data.ClientCreatedAt.JstClientDateTimeToDateTimeOffset(),
                ClientUpdatedAt = data.ClientUpdatedAt.JstClientDateTimeToDateTimeOffset(),
                ClientDeletedAt = data.ClientDeletedAt?.JstClientDateTimeToDateTimeOffset(),
                SynchronizationState = (int)SynchronizationState.NotAdded,
            });
            return data.DiaryId;
        }

        /// <summary>
        /// Same flow as the reminder update: a missing row throws or falls back to InsertData, the
        /// fields are overwritten, and ServerDiaryId is left untouched.
        /// </summary>
        protected void UpdateData([NotNull] DiaryData data, bool insertIfNotExists = false)
        {
            using var _ = ProfilerSession?.Profile("UpdateDiaryData", ProfilerCategory.RealmRawAccess);
            _?.SetDescription($"{nameof(data)}={data}, {nameof(insertIfNotExists)}={insertIfNotExists}");
            var realmObject = Realm.Find<DiaryRealmObjectV1>(data.DiaryId.UnsafeGetValue());
            if (realmObject == null)
            {
                if (!insertIfNotExists)
                {
                    throw new ArgumentException($"{data.DiaryId} が見つかりませんでした。");
                }
                InsertData(data);
                return;
            }
            realmObject.DiarybookId = data.DiarybookId.UnsafeGetValue();
            realmObject.CreatorUserId = data.CreatorUserId.UnsafeGetValue();
            realmObject.Date = data.Date.UserDateToDateTimeOffset();
            realmObject.Body = data.Body;
            realmObject.AttachmentFileSetId = data.AttachmentFileSetId?.UnsafeGetValue();
            realmObject.ClientCreatedAt = data.ClientCreatedAt.JstClientDateTimeToDateTimeOffset();
            realmObject.ClientUpdatedAt = data.ClientUpdatedAt.JstClientDateTimeToDateTimeOffset();
            realmObject.ClientDeletedAt = data.ClientDeletedAt?.JstClientDateTimeToDateTimeOffset();
            // Runs after the new AttachmentFileSetId is stored, so a hit on this diary's own id
            // passes and only another diary's id throws; a null attachment set skips the check.
            if (data.AttachmentFileSetId != null)
            {
                if ((GetDiaryDataByAttachmentFileSetIdOrNull(data.AttachmentFileSetId.Value)?.DiaryId).Select(x => x != data.DiaryId).GetValueOrDefault())
                {
                    throw new InvalidOperationException("Unique constraint violation: AttachmentFileSetId");
                }
            }
            realmObject.SynchronizationState = (int)SynchronizationState.Modified;
        }

        /// <summary>
        /// Soft delete: the row stays in the realm with ClientDeletedAt set, so the default queries
        /// stop returning it.
        /// </summary>
        protected void DeleteDiary(ClientDiaryId id, JstClientDateTime updatedAt)
        {
            using var _ = ProfilerSession?.Profile(nameof(DeleteDiary), ProfilerCategory.RealmRawAccess);
            _?.SetDescription($"{nameof(id)}={id}, {nameof(updatedAt)}={updatedAt}");
            var obj = Realm.Find<DiaryRealmObjectV1>(id.UnsafeGetValue());
            // A missing or already deleted row is left alone, so a repeated delete does not move
            // its timestamps or sync state.
            if (obj == null)
            {
                return;
            }
            if (obj.ClientDeletedAt != null)
            {
                return;
            }
            // Updated and deleted times get the same value.
            var dt = updatedAt.JstClientDateTimeToDateTimeOffset();
            obj.ClientUpdatedAt = dt;
            obj.ClientDeletedAt = dt;
            obj.SynchronizationState = (int)SynchronizationState.Modified;
        }

        /// <summary>
        /// Reads by primary key with Find rather than through a filter; a deleted row is returned
        /// only when nullIfDeleted is false.
        /// </summary>
        protected DiaryData? GetDiaryDataOrNull(ClientDiaryId id, bool nullIfDeleted = true)
        {
            using var _ = ProfilerSession?.Profile(nameof(GetDiaryDataOrNull), ProfilerCategory.RealmRawAccess);
            _?.SetDescription($"{nameof(id)}={id}, {nameof(nullIfDeleted)}={nullIfDeleted}");
            var obj = Realm.Find<DiaryRealmObjectV1>(id.UnsafeGetValue());
            if (obj != null && (!nullIfDeleted || obj.ClientDeletedAt == null))
            {
                return obj.ToData();
            }
            return null;
        }

        /// <summary>
        /// throwIfDeleted is passed on as nullIfDeleted, so when it is true a deleted diary reads
        /// as null and throws the same ArgumentException as a missing one.
        /// </summary>
        [NotNull]
        protected DiaryData GetDiaryData(ClientDiaryId id, bool throwIfDeleted = true) =>
            GetDiaryDataOrNull(id, throwIfDeleted) ?? throw new ArgumentException($"{id} が見つかりませんでした。");

        private static Expression<Func<DiaryRealmObjectV1, bool>> DiaryDeletedAtCheck =>
            _diaryDeletedAtCheck ??= x => x.ClientDeletedAt == null;

        private static Expression<Func<DiaryRealmObjectV1, long>> DiaryIdSelector =>
            _diaryIdSelector ??= x => x.DiaryId;

        /// <summary>
        /// Same shape as the reminder enumeration: the caller's optional filter plus the deleted
        /// check, ordered through QueryRealm with DiaryIdSelector.
        /// </summary>
        protected IEnumerable<DiaryData> EnumerateDiaryData(
            Expression<Func<DiaryRealmObjectV1, bool>>? filter = default,
            Expression<Func<DiaryRealmObjectV1, object>>? orderBy = default,
            OrderMode orderMode = OrderMode.Ascending,
            bool ignoreDeleted = true)
        {
            using var _ = ProfilerSession?.Profile(nameof(EnumerateDiaryData), ProfilerCategory.RealmRawAccess);
            _?.SetDescription($"{nameof(filter)}={filter?.Body.Describe()}, {nameof(orderBy)}={orderBy?.Body.Describe()}");
            var filters = ignoreDeleted
                ? new[] { filter, DiaryDeletedAtCheck }
                : new[] { filter };
            return QueryRealm(filters, orderBy, orderMode, DiaryIdSelector).Select(x => x.ToData());
        }

        /// <summary>
        /// Every given filter applies, as the search combines its word and date conditions.
        /// </summary>
        [System.Runtime.CompilerServices.OverloadResolutionPriority(-1)]
        protected IEnumerable<DiaryData> EnumerateDiaryData(
            IEnumerable<Expression<Func<DiaryRealmObjectV1, bool>>> filters,
            Expression<Func<DiaryRealmObjectV1, object>>? orderBy = default,
            OrderMode orderMode = OrderMode.Ascending,
            bool ignoreDeleted = true)
            => QueryRealm(ignoreDeleted ? filters.Append(DiaryDeletedAtCheck) : filters, orderBy, orderMode, DiaryIdSelector).Select(x => x.ToData());
    }
}
