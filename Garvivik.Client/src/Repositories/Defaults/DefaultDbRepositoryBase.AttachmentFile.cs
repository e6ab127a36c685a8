/*
 * Maps three kinds of domain records (anomaly tasks, attachment files and attachment file sets) to
 * and from their Realm objects for the repository. Inserts build a new Realm object from the data
 * with SynchronizationState 1 and the server id left null. Updates find the row by its client id,
 * overwrite every mapped field and set SynchronizationState 2; a missing row either throws or
 * falls back to an insert. Deletion is soft: ClientDeletedAt is set, and the read and enumerate
 * methods hide such rows unless asked not to. None of these methods opens a Realm write
 * transaction, so their writes rely on one the caller already holds.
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
using Realms;

namespace Garvivik.Client.Repositories.Defaults
{
    partial class DefaultDbRepositoryBase
    {
        #region AnomalyTaskData

        /// <summary>
        /// The caller must set data.AnomalyRoutineId, because unlike the attachment inserts no id
        /// is issued here. The nullable project id, colour, file set id and deletion time are
        /// stored as null when absent.
        /// </summary>
        protected void InsertData([NotNull] AnomalyTaskData data)
        {
            // With no ProfilerSession, block is null. The using statement accepts null, and the ?.
            // call below then skips building the description string entirely.
            using (var block = ProfilerSession?.Profile("InsertAnomalyTaskData", ProfilerCategory.RealmRawAccess))
            {
                block?.SetDescription($"data={data}");

                // Passing false as the update flag keeps Realm from overwriting an existing object
                // with the same primary key, so inserting an id that is already stored fails
                // instead of replacing that row.
                Realm.Add(new AnomalyTaskRealmObjectV1
                {
                    AnomalyRoutineId = ClientAnomalyRoutineId.UnsafeGetValue(data.AnomalyRoutineId),
                    ServerAnomalyRoutineId = null,

                    IsActive = data.IsActive,

                    ProjectId = data.ProjectId.HasValue ? ClientProjectId.UnsafeGetValue(data.ProjectId.Value) : (long?)null,
                    CalendarColor = data.CalendarColor.HasValue ? RealmConvert.ColorToInt(data.CalendarColor.Value) : (int?)null,
                    Attributes = (int)data.Attributes,
                    Comment = data.Comment,
                    Location = data.Location,
                    AttachmentFileSetId = data.AttachmentFileSetId.HasValue ? ClientAttachmentFileSetId.UnsafeGetValue(data.AttachmentFileSetId.Value) : (long?)null,

                    ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt),
                    ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt),
                    ClientDeletedAt = data.ClientDeletedAt.HasValue ? RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value) : (DateTimeOffset?)null,

                    SynchronizationState = 1,
                }, false);
            }
        }

        protected void UpdateData([NotNull] AnomalyTaskData data, bool insertIfNotExists = false)
        {
            using (var block = ProfilerSession?.Profile("UpdateAnomalyTaskData", ProfilerCategory.RealmRawAccess))
            {
                block?.SetDescription($"data={data}, insertIfNotExists={insertIfNotExists}");

                // Looks the row up by its primary key, the unwrapped client routine id.
                var entity = Realm.Find<AnomalyTaskRealmObjectV1>(ClientAnomalyRoutineId.UnsafeGetValue(data.AnomalyRoutineId));

                if (entity is null)
                {
                    // For a missing row, the caller gets an ArgumentException naming the id unless
                    // insertIfNotExists is set. In that case the row is inserted through
                    // InsertData and so gets SynchronizationState 1, not 2.
                    if (!insertIfNotExists) throw new ArgumentException($"{data.AnomalyRoutineId} が見つかりませんでした。");
                    InsertData(data);
                    return;
                }

                // Every mapped field is overwritten from data, ClientCreatedAt included. The
                // primary key and ServerAnomalyRoutineId are never touched, so a server id stored
                // earlier survives updates.
                entity.IsActive = data.IsActive;

                entity.ProjectId = data.ProjectId.HasValue ? ClientProjectId.UnsafeGetValue(data.ProjectId.Value) : (long?)null;
                entity.CalendarColor = data.CalendarColor.HasValue ? RealmConvert.ColorToInt(data.CalendarColor.Value) : (int?)null;
                entity.Attributes = (int)data.Attributes;
                entity.Comment = data.Comment;
                entity.Location = data.Location;
                entity.AttachmentFileSetId = data.AttachmentFileSetId.HasValue ? ClientAttachmentFileSetId.UnsafeGetValue(data.AttachmentFileSetId.Value) : (long?)null;

                entity.ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt);
                entity.ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt);
                entity.ClientDeletedAt = data.ClientDeletedAt.HasValue ? RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value) : (DateTimeOffset?)null;

                // Marks the row as changed, as opposed to the 1 that InsertData writes.
                entity.SynchronizationState = 2;
            }
        }

        protected AnomalyTaskData GetAnomalyTaskDataOrNull(ClientAnomalyRoutineId id, bool nullIfDeleted = true)
        {
            using (var block = ProfilerSession?.Profile("GetAnomalyTaskDataOrNull", ProfilerCategory.RealmRawAccess))
            {
                block?.SetDescription($"id={id}, nullIfDeleted={nullIfDeleted}");

                var entity = Realm.Find<AnomalyTaskRealmObjectV1>(ClientAnomalyRoutineId.UnsafeGetValue(id));
                // && binds tighter than ||, so the result is null for a missing row, and for a
                // soft-deleted row only while nullIfDeleted is true. For example, a row with
                // ClientDeletedAt set and nullIfDeleted false is still converted with ToData.
                return entity is null || nullIfDeleted && !(entity.ClientDeletedAt is null)
                    ? null
                    : entity.ToData();
            }
        }

        /// <summary>
        /// ClientDeletedAt is nullable, so comparing it with default matches rows whose deletion
        /// time is null, that is, rows not soft-deleted. The expression tree is built once and
        /// shared by every anomaly task query.
        /// </summary>
        private static Expression<Func<AnomalyTaskRealmObjectV1, bool>> AnomalyTaskDeletedAtCheck { get; }
            = x => x.ClientDeletedAt == default;

        /// <summary>
        /// Created on first access and cached in a static field, then handed to QueryRealm with
        /// each anomaly task query.
        /// </summary>
        private static Expression<Func<AnomalyTaskRealmObjectV1, long>> AnomalyTaskIdSelector
            => _anomalyTaskIdSelector ?? (_anomalyTaskIdSelector = x => x.AnomalyRoutineId);

        protected IEnumerable<AnomalyTaskData> EnumerateAnomalyTaskDataByProjectId(
            ClientProjectId projectId,
            Expression<Func<AnomalyTaskRealmObjectV1, bool>> filter = null,
            Expression<Func<AnomalyTaskRealmObjectV1, object>> orderBy = null,
            OrderMode orderMode = OrderMode.Ascending)
        {
            // The profiling block closes when the method returns. The Select projection is
            // deferred, so ToData runs later as the caller enumerates and is not timed here.
            using (var block = ProfilerSession?.Profile("EnumerateAnomalyTaskDataByProjectId", ProfilerCategory.RealmRawAccess))
            {
                block?.SetDescription($"projectId={projectId}, filter={filter?.Body.Describe()}, orderBy={orderBy?.Body.Describe()}");

                // The raw id is computed before the expression is built, so the predicate only
                // compares the ProjectId column with a captured value.
                long? projectId_ = ClientProjectId.UnsafeGetValue(projectId);
                // The caller's filter, null by default, goes into the array as-is next to the
                // project and not-deleted predicates. Soft-deleted tasks are always excluded by
                // this method.
                return QueryRealm(new Expression<Func<AnomalyTaskRealmObjectV1, bool>>[]{
                    x => x.ProjectId == projectId_,
                    filter,
                    AnomalyTaskDeletedAtCheck,
                }, orderBy, orderMode, AnomalyTaskIdSelector)
                .Select(x => x.ToData());
            }
        }

        #endregion

        #region AttachmentFileData

        /// <summary>
        /// Returns the id the row was stored under, which is also left in data.AttachmentFileId.
        /// </summary>
        protected ClientAttachmentFileId InsertData([NotNull] AttachmentFileData data)
        {
            using (var block = ProfilerSession?.Profile("InsertAttachmentFileData", ProfilerCategory.RealmRawAccess))
            {
                block?.SetDescription($"data={data}");

                // When no id is set yet, one from IssueAndGetId is written back into data, so the
                // caller's object is changed by this call.
                if (data.AttachmentFileId == default)
                {
                    data.AttachmentFileId = new ClientAttachmentFileId(IssueAndGetId());
                }

                // Stored with SynchronizationState 1 and no server id. The false flag again keeps
                // Realm from replacing a row that has the same key.
                Realm.Add(new AttachmentFileRealmObjectV1
                {
                    AttachmentFileId = ClientAttachmentFileId.UnsafeGetValue(data.AttachmentFileId),
                    AttachmentFileSetId = data.AttachmentFileSetId.HasValue ? ClientAttachmentFileSetId.UnsafeGetValue(data.AttachmentFileSetId.Value) : (long?)null,
                    ServerAttachmentFileId = null,

                    UploaderUserId = UserId.UnsafeGetValue(data.UploaderUserId),

                    Name = data.Name,
                    MimeType = data.MimeType,
                    ImageWidth = data.ImageWidth,
                    ImageHeight = data.ImageHeight,
                    Position = data.Position,

                    ClientAttachedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientAttachedAt),
                    OutboxFileName = data.OutboxFileName,

                    ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt),
                    ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt),
                    ClientDeletedAt = data.ClientDeletedAt.HasValue ? RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value) : (DateTimeOffset?)null,

                    SynchronizationState = 1,
                }, false);

                return data.AttachmentFileId;
            }
        }

        /// <summary>
        /// Follows the same update contract as the anomaly task overload.
        /// </summary>
        protected void UpdateData([NotNull] AttachmentFileData data, bool insertIfNotExists = false)
        {
            using (var block = ProfilerSession?.Profile("UpdateAttachmentFileData", ProfilerCategory.RealmRawAccess))
            {
                block?.SetDescription($"data={data}, insertIfNotExists={insertIfNotExists}");

                // If data.AttachmentFileId is still default and no row has that key, the
                // insertIfNotExists path reaches InsertData, which issues a fresh id into data.
                var entity = Realm.Find<AttachmentFileRealmObjectV1>(ClientAttachmentFileId.UnsafeGetValue(data.AttachmentFileId));

                if (entity is null)
                {
                    // Throws ArgumentException naming the id unless insertIfNotExists is set; an
                    // inserted row gets SynchronizationState 1.
                    if (!insertIfNotExists) throw new ArgumentException($"{data.AttachmentFileId} が見つかりませんでした。");
                    InsertData(data);
                    return;
                }

                // Overwrites all mapped fields. AttachmentFileId and ServerAttachmentFileId are
                // left as stored.
                entity.AttachmentFileSetId = data.AttachmentFileSetId.HasValue ? ClientAttachmentFileSetId.UnsafeGetValue(data.AttachmentFileSetId.Value) : (long?)null;

                entity.UploaderUserId = UserId.UnsafeGetValue(data.UploaderUserId);

                entity.Name = data.Name;
                entity.MimeType = data.MimeType;
                entity.ImageWidth = data.ImageWidth;
                entity.ImageHeight = data.ImageHeight;
                entity.Position = data.Position;

                entity.ClientAttachedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientAttachedAt);
                entity.OutboxFileName = data.OutboxFileName;

                entity.ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt);
                entity.ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt);
                entity.ClientDeletedAt = data.ClientDeletedAt.HasValue ? RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value) : (DateTimeOffset?)null;

                // Marks the row as changed.
                entity.SynchronizationState = 2;
            }
        }

        /// <summary>
        /// Soft-deletes the file by stamping one time into both ClientUpdatedAt and ClientDeletedAt
        /// and marking the row as changed.
        /// </summary>
        protected void DeleteAttachmentFile(ClientAttachmentFileId id, JstClientDateTime updatedAt)
        {
            using (var block = ProfilerSession?.Profile("DeleteAttachmentFile", ProfilerCategory.RealmRawAccess))
            {
                block?.SetDescription($"id={id}, updatedAt={updatedAt}");

                var entity = Realm.Find<AttachmentFileRealmObjectV1>(ClientAttachmentFileId.UnsafeGetValue(id));
                // A missing or already-deleted row is left alone without error. For example, a
                // second call with a later time keeps the first deletion time.
                if (entity is null || !(entity.ClientDeletedAt is null)) return;
                // Converted once, so both timestamps get exactly the same value.
                var updatedAt_ = RealmConvert.JstClientDateTimeToDateTimeOffset(updatedAt);
                entity.ClientUpdatedAt = updatedAt_;
                entity.ClientDeletedAt = updatedAt_;
                entity.SynchronizationState = 2;
            }
        }

        protected AttachmentFileData GetAttachmentFileDataOrNull(ClientAttachmentFileId id, bool nullIfDeleted = true)
        {
            using (var block = ProfilerSession?.Profile("GetAttachmentFileDataOrNull", ProfilerCategory.RealmRawAccess))
            {
                block?.SetDescription($"id={id}, nullIfDeleted={nullIfDeleted}");

                // Looks the row up by its primary key; the null rules match
                // GetAnomalyTaskDataOrNull.
                var entity = Realm.Find<AttachmentFileRealmObjectV1>(ClientAttachmentFileId.UnsafeGetValue(id));
                return entity is null || nullIfDeleted && !(entity.ClientDeletedAt is null)
                    ? null
                    : entity.ToData();
            }
        }

        [NotNull]
        protected AttachmentFileData GetAttachmentFileData(ClientAttachmentFileId id, bool throwIfDeleted = true)
        {
            // throwIfDeleted is passed as nullIfDeleted. With true, a soft-deleted row comes back
            // null and then throws below; with false, it is returned as data.
            var data = GetAttachmentFileDataOrNull(id, throwIfDeleted);
            if (data is null)
            {
                throw new ArgumentException($"{id} が見つかりませんでした。");
            }
            return data;
        }

        /// <summary>
        /// Matches attachment files whose ClientDeletedAt is null. It is built once and reused.
        /// </summary>
        private static Expression<Func<AttachmentFileRealmObjectV1, bool>> AttachmentFileDeletedAtCheck { get; }
            = x => x.ClientDeletedAt == default;

        /// <summary>
        /// Cached in a static field on first access and passed to QueryRealm with each attachment
        /// file query.
        /// </summary>
        private static Expression<Func<AttachmentFileRealmObjectV1, long>> AttachmentFileIdSelector
            => _attachmentFileIdSelector ?? (_attachmentFileIdSelector = x => x.AttachmentFileId);

        protected IEnumerable<AttachmentFileData> EnumerateAttachmentFileData(
            Expression<Func<AttachmentFileRealmObjectV1, bool>> filter = null,
            Expression<Func<AttachmentFileRealmObjectV1, object>> orderBy = null,
            OrderMode orderMode = OrderMode.Ascending,
            bool ignoreDeleted = true)
        {
            using (var block = ProfilerSession?.Profile("EnumerateAttachmentFileData", ProfilerCategory.RealmRawAccess))
            {
                block?.SetDescription($"filter={filter?.Body.Describe()}, orderBy={orderBy?.Body.Describe()}");

                // With ignoreDeleted false, the not-deleted predicate is left out and soft-deleted
                // files are returned too. The caller's filter may be null and goes in as-is.
                var filters = ignoreDeleted
                    ? new[] { filter, AttachmentFileDeletedAtCheck }
                    : new[] { filter };
                // Deferred like the other enumerations, so ToData runs only as the result is
                // enumerated.
                return QueryRealm(filters, orderBy, orderMode, AttachmentFileIdSelector)
                    .Select(x => x.ToData());
            }
        }

        protected IEnumerable<AttachmentFileData> EnumerateAttachmentFileDataByAttachmentFileSetId(
            ClientAttachmentFileSetId attachmentFileSetId,
            Expression<Func<AttachmentFileRealmObjectV1, bool>> filter = null,
            Expression<Func<AttachmentFileRealmObjectV1, object>> orderBy = null,
            OrderMode orderMode = OrderMode.Ascending)
        {
            using (var block = ProfilerSession?.Profile("EnumerateAttachmentFileDataByAttachmentFileSetId", ProfilerCategory.RealmRawAccess))
            {
                block?.SetDescription($"attachmentFileSetId={attachmentFileSetId}, filter={filter?.Body.Describe()}, orderBy={orderBy?.Body.Describe()}");

                // The raw set id is computed up front, so the predicate compares the column with a
                // plain captured value.
                long? attachmentFileSetId_ = ClientAttachmentFileSetId.UnsafeGetValue(attachmentFileSetId);
                // Soft-deleted files are always excluded here; unlike EnumerateAttachmentFileData,
                // there is no switch to include them.
                return QueryRealm(new Expression<Func<AttachmentFileRealmObjectV1, bool>>[]{
                    x => x.AttachmentFileSetId == attachmentFileSetId_,
                    filter,
                    AttachmentFileDeletedAtCheck,
                }, orderBy, orderMode, AttachmentFileIdSelector)
                    .Select(x => x.ToData());
            }
        }

        protected int CountAttachmentFileData(Expression<Func<AttachmentFileRealmObjectV1, bool>> filter = null)
        {
            using (var block = ProfilerSession?.Profile("CountAttachmentFileData", ProfilerCategory.RealmRawAccess))
            {
                // Records the filter expression's own string rather than the described body used
                // by the enumerate methods.
                block?.SetDescription($"filter={filter}");

                // Counts only rows that match filter and are not soft-deleted; there is no option
                // to count deleted rows.
                return CountRealm(filter, AttachmentFileDeletedAtCheck);
            }
        }

        #endregion

        #region AttachmentFileSetData

        /// <summary>
        /// When AttachmentFileSetId is default, a new id from IssueAndGetId is written back into
        /// data. The id the row was stored under is returned.
        /// </summary>
        protected ClientAttachmentFileSetId InsertData([NotNull] AttachmentFileSetData data)
        {
            using (var block = ProfilerSession?.Profile("InsertAttachmentFileSetData", ProfilerCategory.RealmRawAccess))
            {
                block?.SetDescription($"data={data}");

                if (data.AttachmentFileSetId == default)
                {
                    data.AttachmentFileSetId = new ClientAttachmentFileSetId(IssueAndGetId());
                }

                // Stored with SynchronizationState 1 and no server id. The false flag keeps Realm
                // from replacing a row with the same key.
                Realm.Add(new AttachmentFileSetRealmObjectV1
                {
                    AttachmentFileSetId = ClientAttachmentFileSetId.UnsafeGetValue(data.AttachmentFileSetId),
                    ServerAttachmentFileSetId = null,

                    TargetType = (int)data.TargetType,

                    IsActive = data.IsActive,

                    ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt),
                    ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt),
                    ClientDeletedAt = data.ClientDeletedAt.HasValue ? RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value) : (DateTimeOffset?)null,

                    SynchronizationState = 1,
                }, false);

                return data.AttachmentFileSetId;
            }
        }

        protected void UpdateData([NotNull] AttachmentFileSetData data, bool insertIfNotExists = false)
        {
            using (var block = ProfilerSession?.Profile("UpdateAttachmentFileSetData", ProfilerCategory.RealmRawAccess))
            {
                block?.SetDescription($"data={data}, insertIfNotExists={insertIfNotExists}");

                // Looks the row up by the unwrapped client set id. A missing row is handled as in
                // the other UpdateData overloads.
                var entity = Realm.Find<AttachmentFileSetRealmObjectV1>(ClientAttachmentFileSetId.UnsafeGetValue(data.AttachmentFileSetId));

                if (entity is null)
                {
                    if (!insertIfNotExists) throw new ArgumentException($"{data.AttachmentFileSetId} が見つかりませんでした。");
                    InsertData(data);
                    return;
                }

                // Overwrites TargetType, IsActive and the timestamps. The primary key and
                // ServerAttachmentFileSetId are never changed here.
                entity.TargetType = (int)data.TargetType;

                entity.IsActive = data.IsActive;

                entity.ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt);
                entity.ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt);
                entity.ClientDeletedAt = data.ClientDeletedAt.HasValue ? RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value) : (DateTimeOffset?)null;

                // Marks the row as changed, unlike the 1 written on insert.
                entity.SynchronizationState = 2;
            }
        }
        #endregion
    }
}
