/*
 * Reads and writes routines, routine reminders and routine schedules in the Realm store,
 * converting between the repository's data records and the Realm objects. Every write records a
 * sync state: inserts start as NotAdded, and updates or deletes become Modified. Deletion is soft:
 * ClientDeletedAt is stamped and the row stays. Reads skip soft-deleted rows unless told
 * otherwise. They combine the caller's filter with a cached deleted-at predicate and pass that,
 * together with an id selector, to QueryRealm. Update methods can fall back to InsertData when the
 * key is missing, and schedule writes reject an AttachmentFileSetId already held by another
 * schedule.
 */
using JetBrains.Annotations;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Media;
using Garvivik.Shared.Serialization;
using Realms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using RoutineData = Garvivik.Client.Repositories.RoutineData;
using RoutineReminderData = Garvivik.Client.Repositories.RoutineReminderData;
using RoutineScheduleData = Garvivik.Client.Repositories.RoutineScheduleData;

namespace Garvivik.Client.Repositories.Defaults
{
    internal abstract partial class DefaultDbRepositoryBase : IDbRepository
    {
        #region Routine

        /// <summary>
        /// Overwrites every mutable column of the routine found by RoutineId, leaving the primary
        /// key untouched. When no row exists it either inserts through InsertData
        /// (insertIfNotExists true) or throws ArgumentException naming the id.
        /// </summary>
        protected void UpdateData([NotNull] RoutineData data, bool insertIfNotExists = false)
        {
            // ProfilerSession may be null, so profiling is optional; with ?. the interpolated
            // description on the next line is only built when a block was actually opened.
            using var profilerBlock = ProfilerSession?.Profile("UpdateRoutineData", ProfilerCategory.RealmRawAccess);
            profilerBlock?.SetDescription($"{nameof(data)}={data}, {nameof(insertIfNotExists)}={insertIfNotExists}");

            // Realm.Find looks the row up by primary key, so the lookup uses the raw long behind
            // the id type.
            var realmObj = Realm.Find<RoutineRealmObjectV1>(data.RoutineId.UnsafeGetValue());
            if (realmObj == null)
            {
                if (insertIfNotExists)
                {
                    InsertData(data);
                }
                else
                {
                    throw new ArgumentException($"{data.RoutineId.ToString()} が見つかりませんでした。");
                }
            }
            else
            {
                realmObj.CreatorUserId = data.CreatorUserId.UnsafeGetValue();
                realmObj.RoutineType = (int)data.RoutineType;
                realmObj.Title = data.Title;
                // Nullable times stay null through ?. instead of being converted, so clearing
                // StartTime or EndTime in the data clears the column too.
                realmObj.StartTime = data.StartTime?.Pipe(RealmConvert.UserTimeToInt);
                realmObj.EndTime = data.EndTime?.Pipe(RealmConvert.UserTimeToInt);
                realmObj.IsAllDay = data.IsAllDay;
                realmObj.TimeZone = data.TimeZone;
                realmObj.Attributes = (int)data.Attributes;
                realmObj.Interval = data.Interval;
                realmObj.RepeatType = (int)data.RepeatType;
                realmObj.RepeatParameter1 = data.RepeatParameter1;
                realmObj.RepeatParameter2 = data.RepeatParameter2;
                // RepeatStartsOn is converted unconditionally, unlike RepeatEndsOn below, which
                // may be null.
                realmObj.RepeatStartsOn = data.RepeatStartsOn.Pipe(RealmConvert.UserDateToDateTimeOffset);
                realmObj.FinishType = (int)data.FinishType;
                realmObj.RepeatCount = data.RepeatCount;
                realmObj.RepeatEndsOn = data.RepeatEndsOn?.Pipe(RealmConvert.UserDateToDateTimeOffset);
                realmObj.ClientCreatedAt = data.ClientCreatedAt.Pipe(RealmConvert.JstClientDateTimeToDateTimeOffset);
                realmObj.ClientUpdatedAt = data.ClientUpdatedAt.Pipe(RealmConvert.JstClientDateTimeToDateTimeOffset);
                realmObj.ClientDeletedAt = data.ClientDeletedAt?.Pipe(RealmConvert.JstClientDateTimeToDateTimeOffset);
                // Any update marks the row Modified regardless of its previous state, so the next
                // sync picks it up.
                realmObj.SynchronizationState = (int)SynchronizationState.Modified;
            }
        }
        /// <summary>
        /// Soft-deletes a routine by stamping both ClientUpdatedAt and ClientDeletedAt with the
        /// same converted time and marking it Modified.
        /// </summary>
        protected void DeleteRoutine(ClientRoutineId id, JstClientDateTime updatedAt)
        {
            using var profilerBlock = ProfilerSession?.Profile(nameof(DeleteRoutine), ProfilerCategory.RealmRawAccess);
            profilerBlock?.SetDescription($"{nameof(id)}={id}, {nameof(updatedAt)}={updatedAt}");

            var realmObj = Realm.Find<RoutineRealmObjectV1>(id.UnsafeGetValue());
            // A missing or already-deleted row is left alone, so repeated deletes are no-ops and
            // do not move ClientUpdatedAt forward.
            if (realmObj == null || realmObj.ClientDeletedAt != null) return;

            var jstClientDateTimeOffset = updatedAt.Pipe(RealmConvert.JstClientDateTimeToDateTimeOffset);

            realmObj.ClientUpdatedAt = jstClientDateTimeOffset;
            realmObj.ClientDeletedAt = jstClientDateTimeOffset;
            realmObj.SynchronizationState = (int)SynchronizationState.Modified;
        }
        /// <summary>
        /// Returns null for a missing row. With nullIfDeleted true (the default) it also returns
        /// null for a soft-deleted row; with false a deleted routine is still converted and
        /// returned.
        /// </summary>
        protected RoutineData GetRoutineDataOrNull(ClientRoutineId id, bool nullIfDeleted = true)
        {
            using var profilerBlock = ProfilerSession?.Profile(nameof(GetRoutineDataOrNull), ProfilerCategory.RealmRawAccess);
            profilerBlock?.SetDescription($"{nameof(id)}={id}, {nameof(nullIfDeleted)}={nullIfDeleted}");

            var realmObj = Realm.Find<RoutineRealmObjectV1>(id.UnsafeGetValue());
            return realmObj != null && (!nullIfDeleted || realmObj.ClientDeletedAt == null)
                ? realmObj.ToData() : null;
        }

        /// <summary>
        /// throwIfDeleted is forwarded as nullIfDeleted. When it is true, a soft-deleted routine
        /// yields null there and so throws ArgumentException here. When it is false, a deleted
        /// routine is returned, and only a missing one throws.
        /// </summary>
        [NotNull]
        protected RoutineData GetRoutineData(ClientRoutineId id, bool throwIfDeleted = true) =>
            GetRoutineDataOrNull(id, throwIfDeleted) ?? throw new ArgumentException($"{id.ToString()} が見つかりませんでした。");

        /// <summary>
        /// The predicate expression is built on first use and then reused through the ?? on its
        /// backing field, so each query does not allocate a new expression tree.
        /// </summary>
        private static Expression<Func<RoutineRealmObjectV1, bool>> RoutineDeletedAtCheck =>
            _routineDeletedAtCheck ?? (_routineDeletedAtCheck = x => x.ClientDeletedAt == null);
        private static Expression<Func<RoutineRealmObjectV1, long>> RoutineIdSelector =>
            _routineIdSelector ?? (_routineIdSelector = x => x.RoutineId);

        /// <summary>
        /// The caller's filter may be null and is placed into the filter array as given; when
        /// ignoreDeleted is true the deleted-at predicate is added beside it.
        /// </summary>
        protected IEnumerable<RoutineData> EnumerateRoutineData(Expression<Func<RoutineRealmObjectV1, bool>>? filter = null,
            Expression<Func<RoutineRealmObjectV1, object>>? orderBy = null, OrderMode orderMode = OrderMode.Ascending, bool ignoreDeleted = true)
        {
            using var profilerBlock = ProfilerSession?.Profile(nameof(EnumerateRoutineData), ProfilerCategory.RealmRawAccess);
            profilerBlock?.SetDescription($"{nameof(filter)}={filter?.Body.Describe()}, {nameof(orderBy)}={orderBy?.Body.Describe()}");

            // ignoreDeleted false sends only the caller's filter, so soft-deleted routines appear
            // in the results.
            var realmObjFilters = ignoreDeleted ? new[] { filter, RoutineDeletedAtCheck } : new[] { filter };
            var realmObjs = QueryRealm(realmObjFilters, orderBy, orderMode, RoutineIdSelector);
            // Select is deferred, so rows are converted to RoutineData only while the caller
            // enumerates. The profiler block is disposed at return and does not cover that
            // enumeration.
            return realmObjs.Select(x => x.ToData());
        }
        #endregion

        #region RoutineReminder

        /// <summary>
        /// Adds a new reminder row and returns its id. If the data carries no id yet, one is issued
        /// first.
        /// </summary>
        protected ClientRoutineReminderId InsertData([NotNull] RoutineReminderData data)
        {
            using var profilerBlock = ProfilerSession?.Profile("InsertRoutineReminderData", ProfilerCategory.RealmRawAccess);
            profilerBlock?.SetDescription($"{nameof(data)}={data}");

            // A default id means unassigned. The issued id is written back into data, so the
            // caller's object carries the same id that is returned at the end.
            if (data.RoutineReminderId == default)
                data.RoutineReminderId = new ClientRoutineReminderId(IssueAndGetId());
            // New reminders have no server id yet and start in SynchronizationState.NotAdded.
            Realm.Add(new RoutineReminderRealmObjectV1
            {
                RoutineReminderId = data.RoutineReminderId.UnsafeGetValue(),
                ServerRoutineReminderId = null,
                UserId = data.UserId.UnsafeGetValue(),
                RoutineId = data.RoutineId.UnsafeGetValue(),
                RoutineReminderType = (int)data.RoutineReminderType,
                MarginMinutes = data.MarginMinutes.Pipe(RealmConvert.MarginMinutesToInt),
                ClientCreatedAt = data.ClientCreatedAt.Pipe(RealmConvert.JstClientDateTimeToDateTimeOffset),
                ClientUpdatedAt = data.ClientUpdatedAt.Pipe(RealmConvert.JstClientDateTimeToDateTimeOffset),
                ClientDeletedAt = data.ClientDeletedAt?.Pipe(RealmConvert.JstClientDateTimeToDateTimeOffset),
                SynchronizationState = (int)SynchronizationState.NotAdded,
            });
            return data.RoutineReminderId;
        }

        /// <summary>
        /// Overwrites the reminder's mutable columns, or falls back to InsertData or throws
        /// ArgumentException when the id is not found. ServerRoutineReminderId is not assigned
        /// here, so an id already received from the server survives local updates.
        /// </summary>
        protected void UpdateData([NotNull] RoutineReminderData data, bool insertIfNotExists = false)
        {
            using var profilerBlock = ProfilerSession?.Profile("UpdateRoutineReminderData", ProfilerCategory.RealmRawAccess);
            profilerBlock?.SetDescription($"{nameof(data)}={data}, {nameof(insertIfNotExists)}={insertIfNotExists}");

            var realmObj = Realm.Find<RoutineReminderRealmObjectV1>(data.RoutineReminderId.UnsafeGetValue());
            if (realmObj == null)
            {
                if (insertIfNotExists)
                {
                    InsertData(data);
                }
                else
                {
                    throw new ArgumentException($"{data.RoutineReminderId.ToString()} が見つかりませんでした。");
                }
            }
            else
            {
                realmObj.UserId = data.UserId.UnsafeGetValue();
                realmObj.RoutineId = data.RoutineId.UnsafeGetValue();
                realmObj.RoutineReminderType = (int)data.RoutineReminderType;
                realmObj.MarginMinutes = data.MarginMinutes.Pipe(RealmConvert.MarginMinutesToInt);
                realmObj.ClientCreatedAt = data.ClientCreatedAt.Pipe(RealmConvert.JstClientDateTimeToDateTimeOffset);
                realmObj.ClientUpdatedAt = data.ClientUpdatedAt.Pipe(RealmConvert.JstClientDateTimeToDateTimeOffset);
                realmObj.ClientDeletedAt = data.ClientDeletedAt?.Pipe(RealmConvert.JstClientDateTimeToDateTimeOffset);
                realmObj.SynchronizationState = (int)SynchronizationState.Modified;
            }
        }
        /// <summary>
        /// Soft-deletes a reminder in the same way as DeleteRoutine. A missing or already-deleted
        /// reminder returns without changes.
        /// </summary>
        protected void DeleteRoutineReminder(ClientRoutineReminderId id, JstClientDateTime updatedAt)
        {
            using var profilerBlock = ProfilerSession?.Profile(nameof(DeleteRoutineReminder), ProfilerCategory.RealmRawAccess);
            profilerBlock?.SetDescription($"{nameof(id)}={id}, {nameof(updatedAt)}={updatedAt}");

            var realmObj = Realm.Find<RoutineReminderRealmObjectV1>(id.UnsafeGetValue());
            if (realmObj == null || realmObj.ClientDeletedAt != null) return;

            var jstClientDateTimeOffset = updatedAt.Pipe(RealmConvert.JstClientDateTimeToDateTimeOffset);

            realmObj.ClientUpdatedAt = jstClientDateTimeOffset;
            realmObj.ClientDeletedAt = jstClientDateTimeOffset;
            realmObj.SynchronizationState = (int)SynchronizationState.Modified;
        }

        /// <summary>
        /// Cached deleted-at predicate for reminders, built once and reused by every reminder query
        /// in this file.
        /// </summary>
        private static Expression<Func<RoutineReminderRealmObjectV1, bool>> RoutineReminderDeletedAtCheck =>
            _routineReminderDeletedAtCheck ?? (_routineReminderDeletedAtCheck = x => x.ClientDeletedAt == null);
        /// <summary>
        /// Id selector handed to QueryRealm alongside the filters and ordering for reminder
        /// queries.
        /// </summary>
        private static Expression<Func<RoutineReminderRealmObjectV1, long>> RoutineReminderIdSelector =>
            _routineReminderIdSelector ?? (_routineReminderIdSelector = x => x.RoutineReminderId);
        /// <summary>
        /// Same filter-combining scheme as EnumerateRoutineData, applied to reminders, with
        /// conversion deferred until enumeration.
        /// </summary>
        protected IEnumerable<RoutineReminderData> EnumerateRoutineReminderData(
            Expression<Func<RoutineReminderRealmObjectV1, bool>>? filter = null,
            Expression<Func<RoutineReminderRealmObjectV1, object>>? orderBy = null,
            OrderMode orderMode = OrderMode.Ascending, bool ignoreDeleted = true)
        {
            using var profilerBlock = ProfilerSession?.Profile(nameof(EnumerateRoutineReminderData), ProfilerCategory.RealmRawAccess);
            profilerBlock?.SetDescription($"{nameof(filter)}={filter?.Body.Describe()}, {nameof(orderBy)}={orderBy?.Body.Describe()}");

            var realmObjFilters = ignoreDeleted ? new[] { filter, RoutineReminderDeletedAtCheck } : new[] { filter };
            var realmObjs = QueryRealm(realmObjFilters, orderBy, orderMode, RoutineReminderIdSelector);
            return realmObjs.Select(x => x.ToData());
        }
        /// <summary>
        /// Narrows reminders to one routine and one reminder type, then applies the optional caller
        /// filter and always the deleted-at check.
        /// </summary>
        protected IEnumerable<RoutineReminderData> EnumerateRoutineReminderDataByRoutineIdAndRoutineReminderType(
            ClientRoutineId routineId, RoutineReminderType routineReminderType,
            Expression<Func<RoutineReminderRealmObjectV1, bool>>? filter = null,
            Expression<Func<RoutineReminderRealmObjectV1, object>>? orderBy = null,
            OrderMode orderMode = OrderMode.Ascending) // ignoreDeleted never false
        {
            using var profilerBlock = ProfilerSession?.Profile(nameof(EnumerateRoutineReminderDataByRoutineIdAndRoutineReminderType), ProfilerCategory.RealmRawAccess);
            profilerBlock?.SetDescription($"{nameof(routineId)}={routineId}, {nameof(routineReminderType)}={routineReminderType}, " +
                $"{nameof(filter)}={filter?.Body.Describe()}, {nameof(orderBy)}={orderBy?.Body.Describe()}");

            // The id and enum are copied to plain long and int locals first, so the predicate
            // compares columns against captured values rather than calls on the id or enum types.
            var routineId_ = routineId.UnsafeGetValue();
            var routineReminderType_ = (int)routineReminderType;
            // The array holds three entries. The fixed routine/type predicate comes first, then
            // the caller's filter, which may be null, then the deleted-at check.
            return QueryRealm(new Expression<Func<RoutineReminderRealmObjectV1, bool>>?[]
                {
                    x => x.RoutineId == routineId_ && x.RoutineReminderType == routineReminderType_,
                    filter, RoutineReminderDeletedAtCheck
                }, orderBy, orderMode, RoutineReminderIdSelector)
                .Select(x => x.ToData());
        }

        #endregion

        #region RoutineSchedule

        /// <summary>
        /// Inserts a schedule keyed by the routine's own id, so each routine has at most one
        /// schedule row. No new id is issued here.
        /// </summary>
        protected void InsertData([NotNull] RoutineScheduleData data)
        {
            using var profilerBlock = ProfilerSession?.Profile("InsertRoutineScheduleData", ProfilerCategory.RealmRawAccess);
            profilerBlock?.SetDescription($"{nameof(data)}={data}");

            // Rejects an AttachmentFileSetId already attached to another schedule. For example, if
            // set 7 is held by the schedule of routine 12, the lookup yields RoutineId 12, which
            // is not default, and InvalidOperationException is thrown. If no schedule holds set 7,
            // ?. gives null and GetValueOrDefault gives false, so insertion proceeds. A null
            // AttachmentFileSetId skips the check.
            if (data.AttachmentFileSetId != null && (GetRoutineScheduleDataByAttachmentFileSetIdOrNull(data.AttachmentFileSetId.Value, true)?.RoutineId).Select(x => x != default).GetValueOrDefault())
                throw new InvalidOperationException($"Unique constraint violation: {nameof(data.AttachmentFileSetId)}");
            // ServerRoutineId starts null, and the row starts in SynchronizationState.NotAdded until
            // synced.
            var routineScheduleData = new RoutineScheduleRealmObjectV1
            {
                RoutineId = data.RoutineId.UnsafeGetValue(),
                ServerRoutineId = null,
                IsActive = data.IsActive,
                CalendarId = data.CalendarId.UnsafeGetValue(),
                Color = data.Color?.Pipe(RealmConvert.ColorToInt),
                Comment = data.Comment,
                Location = data.Location,
                Attributes = (int)data.Attributes,
                AttachmentFileSetId = data.AttachmentFileSetId?.UnsafeGetValue(),
                StampVisibility = data.StampVisibility,
                ClientCreatedAt = data.ClientCreatedAt.Pipe(RealmConvert.JstClientDateTimeToDateTimeOffset),
                ClientUpdatedAt = data.ClientUpdatedAt.Pipe(RealmConvert.JstClientDateTimeToDateTimeOffset),
                ClientDeletedAt = data.ClientDeletedAt?.Pipe(RealmConvert.JstClientDateTimeToDateTimeOffset),
                SynchronizationState = (int)SynchronizationState.NotAdded,
            };
            // Realm.Add inserts the row into the open realm.
            Realm.Add(routineScheduleData);
        }

        /// <summary>
        /// Updates the schedule found by RoutineId or falls back to insert or throw, as the other
        /// UpdateData overloads do. RoutineId and ServerRoutineId are never reassigned.
        /// </summary>
        protected void UpdateData([NotNull] RoutineScheduleData data, bool insertIfNotExists = false)
        {
            using var profilerBlock = ProfilerSession?.Profile("UpdateRoutineScheduleData", ProfilerCategory.RealmRawAccess);
            profilerBlock?.SetDescription($"{nameof(data)}={data}, {nameof(insertIfNotExists)}={insertIfNotExists}");

            var realmObj = Realm.Find<RoutineScheduleRealmObjectV1>(data.RoutineId.UnsafeGetValue());
            if (realmObj == null)
            {
                if (insertIfNotExists)
                {
                    InsertData(data);
                }
                else
                {
                    throw new ArgumentException($"{data.RoutineId.ToString()} が見つかりませんでした。");
                }
            }
            else
            {
                realmObj.IsActive = data.IsActive;
                realmObj.CalendarId = data.CalendarId.UnsafeGetValue();
                realmObj.Color = data.Color?.Pipe(RealmConvert.ColorToInt);
                realmObj.Comment = data.Comment;
                realmObj.Location = data.Location;
                realmObj.Attributes = (int)data.Attributes;
                realmObj.AttachmentFileSetId = data.AttachmentFileSetId?.UnsafeGetValue();
                realmObj.StampVisibility = data.StampVisibility;
                realmObj.ClientCreatedAt = data.ClientCreatedAt.Pipe(RealmConvert.JstClientDateTimeToDateTimeOffset);
                realmObj.ClientUpdatedAt = data.ClientUpdatedAt.Pipe(RealmConvert.JstClientDateTimeToDateTimeOffset);
                realmObj.ClientDeletedAt = data.ClientDeletedAt?.Pipe(RealmConvert.JstClientDateTimeToDateTimeOffset);
                // The uniqueness check here allows the schedule's own row. Updating routine 12
                // with set 7 already held by routine 12 compares 12 to 12 and passes, while a
                // holder with any other RoutineId throws InvalidOperationException.
                if (data.AttachmentFileSetId != null && (GetRoutineScheduleDataByAttachmentFileSetIdOrNull(data.AttachmentFileSetId.Value, true)?.RoutineId).Select(x => x != data.RoutineId).GetValueOrDefault())
                    throw new InvalidOperationException($"Unique constraint violation: {nameof(data.AttachmentFileSetId)}");
                // The row is marked Modified only when the uniqueness check passes.
                realmObj.SynchronizationState = (int)SynchronizationState.Modified;
            }
        }

        /// <summary>
        /// Same null rules as GetRoutineDataOrNull, applied to the schedule row that shares the
        /// routine's id.
        /// </summary>
        protected RoutineScheduleData GetRoutineScheduleDataOrNull(ClientRoutineId id, bool nullIfDeleted = true)
        {
            using var profilerBlock = ProfilerSession?.Profile(nameof(GetRoutineScheduleDataOrNull), ProfilerCategory.RealmRawAccess);
            profilerBlock?.SetDescription($"{nameof(id)}={id}, {nameof(nullIfDeleted)}={nullIfDeleted}");

            var realmObj = Realm.Find<RoutineScheduleRealmObjectV1>(id.UnsafeGetValue());
            return realmObj != null && (!nullIfDeleted || realmObj.ClientDeletedAt == null)
                ? realmObj.ToData() : null;
        }

        /// <summary>
        /// Cached deleted-at predicate for schedules, built on first use like the routine and
        /// reminder ones.
        /// </summary>
        private static Expression<Func<RoutineScheduleRealmObjectV1, bool>> RoutineScheduleDeletedAtCheck =>
            _routineScheduleDeletedAtCheck ?? (_routineScheduleDeletedAtCheck = x => x.ClientDeletedAt == null);
        #endregion
    }
}
