/*
 * Reads and writes Realm rows for routine schedules, routine stamps, routine task statuses and
 * routine tasks inside the shared repository base. Each method opens an optional profiler scope,
 * converts typed client ids and JST client date-times into raw Realm values, and then queries or
 * mutates Realm objects directly. Inserts mark rows NotAdded, while updates and soft deletes mark
 * them Modified. Uniqueness of (RoutineId, RepeatOrder) for task statuses and of
 * AttachmentFileSetId for tasks is enforced here by lookups, not by the database. No write
 * transaction is opened here, so mutating calls depend on Realm's requirement that the caller
 * already holds one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Garvivik.Shared;
using Garvivik.Client.Diagnostics;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Media;
using Realms;
using JetBrains.Annotations;

namespace Garvivik.Client.Repositories.Defaults
{
    internal abstract partial class DefaultDbRepositoryBase : IDbRepository, IDisposable, IInboundSyncRepositoryImpl
    {
        /// <summary>
        /// Finds the single routine schedule whose AttachmentFileSetId matches, or returns null
        /// when QuerySingleRealm yields nothing.
        /// </summary>
        protected RoutineScheduleData? GetRoutineScheduleDataByAttachmentFileSetIdOrNull(ClientAttachmentFileSetId attachmentFileSetId, bool ignoreDeleted = true)
        {
            // ProfilerSession may be null, and the null-conditional calls then skip profiling
            // entirely. The using declaration closes the scope when the method returns.
            using var pb = ProfilerSession?.Profile(nameof(GetRoutineScheduleDataByAttachmentFileSetIdOrNull), ProfilerCategory.RealmRawAccess);
            pb?.SetDescription($"{nameof(attachmentFileSetId)}={attachmentFileSetId}");
            // The raw id is taken out before the lambda is built, so the expression compares the
            // long? column against a captured local.
            long? attachmentFileSetId_ = ClientAttachmentFileSetId.UnsafeGetValue(attachmentFileSetId);
            Expression<Func<RoutineScheduleRealmObjectV1, bool>> expr = x => x.AttachmentFileSetId == attachmentFileSetId_;
            // With ignoreDeleted false, only the equality predicate is passed, so a soft-deleted
            // schedule can also be returned.
            var realmObj = QuerySingleRealm(ignoreDeleted ? new[] { expr, RoutineScheduleDeletedAtCheck } : new[] { expr });
            return realmObj?.ToData();
        }

        /// <summary>
        /// Adds a new stamp row keyed by RoutineId, with ServerRoutineId left null and the state
        /// NotAdded. No existence or uniqueness check is made before Realm.Add.
        /// </summary>
        protected void InsertData([NotNull] RoutineStampData data)
        {
            using var pb = ProfilerSession?.Profile("InsertRoutineStampData", ProfilerCategory.RealmRawAccess);
            pb?.SetDescription($"{nameof(data)}={data}");
            Realm.Add(new RoutineStampRealmObjectV1
            {
                RoutineId = ClientRoutineId.UnsafeGetValue(data.RoutineId),
                ServerRoutineId = null,
                StampId = StampId.UnsafeGetValue(data.StampId),
                PositionX = data.PositionX,
                PositionY = data.PositionY,
                PlacedAt = data.PlacedAt.JstClientDateTimeToDateTimeOffset(),
                ClientCreatedAt = data.ClientCreatedAt.JstClientDateTimeToDateTimeOffset(),
                ClientUpdatedAt = data.ClientUpdatedAt.JstClientDateTimeToDateTimeOffset(),
                ClientDeletedAt = data.ClientDeletedAt?.JstClientDateTimeToDateTimeOffset(),
                SynchronizationState = (int)SynchronizationState.NotAdded
            });
        }

        /// <summary>
        /// Looks up the stamp by its RoutineId key. A missing row is inserted when
        /// insertIfNotExists is set and otherwise raises ArgumentException. The insert path leaves
        /// the row NotAdded rather than Modified.
        /// </summary>
        protected void UpdateData([NotNull] RoutineStampData data, bool insertIfNotExists = false)
        {
            using var pb = ProfilerSession?.Profile("UpdateRoutineStampData", ProfilerCategory.RealmRawAccess);
            pb?.SetDescription($"{nameof(data)}={data}, {nameof(insertIfNotExists)}={insertIfNotExists}");
            var obj = Realm.Find<RoutineStampRealmObjectV1>(ClientRoutineId.UnsafeGetValue(data.RoutineId));
            if (obj == null)
            {
                if (insertIfNotExists)
                {
                    InsertData(data);
                    return;
                }
                else
                {
                    throw new ArgumentException($"{data.RoutineId} が見つかりませんでした。");
                }
            }

            // Every mutable column is overwritten from data, ClientCreatedAt included, while
            // RoutineId and ServerRoutineId keep their stored values.
            obj.StampId = StampId.UnsafeGetValue(data.StampId);
            obj.PositionX = data.PositionX;
            obj.PositionY = data.PositionY;
            obj.PlacedAt = data.PlacedAt.JstClientDateTimeToDateTimeOffset();
            obj.ClientCreatedAt = data.ClientCreatedAt.JstClientDateTimeToDateTimeOffset();
            obj.ClientUpdatedAt = data.ClientUpdatedAt.JstClientDateTimeToDateTimeOffset();
            obj.ClientDeletedAt = data.ClientDeletedAt?.JstClientDateTimeToDateTimeOffset();
            obj.SynchronizationState = (int)SynchronizationState.Modified;
        }

        /// <summary>
        /// Soft-deletes a stamp by stamping both ClientUpdatedAt and ClientDeletedAt with the same
        /// instant.
        /// </summary>
        protected void DeleteRoutineStamp(ClientRoutineId id, JstClientDateTime updatedAt)
        {
            using var pb = ProfilerSession?.Profile(nameof(DeleteRoutineStamp), ProfilerCategory.RealmRawAccess);
            pb?.SetDescription($"{nameof(id)}={id}, {nameof(updatedAt)}={updatedAt}");
            var obj = Realm.Find<RoutineStampRealmObjectV1>(ClientRoutineId.UnsafeGetValue(id));
            // A missing row or one that already has ClientDeletedAt makes this a no-op, so a
            // repeated delete neither moves the timestamps nor re-marks the row Modified.
            if (obj == null || obj.ClientDeletedAt != null) return;
            var updatedAt_ = updatedAt.JstClientDateTimeToDateTimeOffset();
            obj.ClientUpdatedAt = updatedAt_;
            obj.ClientDeletedAt = updatedAt_;
            obj.SynchronizationState = (int)SynchronizationState.Modified;
        }

        /// <summary>
        /// Returns the stamp by key. With nullIfDeleted true, a row that has ClientDeletedAt set
        /// yields null, and with false it is returned anyway.
        /// </summary>
        protected RoutineStampData? GetRoutineStampDataOrNull(ClientRoutineId id, bool nullIfDeleted = true)
        {
            using var pb = ProfilerSession?.Profile(nameof(GetRoutineStampDataOrNull), ProfilerCategory.RealmRawAccess);
            pb?.SetDescription($"{nameof(id)}={id}, {nameof(nullIfDeleted)}={nullIfDeleted}");
            var realmObj = Realm.Find<RoutineStampRealmObjectV1>(ClientRoutineId.UnsafeGetValue(id));
            return (realmObj != null && (!nullIfDeleted || realmObj.ClientDeletedAt == null) ? realmObj.ToData() : null);
        }

        /// <summary>
        /// Built once on first access through ??= and then reused. Comparing the nullable
        /// ClientDeletedAt with default matches only rows that have no deletion time.
        /// </summary>
        private static Expression<Func<RoutineTaskRealmObjectV1, bool>> RoutineTaskDeletedAtCheck => _routineTaskDeletedAtCheck ??= x => x.ClientDeletedAt == default;
        /// <summary>
        /// Selects the RoutineId column and is handed to QueryRealm together with the caller's
        /// orderBy and orderMode.
        /// </summary>
        private static Expression<Func<RoutineTaskRealmObjectV1, long>> RoutineTaskIdSelector => _routineTaskIdSelector ??= x => x.RoutineId;

        protected IEnumerable<RoutineTaskData> EnumerateRoutineTaskData(
            Expression<Func<RoutineTaskRealmObjectV1, bool>>? filter = null,
            Expression<Func<RoutineTaskRealmObjectV1, object>>? orderBy = null,
            OrderMode orderMode = OrderMode.Ascending,
            bool ignoreDeleted = true)
        {
            using var pb = ProfilerSession?.Profile(nameof(EnumerateRoutineTaskData), ProfilerCategory.RealmRawAccess);
            pb?.SetDescription($"filter={filter?.Body.Describe()}, orderBy={orderBy?.Body.Describe()}");
            // filter may be null, so the predicate array can contain a null entry that QueryRealm
            // receives unchanged. Select is deferred, so ToData runs per row during enumeration,
            // after the profiler scope has already closed at return.
            return QueryRealm(ignoreDeleted ? new[] {filter, RoutineTaskDeletedAtCheck} : new[] {filter}, orderBy, orderMode, RoutineTaskIdSelector).Select(x => x.ToData());
        }

        /// <summary>
        /// Always excludes soft-deleted tasks, since unlike EnumerateRoutineTaskData it has no
        /// ignoreDeleted switch. The project match is combined with the optional filter.
        /// </summary>
        protected IEnumerable<RoutineTaskData> EnumerateRoutineTaskDataByProjectId(
            ClientProjectId projectId,
            Expression<Func<RoutineTaskRealmObjectV1, bool>>? filter = null,
            Expression<Func<RoutineTaskRealmObjectV1, object>>? orderBy = null,
            OrderMode orderMode = OrderMode.Ascending)
        {
            using var pb = ProfilerSession?.Profile(nameof(EnumerateRoutineTaskDataByProjectId), ProfilerCategory.RealmRawAccess);
            pb?.SetDescription($"{nameof(projectId)}={projectId}, filter={filter?.Body.Describe()}, orderBy={orderBy?.Body.Describe()}");
            var projectId_ = ClientProjectId.UnsafeGetValue(projectId);
            Expression<Func<RoutineTaskRealmObjectV1, bool>> typedExpr = x => x.ProjectId == projectId_;
            return QueryRealm(new[] { typedExpr, filter, RoutineTaskDeletedAtCheck }, orderBy, orderMode, RoutineTaskIdSelector).Select(x => x.ToData());
        }

        /// <summary>
        /// Finds the task that holds an attachment file set. The insert and update uniqueness
        /// checks call it with the default ignoreDeleted, so only tasks without ClientDeletedAt
        /// count as holders.
        /// </summary>
        protected RoutineTaskData? GetRoutineTaskDataByAttachmentFileSetIdOrNull(ClientAttachmentFileSetId attachmentFileSetId, bool ignoreDeleted = true)
        {
            using var pb = ProfilerSession?.Profile(nameof(GetRoutineTaskDataByAttachmentFileSetIdOrNull), ProfilerCategory.RealmRawAccess);
            pb?.SetDescription($"{nameof(attachmentFileSetId)}={attachmentFileSetId}");
            long? attachmentFileSetId_ = ClientAttachmentFileSetId.UnsafeGetValue(attachmentFileSetId);
            Expression<Func<RoutineTaskRealmObjectV1, bool>> expr = x => x.AttachmentFileSetId == attachmentFileSetId_;
            var realmObj = QuerySingleRealm(ignoreDeleted ? new[] {expr, RoutineTaskDeletedAtCheck} : new[] {expr});
            return realmObj?.ToData();
        }

        /// <returns>InsertしたrowのClientRoutineTaskStatusId</returns>
        protected ClientRoutineTaskStatusId InsertData([NotNull] RoutineTaskStatusData data)
        {
            using var pb = ProfilerSession?.Profile("InsertRoutineTaskStatusData", ProfilerCategory.RealmRawAccess);
            pb?.SetDescription($"{nameof(data)}={data}");
            // A default id is replaced with a freshly issued one before the uniqueness check, and
            // this filled-in id is what the method returns.
            if (data.RoutineTaskStatusId == default) data.RoutineTaskStatusId = new ClientRoutineTaskStatusId(IssueAndGetId());

            // The lookup yields a nullable id, and Select maps it to a bool?. Only a found row
            // with a non-default id compares equal to true and throws. For example, an existing
            // status for the same routine with RepeatOrder 2 blocks a second insert at RepeatOrder
            // 2, while no match gives null and passes.
            if ((GetRoutineTaskStatusDataByRoutineIdAndRepeatOrderOrNull(data.RoutineId, data.RepeatOrder, true)?.RoutineTaskStatusId).Select(x => x != default) == true)
                throw new InvalidOperationException("Unique constraint violation: RoutineId, RepeatOrder");

            Realm.Add(new RoutineTaskStatusRealmObjectV1
            {
                RoutineTaskStatusId = ClientRoutineTaskStatusId.UnsafeGetValue(data.RoutineTaskStatusId),
                ServerRoutineTaskStatusId = null,
                RoutineId = ClientRoutineId.UnsafeGetValue(data.RoutineId),
                RepeatOrder = RealmConvert.RepeatOrderToInt(data.RepeatOrder),
                IsActive = data.IsActive,
                Status = (int)data.Status,
                StatusChangedAt = data.StatusChangedAt.JstClientDateTimeToDateTimeOffset(),
                ClientCreatedAt = data.ClientCreatedAt.JstClientDateTimeToDateTimeOffset(),
                ClientUpdatedAt = data.ClientUpdatedAt.JstClientDateTimeToDateTimeOffset(),
                ClientDeletedAt = data.ClientDeletedAt?.JstClientDateTimeToDateTimeOffset(),
                SynchronizationState = (int)SynchronizationState.NotAdded
            });
            return data.RoutineTaskStatusId;
        }

        /// <summary>
        /// Looks up the status by RoutineTaskStatusId, inserting or raising ArgumentException when
        /// it is absent, exactly like the stamp and task updates.
        /// </summary>
        protected void UpdateData([NotNull] RoutineTaskStatusData data, bool insertIfNotExists = false)
        {
            using var pb = ProfilerSession?.Profile("UpdateRoutineTaskStatusData", ProfilerCategory.RealmRawAccess);
            pb?.SetDescription($"{nameof(data)}={data}, {nameof(insertIfNotExists)}={insertIfNotExists}");
            var obj = Realm.Find<RoutineTaskStatusRealmObjectV1>(ClientRoutineTaskStatusId.UnsafeGetValue(data.RoutineTaskStatusId));
            if (obj == null)
            {
                if (insertIfNotExists)
                {
                    InsertData(data);
                    return;
                }
                else
                {
                    throw new ArgumentException($"{data.RoutineTaskStatusId.ToString()} が見つかりませんでした。");
                }
            }

            // RoutineId and RepeatOrder are rewritten too, so an update can move a status onto
            // another routine or slot, and the uniqueness check below has to cover that.
            obj.RoutineId = ClientRoutineId.UnsafeGetValue(data.RoutineId);
            obj.RepeatOrder = RealmConvert.RepeatOrderToInt(data.RepeatOrder);
            obj.IsActive = data.IsActive;
            obj.Status = (int)data.Status;
            obj.StatusChangedAt = data.StatusChangedAt.JstClientDateTimeToDateTimeOffset();
            obj.ClientCreatedAt = data.ClientCreatedAt.JstClientDateTimeToDateTimeOffset();
            obj.ClientUpdatedAt = data.ClientUpdatedAt.JstClientDateTimeToDateTimeOffset();
            obj.ClientDeletedAt = data.ClientDeletedAt?.JstClientDateTimeToDateTimeOffset();

            // The check runs after the fields are assigned, so the lookup may find this very row.
            // Comparing against data's own id excludes it, and only a different row holding the
            // same (RoutineId, RepeatOrder) throws. On a violation the exception leaves before
            // SynchronizationState is set.
            if ((GetRoutineTaskStatusDataByRoutineIdAndRepeatOrderOrNull(data.RoutineId, data.RepeatOrder, true)?.RoutineTaskStatusId).Select(x => x != data.RoutineTaskStatusId) == true)
                throw new InvalidOperationException("Unique constraint violation: RoutineId, RepeatOrder");

            obj.SynchronizationState = (int)SynchronizationState.Modified;
        }

        /// <summary>
        /// A null AttachmentFileSetId skips the uniqueness check, so any number of tasks may have
        /// no attachment set. A non-null one already held by a non-deleted task throws before
        /// Realm.Add.
        /// </summary>
        protected void InsertData([NotNull] RoutineTaskData data)
        {
            using var pb = ProfilerSession?.Profile("InsertRoutineTaskData", ProfilerCategory.RealmRawAccess);
            pb?.SetDescription($"{nameof(data)}={data}");
            if (data.AttachmentFileSetId != null && (GetRoutineTaskDataByAttachmentFileSetIdOrNull(data.AttachmentFileSetId.Value)?.RoutineId).Select(x => x != default) == true)
                throw new InvalidOperationException("Unique constraint violation: AttachmentFileSetId");

            Realm.Add(new RoutineTaskRealmObjectV1
            {
                RoutineId = ClientRoutineId.UnsafeGetValue(data.RoutineId),
                ServerRoutineId = null,
                IsActive = data.IsActive,
                ProjectId = ClientProjectId.UnsafeGetValue(data.ProjectId),
                Attributes = (int)data.Attributes,
                CalendarColor = data.CalendarColor?.ColorToInt(),
                Comment = data.Comment,
                Location = data.Location,
                AttachmentFileSetId = data.AttachmentFileSetId == null ? (long?)null : ClientAttachmentFileSetId.UnsafeGetValue(data.AttachmentFileSetId.Value),
                ClientCreatedAt = data.ClientCreatedAt.JstClientDateTimeToDateTimeOffset(),
                ClientUpdatedAt = data.ClientUpdatedAt.JstClientDateTimeToDateTimeOffset(),
                ClientDeletedAt = data.ClientDeletedAt?.JstClientDateTimeToDateTimeOffset(),
                SynchronizationState = (int)SynchronizationState.NotAdded
            });
        }

        /// <summary>
        /// Finds the task by its RoutineId key, which stays fixed. A missing task is inserted with
        /// insertIfNotExists set and otherwise raises ArgumentException.
        /// </summary>
        protected void UpdateData([NotNull] RoutineTaskData data, bool insertIfNotExists = false)
        {
            using var pb = ProfilerSession?.Profile("UpdateRoutineTaskData", ProfilerCategory.RealmRawAccess);
            pb?.SetDescription($"{nameof(data)}={data}, {nameof(insertIfNotExists)}={insertIfNotExists}");
            var obj = Realm.Find<RoutineTaskRealmObjectV1>(ClientRoutineId.UnsafeGetValue(data.RoutineId));
            if (obj == null)
            {
                if (insertIfNotExists)
                {
                    InsertData(data);
                    return;
                }
                else
                {
                    throw new ArgumentException($"{data.RoutineId.ToString()} が見つかりませんでした。");
                }
            }

            obj.IsActive = data.IsActive;
            obj.ProjectId = ClientProjectId.UnsafeGetValue(data.ProjectId);
            obj.Attributes = (int)data.Attributes;
            obj.CalendarColor = data.CalendarColor?.ColorToInt();
            obj.Comment = data.Comment;
            obj.Location = data.Location;
            obj.AttachmentFileSetId = data.AttachmentFileSetId == null ? (long?)null : ClientAttachmentFileSetId.UnsafeGetValue(data.AttachmentFileSetId.Value);
            obj.ClientCreatedAt = data.ClientCreatedAt.JstClientDateTimeToDateTimeOffset();
            obj.ClientUpdatedAt = data.ClientUpdatedAt.JstClientDateTimeToDateTimeOffset();
            obj.ClientDeletedAt = data.ClientDeletedAt?.JstClientDateTimeToDateTimeOffset();

            // The check follows the assignments, so finding this task itself is expected and
            // passes. Only another task's RoutineId holding the same attachment set throws, and
            // then Modified is never set.
            if (data.AttachmentFileSetId != null && (GetRoutineTaskDataByAttachmentFileSetIdOrNull(data.AttachmentFileSetId.Value)?.RoutineId).Select(x => x != data.RoutineId) == true)
                throw new InvalidOperationException("Unique constraint violation: AttachmentFileSetId");

            obj.SynchronizationState = (int)SynchronizationState.Modified;
        }

        /// <summary>
        /// Same key lookup and deleted-row handling as GetRoutineStampDataOrNull, but for routine
        /// task rows.
        /// </summary>
        protected RoutineTaskData? GetRoutineTaskDataOrNull(ClientRoutineId id, bool nullIfDeleted = true)
        {
            using var pb = ProfilerSession?.Profile(nameof(GetRoutineTaskDataOrNull), ProfilerCategory.RealmRawAccess);
            pb?.SetDescription($"{nameof(id)}={id}, {nameof(nullIfDeleted)}={nullIfDeleted}");
            var realmObj = Realm.Find<RoutineTaskRealmObjectV1>(ClientRoutineId.UnsafeGetValue(id));
            return (realmObj != null && (!nullIfDeleted || realmObj.ClientDeletedAt == null) ? realmObj.ToData() : null);
        }
    }
}
