/*
 * Reads and writes the local Realm rows for schedule family labels, schedule reminders, schedule
 * stamps and schedule templates, converting between the Realm objects and the app's data records.
 * Reads combine a caller's filter with a soft-delete check on ClientDeletedAt, where null marks a
 * live row, and then project each row through ToData. Inserts mark new rows NotAdded and updates
 * or deletions mark them Modified, so each change is tagged with a SynchronizationState. Deletion
 * never removes a row; it stamps ClientDeletedAt and ClientUpdatedAt with the same time. Every
 * method opens a profiling block when ProfilerSession is set and labels it with its arguments.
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
    internal abstract partial class DefaultDbRepositoryBase
    {
        /// <summary>
        /// Soft-delete predicate for label rows: only rows whose ClientDeletedAt is null pass. The
        /// expression is built on the first read and stored in a static field, so later calls reuse
        /// the same instance.
        /// </summary>
        private static Expression<Func<ScheduleFamilyLabelRealmObjectV1, bool>>
            ScheduleFamilyLabelDeletedAtCheck =>
            _scheduleFamilyLabelDeletedAtCheck ?? (_scheduleFamilyLabelDeletedAtCheck =
                (Expression<Func<ScheduleFamilyLabelRealmObjectV1, bool>>) (x
                    => x.ClientDeletedAt == null));

        /// <summary>
        /// Selects the long primary key of a label row. It is cached the same way as the deleted
        /// check and handed to QueryRealm as the key selector.
        /// </summary>
        private static Expression<Func<ScheduleFamilyLabelRealmObjectV1, long>>
            ScheduleFamilyLabelIdSelector =>
            _scheduleFamilyLabelIdSelector ?? (_scheduleFamilyLabelIdSelector =
                (Expression<Func<ScheduleFamilyLabelRealmObjectV1, long>>) (x
                    => x.ScheduleFamilyLabelId));

        /// <summary>
        /// Passing ignoreDeleted = false drops the soft-delete predicate, so deleted labels are
        /// returned too. A null filter still goes into the predicate array as it is.
        /// </summary>
        protected IEnumerable<ScheduleFamilyLabelData> EnumerateScheduleFamilyLabelData(
            Expression<Func<ScheduleFamilyLabelRealmObjectV1, bool>> filter = null,
            Expression<Func<ScheduleFamilyLabelRealmObjectV1, object>> orderBy = null,
            OrderMode orderMode = OrderMode.Ascending, bool ignoreDeleted = true)
        {
            // ProfilerSession may be null, and then block is null; every call on block uses ?. for
            // that case.
            using (var block = ProfilerSession?.Profile("EnumerateScheduleFamilyLabelData", ProfilerCategory.RealmRawAccess))
            {
                block?.SetDescription(
                    $"filter={filter?.Body?.Describe()}, orderBy={orderBy?.Body?.Describe()}");

                // Select is deferred, so ToData runs when the caller enumerates the result. That
                // happens after the using block has closed, so the profiled span does not cover
                // the conversion.
                return QueryRealm<ScheduleFamilyLabelRealmObjectV1, long>(
                    ignoreDeleted ? new[] {filter, ScheduleFamilyLabelDeletedAtCheck} : new[] {filter},
                    orderBy, orderMode, ScheduleFamilyLabelIdSelector
                ).Select(x => x.ToData());
            }
        }

        /// <summary>
        /// Looks up the single row that matches all three keys at once, or returns null when there
        /// is none. With ignoreDeleted left true, a soft-deleted match also gives null.
        /// </summary>
        protected ScheduleFamilyLabelData GetScheduleFamilyLabelDataByScheduleFamilyTypeAndScheduleFamilyIdAndCalendarLabelDefinitionIdOrNull(
            ScheduleFamilyType scheduleFamilyType,
            AnyOfObjectId<ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId> scheduleFamilyId,
            ClientCalendarLabelDefinitionId calendarLabelDefinitionId, bool ignoreDeleted = true)
        {
            using (var block = ProfilerSession?.Profile("GetScheduleFamilyLabelDataByScheduleFamilyTypeAndScheduleFamilyIdAndCalendarLabelDefinitionIdOrNull",
                ProfilerCategory.RealmRawAccess))
            {
                block?.SetDescription(
                    $"scheduleFamilyType={scheduleFamilyType}, scheduleFamilyId={scheduleFamilyId}, calendarLabelDefinitionId={calendarLabelDefinitionId}");
                
                // The enum and both typed ids are unwrapped into plain locals before the lambda is
                // built. The expression therefore compares the stored int and long columns against
                // captured primitive values.
                int scheduleFamilyType_ = (int) scheduleFamilyType;
                long scheduleFamilyId_ = AnyOfObjectId<ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId>.UnsafeGetValue(scheduleFamilyId);
                long calendarLabelDefinitionId_ = ClientCalendarLabelDefinitionId.UnsafeGetValue(calendarLabelDefinitionId);

                Expression<Func<ScheduleFamilyLabelRealmObjectV1, bool>> filter = x =>
                    x.ScheduleFamilyType == scheduleFamilyType_ &&
                    x.ScheduleFamilyId == scheduleFamilyId_ &&
                    x.CalendarLabelDefinitionId == calendarLabelDefinitionId_;

                // QuerySingleRealm may return null, and ?. then makes the whole method return null
                // instead of calling ToData.
                return QuerySingleRealm(
                    ignoreDeleted ? new[] {filter, ScheduleFamilyLabelDeletedAtCheck} : new[] {filter}
                )?.ToData();
            }
        }

        /// <summary>
        /// Writes a new reminder row and returns its id. When data.ScheduleReminderId is default, a
        /// fresh id is issued and also written back into the caller's data object, so the caller
        /// sees the new id there as well.
        /// </summary>
        protected ClientScheduleReminderId InsertData([NotNull] ScheduleReminderData data)
        {
            using (var block = ProfilerSession?.Profile("InsertScheduleReminderData", ProfilerCategory.RealmRawAccess))
            {
                block?.SetDescription($"data={data}");
                
                if (data.ScheduleReminderId == default)
                    data.ScheduleReminderId = new ClientScheduleReminderId(IssueAndGetId());

                // ServerScheduleReminderId is left at default and the state is NotAdded, because
                // the row has not yet been sent anywhere. The timestamps are converted from
                // JstClientDateTime, and a null ClientDeletedAt stays null.
                Realm.Add(new ScheduleReminderRealmObjectV1
                {
                    ScheduleReminderId = ClientScheduleReminderId.UnsafeGetValue(data.ScheduleReminderId),
                    ServerScheduleReminderId = default,
                    UserId = UserId.UnsafeGetValue(data.UserId),
                    ScheduleId = ClientScheduleId.UnsafeGetValue(data.ScheduleId),
                    MarginMinutes = data.MarginMinutes.MarginMinutesToInt(),
                    ClientCreatedAt = data.ClientCreatedAt.JstClientDateTimeToDateTimeOffset(),
                    ClientUpdatedAt = data.ClientUpdatedAt.JstClientDateTimeToDateTimeOffset(),
                    ClientDeletedAt = data.ClientDeletedAt?.JstClientDateTimeToDateTimeOffset(),
                    SynchronizationState = (int) SynchronizationState.NotAdded
                });

                return data.ScheduleReminderId;
            }
        }

        /// <summary>
        /// Overwrites an existing reminder found by its primary key. If the row is missing, it
        /// either throws or, with insertIfNotExists, inserts it instead.
        /// </summary>
        protected void UpdateData([NotNull] ScheduleReminderData data, bool insertIfNotExists = false)
        {
            using (var block = ProfilerSession?.Profile("UpdateScheduleReminderData", ProfilerCategory.RealmRawAccess))
            {
                block?.SetDescription($"data={data}, insertIfNotExists={insertIfNotExists}");
                var entity = Realm.Find<ScheduleReminderRealmObjectV1>(ClientScheduleReminderId.UnsafeGetValue(data.ScheduleReminderId));

                if (entity == null)
                {
                    if (!insertIfNotExists)
                    {
                        // The message reports the missing reminder id as not found.
                        throw new ArgumentException(data.ScheduleReminderId + " が見つかりませんでした。");
                    }

                    // The insert path returns right away, so the new row keeps the NotAdded state
                    // and is never marked Modified.
                    InsertData(data);
                    return;
                }

                // Every client-side field is copied over, including the created and deleted times.
                // ServerScheduleReminderId is not touched, so any server id already stored is
                // kept.
                entity.UserId = UserId.UnsafeGetValue(data.UserId);
                entity.ScheduleId = ClientScheduleId.UnsafeGetValue(data.ScheduleId);
                entity.MarginMinutes = data.MarginMinutes.MarginMinutesToInt();
                entity.ClientCreatedAt = data.ClientCreatedAt.JstClientDateTimeToDateTimeOffset();
                entity.ClientUpdatedAt = data.ClientUpdatedAt.JstClientDateTimeToDateTimeOffset();
                entity.ClientDeletedAt = data.ClientDeletedAt?.JstClientDateTimeToDateTimeOffset();

                // Any update marks the row Modified, even when no value actually changed.
                entity.SynchronizationState = (int) SynchronizationState.Modified;
            }
        }

        /// <summary>
        /// Soft-deletes a reminder by stamping both ClientUpdatedAt and ClientDeletedAt with
        /// updatedAt.
        /// </summary>
        protected void DeleteScheduleReminder(ClientScheduleReminderId id, JstClientDateTime updatedAt)
        {
            using (var block = ProfilerSession?.Profile("DeleteScheduleReminder", ProfilerCategory.RealmRawAccess))
            {
                block?.SetDescription($"id={id}, updatedAt={updatedAt}");
                var sr = Realm.Find<ScheduleReminderRealmObjectV1>(ClientScheduleReminderId.UnsafeGetValue(id));
                // A missing or already deleted row is left alone, so a second delete keeps the
                // first deletion time. For example, deleting at 10:00 and again at 11:00 leaves
                // ClientDeletedAt at 10:00.
                if (sr == null || sr.ClientDeletedAt != null) return;
                
                var updatedAt_ = updatedAt.JstClientDateTimeToDateTimeOffset();
                sr.ClientUpdatedAt = updatedAt_;
                sr.ClientDeletedAt = updatedAt_;
                sr.SynchronizationState = (int) SynchronizationState.Modified;
            }
        }

        /// <summary>
        /// Reminder equivalent of the label soft-delete predicate, cached in a static field on
        /// first use.
        /// </summary>
        private static Expression<Func<ScheduleReminderRealmObjectV1, bool>>
            ScheduleReminderDeletedAtCheck =>
            _scheduleReminderDeletedAtCheck ?? (_scheduleReminderDeletedAtCheck =
                (Expression<Func<ScheduleReminderRealmObjectV1, bool>>) (x => x.ClientDeletedAt == null));

        /// <summary>
        /// Primary key selector for reminder rows, passed to QueryRealm.
        /// </summary>
        private static Expression<Func<ScheduleReminderRealmObjectV1, long>> ScheduleReminderIdSelector =>
            _scheduleReminderIdSelector ?? (_scheduleReminderIdSelector =
                (Expression<Func<ScheduleReminderRealmObjectV1, long>>) (x => x.ScheduleReminderId));

        /// <summary>
        /// Works the same way as EnumerateScheduleFamilyLabelData, but over reminder rows.
        /// </summary>
        protected IEnumerable<ScheduleReminderData> EnumerateScheduleReminderData(
            Expression<Func<ScheduleReminderRealmObjectV1, bool>> filter = null,
            Expression<Func<ScheduleReminderRealmObjectV1, object>> orderBy = null,
            OrderMode orderMode = OrderMode.Ascending, bool ignoreDeleted = true)
        {
            using (var block = ProfilerSession?.Profile("EnumerateScheduleReminderData", ProfilerCategory.RealmRawAccess))
            {
                block?.SetDescription(
                    $"filter={filter?.Body?.Describe()}, orderBy={orderBy?.Body?.Describe()}");

                return QueryRealm<ScheduleReminderRealmObjectV1, long>(
                    ignoreDeleted ? new[] {filter, ScheduleReminderDeletedAtCheck} : new[] {filter}, orderBy, orderMode,
                    ScheduleReminderIdSelector
                ).Select(x => x.ToData());
            }
        }

        /// <summary>
        /// This method has no ignoreDeleted parameter: the soft-delete predicate is always added,
        /// so deleted reminders are never returned. The schedule match, the caller's filter and the
        /// deleted check all go to QueryRealm together.
        /// </summary>
        protected IEnumerable<ScheduleReminderData> EnumerateScheduleReminderDataByScheduleId(
            ClientScheduleId scheduleId,
            Expression<Func<ScheduleReminderRealmObjectV1, bool>> filter = null,
            Expression<Func<ScheduleReminderRealmObjectV1, object>> orderBy = null,
            OrderMode orderMode = OrderMode.Ascending)
        {
            using (var block = ProfilerSession?.Profile("EnumerateScheduleReminderDataByScheduleId", ProfilerCategory.RealmRawAccess))
            {
                block?.SetDescription(
                    $"scheduleId={scheduleId}, filter={filter?.Body?.Describe()}, orderBy={orderBy?.Body?.Describe()}");
                // The id is unwrapped so the inline lambda compares ScheduleId with a captured
                // long.
                var scheduleId_ = ClientScheduleId.UnsafeGetValue(scheduleId);

                return QueryRealm<ScheduleReminderRealmObjectV1, long>(
                    new[]
                    {
                        x => x.ScheduleId == scheduleId_, filter,
                        ScheduleReminderDeletedAtCheck
                    }, orderBy, orderMode, ScheduleReminderIdSelector
                ).Select(x => x.ToData());
            }
        }

        /// <summary>
        /// Stamp rows use ScheduleId as their key, and no id is issued here, so data.ScheduleId
        /// must already be set. The method returns nothing.
        /// </summary>
        protected void InsertData([NotNull] ScheduleStampData data)
        {
            using (var block = ProfilerSession?.Profile("InsertScheduleStampData", ProfilerCategory.RealmRawAccess))
            {
                block?.SetDescription($"data={data}");
                // ServerScheduleId starts at default and the state at NotAdded, the same way as a
                // reminder insert.
                Realm.Add(new ScheduleStampRealmObjectV1
                {
                    ScheduleId = ClientScheduleId.UnsafeGetValue(data.ScheduleId),
                    ServerScheduleId = default,
                    CalendarId = ClientCalendarId.UnsafeGetValue(data.CalendarId),
                    StampId = StampId.UnsafeGetValue(data.StampId),
                    PositionX = data.PositionX,
                    PositionY = data.PositionY,
                    PlacedAt = data.PlacedAt.JstClientDateTimeToDateTimeOffset(),
                    ClientCreatedAt = data.ClientCreatedAt.JstClientDateTimeToDateTimeOffset(),
                    ClientUpdatedAt = data.ClientUpdatedAt.JstClientDateTimeToDateTimeOffset(),
                    ClientDeletedAt = data.ClientDeletedAt?.JstClientDateTimeToDateTimeOffset(),
                    SynchronizationState = (int) SynchronizationState.NotAdded
                });
            }
        }

        /// <summary>
        /// The row is found by ScheduleId, which means at most one stamp row exists per schedule
        /// id. ScheduleId itself is never rewritten on update.
        /// </summary>
        protected void UpdateData([NotNull] ScheduleStampData data, bool insertIfNotExists = false)
        {
            using (var block = ProfilerSession?.Profile("UpdateScheduleStampData", ProfilerCategory.RealmRawAccess))
            {
                block?.SetDescription($"data={data}, insertIfNotExists={insertIfNotExists}");
                var entity = Realm.Find<ScheduleStampRealmObjectV1>(ClientScheduleId.UnsafeGetValue(data.ScheduleId));

                if (entity == null)
                {
                    if (!insertIfNotExists)
                    {
                        // The message reports the schedule id whose stamp was not found.
                        throw new ArgumentException(data.ScheduleId + " が見つかりませんでした。");
                    }

                    // The inserted row keeps NotAdded, and the method returns before anything is
                    // marked Modified.
                    InsertData(data);
                    return;
                }

                // Every client field except the key and ServerScheduleId is overwritten from data.
                entity.CalendarId = ClientCalendarId.UnsafeGetValue(data.CalendarId);
                entity.StampId = StampId.UnsafeGetValue(data.StampId);
                entity.PositionX = data.PositionX;
                entity.PositionY = data.PositionY;
                entity.PlacedAt = data.PlacedAt.JstClientDateTimeToDateTimeOffset();
                entity.ClientCreatedAt = data.ClientCreatedAt.JstClientDateTimeToDateTimeOffset();
                entity.ClientUpdatedAt = data.ClientUpdatedAt.JstClientDateTimeToDateTimeOffset();
                entity.ClientDeletedAt = data.ClientDeletedAt?.JstClientDateTimeToDateTimeOffset();

                // Marks the stamp row Modified after every in-place update.
                entity.SynchronizationState = (int) SynchronizationState.Modified;
            }
        }

        /// <summary>
        /// Soft-deletes the stamp for one schedule id, following the same rules as
        /// DeleteScheduleReminder.
        /// </summary>
        protected void DeleteScheduleStamp(ClientScheduleId id, JstClientDateTime updatedAt)
        {
            using (var block = ProfilerSession?.Profile("DeleteScheduleStamp", ProfilerCategory.RealmRawAccess))
            {
                block?.SetDescription($"id={id}, updatedAt={updatedAt}");
                var sr = Realm.Find<ScheduleStampRealmObjectV1>(ClientScheduleId.UnsafeGetValue(id));
                // A missing row or an existing ClientDeletedAt makes the call a no-op.
                if (sr == null || sr.ClientDeletedAt != null) return;
                
                var updatedAt_ = updatedAt.JstClientDateTimeToDateTimeOffset();
                sr.ClientUpdatedAt = updatedAt_;
                sr.ClientDeletedAt = updatedAt_;
                sr.SynchronizationState = (int) SynchronizationState.Modified;
            }
        }
        
        /// <summary>
        /// Returns null when no row exists. It also returns null when nullIfDeleted is true and the
        /// row is soft-deleted.
        /// </summary>
        protected ScheduleStampData GetScheduleStampDataOrNull(ClientScheduleId id, bool nullIfDeleted = true)
        {
            using (var block = ProfilerSession?.Profile("GetScheduleStampDataOrNull", ProfilerCategory.RealmRawAccess))
            {
                block?.SetDescription($"id={id}, nullIfDeleted={nullIfDeleted}");
                var x = Realm.Find<ScheduleStampRealmObjectV1>(ClientScheduleId.UnsafeGetValue(id));
                // && binds tighter than ||. So a deleted row with nullIfDeleted = false still goes
                // through ToData, while with nullIfDeleted = true it gives null.
                return x == null || nullIfDeleted && x.ClientDeletedAt != null ? null : x.ToData();
            }
        }

        /// <summary>
        /// Inserts a template and returns its id. A default ScheduleTemplateId is replaced by a
        /// freshly issued one, which is also written back into data.
        /// </summary>
        protected ClientScheduleTemplateId InsertData([NotNull] ScheduleTemplateData data)
        {
            using (var block = ProfilerSession?.Profile("InsertScheduleTemplateData", ProfilerCategory.RealmRawAccess))
            {
                block?.SetDescription($"data={data}");
                
                if (data.ScheduleTemplateId == default)
                    data.ScheduleTemplateId = new ClientScheduleTemplateId(IssueAndGetId());

                // The optional StartTime, EndTime and DefaultColor are converted only when they
                // have a value, so null stays null in the row. ServerScheduleTemplateId starts at
                // default and the state at NotAdded.
                Realm.Add(new ScheduleTemplateRealmObjectV1
                {
                    ScheduleTemplateId = ClientScheduleTemplateId.UnsafeGetValue(data.ScheduleTemplateId),
                    ServerScheduleTemplateId = default,
                    CalendarId = ClientCalendarId.UnsafeGetValue(data.CalendarId),
                    UserId = UserId.UnsafeGetValue(data.UserId),
                    TemplateTitle = data.TemplateTitle,
                    ScheduleTitle = data.ScheduleTitle,
                    StartTime = data.StartTime?.UserTimeToInt(),
                    EndTime = data.EndTime?.UserTimeToInt(),
                    IsAllDay = data.IsAllDay,
                    DefaultColor = data.DefaultColor?.ColorToInt(),
                    Comment = data.Comment,
                    Location = data.Location,
                    ClientCreatedAt = data.ClientCreatedAt.JstClientDateTimeToDateTimeOffset(),
                    ClientUpdatedAt = data.ClientUpdatedAt.JstClientDateTimeToDateTimeOffset(),
                    ClientDeletedAt = data.ClientDeletedAt?.JstClientDateTimeToDateTimeOffset(),
                    SynchronizationState = (int) SynchronizationState.NotAdded
                });

                // The returned id is the issued one when the incoming id was default, and the
                // caller's own id otherwise.
                return data.ScheduleTemplateId;
            }
        }
    }
}
