/*
 * Stores in Realm the labels attached to members of a task family. Each label is keyed by a family
 * type, a family id that holds a task, routine or anomaly routine id, a label type and a project
 * label definition id. InsertData and UpdateData convert TaskFamilyLabelData into
 * TaskFamilyLabelRealmObjectV1 and refuse to create a second live row with the same four keys,
 * using the four-key lookup at the end of the file. Inserted rows start as NotAdded, while updates
 * and soft deletes move a row to Modified. Reads skip rows with ClientDeletedAt set unless told
 * otherwise.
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
        /// キーの重複時にエラーを送出してくれます。
        /// </summary>
        protected ClientTaskFamilyLabelId InsertData([NotNull] TaskFamilyLabelData data)
        {
            using (var profilerBlock = ProfilerSession?.Profile("InsertTaskFamilyLabelData", ProfilerCategory.RealmRawAccess))
            {
                profilerBlock?.SetDescription($"{nameof(data)}={data}");

                // A default id means the caller has none yet. A fresh id comes from IssueAndGetId
                // and is written back into data, so the caller's object also holds the returned
                // id.
                if (data.TaskFamilyLabelId == default)
                {
                    data.TaskFamilyLabelId = new ClientTaskFamilyLabelId(IssueAndGetId());
                }

                // The duplicate lookup ignores soft-deleted labels, so a deleted row with the same
                // four keys does not block the insert. A match whose id is the default value is
                // also not treated as a conflict.
                if (GetTaskFamilyLabelDataByTaskFamilyTypeAndTaskFamilyIdAndLabelTypeAndProjectLabelDefinitionIdOrNull(
                        data.TaskFamilyType, data.TaskFamilyId, data.LabelType, data.ProjectLabelDefinitionId)?.TaskFamilyLabelId is { } anotherTaskFamilyLabelId &&
                    anotherTaskFamilyLabelId != default(ClientTaskFamilyLabelId))
                {
                    throw new InvalidOperationException("Unique constraint violation: TaskFamilyType, TaskFamilyId, LabelType, ProjectLabelDefinitionId");
                }

                // A new row has no server id yet and starts as NotAdded, unlike updates and
                // deletes, which set Modified.
                Realm.Add(new TaskFamilyLabelRealmObjectV1
                {
                    TaskFamilyLabelId = ClientTaskFamilyLabelId.UnsafeGetValue(data.TaskFamilyLabelId),
                    ServerTaskFamilyLabelId = null,
                    TaskFamilyType = (int)data.TaskFamilyType,
                    TaskFamilyId = AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId>.UnsafeGetValue(data.TaskFamilyId),
                    LabelType = (int)data.LabelType,
                    ProjectLabelDefinitionId = ClientProjectGlobalLabelDefinitionId.UnsafeGetValue(data.ProjectLabelDefinitionId),
                    IsActive = data.IsActive,
                    ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt),
                    ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt),
                    ClientDeletedAt = data.ClientDeletedAt.HasValue ?
                        RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value) : (DateTimeOffset?) null,
                    SynchronizationState = (int)SynchronizationState.NotAdded,
                });
                return data.TaskFamilyLabelId;
            }
        }

        /// <summary>
        /// 対応するデータが存在していなければ例外を送出します。
        /// </summary>
        protected void UpdateData([NotNull] TaskFamilyLabelData data, bool insertIfNotExists = false)
        {
            using (var profilerBlock = ProfilerSession?.Profile("UpdateTaskFamilyLabelData", ProfilerCategory.RealmRawAccess))
            {
                profilerBlock?.SetDescription($"{nameof(data)}={data}, {nameof(insertIfNotExists)}={insertIfNotExists}");

                // The label is looked up by its raw long key, so a soft-deleted label is found and
                // rewritten too.
                var taskFamilyLabelRealmObjectV1 = Realm.Find<TaskFamilyLabelRealmObjectV1>(ClientTaskFamilyLabelId.UnsafeGetValue(data.TaskFamilyLabelId));
                if (taskFamilyLabelRealmObjectV1 is null)
                {
                    if (!insertIfNotExists)
                    {
                        throw new ArgumentException($"{data.TaskFamilyLabelId} が見つかりませんでした。");
                    }

                    // The upsert goes through InsertData, which runs its own duplicate check and
                    // issues a new id if data carries the default one.
                    InsertData(data);
                    return;
                }

                // All key fields, including the four that form the unique combination, are
                // overwritten before the duplicate check runs.
                taskFamilyLabelRealmObjectV1.TaskFamilyType = (int)data.TaskFamilyType;
                taskFamilyLabelRealmObjectV1.TaskFamilyId = AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId>.UnsafeGetValue(data.TaskFamilyId);
                taskFamilyLabelRealmObjectV1.LabelType = (int)data.LabelType;
                taskFamilyLabelRealmObjectV1.ProjectLabelDefinitionId = ClientProjectGlobalLabelDefinitionId.UnsafeGetValue(data.ProjectLabelDefinitionId);
                taskFamilyLabelRealmObjectV1.IsActive = data.IsActive;
                taskFamilyLabelRealmObjectV1.ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt);
                taskFamilyLabelRealmObjectV1.ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt);
                taskFamilyLabelRealmObjectV1.ClientDeletedAt = data.ClientDeletedAt.HasValue ?
                    RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value) : (DateTimeOffset?) null;

                // This row already holds the new values, so the lookup may return the row itself,
                // which is allowed; only a different id is a conflict. For example, moving label 5
                // onto keys that live label 9 already holds returns 9, which differs from 5, so
                // the update throws. If data sets ClientDeletedAt, this row is filtered out of the
                // lookup.
                if (GetTaskFamilyLabelDataByTaskFamilyTypeAndTaskFamilyIdAndLabelTypeAndProjectLabelDefinitionIdOrNull(
                        data.TaskFamilyType, data.TaskFamilyId, data.LabelType, data.ProjectLabelDefinitionId)?.TaskFamilyLabelId is { } anotherTaskFamilyLabelId &&
                    anotherTaskFamilyLabelId != data.TaskFamilyLabelId)
                {
                    throw new InvalidOperationException("Unique constraint violation: TaskFamilyType, TaskFamilyId, LabelType, ProjectLabelDefinitionId");
                }

                taskFamilyLabelRealmObjectV1.SynchronizationState = (int)SynchronizationState.Modified;
            }
        }

        protected void DeleteTaskFamilyLabel(ClientTaskFamilyLabelId id, JstClientDateTime updatedAt)
        {
            using (var profilerBlock = ProfilerSession?.Profile($"{nameof(DeleteTaskFamilyLabel)}", ProfilerCategory.RealmRawAccess))
            {
                profilerBlock?.SetDescription($"{nameof(id)}={id}, {nameof(updatedAt)}={updatedAt}");

                var taskFamilyLabelRealmObjectV1 = Realm.Find<TaskFamilyLabelRealmObjectV1>(ClientTaskFamilyLabelId.UnsafeGetValue(id));
                if (taskFamilyLabelRealmObjectV1 is null || taskFamilyLabelRealmObjectV1.ClientDeletedAt is not null)
                {
                    // 存在しなかった場合、すでに削除済みだった場合は何もできないため
                    return;
                }

                // Deleting again is a no-op, so the first deletion time is kept; the delete time
                // is also written as the latest update time.
                var updatedAtOffset = RealmConvert.JstClientDateTimeToDateTimeOffset(updatedAt);
                taskFamilyLabelRealmObjectV1.ClientUpdatedAt = updatedAtOffset;
                taskFamilyLabelRealmObjectV1.ClientDeletedAt = updatedAtOffset;
                taskFamilyLabelRealmObjectV1.SynchronizationState = (int)SynchronizationState.Modified;
            }
        }

        /// <summary>
        /// This is the same lazily cached not-deleted filter as for tasks, kept in its own backing
        /// field for this row type.
        /// </summary>
        private static Expression<Func<TaskFamilyLabelRealmObjectV1, bool>> TaskFamilyLabelDeletedAtCheck =>
            _taskFamilyLabelDeletedAtCheck ??= x => x.ClientDeletedAt == default(DateTimeOffset?);

        /// <summary>
        /// Supplies TaskFamilyLabelId as the idSelector for QueryRealm.
        /// </summary>
        private static Expression<Func<TaskFamilyLabelRealmObjectV1, long>> TaskFamilyLabelIdSelector => _taskFamilyLabelIdSelector ??= x => x.TaskFamilyLabelId;

        protected IEnumerable<TaskFamilyLabelData> EnumerateTaskFamilyLabelData(
            Expression<Func<TaskFamilyLabelRealmObjectV1, bool>>? filter = null,
            Expression<Func<TaskFamilyLabelRealmObjectV1, object>>? orderBy = null,
            OrderMode orderMode = OrderMode.Ascending,
            bool ignoreDeleted = true)
        {
            using (var profilerBlock = ProfilerSession?.Profile($"{nameof(EnumerateTaskFamilyLabelData)}", ProfilerCategory.RealmRawAccess))
            {
                profilerBlock?.SetDescription($"filter={filter?.Body.Describe()}, orderBy={orderBy?.Body.Describe()}");

                // A null filter still goes into the array, and with ignoreDeleted the deleted-row
                // check joins it. ToData runs only as the caller enumerates, after the profiler
                // block has closed.
                return this
                    .QueryRealm(ignoreDeleted ? new[] { filter, TaskFamilyLabelDeletedAtCheck } : new[] { filter },
                        orderBy, orderMode, idSelector: TaskFamilyLabelIdSelector)
                    .Select(x => x.ToData());
            }
        }

        protected TaskFamilyLabelData? GetTaskFamilyLabelDataByTaskFamilyTypeAndTaskFamilyIdAndLabelTypeAndProjectLabelDefinitionIdOrNull(
            TaskFamilyType taskFamilyType, AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId> taskFamilyId, ProjectLabelType labelType, ClientProjectGlobalLabelDefinitionId projectLabelDefinitionId, bool ignoreDeleted = true)
        {
            using (var profilerBlock = ProfilerSession?.Profile($"{nameof(GetTaskFamilyLabelDataByTaskFamilyTypeAndTaskFamilyIdAndLabelTypeAndProjectLabelDefinitionIdOrNull)}", ProfilerCategory.RealmRawAccess))
            {
                profilerBlock?.SetDescription($"{nameof(taskFamilyType)}={taskFamilyType}, {nameof(taskFamilyId)}={taskFamilyId}, {nameof(labelType)}={labelType}, {nameof(projectLabelDefinitionId)}={projectLabelDefinitionId}");

                // Each key is unwrapped into a local before the expression is built, so the tree
                // compares columns against plain int and long captures. The enums are compared as
                // ints, matching how InsertData and UpdateData store them.
                var taskFamilyType_ = (int)taskFamilyType;
                var taskFamilyId_ = AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId>.UnsafeGetValue(taskFamilyId);
                var labelType_ = (int)labelType;
                var projectLabelDefinitionId_ = ClientProjectGlobalLabelDefinitionId.UnsafeGetValue(projectLabelDefinitionId);
                Expression<Func<TaskFamilyLabelRealmObjectV1, bool>> uniqueConstraintFilter = x =>
                    x.TaskFamilyType == taskFamilyType_ && x.TaskFamilyId == taskFamilyId_ &&
                    x.LabelType == labelType_ && x.ProjectLabelDefinitionId == projectLabelDefinitionId_;
                // With ignoreDeleted false, a soft-deleted row with these keys can be returned.
                // The insert and update checks in this file use the default and so only see live
                // rows.
                var x_ = this
                    .QuerySingleRealm(ignoreDeleted
                        ? new[] {uniqueConstraintFilter, TaskFamilyLabelDeletedAtCheck}
                        : new[] {uniqueConstraintFilter});
                return x_?.ToData();
            }
        }
    }
}
