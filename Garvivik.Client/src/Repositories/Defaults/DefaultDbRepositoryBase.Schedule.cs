/*
 * Holds the stored-record side of schedules, schedule family labels and routine task statuses.
 * Reads and writes go through the Realm: inserts turn a data object into a new record object,
 * updates copy every editable field onto the record found by id, and deletes only stamp deletion
 * times. Queries join a caller's filter with a cached "not deleted" expression and turn results
 * back into data objects with ToData. Inserts and updates check a uniqueness rule with a lookup
 * before the change counts as done, and every operation records a profiler entry whose description
 * names its arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using JetBrains.Annotations;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Linq;

namespace Garvivik.Client.Repositories.Defaults
{
    internal abstract partial class DefaultDbRepositoryBase : IDbRepository, IDisposable, IInboundSyncRepositoryImpl
    {
        /// <summary>
        /// Built on first access and kept in a static field, so every query that skips deleted rows
        /// reuses one expression tree; a row counts as live only while ClientDeletedAt is null.
        /// </summary>
        private static Expression<Func<RoutineTaskStatusRealmObjectV1, bool>> RoutineTaskStatusDeletedAtCheck =>
            _routineTaskStatusDeletedAtCheck ?? (_routineTaskStatusDeletedAtCheck = x => x.ClientDeletedAt == null);

        private static Expression<Func<RoutineTaskStatusRealmObjectV1, long>> RoutineTaskStatusIdSelector =>
            _routineTaskStatusIdSelector ?? (_routineTaskStatusIdSelector = x => x.RoutineTaskStatusId);

        /// <summary>
        /// The caller's filter and the deleted check are handed to QueryRealm together as a list of
        /// conditions. A null filter still takes a slot in that list, so QueryRealm decides how a
        /// missing filter is treated. The record id selector is passed with the orderBy and
        /// orderMode arguments.
        /// </summary>
        protected IEnumerable<RoutineTaskStatusData> EnumerateRoutineTaskStatusData(
            Expression<Func<RoutineTaskStatusRealmObjectV1, bool>> filter = null, 
            Expression<Func<RoutineTaskStatusRealmObjectV1, object>> orderBy = null, 
            OrderMode orderMode = OrderMode.Ascending,
            bool ignoreDeleted = true)
        {
            using var profiler = ProfilerSession?.Profile("EnumerateRoutineTaskStatusData", ProfilerCategory.RealmRawAccess);
            profiler?.SetDescription($"filter={filter?.Body.Describe()}, orderBy={orderBy?.Body.Describe()}");
            
            var filters = ignoreDeleted ? new[] {filter, RoutineTaskStatusDeletedAtCheck} : new[] {filter};
            // Each record is turned into a RoutineTaskStatusData by ToData inside Select, so the
            // conversion happens as the sequence is enumerated.
            return QueryRealm(filters, orderBy, orderMode, RoutineTaskStatusIdSelector).Select(x => x.ToData());
        }
        
        /// <summary>
        /// Finds the status for one repeat of a routine by matching both the routine id and the
        /// repeat order, and returns null when nothing matches.
        /// </summary>
        protected RoutineTaskStatusData GetRoutineTaskStatusDataByRoutineIdAndRepeatOrderOrNull(
            ClientRoutineId routineId, 
            RepeatOrder repeatOrder,
            bool ignoreDeleted = true)
        {
            using var profiler = ProfilerSession?.Profile("GetRoutineTaskStatusDataByRoutineIdAndRepeatOrderOrNull", ProfilerCategory.RealmRawAccess);
            profiler?.SetDescription($"routineId={routineId}, repeatOrder={repeatOrder}");
            
            // The typed id and the repeat order are turned into raw values first, so the
            // expression below compares the stored columns with plain captured locals instead of
            // calling converters inside the query.
            var routineId_ = ClientRoutineId.UnsafeGetValue(routineId);
            var repeatOrder_ = RealmConvert.RepeatOrderToInt(repeatOrder);
            
            Expression<Func<RoutineTaskStatusRealmObjectV1, bool>> condition = x => x.RoutineId == routineId_ && x.RepeatOrder == repeatOrder_;
            var filters = ignoreDeleted ? new[] {condition, RoutineTaskStatusDeletedAtCheck} : new[] {condition};
            var one = QuerySingleRealm<RoutineTaskStatusRealmObjectV1>(filters, false);
            return one?.ToData();
        }
        
        /// <summary>
        /// Adds a new schedule record and returns its id. It writes back into the caller's object:
        /// a default ScheduleId is replaced by a newly issued one before anything else happens.
        /// </summary>
        protected ClientScheduleId InsertData([NotNull] ScheduleData data)
        {
            using var profiler = ProfilerSession?.Profile("InsertScheduleData", ProfilerCategory.RealmRawAccess);
            profiler?.SetDescription($"data={data}");
            
            if (data.ScheduleId == default) data.ScheduleId = new ClientScheduleId(IssueAndGetId());
            // Only a live schedule with a non-default id that already uses this attachment file
            // set makes this throw. When the lookup finds nothing, its nullable result becomes
            // false through GetValueOrDefault, so for example a set held only by a deleted
            // schedule can be reused.
            if (data.AttachmentFileSetId != null && (GetScheduleDataByAttachmentFileSetIdOrNull(data.AttachmentFileSetId.Value)?.ScheduleId).Select(x => x != default(ClientScheduleId)).GetValueOrDefault())
                throw new InvalidOperationException("Unique constraint violation: AttachmentFileSetId");

            // update: false makes the add fail rather than overwrite a record that already has
            // this primary key. A new record always starts with no server id and
            // SynchronizationState 1.
            Realm.Add(new ScheduleRealmObjectV1
            {
                ScheduleId = ClientScheduleId.UnsafeGetValue(data.ScheduleId),
                ServerScheduleId = null,
                CalendarId = ClientCalendarId.UnsafeGetValue(data.CalendarId),
                CreatorUserId = UserId.UnsafeGetValue(data.CreatorUserId),
                            Title = data.Title,
            StartsAt = RealmConvert.UserDateTimeToDateTimeOffset(data.StartsAt),
            EndsAt = RealmConvert.UserDateTimeToDateTimeOffset(data.EndsAt),
            IsAllDay = data.IsAllDay,
            TimeZone = data.TimeZone,
            Color = data.Color.HasValue ? RealmConvert.ColorToInt(data.Color.Value) : (int?)null,
            Comment = data.Comment,
            Location = data.Location,
            Attributes = (int)data.Attributes,
            AttachmentFileSetId = data.AttachmentFileSetId.HasValue ? ClientAttachmentFileSetId.UnsafeGetValue(data.AttachmentFileSetId.Value) : (long?)null,
            StampVisibility = data.StampVisibility,
                    ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt),
        ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt),
        ClientDeletedAt = data.ClientDeletedAt.HasValue ? RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value) : (DateTimeOffset?)null,
        SynchronizationState = 1,
    }, update: false);
        return data.ScheduleId;
    }
    
        /// <summary>
        /// Copies every editable field of the data onto the stored schedule. If the id is not found
        /// it throws ArgumentException, unless insertIfNotExists is set, in which case it delegates
        /// to InsertData and that method's rules apply instead.
        /// </summary>
        protected void UpdateData([NotNull] ScheduleData data, bool insertIfNotExists = false)
    {
            using var profiler = ProfilerSession?.Profile("UpdateScheduleData", ProfilerCategory.RealmRawAccess);
            profiler?.SetDescription($"data={data}, insertIfNotExists={insertIfNotExists}");
            
            // Lookup is by primary key, using the raw value of the client schedule id.
            var one = Realm.Find<ScheduleRealmObjectV1>(ClientScheduleId.UnsafeGetValue(data.ScheduleId));
        if (one == null)
        {
            if (!insertIfNotExists)
                throw new ArgumentException(data.ScheduleId + " が見つかりませんでした。");
            InsertData(data);
            return;
        }
        
                            // ScheduleId and ServerScheduleId are not assigned here, so an update
                            // never changes a record's identity or its server link.
                            one.CalendarId = ClientCalendarId.UnsafeGetValue(data.CalendarId);
            one.CreatorUserId = UserId.UnsafeGetValue(data.CreatorUserId);
            one.            Title = data.Title;
            one.StartsAt = RealmConvert.UserDateTimeToDateTimeOffset(data.StartsAt);
            one.EndsAt = RealmConvert.UserDateTimeToDateTimeOffset(data.EndsAt);
            one.IsAllDay = data.IsAllDay;
            one.TimeZone = data.TimeZone;
            one.Color = data.Color.HasValue ? RealmConvert.ColorToInt(data.Color.Value) : (int?)null;
            one.Comment = data.Comment;
            one.Location = data.Location;
            one.Attributes = (int)data.Attributes;
            one.AttachmentFileSetId = data.AttachmentFileSetId.HasValue ? ClientAttachmentFileSetId.UnsafeGetValue(data.AttachmentFileSetId.Value) : (long?)null;
            one.StampVisibility = data.StampVisibility;
                    one.ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt);
        one.ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt);
        one.ClientDeletedAt = data.ClientDeletedAt.HasValue ? RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value) : (DateTimeOffset?)null;
        
        // This check leaves out the schedule being updated: a match with the same ScheduleId
        // passes, and only another live schedule holding the same attachment file set causes the
        // throw.
        if (data.AttachmentFileSetId != null && (GetScheduleDataByAttachmentFileSetIdOrNull(data.AttachmentFileSetId.Value)?.ScheduleId).Select(x => x != data.ScheduleId).GetValueOrDefault())
            throw new InvalidOperationException("Unique constraint violation: AttachmentFileSetId");
        // Reached only after the uniqueness check passes, so a record is marked with
        // SynchronizationState 2 only when the update is accepted.
        one.SynchronizationState = 2;
    }
    
        /// <summary>
        /// Soft delete: the record stays and gets deletion and update stamps.
        /// </summary>
        protected void DeleteSchedule(ClientScheduleId id, JstClientDateTime updatedAt)
        {
            using var profiler = ProfilerSession?.Profile("DeleteSchedule", ProfilerCategory.RealmRawAccess);
            profiler?.SetDescription($"id={id}, updatedAt={updatedAt}");
            
            var one = Realm.Find<ScheduleRealmObjectV1>(ClientScheduleId.UnsafeGetValue(id));
        // A missing or already deleted schedule is left as it is. Repeated calls keep the first
        // deletion time; for example, deleting at 10:00 and again at 11:00 keeps 10:00 in both
        // stamps.
        if (one == null || one.ClientDeletedAt != null) return;
        // One converted value goes into both ClientUpdatedAt and ClientDeletedAt, so the two
        // stamps are always equal after a delete.
        var timeOffset = RealmConvert.JstClientDateTimeToDateTimeOffset(updatedAt);
        one.ClientUpdatedAt = timeOffset;
        one.ClientDeletedAt = timeOffset;
        one.SynchronizationState = 2;
    }
    
        protected ScheduleData GetScheduleDataOrNull(ClientScheduleId id, bool nullIfDeleted = true)
        {
            using var profiler = ProfilerSession?.Profile("GetScheduleDataOrNull", ProfilerCategory.RealmRawAccess);
            profiler?.SetDescription($"id={id}, nullIfDeleted={nullIfDeleted}");
            
            var one = Realm.Find<ScheduleRealmObjectV1>(ClientScheduleId.UnsafeGetValue(id));
            // && binds tighter than ||, so the result is null when the record is missing, or when
            // nullIfDeleted is set and the record is deleted; otherwise the record is converted,
            // including a deleted one when nullIfDeleted is false.
            return one == null || nullIfDeleted && one.ClientDeletedAt != null ? null : one.ToData();
        }
        
        [NotNull]
        protected ScheduleData GetScheduleData(ClientScheduleId id, bool throwIfDeleted = true)
        {
            // throwIfDeleted is passed as nullIfDeleted. With true, a deleted schedule comes back
            // as null and ends in the same ArgumentException as a missing one; with false, the
            // deleted record is returned.
            var data = GetScheduleDataOrNull(id, throwIfDeleted);
            if (data == null) throw new ArgumentException(id + " が見つかりませんでした。");
            return data;
        }
        
        /// <summary>
        /// Same caching scheme as the routine task status check, here for schedule records.
        /// </summary>
        private static Expression<Func<ScheduleRealmObjectV1, bool>> ScheduleDeletedAtCheck =>
            _scheduleDeletedAtCheck ?? (_scheduleDeletedAtCheck = x => x.ClientDeletedAt == null);

        private static Expression<Func<ScheduleRealmObjectV1, long>> ScheduleIdSelector =>
            _scheduleIdSelector ?? (_scheduleIdSelector = x => x.ScheduleId);

        /// <summary>
        /// Works like EnumerateRoutineTaskStatusData, over schedule records and returning
        /// ScheduleData.
        /// </summary>
        protected IEnumerable<ScheduleData> EnumerateScheduleData(
            Expression<Func<ScheduleRealmObjectV1, bool>> filter = null, 
            Expression<Func<ScheduleRealmObjectV1, object>> orderBy = null, 
            OrderMode orderMode = OrderMode.Ascending,
            bool ignoreDeleted = true)
        {
            using var profiler = ProfilerSession?.Profile("EnumerateScheduleData", ProfilerCategory.RealmRawAccess);
            profiler?.SetDescription($"filter={filter?.Body.Describe()}, orderBy={orderBy?.Body.Describe()}");
            
            var filters = ignoreDeleted ? new[] {filter, ScheduleDeletedAtCheck} : new[] {filter};
            return QueryRealm(filters, orderBy, orderMode, ScheduleIdSelector).Select(x => x.ToData());
        }
        
        /// <summary>
        /// Used by the schedule insert and update checks as well as by other callers. With
        /// ignoreDeleted false it can also return a deleted schedule that holds the set.
        /// </summary>
        protected ScheduleData GetScheduleDataByAttachmentFileSetIdOrNull(
            ClientAttachmentFileSetId attachmentFileSetId,
            bool ignoreDeleted = true)
        {
            using var profiler = ProfilerSession?.Profile("GetScheduleDataByAttachmentFileSetIdOrNull", ProfilerCategory.RealmRawAccess);
            profiler?.SetDescription($"attachmentFileSetId={attachmentFileSetId}");
            
            // Declared as long? so the comparison matches the nullable AttachmentFileSetId column.
            long? attachmentFileSetId_ = ClientAttachmentFileSetId.UnsafeGetValue(attachmentFileSetId);
            
            Expression<Func<ScheduleRealmObjectV1, bool>> condition = x => x.AttachmentFileSetId == attachmentFileSetId_;
            var filters = ignoreDeleted ? new[] {condition, ScheduleDeletedAtCheck} : new[] {condition};
            var one = QuerySingleRealm<ScheduleRealmObjectV1>(filters, false);
            return one?.ToData();
        }
        
        /// <summary>
        /// Adds a label that links one schedule-family member to a calendar label definition. As
        /// with schedules, a default id is replaced by a newly issued one, and that id is written
        /// back into the data.
        /// </summary>
        protected ClientScheduleFamilyLabelId InsertData([NotNull] ScheduleFamilyLabelData data)
        {
            using var profiler = ProfilerSession?.Profile("InsertScheduleFamilyLabelData", ProfilerCategory.RealmRawAccess);
            profiler?.SetDescription($"data={data}");
            
            if (data.ScheduleFamilyLabelId == default) data.ScheduleFamilyLabelId = new ClientScheduleFamilyLabelId(IssueAndGetId());
            
            // The combination of family type, family id and label definition must be unique among
            // live labels. Any existing live match with a non-default id makes the insert throw
            // before anything is added.
            if ((GetScheduleFamilyLabelDataByScheduleFamilyTypeAndScheduleFamilyIdAndCalendarLabelDefinitionIdOrNull(data.ScheduleFamilyType, data.ScheduleFamilyId, data.CalendarLabelDefinitionId)?.ScheduleFamilyLabelId).Select(x => x != default(ClientScheduleFamilyLabelId)).GetValueOrDefault())
                throw new InvalidOperationException("Unique constraint violation: ScheduleFamilyType, ScheduleFamilyId, CalendarLabelDefinitionId");

            Realm.Add(new ScheduleFamilyLabelRealmObjectV1
            {
                ScheduleFamilyLabelId = ClientScheduleFamilyLabelId.UnsafeGetValue(data.ScheduleFamilyLabelId),
                ServerScheduleFamilyLabelId = null,
                ScheduleFamilyType = (int)data.ScheduleFamilyType,
                ScheduleFamilyId = AnyOfObjectId<ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId>.UnsafeGetValue(data.ScheduleFamilyId),
                CalendarLabelDefinitionId = ClientCalendarLabelDefinitionId.UnsafeGetValue(data.CalendarLabelDefinitionId),
                IsActive = data.IsActive,
                    ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt),
        ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt),
        ClientDeletedAt = data.ClientDeletedAt.HasValue ? RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value) : (DateTimeOffset?)null,
        SynchronizationState = 1,
    }, update: false);
        return data.ScheduleFamilyLabelId;
    }
    
        /// <summary>
        /// Same flow as the schedule UpdateData: a missing id throws unless insertIfNotExists is
        /// set, in which case the insert path runs; otherwise every field except the ids is copied
        /// over.
        /// </summary>
        protected void UpdateData([NotNull] ScheduleFamilyLabelData data, bool insertIfNotExists = false)
    {
            using var profiler = ProfilerSession?.Profile("UpdateScheduleFamilyLabelData", ProfilerCategory.RealmRawAccess);
            profiler?.SetDescription($"data={data}, insertIfNotExists={insertIfNotExists}");
            
            var one = Realm.Find<ScheduleFamilyLabelRealmObjectV1>(ClientScheduleFamilyLabelId.UnsafeGetValue(data.ScheduleFamilyLabelId));
        if (one == null)
        {
            if (!insertIfNotExists)
                throw new ArgumentException(data.ScheduleFamilyLabelId + " が見つかりませんでした。");
            InsertData(data);
            return;
        }
        
                            one.ScheduleFamilyType = (int)data.ScheduleFamilyType;
            one.ScheduleFamilyId = AnyOfObjectId<ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId>.UnsafeGetValue(data.ScheduleFamilyId);
            one.CalendarLabelDefinitionId = ClientCalendarLabelDefinitionId.UnsafeGetValue(data.CalendarLabelDefinitionId);
            one.IsActive = data.IsActive;
                    one.ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt);
        one.ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt);
        one.ClientDeletedAt = data.ClientDeletedAt.HasValue ? RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value) : (DateTimeOffset?)null;
        
        // A match on the same three-part key passes only when it is this label itself, so an
        // update that keeps its own key is allowed.
        if ((GetScheduleFamilyLabelDataByScheduleFamilyTypeAndScheduleFamilyIdAndCalendarLabelDefinitionIdOrNull(data.ScheduleFamilyType, data.ScheduleFamilyId, data.CalendarLabelDefinitionId)?.ScheduleFamilyLabelId).Select(x => x != data.ScheduleFamilyLabelId).GetValueOrDefault())
            throw new InvalidOperationException("Unique constraint violation: ScheduleFamilyType, ScheduleFamilyId, CalendarLabelDefinitionId");
        one.SynchronizationState = 2;
    }
    
        /// <summary>
        /// Soft delete for labels, following the schedule rules: a missing or already deleted label
        /// is ignored, and otherwise both stamps get the same time and SynchronizationState becomes
        /// 2.
        /// </summary>
        protected void DeleteScheduleFamilyLabel(ClientScheduleFamilyLabelId id, JstClientDateTime updatedAt)
        {
            using var profiler = ProfilerSession?.Profile("DeleteScheduleFamilyLabel", ProfilerCategory.RealmRawAccess);
            profiler?.SetDescription($"id={id}, updatedAt={updatedAt}");
            
            var one = Realm.Find<ScheduleFamilyLabelRealmObjectV1>(ClientScheduleFamilyLabelId.UnsafeGetValue(id));
        if (one == null || one.ClientDeletedAt != null) return;
        var timeOffset = RealmConvert.JstClientDateTimeToDateTimeOffset(updatedAt);
        one.ClientUpdatedAt = timeOffset;
        one.ClientDeletedAt = timeOffset;
        one.SynchronizationState = 2;
    }
}
}
