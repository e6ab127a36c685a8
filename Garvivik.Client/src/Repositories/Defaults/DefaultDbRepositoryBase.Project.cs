/*
 * Stores and reads project, project folder, project-wide label definition and routine records in a
 * Realm database. Insert methods copy a client data object into a new V1 realm object with state
 * NotAdded. Update methods overwrite the stored fields and set state Modified. Deletion is soft:
 * ClientDeletedAt is stamped and the row stays. Enumerations pass a filter list, an order and an
 * id selector to QueryRealm and map each result through ToData. Every method opens a profiler
 * scope under RealmRawAccess only when ProfilerSession is non-null.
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
    internal abstract partial class DefaultDbRepositoryBase : IDbRepository, IInboundSyncRepositoryImpl
    {
        #region プロジェクト

        /// <summary>
        /// Never returns null: any null from GetProjectDataOrNull, whether the record is missing or
        /// filtered out as deleted, becomes an ArgumentException naming the id. throwIfDeleted is
        /// passed on unchanged as the lookup's second argument.
        /// </summary>
        [NotNull] 
        protected ProjectData GetProjectData(ClientProjectId id, bool throwIfDeleted = true)
        {
            var resultOrNull = GetProjectDataOrNull(id, throwIfDeleted);

            if (resultOrNull == null)
                throw new ArgumentException($"{id} が見つかりませんでした。");
            
            return resultOrNull;
        }

        /// <summary>
        /// Built on first use and cached in a static field, so every call shares one expression
        /// tree. It matches only live rows: for the nullable ClientDeletedAt, default is null, so
        /// any row carrying a deletion stamp is rejected.
        /// </summary>
        private static Expression<Func<ProjectRealmObjectV1, bool>> ProjectDeletedAtCheck =>
            _projectDeletedAtCheck ?? 
            (_projectDeletedAtCheck = x => x.ClientDeletedAt == default);

        /// <summary>
        /// Cached the same way and handed to QueryRealm next to the caller's orderBy, so the query
        /// knows which long primary-key column to use.
        /// </summary>
        private static Expression<Func<ProjectRealmObjectV1, long>> ProjectIdSelector =>
            _projectIdSelector ??
            (_projectIdSelector = x => x.ProjectId);        

        protected IEnumerable<ProjectData> EnumerateProjectData(
            Expression<Func<ProjectRealmObjectV1, bool>> filter = null, 
            Expression<Func<ProjectRealmObjectV1, object>> orderBy = null, 
            OrderMode orderMode = OrderMode.Ascending,
            bool ignoreDeleted = true)
        {
            // The using scope closes when this method returns, while Select is deferred, so the
            // profiled time covers building the query and not walking the results.
            using var __1 = ProfilerSession?.Profile($"{nameof(EnumerateProjectData)}", ProfilerCategory.RealmRawAccess);
            // A null filter or orderBy adds nothing after its label, so the description reads
            // "filter=, orderBy=" when both are omitted.
            __1?.SetDescription($"{nameof(filter)}=" + (filter?.Body.Describe()) + ", " + $"{nameof(orderBy)}=" + (orderBy?.Body.Describe()));
            
            // The filter array may hold a null entry. For example, with filter null and
            // ignoreDeleted true, QueryRealm receives { null, ProjectDeletedAtCheck }. With
            // ignoreDeleted false, deleted projects are included.
            return 
                QueryRealm(
                        ignoreDeleted ? new[] { filter, ProjectDeletedAtCheck } : new[] { filter }, 
                        orderBy, 
                        orderMode, 
                        ProjectIdSelector)
                    .Select(x => x.ToData());
        }
        #endregion

        #region プロジェクトフォルダ

        [NotNull]
        protected ClientProjectFolderId InsertData([NotNull] ProjectFolderData data)
        {
            using var __1 = ProfilerSession?.Profile("InsertProjectFolderData", ProfilerCategory.RealmRawAccess);
            __1?.SetDescription($"{nameof(data)}={data}");
            
            // A default id means the caller has not assigned one, so a fresh id from IssueAndGetId
            // is written back into data. The caller's object and the return value then both carry
            // the stored key.
            if (data.ProjectFolderId == default(ClientProjectFolderId))
                data.ProjectFolderId = new ClientProjectFolderId(IssueAndGetId());
            
            // update: false makes Realm reject a second object with an existing primary key
            // instead of overwriting it. The server id stays default and the state is NotAdded,
            // because no server copy exists yet. Realm accepts this call only inside an open write
            // transaction, and none is begun here.
            Realm.Add(new ProjectFolderRealmObjectV1
            {
                ProjectFolderId = ClientProjectFolderId.UnsafeGetValue(data.ProjectFolderId),
                ServerProjectFolderId = default,
                Name = data.Name,
                Attributes = (int) data.Attributes,
                ClientCreatedAt = data.ClientCreatedAt.JstClientDateTimeToDateTimeOffset(),
                ClientUpdatedAt = data.ClientUpdatedAt.JstClientDateTimeToDateTimeOffset(),
                ClientDeletedAt = data.ClientDeletedAt?.JstClientDateTimeToDateTimeOffset(),
                SynchronizationState = (int) SynchronizationState.NotAdded
            }, update: false);

            // This is the id now stored, whether the caller supplied it or it was issued above.
            return data.ProjectFolderId;
        }

        protected void UpdateData([NotNull] ProjectFolderData data, bool insertIfNotExists = false)
        {
            using var __1 = ProfilerSession?.Profile("UpdateProjectFolderData", ProfilerCategory.RealmRawAccess);
            __1?.SetDescription($"{nameof(data)}={data}, {nameof(insertIfNotExists)}={insertIfNotExists}");
            
            // UnsafeGetValue unwraps the typed id to the long primary key that Find looks up.
            var target = Realm.Find<ProjectFolderRealmObjectV1>(ClientProjectFolderId.UnsafeGetValue(data.ProjectFolderId));
            if (target == null)
            {
                if (!insertIfNotExists)
                    throw new ArgumentException($"{data.ProjectFolderId} が見つかりませんでした。");

                // On this path the row is created through InsertData, so it is saved as NotAdded,
                // not Modified. A default id also gets a newly issued value.
                InsertData(data);
                return;
            }
            
            // Every client field is overwritten, including ClientCreatedAt, so data must hold
            // complete values, not just the changed ones. ServerProjectFolderId is left untouched.
            target.Name = data.Name;
            target.Attributes = (int) data.Attributes;
            target.ClientCreatedAt = data.ClientCreatedAt.JstClientDateTimeToDateTimeOffset();
            target.ClientUpdatedAt = data.ClientUpdatedAt.JstClientDateTimeToDateTimeOffset();
            // A null ClientDeletedAt in data clears any existing deletion stamp, which makes the
            // folder live again.
            target.ClientDeletedAt = data.ClientDeletedAt?.JstClientDateTimeToDateTimeOffset();
            target.SynchronizationState = (int) SynchronizationState.Modified;
        }

        private static Expression<Func<ProjectFolderRealmObjectV1, bool>> ProjectFolderDeletedAtCheck =>
            _projectFolderDeletedAtCheck ?? 
            (_projectFolderDeletedAtCheck = x => x.ClientDeletedAt == default);

        private static Expression<Func<ProjectFolderRealmObjectV1, long>> ProjectFolderIdSelector =>
            _projectFolderIdSelector ??
            (_projectFolderIdSelector = x => x.ProjectFolderId);        

        protected IEnumerable<ProjectFolderData> EnumerateProjectFolderData(
            Expression<Func<ProjectFolderRealmObjectV1, bool>> filter = null, 
            Expression<Func<ProjectFolderRealmObjectV1, object>> orderBy = null, 
            OrderMode orderMode = OrderMode.Ascending,
            bool ignoreDeleted = true)
        {
            using var __1 = ProfilerSession?.Profile($"{nameof(EnumerateProjectFolderData)}", ProfilerCategory.RealmRawAccess);
            // The description text is built exactly as in EnumerateProjectFolderData's sibling
            // methods.
            __1?.SetDescription($"{nameof(filter)}=" + (filter?.Body.Describe()) + ", " + $"{nameof(orderBy)}=" + (orderBy?.Body.Describe()));            
            
            // Same composition as the project query: the live-row check is added only when
            // ignoreDeleted is true.
            return 
                QueryRealm(
                        ignoreDeleted ? new[] { filter, ProjectFolderDeletedAtCheck } : new[] { filter }, 
                        orderBy, 
                        orderMode, 
                        ProjectFolderIdSelector)
                    .Select(x => x.ToData());
        }

        #endregion
        
        #region プロジェクト共通ラベル定義

        [NotNull]
        protected ClientProjectGlobalLabelDefinitionId InsertData([NotNull] ProjectGlobalLabelDefinitionData data)
        {
            using var __1 = ProfilerSession?.Profile("InsertProjectGlobalLabelDefinitionData", ProfilerCategory.RealmRawAccess);
            __1?.SetDescription($"{nameof(data)}={data}");

            // The id rule is the same as for folders: a default id is replaced with an issued one
            // before the row is built.
            if (data.ProjectGlobalLabelDefinitionId == default(ClientProjectGlobalLabelDefinitionId))
                data.ProjectGlobalLabelDefinitionId = new ClientProjectGlobalLabelDefinitionId(IssueAndGetId());
            
            // Color is stored as an int through ColorToInt, and UserId is unwrapped to its raw
            // value. The server id starts at default with state NotAdded.
            Realm.Add(new ProjectGlobalLabelDefinitionRealmObjectV1
            {
                ProjectGlobalLabelDefinitionId = ClientProjectGlobalLabelDefinitionId.UnsafeGetValue(data.ProjectGlobalLabelDefinitionId),
                ServerProjectGlobalLabelDefinitionId = default,
                UserId = UserId.UnsafeGetValue(data.UserId),
                Name = data.Name,
                Color = data.Color.ColorToInt(),
                ClientCreatedAt = data.ClientCreatedAt.JstClientDateTimeToDateTimeOffset(),
                ClientUpdatedAt = data.ClientUpdatedAt.JstClientDateTimeToDateTimeOffset(),
                ClientDeletedAt = data.ClientDeletedAt?.JstClientDateTimeToDateTimeOffset(),
                SynchronizationState = (int) SynchronizationState.NotAdded
            }, update: false);

            return data.ProjectGlobalLabelDefinitionId;
        }

        protected void UpdateData([NotNull] ProjectGlobalLabelDefinitionData data, bool insertIfNotExists = false)
        {
            using var __1 = ProfilerSession?.Profile("UpdateProjectGlobalLabelDefinitionData", ProfilerCategory.RealmRawAccess);
            __1?.SetDescription($"{nameof(data)}={data}, {nameof(insertIfNotExists)}={insertIfNotExists}");

            // The lookup is by primary key. A missing row leads to an exception or an insert,
            // depending on insertIfNotExists.
            var target = Realm.Find<ProjectGlobalLabelDefinitionRealmObjectV1>(ClientProjectGlobalLabelDefinitionId.UnsafeGetValue(data.ProjectGlobalLabelDefinitionId));
            if (target == null)
            {
                if (!insertIfNotExists)
                    throw new ArgumentException($"{data.ProjectGlobalLabelDefinitionId} が見つかりませんでした。");

                InsertData(data);
                return;
            }
            
            // The owning user can be reassigned here, along with every other field, and the row is
            // marked Modified.
            target.UserId = UserId.UnsafeGetValue(data.UserId);
            target.Name = data.Name;
            target.Color = data.Color.ColorToInt();
            target.ClientCreatedAt = data.ClientCreatedAt.JstClientDateTimeToDateTimeOffset();
            target.ClientUpdatedAt = data.ClientUpdatedAt.JstClientDateTimeToDateTimeOffset();
            target.ClientDeletedAt = data.ClientDeletedAt?.JstClientDateTimeToDateTimeOffset();
            target.SynchronizationState = (int) SynchronizationState.Modified;
        }

        /// <summary>
        /// Performs a soft delete. The row stays in Realm with ClientUpdatedAt and ClientDeletedAt
        /// both set to updatedAt.
        /// </summary>
        protected void DeleteProjectGlobalLabelDefinition(
            ClientProjectGlobalLabelDefinitionId id,
            JstClientDateTime updatedAt)
        {
            using var __1 = ProfilerSession?.Profile($"{nameof(DeleteProjectGlobalLabelDefinition)}", ProfilerCategory.RealmRawAccess);
            __1?.SetDescription($"{nameof(id)}={id}, {nameof(updatedAt)}={updatedAt}");

            var target = Realm.Find<ProjectGlobalLabelDefinitionRealmObjectV1>(ClientProjectGlobalLabelDefinitionId.UnsafeGetValue(id));
            // A missing or already deleted row is a silent no-op, so repeated calls keep the first
            // deletion time and do not re-mark the row as Modified.
            if (target == null || target.ClientDeletedAt != null) return;
            // Converted once, so both timestamps hold the identical instant.
            var updatedAtDateTimeOffset = updatedAt.JstClientDateTimeToDateTimeOffset();
            target.ClientUpdatedAt = updatedAtDateTimeOffset;
            target.ClientDeletedAt = updatedAtDateTimeOffset;
            target.SynchronizationState = (int) SynchronizationState.Modified;
        }
        
        /// <summary>
        /// Returns null when no row has the id. When nullIfDeleted is true, it also returns null
        /// for a row with a deletion stamp.
        /// </summary>
        [CanBeNull]
        protected ProjectGlobalLabelDefinitionData GetProjectGlobalLabelDefinitionDataOrNull(
            ClientProjectGlobalLabelDefinitionId id, 
            bool nullIfDeleted = true)
        {
            using var __1 = ProfilerSession?.Profile($"{nameof(GetProjectGlobalLabelDefinitionDataOrNull)}", ProfilerCategory.RealmRawAccess);
            __1?.SetDescription($"{nameof(id)}={id}, {nameof(nullIfDeleted)}={nullIfDeleted}");
            
            var realmObject = Realm.Find<ProjectGlobalLabelDefinitionRealmObjectV1>(ClientProjectGlobalLabelDefinitionId.UnsafeGetValue(id));
            // For example, a row deleted earlier returns null with nullIfDeleted true, but returns
            // its data with nullIfDeleted false. The "is { }" pattern is the non-null test.
            return realmObject is { } && !(nullIfDeleted && realmObject.ClientDeletedAt != null)
                ? realmObject.ToData()
                : null;
        }

        [NotNull]
        protected ProjectGlobalLabelDefinitionData GetProjectGlobalLabelDefinitionData(
            ClientProjectGlobalLabelDefinitionId id, 
            bool throwIfDeleted = true)
        {
            // throwIfDeleted is passed as nullIfDeleted. With true, a deleted row becomes null and
            // then an exception. With false, a deleted row is returned normally.
            var resultOrNull = GetProjectGlobalLabelDefinitionDataOrNull(id, throwIfDeleted);

            if (resultOrNull == null)
                throw new ArgumentException($"{id} が見つかりませんでした。");
            
            return resultOrNull;
        }
        
        /// <summary>
        /// Same cached live-row check as for projects, written against the label definition type.
        /// </summary>
        private static Expression<Func<ProjectGlobalLabelDefinitionRealmObjectV1, bool>> ProjectGlobalLabelDefinitionDeletedAtCheck =>
            _projectGlobalLabelDefinitionDeletedAtCheck ?? 
            (_projectGlobalLabelDefinitionDeletedAtCheck = x => x.ClientDeletedAt == default);

        private static Expression<Func<ProjectGlobalLabelDefinitionRealmObjectV1, long>> ProjectGlobalLabelDefinitionIdSelector =>
            _projectGlobalLabelDefinitionIdSelector ??
            (_projectGlobalLabelDefinitionIdSelector = x => x.ProjectGlobalLabelDefinitionId);        

        protected IEnumerable<ProjectGlobalLabelDefinitionData> EnumerateProjectGlobalLabelDefinitionData(
            Expression<Func<ProjectGlobalLabelDefinitionRealmObjectV1, bool>> filter = null, 
            Expression<Func<ProjectGlobalLabelDefinitionRealmObjectV1, object>> orderBy = null, 
            OrderMode orderMode = OrderMode.Ascending,
            bool ignoreDeleted = true)
        {
            using var __1 = ProfilerSession?.Profile($"{nameof(EnumerateProjectGlobalLabelDefinitionData)}", ProfilerCategory.RealmRawAccess);
            __1?.SetDescription($"{nameof(filter)}=" + (filter?.Body.Describe()) + ", " + $"{nameof(orderBy)}=" + (orderBy?.Body.Describe()));
            
            // The filter list is built as in the project query, with the label definition check
            // and id selector.
            return 
                QueryRealm(
                        ignoreDeleted ? new[] { filter, ProjectGlobalLabelDefinitionDeletedAtCheck } : new[] { filter }, 
                        orderBy, 
                        orderMode, 
                        ProjectGlobalLabelDefinitionIdSelector)
                    .Select(x => x.ToData());
        }

        /// <summary>
        /// There is no ignoreDeleted option here: deleted definitions are always excluded.
        /// </summary>
        protected IEnumerable<ProjectGlobalLabelDefinitionData> EnumerateProjectGlobalLabelDefinitionDataByUserId(
            UserId userId,
            Expression<Func<ProjectGlobalLabelDefinitionRealmObjectV1, bool>> filter = null, 
            Expression<Func<ProjectGlobalLabelDefinitionRealmObjectV1, object>> orderBy = null, 
            OrderMode orderMode = OrderMode.Ascending)
        {
            using var __1 = ProfilerSession?.Profile($"{nameof(EnumerateProjectGlobalLabelDefinitionDataByUserId)}", ProfilerCategory.RealmRawAccess);
            __1?.SetDescription($"{nameof(userId)}={userId}, {nameof(filter)}={filter?.Body.Describe()}, {nameof(orderBy)}={orderBy?.Body.Describe()}");
            
            // The id is unwrapped into a local long, so the lambda below captures a plain value
            // that is compared with the stored long UserId column.
            var userId_ = UserId.UnsafeGetValue(userId);
            return 
                QueryRealm(
                        new Expression<Func<ProjectGlobalLabelDefinitionRealmObjectV1, bool>>[] { x => x.UserId == userId_, filter, ProjectGlobalLabelDefinitionDeletedAtCheck }, 
                        orderBy, 
                        orderMode, 
                        ProjectGlobalLabelDefinitionIdSelector)
                    .Select(x => x.ToData());
        }
        #endregion
        
        #region 定期事件
        
        [NotNull]
        protected ClientRoutineId InsertData([NotNull] RoutineData data)
        {
            using var __1 = ProfilerSession?.Profile("InsertRoutineData", ProfilerCategory.RealmRawAccess);
            __1?.SetDescription($"{nameof(data)}={data}");
            
            // Same id rule as the other inserts: a default RoutineId is replaced with an issued
            // one and written back into data.
            if (data.RoutineId == default(ClientRoutineId))
                data.RoutineId = new ClientRoutineId(IssueAndGetId());
            
            Realm.Add(new RoutineRealmObjectV1
            {
                RoutineId = ClientRoutineId.UnsafeGetValue(data.RoutineId),
                ServerRoutineId = default,
                CreatorUserId = UserId.UnsafeGetValue(data.CreatorUserId),
                RoutineType = (int)data.RoutineType,
                Title = data.Title,
                StartTime = data.StartTime is {} st ? RealmConvert.UserTimeToInt(st) : (int?) default,
                EndTime = data.EndTime is {} et ? RealmConvert.UserTimeToInt(et) : (int?) default,
                IsAllDay = data.IsAllDay,
                TimeZone = data.TimeZone,
                Attributes = (int) data.Attributes,
                Interval = data.Interval,
                RepeatType = (int)data.RepeatType,
                RepeatParameter1 = data.RepeatParameter1,
                RepeatParameter2 = data.RepeatParameter2,
                RepeatStartsOn = data.RepeatStartsOn.UserDateToDateTimeOffset(),
                FinishType = (int)data.FinishType,
                RepeatCount = data.RepeatCount,
                RepeatEndsOn = data.RepeatEndsOn is {} rend ? RealmConvert.UserDateToDateTimeOffset(rend) : (DateTimeOffset?)default,
                ClientCreatedAt = data.ClientCreatedAt.JstClientDateTimeToDateTimeOffset(),
                ClientUpdatedAt = data.ClientUpdatedAt.JstClientDateTimeToDateTimeOffset(),
                ClientDeletedAt = data.ClientDeletedAt is {} cdelat ? RealmConvert.JstClientDateTimeToDateTimeOffset(cdelat) : (DateTimeOffset?)default,
                SynchronizationState = (int) SynchronizationState.NotAdded
            }, update: false);

            // The returned id matches the primary key of the row just added.
            return data.RoutineId;
        }        
        #endregion
    }

}
