/*
 * Reads and writes task rows in the Realm store by converting between TaskData and
 * TaskRealmObjectV1. Each method either finds a row by its raw long key or builds a list of filter
 * expressions for QueryRealm, QuerySingleRealm or CountRealm, and maps the results back with
 * ToData. Writes change the found managed object in place and then set SynchronizationState to
 * Modified. Deletion is soft: it stamps ClientDeletedAt, and the cached TaskDeletedAtCheck filter
 * hides those rows from reads by default. Each method runs inside an optional profiler block that
 * records its arguments when ProfilerSession is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using JetBrains.Annotations;
using Garvivik.Client.Diagnostics;
using Garvivik.Shared;
using Garvivik.Shared.Linq;

#nullable enable

// ReSharper disable once CheckNamespace

namespace Garvivik.Client.Repositories.Defaults
{
    internal abstract partial class DefaultDbRepositoryBase
    {
        /// <summary>
        /// 対応するデータが存在していなければ例外を送出します。
        /// </summary>
        protected void UpdateData([NotNull] TaskData data, bool insertIfNotExists = false)
        {
            // The profiler block is null when ProfilerSession is null, so each call on it uses ?.
            // and the using statement simply has nothing to dispose.
            using (var profilerBlock = ProfilerSession?.Profile("UpdateTaskData", ProfilerCategory.RealmRawAccess))
            {
                profilerBlock?.SetDescription($"{nameof(data)}={data}, {nameof(insertIfNotExists)}={insertIfNotExists}");

                // Find looks the row up by primary key, which is the raw long inside the task id;
                // a soft-deleted row is still found here and gets overwritten like any other.
                var taskRealmObjectV1 = Realm.Find<TaskRealmObjectV1>(ClientTaskId.UnsafeGetValue(data.TaskId));
                if (taskRealmObjectV1 is null)
                {
                    // With insertIfNotExists the call becomes an upsert: a missing row is handed
                    // to InsertData for TaskData, and the rest of this method, including the
                    // uniqueness check and the Modified state, is skipped.
                    if (!insertIfNotExists)
                    {
                        throw new ArgumentException($"{data.TaskId} が見つかりませんでした。");
                    }

                    InsertData(data);
                    return;
                }

                // Each listed field is overwritten from data with no merge, so a null in data
                // clears the stored value instead of keeping it.
                taskRealmObjectV1.ProjectId = ClientProjectId.UnsafeGetValue(data.ProjectId);
                taskRealmObjectV1.CreatorUserId = UserId.UnsafeGetValue(data.CreatorUserId);
                taskRealmObjectV1.Title = data.Title;
                // A nullable date maps to a null column when it has no value. StartsAt and EndsAt
                // go through the user-date converter, while the status and client timestamps use
                // the JST client converter.
                taskRealmObjectV1.StartsAt = data.StartsAt.HasValue ?
                    RealmConvert.UserDateTimeToDateTimeOffset(data.StartsAt.Value) : (DateTimeOffset?)null;
                taskRealmObjectV1.EndsAt = data.EndsAt.HasValue ?
                    RealmConvert.UserDateTimeToDateTimeOffset(data.EndsAt.Value) : (DateTimeOffset?)null;
                taskRealmObjectV1.IsAllDay = data.IsAllDay;
                taskRealmObjectV1.TimeZone = data.TimeZone;
                taskRealmObjectV1.Status = (int)data.Status;
                taskRealmObjectV1.StatusChangedAt = data.StatusChangedAt.HasValue ?
                    RealmConvert.JstClientDateTimeToDateTimeOffset(data.StatusChangedAt.Value) : (DateTimeOffset?)null;
                taskRealmObjectV1.Attributes = (int)data.Attributes;
                // The color is stored as an int through RealmConvert.ColorToInt, and a missing
                // color stays null.
                taskRealmObjectV1.CalendarColor = data.CalendarColor.HasValue ?
                    RealmConvert.ColorToInt(data.CalendarColor.Value) : (int?)null;
                taskRealmObjectV1.Comment = data.Comment;
                taskRealmObjectV1.Location = data.Location;
                taskRealmObjectV1.AttachmentFileSetId = data.AttachmentFileSetId.HasValue ?
                    ClientAttachmentFileSetId.UnsafeGetValue(data.AttachmentFileSetId.Value) : (long?)null;
                taskRealmObjectV1.HierarchicalLevel = data.HierarchicalLevel;
                // ParentTaskId may be null, but RootTaskId is not nullable here and is always
                // written.
                taskRealmObjectV1.ParentTaskId = data.ParentTaskId.HasValue ?
                    ClientTaskId.UnsafeGetValue(data.ParentTaskId.Value) : (long?)null;
                taskRealmObjectV1.RootTaskId = ClientTaskId.UnsafeGetValue(data.RootTaskId);
                taskRealmObjectV1.ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt);
                taskRealmObjectV1.ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt);
                taskRealmObjectV1.ClientDeletedAt = data.ClientDeletedAt.HasValue ?
                    RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value) : (DateTimeOffset?)null;

                // The uniqueness check runs after the fields are written, so the query leaves out
                // this task's own row; only a different task counts as a conflict.
                var attachmentFileSetId_ = taskRealmObjectV1.AttachmentFileSetId;
                var taskId_ = taskRealmObjectV1.TaskId;
                // Only a non-null AttachmentFileSetId is checked, so any number of tasks may have
                // none. CountTaskData also drops soft-deleted rows, so a deleted task holding the
                // same set id does not block this one.
                if (data.AttachmentFileSetId.HasValue &&
                    CountTaskData(x => x.AttachmentFileSetId == attachmentFileSetId_ && x.TaskId != taskId_) > 0)
                {
                    throw new InvalidOperationException("Unique constraint violation: AttachmentFileSetId");
                }

                // The row is marked Modified only after the check passes; a thrown exception
                // leaves the synchronization state as it was.
                taskRealmObjectV1.SynchronizationState = (int)SynchronizationState.Modified;
            }
        }

        protected void DeleteTask(ClientTaskId id, JstClientDateTime updatedAt)
        {
            using (var profilerBlock = ProfilerSession?.Profile($"{nameof(DeleteTask)}", ProfilerCategory.RealmRawAccess))
            {
                profilerBlock?.SetDescription($"{nameof(id)}={id}, {nameof(updatedAt)}={updatedAt}");

                var taskRealmObjectV1 = Realm.Find<TaskRealmObjectV1>(ClientTaskId.UnsafeGetValue(id));
                if (taskRealmObjectV1 is null || taskRealmObjectV1.ClientDeletedAt is not null)
                {
                    // 存在しなかった場合、すでに削除済みだった場合は何もできないため
                    return;
                }

                // The same instant is stored as both the update time and the delete time, so the
                // deletion counts as the row's latest change.
                var updatedAtOffset = RealmConvert.JstClientDateTimeToDateTimeOffset(updatedAt);
                taskRealmObjectV1.ClientUpdatedAt = updatedAtOffset;
                taskRealmObjectV1.ClientDeletedAt = updatedAtOffset;
                taskRealmObjectV1.SynchronizationState = (int)SynchronizationState.Modified;
            }
        }

        protected TaskData? GetTaskDataOrNull(ClientTaskId id, bool nullIfDeleted = true)
        {
            using (var profilerBlock = ProfilerSession?.Profile($"{nameof(GetTaskDataOrNull)}", ProfilerCategory.RealmRawAccess))
            {
                profilerBlock?.SetDescription($"{nameof(id)}={id}, {nameof(nullIfDeleted)}={nullIfDeleted}");

                var taskRealmObjectV1 = Realm.Find<TaskRealmObjectV1>(ClientTaskId.UnsafeGetValue(id));
                // With nullIfDeleted false, a soft-deleted row is still returned; a missing row
                // yields null in either case.
                if (taskRealmObjectV1 is not null && (!nullIfDeleted || taskRealmObjectV1.ClientDeletedAt is null))
                {
                    return taskRealmObjectV1.ToData();
                }

                return null;
            }
        }

        /// <summary>
        /// throwIfDeleted is passed straight through as nullIfDeleted. With the default true, a
        /// deleted task becomes null and then raises the same ArgumentException as a missing one.
        /// </summary>
        [NotNull]
        protected TaskData GetTaskData(ClientTaskId id, bool throwIfDeleted = true) =>
            GetTaskDataOrNull(id, throwIfDeleted) ??
            throw new ArgumentException($"{id} が見つかりませんでした。");

        /// <summary>
        /// The expression is built once and kept in its static backing field through ??=, so each
        /// query reuses one expression tree; it keeps only rows whose ClientDeletedAt is null.
        /// </summary>
        private static Expression<Func<TaskRealmObjectV1, bool>> TaskDeletedAtCheck =>
            _taskDeletedAtCheck ??= x => x.ClientDeletedAt == default(DateTimeOffset?);

        /// <summary>
        /// Cached the same way, it supplies TaskId as the idSelector argument of each QueryRealm
        /// call in this file.
        /// </summary>
        private static Expression<Func<TaskRealmObjectV1, long>> TaskIdSelector => _taskIdSelector ??= x => x.TaskId;

        protected IEnumerable<TaskData> EnumerateTaskData(
            Expression<Func<TaskRealmObjectV1, bool>>? filter = null,
            Expression<Func<TaskRealmObjectV1, object>>? orderBy = null,
            OrderMode orderMode = OrderMode.Ascending,
            bool ignoreDeleted = true)
        {
            using (var profilerBlock = ProfilerSession?.Profile($"{nameof(EnumerateTaskData)}", ProfilerCategory.RealmRawAccess))
            {
                profilerBlock?.SetDescription($"filter={filter?.Body.Describe()}, orderBy={orderBy?.Body.Describe()}");

                // The caller's filter, which may be null, goes into the array as is, and with
                // ignoreDeleted the deleted-row check is added as a second element. ToData runs
                // only when the caller enumerates, which happens after this profiler block has
                // closed.
                return this
                    .QueryRealm(ignoreDeleted ? new[] { filter, TaskDeletedAtCheck } : new[] { filter }, orderBy,
                        orderMode, idSelector: TaskIdSelector)
                    .Select(x => x.ToData());
            }
        }

        /// <summary>
        /// Every given filter applies, as the task list combines its conditions.
        /// </summary>
        [System.Runtime.CompilerServices.OverloadResolutionPriority(-1)]
        protected IEnumerable<TaskData> EnumerateTaskData(
            IEnumerable<Expression<Func<TaskRealmObjectV1, bool>>> filters,
            Expression<Func<TaskRealmObjectV1, object>>? orderBy = null,
            OrderMode orderMode = OrderMode.Ascending,
            bool ignoreDeleted = true)
            => QueryRealm(ignoreDeleted ? filters.Append(TaskDeletedAtCheck) : filters, orderBy, orderMode, TaskIdSelector).Select(x => x.ToData());

        /// <summary>
        /// Unlike EnumerateTaskData, this method has no ignoreDeleted switch; soft-deleted tasks
        /// are always excluded.
        /// </summary>
        protected IEnumerable<TaskData> EnumerateTaskDataByProjectId(
            ClientProjectId projectId,
            Expression<Func<TaskRealmObjectV1, bool>>? filter = null,
            Expression<Func<TaskRealmObjectV1, object>>? orderBy = null,
            OrderMode orderMode = OrderMode.Ascending)
        {
            using (var profilerBlock = ProfilerSession?.Profile($"{nameof(EnumerateTaskDataByProjectId)}", ProfilerCategory.RealmRawAccess))
            {
                profilerBlock?.SetDescription($"{nameof(projectId)}={projectId}, filter={filter?.Body.Describe()}, orderBy={orderBy?.Body.Describe()}");

                // The project id is unwrapped into a local first, so the expression tree captures
                // a plain long rather than a call on the wrapper type.
                var projectId_ = ClientProjectId.UnsafeGetValue(projectId);
                return this
                    .QueryRealm(new Expression<Func<TaskRealmObjectV1, bool>>[]
                    {
                        x => x.ProjectId == projectId_, filter, TaskDeletedAtCheck
                    }, orderBy, orderMode, idSelector: TaskIdSelector)
                    .Select(x => x.ToData());
            }
        }

        protected TaskData? GetTaskDataByAttachmentFileSetIdOrNull(
            ClientAttachmentFileSetId attachmentFileSetId, bool ignoreDeleted = true)
        {
            using (var profilerBlock = ProfilerSession?.Profile($"{nameof(GetTaskDataByAttachmentFileSetIdOrNull)}", ProfilerCategory.RealmRawAccess))
            {
                profilerBlock?.SetDescription($"{nameof(attachmentFileSetId)}={attachmentFileSetId}");

                // The cast to long? makes the captured value match the nullable
                // AttachmentFileSetId column it is compared with.
                var attachmentFileSetId_ = (long?)ClientAttachmentFileSetId.UnsafeGetValue(attachmentFileSetId);
                Expression<Func<TaskRealmObjectV1, bool>> uniqueConstraintFilter =
                    x => x.AttachmentFileSetId == attachmentFileSetId_;
                // The result may be null when no row matches, and the ?. below then returns null
                // instead of calling ToData.
                var x_ = this
                    .QuerySingleRealm(
                        ignoreDeleted
                            ? new[] { uniqueConstraintFilter, TaskDeletedAtCheck }
                            : new[] { uniqueConstraintFilter });
                return x_?.ToData();
            }
        }

        protected int CountTaskData(Expression<Func<TaskRealmObjectV1, bool>>? filter = null)
        {
            using (var profilerBlock = ProfilerSession?.Profile($"{nameof(CountTaskData)}", ProfilerCategory.RealmRawAccess))
            {
                profilerBlock?.SetDescription($"{nameof(filter)}={filter}");

                // Soft-deleted rows are never counted, whatever filter is given.
                return this.CountRealm(filter, TaskDeletedAtCheck);
            }
        }
    }
}
