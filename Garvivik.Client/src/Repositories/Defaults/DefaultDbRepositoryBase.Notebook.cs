/*
 * Reads and writes the client's local Realm records for notes, notebooks, note folders and
 * projects, converting between the stored RealmObject types and the data types used by callers.
 * Each method opens an optional profiler scope and describes its arguments only when profiling is
 * active. Reads go through the shared QueryRealm, QuerySingleRealm, CountRealm or Realm.Find
 * helpers and, unless asked otherwise, exclude records whose ClientDeletedAt is set. Inserts issue
 * a fresh id when the caller left it at default and mark the record NotAdded. Updates and soft
 * deletes overwrite the client fields in place and mark the record Modified, so both need an open
 * Realm write transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Realms;
using JetBrains.Annotations;
using Garvivik.Client.Diagnostics;
using Garvivik.Shared;
using Garvivik.Shared.Disposables;
using Garvivik.Shared.Linq;

namespace Garvivik.Client.Repositories.Defaults
{
    internal abstract partial class DefaultDbRepositoryBase : IDbRepository, IInboundSyncRepositoryImpl
    {
        #region ノート

        protected IEnumerable<NoteData> EnumerateNoteData(Expression<Func<NoteRealmObjectV1, bool>>? filter = null,
            Expression<Func<NoteRealmObjectV1, object>>? orderBy = null,
            OrderMode orderMode = OrderMode.Ascending, bool ignoreDeleted = true)
        {
            // When ProfilerSession is null, _ is null; a using declaration on a null value simply
            // skips Dispose, so the method still runs without profiling.
            using var _ = ProfilerSession?.Profile("EnumerateNoteData", ProfilerCategory.RealmRawAccess);

            // The description is built only when a scope exists, so Describe is never called on
            // the expressions when profiling is off.
            if (_ != null)
            {
                _.SetDescription("filter=" + filter?.Body.Describe() + ", orderBy=" + orderBy?.Body.Describe());
            }
            
            // With ignoreDeleted true, NoteDeletedAtCheck is added as a further condition next to
            // filter. filter may itself be null, so the array can hold a null entry, and that
            // entry is passed on unchanged.
            var queryExpressions = ignoreDeleted
                ? new[] { filter, NoteDeletedAtCheck }
                : new[] { filter };

            // NoteIdSelector goes to QueryRealm along with orderBy and orderMode. Select is
            // deferred LINQ, so ToData runs only when the caller enumerates, after this method's
            // profiler scope has already been disposed.
            var query = QueryRealm(queryExpressions, orderBy, orderMode, NoteIdSelector)
                .Select(x => x.ToData());
            return query;
        }

        /// <summary>
        /// Every given filter applies, as the search combines its keyword and date conditions.
        /// </summary>
        [System.Runtime.CompilerServices.OverloadResolutionPriority(-1)]
        protected IEnumerable<NoteData> EnumerateNoteData(IEnumerable<Expression<Func<NoteRealmObjectV1, bool>>> filters,
            Expression<Func<NoteRealmObjectV1, object>>? orderBy = null,
            OrderMode orderMode = OrderMode.Ascending, bool ignoreDeleted = true)
            => QueryRealm(ignoreDeleted ? filters.Append(NoteDeletedAtCheck) : filters, orderBy, orderMode, NoteIdSelector).Select(x => x.ToData());

        /// <summary>
        /// Unlike EnumerateNoteData, this method has no ignoreDeleted switch, so deleted notes are
        /// excluded on every call.
        /// </summary>
        protected IEnumerable<NoteData> EnumerateNoteDataByNotebookId(ClientNotebookId notebookId,
            Expression<Func<NoteRealmObjectV1, bool>>? filter = null,
            Expression<Func<NoteRealmObjectV1, object>>? orderBy = null,
            OrderMode orderMode = OrderMode.Ascending)
        {
            using var _ = ProfilerSession?.Profile("EnumerateNoteDataByNotebookId", ProfilerCategory.RealmRawAccess);

            if (_ != null)
            {
                _.SetDescription($@"notebookId={notebookId}, filter={filter?.Body.Describe()}, orderBy={orderBy?.Body.Describe()}");
            }
            
            // The id is unwrapped into a local first, so the expression tree captures a plain
            // value instead of a call to UnsafeGetValue.
            var notebookId_ = ClientNotebookId.UnsafeGetValue(notebookId);
            // The three conditions are the notebook match, the optional filter and the deleted
            // check. For example, notebookId 5 with filter null yields notes with NotebookId == 5
            // that are not deleted, ordered as requested.
            var query = QueryRealm(new[]
                {
                    x => x.NotebookId == notebookId_,
                    filter,
                    NoteDeletedAtCheck
                }, orderBy, orderMode, NoteIdSelector)
                .Select(x => x.ToData());
            return query;
        }

        /// <summary>
        /// Returns null when no note matches; with ignoreDeleted true, a match whose
        /// ClientDeletedAt is set also counts as no match.
        /// </summary>
        protected NoteData? GetNoteDataByAttachmentFileSetIdOrNull(ClientAttachmentFileSetId attachmentFileSetId, bool ignoreDeleted = true)
        {
            using var _ = ProfilerSession?.Profile("GetNoteDataByAttachmentFileSetIdOrNull", ProfilerCategory.RealmRawAccess);
            
            if (_ != null)
            {
                _.SetDescription($@"attachmentFileSetId={attachmentFileSetId}");
            }
            
            long? attachmentFileSetId_ = ClientAttachmentFileSetId.UnsafeGetValue(attachmentFileSetId);
            // The explicit cast is needed because var would otherwise infer a plain Func delegate,
            // not an Expression tree that the query helpers accept.
            var filter = (Expression<Func<NoteRealmObjectV1, bool>>) (x => x.AttachmentFileSetId == attachmentFileSetId_);
            var queryExpressions = ignoreDeleted ? new[] { filter, NoteDeletedAtCheck } : new[] { filter };
            // The ?. operator returns null without calling ToData when QuerySingleRealm finds
            // nothing.
            var query = QuerySingleRealm(queryExpressions, false)?.ToData();
            return query;
        }

        /// <summary>
        /// ノートデータの個数を取得します。
        /// </summary>
        /// <param name="filter">フィルタ</param>
        protected int CountNoteData(Expression<Func<NoteRealmObjectV1, bool>>? filter = null)
        {
            using var _ = ProfilerSession?.Profile("CountNoteData", ProfilerCategory.RealmRawAccess);
            
            if (_ != null)
            {
                // Unlike the Enumerate methods, this description uses the expression's own
                // ToString rather than Describe on its body.
                _.SetDescription($@"filter={filter}");
            }
            
            // Deleted notes are never counted, because NoteDeletedAtCheck is passed along with
            // filter on every call.
            return CountRealm(filter, NoteDeletedAtCheck);
        }

        #endregion

        #region ノートブック

        /// <summary>
        /// 与えられたノートブックデータを挿入します。
        /// </summary>
        protected ClientNotebookId InsertData([NotNull] NotebookData data)
        {
            // Unlike the enumeration methods, this method has no blank line between the profiler
            // scope and the description check.
            using var _ = ProfilerSession?.Profile("InsertNotebookData", ProfilerCategory.RealmRawAccess);
            if (_ != null)
            {
                _.SetDescription($"data={data}");
            }
            {
                // 与えられたIDを発行しているIDの情報と同期する。
                if (data.NotebookId == default)
                {
                    // A default id is replaced by a newly issued one, and the new id is written
                    // back into the caller's data object. After the call, the caller's object and
                    // the return value hold the same id.
                    data.NotebookId = new ClientNotebookId(IssueAndGetId());
                }
            }

            // Realm.Add needs an open write transaction. Because Find looks records up by this id
            // as the primary key, adding a second record with an id that already exists fails
            // instead of overwriting the first. ServerNotebookId starts as null and the state
            // starts as NotAdded for every local insert.
            Realm.Add(new NotebookRealmObjectV1
            {
                NotebookId = ClientNotebookId.UnsafeGetValue(data.NotebookId),
                ServerNotebookId = null,
                NoteFolderId = ClientNoteFolderId.UnsafeGetValue(data.NoteFolderId),
                Name = data.Name,
                Attributes = (int) data.Attributes,
                ClientCreatedAt = data.ClientCreatedAt.JstClientDateTimeToDateTimeOffset(),
                ClientUpdatedAt = data.ClientUpdatedAt.JstClientDateTimeToDateTimeOffset(),
                ClientDeletedAt = data.ClientDeletedAt?.JstClientDateTimeToDateTimeOffset(),
                SynchronizationState = (int) SynchronizationState.NotAdded,
            });
            // The returned id is the caller's id when it was not default, and the issued id
            // otherwise.
            return data.NotebookId;
        }

        /// <summary>
        /// 与えられたノートブックデータを更新します。
        /// </summary>
        protected void UpdateData([NotNull] NotebookData data, bool insertIfNotExists = false)
        {
            using var _ = ProfilerSession?.Profile("UpdateNotebookData", ProfilerCategory.RealmRawAccess);
            if (_ != null)
            {
                _.SetDescription($"data={data}, insertIfNotExists={insertIfNotExists}");
            }
            // The lookup is by primary key. The managed object it returns is edited in place
            // below, so no second Add is needed.
            var real = Realm.Find<NotebookRealmObjectV1>(ClientNotebookId.UnsafeGetValue(data.NotebookId));
            if (real == null)
            {
                // A missing record either throws ArgumentException or is inserted. The insert path
                // leaves the state at NotAdded rather than Modified.
                if (!insertIfNotExists)
                    throw new ArgumentException($"{data.NotebookId} が見つかりませんでした。");
                InsertData(data);
                return;
            }

            // Every client field is copied from data, including ClientDeletedAt, so passing a null
            // ClientDeletedAt clears an earlier soft delete. ServerNotebookId is not changed.
            real.NoteFolderId = ClientNoteFolderId.UnsafeGetValue(data.NoteFolderId);
            real.Name = data.Name;
            real.Attributes = (int) data.Attributes;
            real.ClientCreatedAt = data.ClientCreatedAt.JstClientDateTimeToDateTimeOffset();
            real.ClientUpdatedAt = data.ClientUpdatedAt.JstClientDateTimeToDateTimeOffset();
            real.ClientDeletedAt = data.ClientDeletedAt?.JstClientDateTimeToDateTimeOffset();
            // The record is marked Modified whatever state it had before this update.
            real.SynchronizationState = (int) SynchronizationState.Modified;
        }

        /// <summary>
        /// ノートブックを削除します。
        /// </summary>
        protected void DeleteNotebook(ClientNotebookId id, JstClientDateTime updatedAt)
        {
            using var _ = ProfilerSession?.Profile("DeleteNotebook", ProfilerCategory.RealmRawAccess);
            if (_ != null)
            {
                _.SetDescription($"id={id}, updatedAt={updatedAt}");
            }
            
            var data = Realm.Find<NotebookRealmObjectV1>(ClientNotebookId.UnsafeGetValue(id));
            // A missing or already deleted notebook is left as is. A second call therefore keeps
            // the first deletion time and does not mark the record Modified again.
            if (data == null || data.ClientDeletedAt != null)
                return;

            // The record is soft-deleted, not removed. ClientUpdatedAt and ClientDeletedAt get the
            // same instant, and the record stays in the store so the Modified state can be picked
            // up.
            var dt = updatedAt.JstClientDateTimeToDateTimeOffset();
            data.ClientUpdatedAt = dt;
            data.ClientDeletedAt = dt;
            data.SynchronizationState = (int) SynchronizationState.Modified;
        }

        /// <summary>
        /// ノートブックデータを取得します。
        /// </summary>
        protected NotebookData? GetNotebookDataOrNull(ClientNotebookId id, bool nullIfDeleted = true)
        {
            using var _ = ProfilerSession?.Profile("GetNotebookDataOrNull", ProfilerCategory.RealmRawAccess);
            if (_ != null)
            {
                _.SetDescription($"id={id}, nullIfDeleted={nullIfDeleted}");
            }
            
            // With nullIfDeleted false, soft-deleted notebooks are still returned, which lets
            // callers read records that other queries hide.
            var real = Realm.Find<NotebookRealmObjectV1>(ClientNotebookId.UnsafeGetValue(id));
            // Returns null both for a missing id and, when nullIfDeleted is true, for a deleted
            // notebook.
            if (real == null || (nullIfDeleted && real.ClientDeletedAt != null))
                return null;
            return real.ToData();
        }
        
        /// <summary>
        /// ノートブックデータを取得します。
        /// </summary>
        [NotNull]
        protected NotebookData GetNotebookData(ClientNotebookId id, bool throwIfDeleted = true) =>
            GetNotebookDataOrNull(id, throwIfDeleted) ?? throw new ArgumentException($"{id} が見つかりませんでした。"); 
        
        /// <summary>
        /// The expression is built on first access and cached in a static field through ??=.
        /// Comparing against default(DateTimeOffset?) matches only records whose ClientDeletedAt is
        /// null, meaning records that were never deleted.
        /// </summary>
        private static Expression<Func<NotebookRealmObjectV1, bool>> NotebookDeletedAtCheck =>
            _notebookDeletedAtCheck ??= x => x.ClientDeletedAt == default(DateTimeOffset?);

        /// <summary>
        /// Gives QueryRealm the notebook's primary key column, in the same way NoteIdSelector
        /// serves the note queries.
        /// </summary>
        private static Expression<Func<NotebookRealmObjectV1, long>> NotebookIdSelector =>
            _notebookIdSelector ??= x => x.NotebookId;

        protected IEnumerable<NotebookData> EnumerateNotebookData(Expression<Func<NotebookRealmObjectV1, bool>>? filter = null,
            Expression<Func<NotebookRealmObjectV1, object>>? orderBy = null,
            OrderMode orderMode = OrderMode.Ascending, bool ignoreDeleted = true)
        {
            using var _ = ProfilerSession?.Profile("EnumerateNotebookData", ProfilerCategory.RealmRawAccess);

            if (_ != null)
            {
                _.SetDescription("filter=" + filter?.Body.Describe() + ", orderBy=" + orderBy?.Body.Describe());
            }
            
            // As with notes, the deleted check is added only when ignoreDeleted is true, and a
            // null filter stays in the array.
            var queryExpressions = ignoreDeleted
                ? new[] { filter, NotebookDeletedAtCheck }
                : new[] { filter };
            var query = QueryRealm(queryExpressions, orderBy, orderMode, NotebookIdSelector)
                .Select(x => x.ToData());
            return query;
        }

        #endregion

        #region ノートフォルダ

        /// <summary>
        /// 与えられたノートフォルダデータを挿入します。
        /// </summary>
        protected ClientNoteFolderId InsertData([NotNull] NoteFolderData data)
        {
            // Folder insertion follows the same steps as notebook insertion: issue an id if it is
            // default, write it back into data, then add a NotAdded record with no server id.
            using var _ = ProfilerSession?.Profile("InsertNoteFolderData", ProfilerCategory.RealmRawAccess);
            if (_ != null)
            {
                _.SetDescription($"data={data}");
            }
            {
                // 与えられたIDを発行しているIDの情報と同期する。
                if (data.NoteFolderId == default)
                {
                    // The issued id replaces the default in the caller's NoteFolderData, so later
                    // use of that object refers to the stored record.
                    data.NoteFolderId = new ClientNoteFolderId(IssueAndGetId());
                }
            }

            Realm.Add(new NoteFolderRealmObjectV1
            {
                NoteFolderId = ClientNoteFolderId.UnsafeGetValue(data.NoteFolderId),
                ServerNoteFolderId = null,
                Name = data.Name,
                Attributes = (int) data.Attributes,
                ClientCreatedAt = data.ClientCreatedAt.JstClientDateTimeToDateTimeOffset(),
                ClientUpdatedAt = data.ClientUpdatedAt.JstClientDateTimeToDateTimeOffset(),
                ClientDeletedAt = data.ClientDeletedAt?.JstClientDateTimeToDateTimeOffset(),
                SynchronizationState = (int) SynchronizationState.NotAdded,
            });
            return data.NoteFolderId;
        }

        /// <summary>
        /// 与えられたノートフォルダデータを更新します。
        /// </summary>
        protected void UpdateData([NotNull] NoteFolderData data, bool insertIfNotExists = false)
        {
            using var _ = ProfilerSession?.Profile("UpdateNoteFolderData", ProfilerCategory.RealmRawAccess);
            if (_ != null)
            {
                _.SetDescription($"data={data}, insertIfNotExists={insertIfNotExists}");
            }
            
            // If the id is not found, the method throws unless insertIfNotExists is true, in which
            // case it inserts instead.
            var real = Realm.Find<NoteFolderRealmObjectV1>(ClientNoteFolderId.UnsafeGetValue(data.NoteFolderId));
            if (real == null)
            {
                if (!insertIfNotExists)
                    throw new ArgumentException($"{data.NoteFolderId} が見つかりませんでした。");
                InsertData(data);
                return;
            }

            // All client fields are overwritten, including ClientDeletedAt. ServerNoteFolderId is
            // left unchanged.
            real.Name = data.Name;
            real.Attributes = (int) data.Attributes;
            real.ClientCreatedAt = data.ClientCreatedAt.JstClientDateTimeToDateTimeOffset();
            real.ClientUpdatedAt = data.ClientUpdatedAt.JstClientDateTimeToDateTimeOffset();
            real.ClientDeletedAt = data.ClientDeletedAt?.JstClientDateTimeToDateTimeOffset();
            real.SynchronizationState = (int) SynchronizationState.Modified;
        }

        /// <summary>
        /// Cached through ??= like NotebookDeletedAtCheck; it matches folders whose ClientDeletedAt
        /// is null.
        /// </summary>
        private static Expression<Func<NoteFolderRealmObjectV1, bool>> NoteFolderDeletedAtCheck =>
            _noteFolderDeletedAtCheck ??= x => x.ClientDeletedAt == default(DateTimeOffset?);

        private static Expression<Func<NoteFolderRealmObjectV1, long>> NoteFolderIdSelector =>
            _noteFolderIdSelector ??= x => x.NoteFolderId;

        protected IEnumerable<NoteFolderData> EnumerateNoteFolderData(Expression<Func<NoteFolderRealmObjectV1, bool>>? filter = null,
            Expression<Func<NoteFolderRealmObjectV1, object>>? orderBy = null,
            OrderMode orderMode = OrderMode.Ascending, bool ignoreDeleted = true)
        {
            using var _ = ProfilerSession?.Profile("EnumerateNoteFolderData", ProfilerCategory.RealmRawAccess);

            if (_ != null)
            {
                _.SetDescription("filter=" + filter?.Body.Describe() + ", orderBy=" + orderBy?.Body.Describe());
            }
            
            var queryExpressions = ignoreDeleted
                ? new[] { filter, NoteFolderDeletedAtCheck }
                : new[] { filter };
            // Results are projected lazily to NoteFolderData through ToData when the caller
            // enumerates.
            var query = QueryRealm(queryExpressions, orderBy, orderMode, NoteFolderIdSelector)
                .Select(x => x.ToData());
            return query;
        }
        #endregion
        
        #region プロジェクト
        /// <summary>
        /// 与えられたプロジェクトデータを挿入します。
        /// </summary>
        protected ClientProjectId InsertData([NotNull] ProjectData data)
        {
            using var _ = ProfilerSession?.Profile("InsertProjectData", ProfilerCategory.RealmRawAccess);
            if (_ != null)
            {
                _.SetDescription($"data={data}");
            }
            {
                // 与えられたIDを発行しているIDの情報と同期する。
                if (data.ProjectId == default)
                {
                    // A default ProjectId is replaced with a newly issued id, which is also
                    // written back into the caller's object.
                    data.ProjectId = new ClientProjectId(IssueAndGetId());
                }
            }

            // ProjectFolderId is unwrapped through AnyOfObjectId<ClientProjectFolderId,
            // ClientProjectId>, the color is stored as an int through ColorToInt, and FinishedAt
            // stays null when data has none.
            Realm.Add(new ProjectRealmObjectV1
            {
                ProjectId = ClientProjectId.UnsafeGetValue(data.ProjectId),
                ServerProjectId = null,
                ProjectFolderId = AnyOfObjectId<ClientProjectFolderId, ClientProjectId>.UnsafeGetValue(data.ProjectFolderId),
                RootProjectId = ClientProjectId.UnsafeGetValue(data.RootProjectId),
                Name = data.Name,
                DefaultColor = data.DefaultColor.ColorToInt(),
                FinishedAt = data.FinishedAt?.JstClientDateTimeToDateTimeOffset(),
                Attributes = (int) data.Attributes,
                ClientCreatedAt = data.ClientCreatedAt.JstClientDateTimeToDateTimeOffset(),
                ClientUpdatedAt = data.ClientUpdatedAt.JstClientDateTimeToDateTimeOffset(),
                ClientDeletedAt = data.ClientDeletedAt?.JstClientDateTimeToDateTimeOffset(),
                SynchronizationState = (int) SynchronizationState.NotAdded,
            });
            return data.ProjectId;
        }
        
        /// <summary>
        /// 与えられたプロジェクトデータを更新します。
        /// </summary>
        protected void UpdateData([NotNull] ProjectData data, bool insertIfNotExists = false)
        {
            using var _ = ProfilerSession?.Profile("UpdateProjectData", ProfilerCategory.RealmRawAccess);
            if (_ != null)
            {
                _.SetDescription($"data={data}, insertIfNotExists={insertIfNotExists}");
            }
            // A missing project throws ArgumentException unless insertIfNotExists is true, in
            // which case InsertData adds it as NotAdded.
            var real = Realm.Find<ProjectRealmObjectV1>(ClientProjectId.UnsafeGetValue(data.ProjectId));
            if (real == null)
            {
                if (!insertIfNotExists)
                    throw new ArgumentException($"{data.ProjectId} が見つかりませんでした。");
                InsertData(data);
                return;
            }

            // The same conversions as InsertData are used here, so inserted and updated records
            // store their fields in the same form.
            real.ProjectFolderId = AnyOfObjectId<ClientProjectFolderId, ClientProjectId>.UnsafeGetValue(data.ProjectFolderId);
            real.RootProjectId = ClientProjectId.UnsafeGetValue(data.RootProjectId);
            real.Name = data.Name;
            real.DefaultColor = data.DefaultColor.ColorToInt();
            real.FinishedAt = data.FinishedAt?.JstClientDateTimeToDateTimeOffset();
            real.Attributes = (int) data.Attributes;
            real.ClientCreatedAt = data.ClientCreatedAt.JstClientDateTimeToDateTimeOffset();
            real.ClientUpdatedAt = data.ClientUpdatedAt.JstClientDateTimeToDateTimeOffset();
            real.ClientDeletedAt = data.ClientDeletedAt?.JstClientDateTimeToDateTimeOffset();
            real.SynchronizationState = (int) SynchronizationState.Modified; 
        }
        
        /// <summary>
        /// プロジェクトを削除します。
        /// </summary>
        protected void DeleteProject(ClientProjectId id, JstClientDateTime updatedAt)
        {
            using var _ = ProfilerSession?.Profile("DeleteProject", ProfilerCategory.RealmRawAccess);
            if (_ != null)
            {
                _.SetDescription($"id={id}, updatedAt={updatedAt}");
            }
            
            var data = Realm.Find<ProjectRealmObjectV1>(ClientProjectId.UnsafeGetValue(id));
            // As with notebooks, a project that is missing or already deleted is left untouched,
            // so its first deletion time is kept.
            if (data == null || data.ClientDeletedAt != null)
                return;

            // One timestamp is written to both ClientUpdatedAt and ClientDeletedAt, and the record
            // is marked Modified.
            var dt = updatedAt.JstClientDateTimeToDateTimeOffset();
            data.ClientUpdatedAt = dt;
            data.ClientDeletedAt = dt;
            data.SynchronizationState = (int) SynchronizationState.Modified;
        }

        /// <summary>
        /// プロジェクトデータを取得します。
        /// </summary>
        protected ProjectData? GetProjectDataOrNull(ClientProjectId id, bool nullIfDeleted = true)
        {
            using var _ = ProfilerSession?.Profile("GetProjectDataOrNull", ProfilerCategory.RealmRawAccess);
            if (_ != null)
            {
                _.SetDescription($"id={id}, nullIfDeleted={nullIfDeleted}");
            }
            
            var real = Realm.Find<ProjectRealmObjectV1>(ClientProjectId.UnsafeGetValue(id));
            // A deleted project is returned as null only when nullIfDeleted is true; with false,
            // its data is returned with ClientDeletedAt set.
            if (real == null || (nullIfDeleted && real.ClientDeletedAt != null))
                return null;
            return real.ToData();
        }
        #endregion
    }
}
