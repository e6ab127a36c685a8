/*
 * Maps anomaly routines, their reminders, stamps and schedules between the app's data records and
 * their stored Realm objects, inside the shared repository base. Reads go through QueryRealm,
 * QuerySingleRealm or Realm.Find and come back as data records via ToData. Writes copy every field
 * across and set SynchronizationState: NotAdded for a new row, Modified for a changed one. Deleted
 * rows stay stored with ClientDeletedAt set and are hidden by default. Realm.Add and setters on
 * managed objects must run inside a Realm write transaction, and none of these methods opens one,
 * so callers have to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Garvivik.Client.Diagnostics;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Realms;

namespace Garvivik.Client.Repositories.Defaults
{
    internal abstract partial class DefaultDbRepositoryBase
    {
        #region AnomalyRoutine
        
        /// <summary>
        /// Filter that keeps only rows with no ClientDeletedAt. It is built once into a static
        /// backing field and reused on every call that hides deleted routines.
        /// </summary>
        private static Expression<Func<AnomalyRoutineRealmObjectV1, bool>> AnomalyRoutineDeletedAtCheck =>
            _anomalyRoutineDeletedAtCheck ?? (_anomalyRoutineDeletedAtCheck = x => x.ClientDeletedAt == null);

        /// <summary>
        /// Key selector handed to QueryRealm with each query, built once and cached the same way as
        /// the deleted-row check.
        /// </summary>
        private static Expression<Func<AnomalyRoutineRealmObjectV1, long>> AnomalyRoutineIdSelector =>
            _anomalyRoutineIdSelector ?? (_anomalyRoutineIdSelector = x => x.AnomalyRoutineId);

        /// <summary>
        /// Extra filters are combined with the deleted-row check. The ToData projection is a
        /// deferred Select, so records are converted only as the caller enumerates, after the
        /// profiling scope here has ended.
        /// </summary>
        protected IEnumerable<AnomalyRoutineData> EnumerateAnomalyRoutineData(
            Expression<Func<AnomalyRoutineRealmObjectV1, bool>>? filter = null, 
            Expression<Func<AnomalyRoutineRealmObjectV1, object>>? orderBy = null, 
            OrderMode orderMode = OrderMode.Ascending, 
            bool ignoreDeleted = true
        )
        {
            // ProfilerSession may be null; then profile is null and every ?. call on it is
            // skipped. The using disposes the profile when the method returns.
            using var profile = ProfilerSession?.Profile(nameof(EnumerateAnomalyRoutineData), ProfilerCategory.RealmRawAccess);
            profile?.SetDescription($"filter={filter?.Body.Describe()}, orderBy={orderBy?.Body.Describe()}");

            // With ignoreDeleted false only the caller's filter is passed, which may itself be
            // null. With true, the two-element array also carries the deleted-row check.
            var fs = ignoreDeleted
                ? new[] {filter, AnomalyRoutineDeletedAtCheck}
                : new[] {filter};

            // The id selector goes along with the caller's orderBy and orderMode.
            return QueryRealm(fs, orderBy, orderMode, AnomalyRoutineIdSelector)
                .Select(x => x.ToData());
        }

        /// <summary>
        /// Looks up the single routine row for one routine id and repeat order. Deleted rows are
        /// skipped unless ignoreDeleted is false.
        /// </summary>
        protected AnomalyRoutineData? GetAnomalyRoutineDataByRoutineIdAndRepeatOrderOrNull(
            ClientRoutineId routineId, 
            RepeatOrder repeatOrder, 
            bool ignoreDeleted = true
        )
        {
            using var profile = ProfilerSession?.Profile(nameof(GetAnomalyRoutineDataByRoutineIdAndRepeatOrderOrNull),
                ProfilerCategory.RealmRawAccess);
            profile?.SetDescription($"routineId={routineId}, repeatOrder={repeatOrder}");

            // The typed id and the repeat order are turned into plain stored values before the
            // lambda is built. The expression then compares stored fields only with captured
            // locals, not with method calls.
            var routineId_ = ClientRoutineId.UnsafeGetValue(routineId);
            var repeatOrder_ = RealmConvert.RepeatOrderToInt(repeatOrder);
        
            // Both fields must match. For example, routine 42 with repeat order converted to 3
            // matches only rows where RoutineId is 42 and RepeatOrder is 3.
            Expression<Func<AnomalyRoutineRealmObjectV1, bool>> entityValueIsSame = x =>
                x.RoutineId == routineId_ && x.RepeatOrder == repeatOrder_;

            // Same optional deleted-row check as in the enumerate method.
            var fs = ignoreDeleted
                ? new[] {entityValueIsSame, AnomalyRoutineDeletedAtCheck}
                : new[] {entityValueIsSame};

            // With no matching row the null-conditional returns null instead of converting
            // anything.
            return QuerySingleRealm(fs)
                ?.ToData();
        }

        /// <summary>
        /// Finds by primary key. A missing row gives null; a soft-deleted row also gives null while
        /// nullIfDeleted is true.
        /// </summary>
        protected AnomalyRoutineData? GetAnomalyRoutineDataOrNull(ClientAnomalyRoutineId id, bool nullIfDeleted = true)
        {
            using var profile = ProfilerSession?.Profile(nameof(GetAnomalyRoutineDataOrNull), ProfilerCategory.RealmRawAccess);
            profile?.SetDescription($"{nameof(id)}={id}, {nameof(nullIfDeleted)}={nullIfDeleted}");
            // Realm.Find looks up by primary key, so this costs no query scan.
            var realmObj = Realm.Find<AnomalyRoutineRealmObjectV1>(ClientAnomalyRoutineId.UnsafeGetValue(id));
            // For a row whose ClientDeletedAt is set: nullIfDeleted true yields null, false yields
            // its data. A row with no ClientDeletedAt is returned either way.
            return realmObj != null && (!nullIfDeleted || realmObj.ClientDeletedAt == null) ? realmObj.ToData() : null;
        }

        /// <summary>
        /// throwIfDeleted is passed on as nullIfDeleted, so a deleted row becomes null and then
        /// throws the same ArgumentException as a missing one. With false, deleted rows are
        /// returned.
        /// </summary>
        protected AnomalyRoutineData GetAnomalyRoutineData(ClientAnomalyRoutineId id, bool throwIfDeleted = true) =>
            GetAnomalyRoutineDataOrNull(id, throwIfDeleted) ?? throw new ArgumentException($"{id.ToString()} が見つかりませんでした。");

        /// <summary>
        /// A default id is replaced by a newly issued one and written back into data.
        /// </summary>
        protected ClientAnomalyRoutineId InsertData(AnomalyRoutineData data)
        {
            using var profile = ProfilerSession?.Profile("InsertAnomalyRoutineData", ProfilerCategory.RealmRawAccess);
            profile?.SetDescription($"data={data}");

            // Only the default id triggers issuing. A caller-supplied id is kept as given.
            if (data.AnomalyRoutineId == default(ClientAnomalyRoutineId))
                data.AnomalyRoutineId = new ClientAnomalyRoutineId(IssueAndGetId());

            // The primary key and the NotAdded state are set here; Copy then fills every other
            // field.
            var realmObj = new AnomalyRoutineRealmObjectV1
            {
                AnomalyRoutineId = ClientAnomalyRoutineId.UnsafeGetValue(data.AnomalyRoutineId),
                SynchronizationState = (int)SynchronizationState.NotAdded
            };
            // Copy is shared with UpdateData, so both paths store a record the same way.
            Copy(data, realmObj);
            // With update false, Realm rejects an object whose primary key already exists instead
            // of overwriting it.
            Realm.Add(realmObj, update: false);
            return data.AnomalyRoutineId;
        }

        /// <summary>
        /// Overwrites every stored field from data and marks the row for syncing; a missing row
        /// throws unless insertIfNotExists is set.
        /// </summary>
        protected void UpdateData(AnomalyRoutineData data, bool insertIfNotExists = false)
        {
            using var profile = ProfilerSession?.Profile("UpdateAnomalyRoutineData", ProfilerCategory.RealmRawAccess);
            profile?.SetDescription($"{nameof(data)}={data}, {nameof(insertIfNotExists)}={insertIfNotExists}");

            // The row is looked up by the record's own id. A default id is not replaced here,
            // unlike in InsertData.
            var realmObj = Realm.Find<AnomalyRoutineRealmObjectV1>(ClientAnomalyRoutineId.UnsafeGetValue(data.AnomalyRoutineId));
            if (realmObj == null)
            {
                // This insert path leaves the new row as NotAdded, because the return skips the
                // Modified marking below.
                if (!insertIfNotExists) throw new ArgumentException($"{data.AnomalyRoutineId.ToString()} が見つかりませんでした。");
                InsertData(data);
                return;
            }
            // The primary key itself is never rewritten; only the other fields come from data.
            Copy(data, realmObj);
            realmObj.SynchronizationState = (int)SynchronizationState.Modified;
        }

        /// <summary>
        /// Writes each data field onto the Realm object with the stored representation: ids as raw
        /// values, enums as int, user times as int, dates as DateTimeOffset. AnomalyRoutineId and
        /// SynchronizationState are left alone.
        /// </summary>
        private static void Copy(AnomalyRoutineData data, AnomalyRoutineRealmObjectV1 realmObj)
        {
            realmObj.RoutineId = ClientRoutineId.UnsafeGetValue(data.RoutineId);
            realmObj.RepeatOrder = RealmConvert.RepeatOrderToInt(data.RepeatOrder);
            realmObj.IsActive = data.IsActive;
            realmObj.AnomalyRoutineType = (int)data.AnomalyRoutineType;
            realmObj.Title = data.Title;
            realmObj.StartDate = data.StartDate.UserDateToDateTimeOffset();
            // A missing start or end time is stored as a null int rather than a converted value.
            realmObj.StartTime = data.StartTime is {} st ? RealmConvert.UserTimeToInt(st) : (int?)default;
            realmObj.EndTime = data.EndTime is {} et ? RealmConvert.UserTimeToInt(et) : (int?)default;
            realmObj.IsAllDay = data.IsAllDay;
            realmObj.Attributes = (int)data.Attributes;
            realmObj.ClientCreatedAt = data.ClientCreatedAt.JstClientDateTimeToDateTimeOffset();
            realmObj.ClientUpdatedAt = data.ClientUpdatedAt.JstClientDateTimeToDateTimeOffset();
            // A record with no deletion time clears ClientDeletedAt, so copying an undeleted
            // record over a deleted row restores it.
            realmObj.ClientDeletedAt = data.ClientDeletedAt is {} cdelat ? RealmConvert.JstClientDateTimeToDateTimeOffset(cdelat) : (DateTimeOffset?)default;
        }
        
        #endregion

        #region AnomalyRoutineReminder

        /// <summary>
        /// Same pattern as the routine InsertData: a default reminder id is replaced by a newly
        /// issued one, written back into data and returned.
        /// </summary>
        protected ClientAnomalyRoutineReminderId InsertData(AnomalyRoutineReminderData data)
        {
            using var profile = ProfilerSession?.Profile("InsertAnomalyRoutineReminderData", ProfilerCategory.RealmRawAccess);
            profile?.SetDescription($"data={data}");
            
            // Compared against the default of ClientAnomalyRoutineReminderId, inferred from the
            // property type.
            if (data.AnomalyRoutineReminderId == default)
                data.AnomalyRoutineReminderId = new ClientAnomalyRoutineReminderId(IssueAndGetId());

            // The server-side id starts as null. Realm.Add without update rejects an existing
            // primary key.
            Realm.Add(new AnomalyRoutineReminderRealmObjectV1
            {
                AnomalyRoutineReminderId = ClientAnomalyRoutineReminderId.UnsafeGetValue(data.AnomalyRoutineReminderId),
                ServerAnomalyRoutineReminderId = null,
                UserId = UserId.UnsafeGetValue(data.UserId),
                AnomalyRoutineId = ClientAnomalyRoutineId.UnsafeGetValue(data.AnomalyRoutineId),
                AnomalyRoutineReminderType = (int) data.AnomalyRoutineReminderType,
                MarginMinutes = RealmConvert.MarginMinutesToInt(data.MarginMinutes),
                ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt),
                ClientDeletedAt = data.ClientDeletedAt is {} v1 ? RealmConvert.JstClientDateTimeToDateTimeOffset(v1) : null,
                
                SynchronizationState = (int) SynchronizationState.NotAdded,
            });

            return data.AnomalyRoutineReminderId;
        }
        
        /// <summary>
        /// A missing reminder throws unless insertIfNotExists is set, in which case it is inserted
        /// as NotAdded.
        /// </summary>
        protected void UpdateData(AnomalyRoutineReminderData data, bool insertIfNotExists = false)
        {
            using var profile = ProfilerSession?.Profile("UpdateAnomalyRoutineReminderData", ProfilerCategory.RealmRawAccess);
            profile?.SetDescription($"data={data}, insertIfNotExists={insertIfNotExists}");
            
            var realmObject = Realm.Find<AnomalyRoutineReminderRealmObjectV1>(ClientAnomalyRoutineReminderId.UnsafeGetValue(data.AnomalyRoutineReminderId));
            if(realmObject == null)
            {
                if(!insertIfNotExists)
                    throw new ArgumentException($"{data.AnomalyRoutineReminderId} が見つかりませんでした。");
                
                InsertData(data);
                return;
            }
            
            // Every field except the primary key and ServerAnomalyRoutineReminderId is
            // overwritten. Any server id already stored stays as it was.
            realmObject.UserId = UserId.UnsafeGetValue(data.UserId);
            realmObject.AnomalyRoutineId = ClientAnomalyRoutineId.UnsafeGetValue(data.AnomalyRoutineId);
            realmObject.AnomalyRoutineReminderType = (int) data.AnomalyRoutineReminderType;
            realmObject.MarginMinutes = RealmConvert.MarginMinutesToInt(data.MarginMinutes);
            realmObject.ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt);
            realmObject.ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt);
            realmObject.ClientDeletedAt =
                data.ClientDeletedAt is {} v2 ? RealmConvert.JstClientDateTimeToDateTimeOffset(v2) : null;
            
            // Marked Modified only on this path.
            realmObject.SynchronizationState = (int) SynchronizationState.Modified;
        }

        /// <summary>
        /// Soft-deletes a reminder: the row stays stored with its deletion time set and is marked
        /// Modified.
        /// </summary>
        protected void DeleteAnomalyRoutineReminder(ClientAnomalyRoutineReminderId id, JstClientDateTime updatedAt)
        {
            using var profile = ProfilerSession?.Profile("DeleteAnomalyRoutineReminder", ProfilerCategory.RealmRawAccess);
            profile?.SetDescription($"id={id}, updatedAt={updatedAt}");
            
            var realmObject = Realm.Find<AnomalyRoutineReminderRealmObjectV1>(ClientAnomalyRoutineReminderId.UnsafeGetValue(id));
            // A missing id or an already deleted reminder is a no-op. Repeating the call keeps the
            // first deletion time and does not mark the row again.
            if (realmObject is null || realmObject.ClientDeletedAt != null)
                return;

            // One converted timestamp is used for both fields, so the updated and deleted times
            // are equal after deletion.
            var clientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(updatedAt);
            realmObject.ClientUpdatedAt = clientUpdatedAt;
            realmObject.ClientDeletedAt = clientUpdatedAt;
            
            realmObject.SynchronizationState = (int) SynchronizationState.Modified;
        }

        /// <summary>
        /// Deleted-reminder filter, built once and cached in a static backing field through ??=.
        /// </summary>
        private static Expression<Func<AnomalyRoutineReminderRealmObjectV1, bool>> AnomalyRoutineReminderDeletedAtCheck
            => _anomalyRoutineReminderDeletedAtCheck ??= x => x.ClientDeletedAt == null;

        private static Expression<Func<AnomalyRoutineReminderRealmObjectV1, long>> AnomalyRoutineReminderIdSelector
            => _anomalyRoutineReminderIdSelector ??= x => x.AnomalyRoutineReminderId;
        
        protected IEnumerable<AnomalyRoutineReminderData> EnumerateAnomalyRoutineReminderData(
            Expression<Func<AnomalyRoutineReminderRealmObjectV1, bool>>? filter = null, 
            Expression<Func<AnomalyRoutineReminderRealmObjectV1, object>>? orderBy = null, 
            OrderMode orderMode = OrderMode.Ascending, 
            bool ignoreDeleted = true
        )
        {
            using var profile = ProfilerSession?.Profile(nameof(EnumerateAnomalyRoutineReminderData), ProfilerCategory.RealmRawAccess);
            profile?.SetDescription($"filter={filter?.Body.Describe()}, orderBy={orderBy?.Body.Describe()}");
            
            var fs = ignoreDeleted
                ? new[] {filter, AnomalyRoutineReminderDeletedAtCheck}
                : new[] {filter};

            return QueryRealm(fs, orderBy, orderMode, AnomalyRoutineReminderIdSelector)
                .Select(x => x.ToData());
        }

        /// <summary>
        /// Unlike the general enumerate method, this one always hides deleted reminders and has no
        /// ignoreDeleted switch. It adds the routine id and reminder type match to the caller's
        /// filter.
        /// </summary>
        protected IEnumerable<AnomalyRoutineReminderData> EnumerateAnomalyRoutineReminderDataByAnomalyRoutineIdAndAnomalyRoutineReminderType(
            ClientAnomalyRoutineId anomalyRoutineId, 
            AnomalyRoutineReminderType anomalyRoutineReminderType, 
            Expression<Func<AnomalyRoutineReminderRealmObjectV1, bool>>? filter = null, 
            Expression<Func<AnomalyRoutineReminderRealmObjectV1, object>>? orderBy = null,
            OrderMode orderMode = OrderMode.Ascending
            )
        {
            using var profile = ProfilerSession?.Profile(nameof(EnumerateAnomalyRoutineReminderDataByAnomalyRoutineIdAndAnomalyRoutineReminderType), ProfilerCategory.RealmRawAccess);
            profile?.SetDescription($"anomalyRoutineId={anomalyRoutineId}, anomalyRoutineReminderType={anomalyRoutineReminderType}, filter={filter?.Body.Describe()}, orderBy={orderBy?.Body.Describe()}");

            var anomalyRoutineId_ = ClientAnomalyRoutineId.UnsafeGetValue(anomalyRoutineId);
            var anomalyRoutineReminderType_ = (int) anomalyRoutineReminderType;
            
            // The array holds the id-and-type match, the caller's filter (possibly null) and the
            // deleted-row check. It goes to QueryRealm unchanged, with the reminder id selector.
            return QueryRealm(
                    new Expression<Func<AnomalyRoutineReminderRealmObjectV1, bool>>[]
                    {
                        x => x.AnomalyRoutineId == anomalyRoutineId_ && x.AnomalyRoutineReminderType == anomalyRoutineReminderType_,
                        filter,
                        AnomalyRoutineReminderDeletedAtCheck,
                    },
                    orderBy,
                    orderMode,
                    AnomalyRoutineReminderIdSelector
                )
                .Select(x => x.ToData());
        }

        #endregion
        
        #region AnomalyRoutineStamp

        /// <summary>
        /// Stamps are keyed by the anomaly routine id, so each routine has at most one stamp row
        /// and no new id is issued. The server id starts null and the row starts as NotAdded.
        /// </summary>
        protected void InsertData(AnomalyRoutineStampData data)
        {
            using var profile = ProfilerSession?.Profile("InsertAnomalyRoutineStampData", ProfilerCategory.RealmRawAccess);
            profile?.SetDescription($"data={data}");
            
            // Realm.Add without update rejects a second stamp for the same routine id.
            Realm.Add(new AnomalyRoutineStampRealmObjectV1
            {
                AnomalyRoutineId = ClientAnomalyRoutineId.UnsafeGetValue(data.AnomalyRoutineId),
                ServerAnomalyRoutineId = null,
                IsActive = data.IsActive,
                StampId = StampId.UnsafeGetValue(data.StampId),
                PositionX = data.PositionX,
                PositionY = data.PositionY,
                PlacedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.PlacedAt),
                ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt),
                ClientDeletedAt = data.ClientDeletedAt is { } v1 ? RealmConvert.JstClientDateTimeToDateTimeOffset(v1) : null,
                
                SynchronizationState = (int) SynchronizationState.NotAdded,
            });
        }
        
        /// <summary>
        /// Looks up the stamp by its routine id. A missing one throws unless insertIfNotExists is
        /// set, then it is inserted as NotAdded.
        /// </summary>
        protected void UpdateData(AnomalyRoutineStampData data, bool insertIfNotExists = false)
        {
            using var profile = ProfilerSession?.Profile("UpdateAnomalyRoutineStampData", ProfilerCategory.RealmRawAccess);
            profile?.SetDescription($"data={data}, insertIfNotExists={insertIfNotExists}");
            
            // Realm.Find by primary key, which for stamps is the anomaly routine id.
            var realmObject = Realm.Find<AnomalyRoutineStampRealmObjectV1>(ClientAnomalyRoutineId.UnsafeGetValue(data.AnomalyRoutineId));
            if(realmObject == null)
            {
                if(!insertIfNotExists)
                    throw new ArgumentException($"{data.AnomalyRoutineId} が見つかりませんでした。");
                
                InsertData(data);
                return;
            }
            
            // Every field except the key and ServerAnomalyRoutineId is overwritten, and the row is
            // then marked Modified.
            realmObject.IsActive = data.IsActive;
            realmObject.StampId = StampId.UnsafeGetValue(data.StampId);
            realmObject.PositionX = data.PositionX;
            realmObject.PositionY = data.PositionY;
            realmObject.PlacedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.PlacedAt);
            realmObject.ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt);
            realmObject.ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt);
            realmObject.ClientDeletedAt =
                data.ClientDeletedAt is {} v2 ? RealmConvert.JstClientDateTimeToDateTimeOffset(v2) : null;
            
            realmObject.SynchronizationState = (int) SynchronizationState.Modified;
        }

        /// <summary>
        /// Same lookup rule as GetAnomalyRoutineDataOrNull: null for a missing stamp, and for a
        /// deleted one unless nullIfDeleted is false.
        /// </summary>
        protected AnomalyRoutineStampData? GetAnomalyRoutineStampDataOrNull(
            ClientAnomalyRoutineId id, 
            bool nullIfDeleted = true
        )
        {
            using var profile = ProfilerSession?.Profile("GetAnomalyRoutineStampDataOrNull", ProfilerCategory.RealmRawAccess);
            profile?.SetDescription($"id={id}, nullIfDeleted={nullIfDeleted}");
            
            var x = Realm.Find<AnomalyRoutineStampRealmObjectV1>(ClientAnomalyRoutineId.UnsafeGetValue(id));
            return x != null && (!nullIfDeleted || x.ClientDeletedAt == null) 
                ? x.ToData() 
                : null;
        }

        #endregion

        #region AnomalySchedule

        /// <summary>
        /// Schedules are also keyed by the anomaly routine id, one row per routine. Optional
        /// calendar, color and attachment set ids are stored as null when absent, and the row
        /// starts as NotAdded.
        /// </summary>
        protected void InsertData(AnomalyScheduleData data)
        {
            using var profile = ProfilerSession?.Profile("InsertAnomalyScheduleData", ProfilerCategory.RealmRawAccess);
            profile?.SetDescription($"data={data}");
            
            Realm.Add(new AnomalyScheduleRealmObjectV1
            {
                AnomalyRoutineId = ClientAnomalyRoutineId.UnsafeGetValue(data.AnomalyRoutineId),
                ServerAnomalyRoutineId = null,
                
                IsActive = data.IsActive,

                CalendarId = data.CalendarId is { } v1 ? ClientCalendarId.UnsafeGetValue(v1) : null,
                Color = data.Color is { } v2 ? RealmConvert.ColorToInt(v2) : null,
                Comment = data.Comment,
                Location = data.Location,
                Attributes = (int) data.Attributes,
                StampVisibility = data.StampVisibility,
                AttachmentFileSetId = data.AttachmentFileSetId is { } v3 ? ClientAttachmentFileSetId.UnsafeGetValue(v3) : null,

                ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt),
                ClientDeletedAt = data.ClientDeletedAt is { } v4 ? RealmConvert.JstClientDateTimeToDateTimeOffset(v4) : null,

                SynchronizationState = (int) SynchronizationState.NotAdded,
            });
        }

        /// <summary>
        /// A missing schedule throws unless insertIfNotExists is set. Otherwise every field but the
        /// key and ServerAnomalyRoutineId is overwritten and the row is marked Modified.
        /// </summary>
        protected void UpdateData(AnomalyScheduleData data, bool insertIfNotExists = false)
        {
            using var profile = ProfilerSession?.Profile("UpdateAnomalyScheduleData", ProfilerCategory.RealmRawAccess);
            profile?.SetDescription($"data={data}, insertIfNotExists={insertIfNotExists}");
            
            // Realm.Find by primary key, which for schedules is the anomaly routine id, as with
            // stamps.
            var realmObject = Realm.Find<AnomalyScheduleRealmObjectV1>(ClientAnomalyRoutineId.UnsafeGetValue(data.AnomalyRoutineId));
            if(realmObject == null)
            {
                if(!insertIfNotExists)
                    throw new ArgumentException($"{data.AnomalyRoutineId} が見つかりませんでした。");
                
                InsertData(data);
                return;
            }
            
            realmObject.IsActive = data.IsActive;
            realmObject.CalendarId = data.CalendarId is { } v1 ? ClientCalendarId.UnsafeGetValue(v1) : null;
            realmObject.Color = data.Color is { } v2 ? RealmConvert.ColorToInt(v2) : null;
            realmObject.Comment = data.Comment;
            realmObject.Location = data.Location;
            realmObject.Attributes = (int) data.Attributes;
            realmObject.StampVisibility = data.StampVisibility;
            realmObject.AttachmentFileSetId = data.AttachmentFileSetId is { } v3 ? ClientAttachmentFileSetId.UnsafeGetValue(v3) : null;
            realmObject.ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt);
            realmObject.ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt);
            realmObject.ClientDeletedAt = data.ClientDeletedAt is { } v4 ? RealmConvert.JstClientDateTimeToDateTimeOffset(v4) : null;
            
            realmObject.SynchronizationState = (int) SynchronizationState.Modified;
        }
        
        /// <summary>
        /// Returns null for a missing schedule, and for a deleted one while nullIfDeleted is true;
        /// otherwise the converted data.
        /// </summary>
        protected AnomalyScheduleData? GetAnomalyScheduleDataOrNull(
            ClientAnomalyRoutineId id, 
            bool nullIfDeleted = true
        )
        {
            using var profile = ProfilerSession?.Profile("GetAnomalyScheduleDataOrNull", ProfilerCategory.RealmRawAccess);
            profile?.SetDescription($"id={id}, nullIfDeleted={nullIfDeleted}");
            
            var x = Realm.Find<AnomalyScheduleRealmObjectV1>(ClientAnomalyRoutineId.UnsafeGetValue(id));
            return x != null && (!nullIfDeleted || x.ClientDeletedAt == null) 
                ? x.ToData() 
                : null;
        }

        #endregion

    }
}
