/*
 * Applies one server sync response for a task to the local store, and returns the written row or
 * null. The method validates the response and resolves four ids in order: project, attachment file
 * set, parent task and root task. Parent and root resolution are abstract, so each subclass
 * defines them. It then loads the local row by the task's server id and writes the response values
 * over it. After the correction hook, it deletes another task that uses the same attachment file
 * set, then inserts or updates the row, marks it synchronized and runs PostProcess. All five
 * rejection paths delete the local task keyed by the response's task id.
 */
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    /// <summary>
    /// 予定同期応答受信処理の抽象クラスです。
    /// </summary>
    public abstract class TaskResponseReceptorBase : SyncResponseReceptorBase<TaskResponse, TaskData>
    {
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="userId">ユーザー識別子。</param>
        /// <param name="repository">リポジトリの実装。</param>
        protected TaskResponseReceptorBase(UserId userId, [NotNull] IOutboundSyncRepositoryImpl repository) : base(userId, repository) { }

        /// <summary>
        /// 同期応答を使用してデータを更新します。失敗した場合は物理削除されます。
        /// </summary>
        /// <param name="response">同期応答。</param>
        /// <returns>同期データを返却します。消去申請がされている等の理由により、不整合が生じた場合は null を返却します。</returns>
        public override TaskData UpdateBySyncResponse([NotNull] TaskResponse response)
        {
            // 同期応答の検証。
            if (!ValidateSyncResponse(response))
            {
                // Each rejection reports its reason, deletes the local task keyed by the
                // response's task id, and returns null before anything is written.
                OnResponseRejecting(response, "Validation failed.");
                Repository.PhysicalDeleteTask(response.TaskId);
                return null;
            }

            // ID の解決。
            var projectId = ResolveProjectIdOrNull(response);
            // Resolution order matters: the first failure ends the method. For example, if the
            // project cannot be mapped, the attachment, parent and root ids are never resolved.
            if (!projectId.IsSucceeded)
            {
                OnResponseRejecting(response, projectId.ErrorMessage);
                Repository.PhysicalDeleteTask(response.TaskId);
                return null;
            }

            // ID の解決。
            var attachmentFileSetId = ResolveAttachmentFileSetIdOrNull(response);
            // This resolution also succeeds when the response has no attachment file set; the
            // value is then null. Only an id that is present but has no local match causes a
            // rejection.
            if (!attachmentFileSetId.IsSucceeded)
            {
                OnResponseRejecting(response, attachmentFileSetId.ErrorMessage);
                Repository.PhysicalDeleteTask(response.TaskId);
                return null;
            }

            // ID の解決。
            var parentTaskId = ResolveParentTaskIdOrNull(response);
            // Parent and root ids come from abstract methods. Whether a missing parent counts as
            // success depends on the subclass. The root result is not nullable, so the stored
            // RootTaskId always holds a resolved id.
            if (!parentTaskId.IsSucceeded)
            {
                OnResponseRejecting(response, parentTaskId.ErrorMessage);
                Repository.PhysicalDeleteTask(response.TaskId);
                return null;
            }

            // ID の解決。
            var rootTaskId = ResolveRootTaskIdOrNull(response);
            if (!rootTaskId.IsSucceeded)
            {
                OnResponseRejecting(response, rootTaskId.ErrorMessage);
                Repository.PhysicalDeleteTask(response.TaskId);
                return null;
            }

            // オリジナル データの取得。
            var originalData = GetOriginalDataOrNull(response, projectId.Value, attachmentFileSetId.Value, parentTaskId.Value, rootTaskId.Value);

            // 更新データの取得。
            var updatedData = originalData?.ShallowClone() ?? new TaskData();
            // The loaded original was found by the response's server task id alone; the resolved
            // ids are passed to GetOriginalDataOrNull only so that overrides can use them. Here
            // the four resolved local ids replace the response's server ids, and all other values
            // are copied from the response as they are.
            updatedData.ProjectId = projectId.Value;
            updatedData.CreatorUserId = response.CreatorUserId;
            updatedData.Title = response.Title;
            updatedData.StartsAt = response.StartsAt;
            updatedData.EndsAt = response.EndsAt;
            updatedData.IsAllDay = response.IsAllDay;
            updatedData.TimeZone = response.TimeZone;
            updatedData.Status = response.Status;
            updatedData.StatusChangedAt = response.StatusChangedAt;
            updatedData.Attributes = response.Attributes;
            updatedData.CalendarColor = response.CalendarColor;
            updatedData.Comment = response.Comment;
            updatedData.Location = response.Location;
            updatedData.AttachmentFileSetId = attachmentFileSetId.Value;
            updatedData.HierarchicalLevel = response.HierarchicalLevel;
            updatedData.ParentTaskId = parentTaskId.Value;
            updatedData.RootTaskId = rootTaskId.Value;
            updatedData.ClientCreatedAt = response.ClientCreatedAt;
            updatedData.ClientUpdatedAt = response.ClientUpdatedAt;
            updatedData.ClientDeletedAt = response.ClientDeletedAt;

            // 更新データの修正。
            updatedData = CorrectUpdatedDataOrNull(updatedData, response, originalData);
            // A null from the correction hook rejects the task after all ids were resolved, so
            // nothing is inserted or updated.
            if (updatedData == null)
            {
                OnResponseRejecting(response, "CorrectUpdatedDataOrNull return null.");
                Repository.PhysicalDeleteTask(response.TaskId);
                return null;
            }

            // ローカル側で削除申請を行う前に異なる端末から削除申請を受信していたら、ローカル側の削除申請IDが新規で発番されているため、
            // ユニークな項目が重複するレコードが作られてしまう。それを防ぐためサーバーとローカル双方の削除申請IDが確定した後に
            // サーバーからの応答と重複する可能性の高いレコードを、重複しないと思われるレコードになるよう修正 (直接物理削除) しておく。
            if (attachmentFileSetId.Value.HasValue)
            {
                // The check runs only when the task has an attachment file set. Example: local
                // task 4 already holds attachment set 8, and the row being written has task id 10
                // with set 8. Task 4 is deleted, so set 8 ends up on a single task. If the found
                // task is 10 itself, nothing is deleted.
                var duplicatableData = Repository.GetTaskDataByAttachmentFileSetIdOrNull(attachmentFileSetId.Value.Value, false);

                if (duplicatableData != null && duplicatableData.TaskId != updatedData.TaskId)
                {
                    // サーバーからの応答と重複する可能性の高いレコードを消去。
                    Repository.PhysicalDeleteTask(duplicatableData.TaskId);
                }
            }

            // データの挿入 / 更新。
            if (originalData == null) // データの挿入。
            {
                // Both branches finish by linking the local task id to the response's server task
                // id and setting the state to Synchronized.
                Repository.Insert(updatedData);

                // 同期で送信されてくる値は、必ずデータベースと同期の取れた値なので、挿入 / 更新に失敗したときを除き、無条件に状態を更新して良い。
                Repository.UpdateTaskServerIdAndSynchronizationState(
                    updatedData.TaskId,
                    response.TaskId,
                    SynchronizationState.Synchronized);

            }
            else // データの更新。
            {
                Repository.Update(updatedData);

                // 同期で送信されてくる値は、必ずデータベースと同期の取れた値なので、挿入 / 更新に失敗したときを除き、無条件に状態を更新して良い。
                Repository.UpdateTaskServerIdAndSynchronizationState(
                    updatedData.TaskId,
                    response.TaskId,
                    SynchronizationState.Synchronized);
            }

            // 更新データの更新後処理。
            PostProcess(updatedData, response, originalData);

            // The corrected row is returned after PostProcess. A null return always means one of
            // the rejection paths ran.
            return updatedData;
        }

        /// <summary>
        /// 受信した同期応答に対応するローカル データを取得します。
        /// </summary>
        /// <param name="response">サーバーからの同期応答。</param>
        /// <param name="projectId">ID の解決に成功した <see cref="TaskResponse.ProjectId"/> をローカル側プロジェクト識別子に変換したもの。</param>
        /// <param name="attachmentFileSetId">ID の解決に成功した <see cref="TaskResponse.AttachmentFileSetId"/> をローカル側添付ファイル セット識別子に変換したもの。</param>
        /// <param name="parentTaskId">ID の解決に成功した <see cref="TaskResponse.ParentTaskId"/> をローカル側予定識別子に変換したもの。</param>
        /// <param name="rootTaskId">ID の解決に成功した <see cref="TaskResponse.RootTaskId"/> をローカル側予定識別子に変換したもの。</param>
        /// <returns></returns>
        protected virtual TaskData GetOriginalDataOrNull([NotNull] TaskResponse response, ClientProjectId projectId,
            ClientAttachmentFileSetId? attachmentFileSetId, ClientTaskId? parentTaskId, ClientTaskId rootTaskId)
        {
            // サーバー識別子からローカル データを取得。
            return Repository.GetTaskDataOrNull(response.TaskId, false);
        }

        /// <summary>
        /// <see cref="TaskResponse.ProjectId"/> をローカル識別子に変換し、<see cref="OperationResult"/> を返却します。
        /// </summary>
        /// <param name="response">同期応答。</param>
        /// <returns>変換結果。</returns>
        [NotNull]
        protected virtual OperationResult<ClientProjectId> ResolveProjectIdOrNull([NotNull] TaskResponse response)
        {
            // An unmatched server project id gives a failure with a fixed message, which
            // UpdateBySyncResponse uses as the rejection reason.
            var id = OutboundIdResolver.ResolveServerProjectIdOrNull(response.ProjectId, Repository, false);
            if (!id.HasValue)
                return OperationResult.Failure<ClientProjectId>("ID resolving failed: ProjectId");
            return OperationResult.Success(id.Value);
        }

        /// <summary>
        /// <see cref="TaskResponse.AttachmentFileSetId"/> をローカル識別子に変換し、<see cref="OperationResult"/> を返却します。
        /// </summary>
        /// <param name="response">同期応答。</param>
        /// <returns>変換結果。</returns>
        [NotNull]
        protected virtual OperationResult<ClientAttachmentFileSetId?> ResolveAttachmentFileSetIdOrNull([NotNull] TaskResponse response)
        {
            // An absent attachment id succeeds with a null value. Example: a task without
            // attachments gets a null AttachmentFileSetId and skips the duplicate check.
            if (!response.AttachmentFileSetId.HasValue)
                return OperationResult.Success<ClientAttachmentFileSetId?>(default);
            // A present id that has no local match fails, and that failure rejects the whole task.
            var id = OutboundIdResolver.ResolveServerAttachmentFileSetIdOrNull(response.AttachmentFileSetId.Value, Repository, false);
            if (!id.HasValue)
                return OperationResult.Failure<ClientAttachmentFileSetId?>("ID resolving failed: AttachmentFileSetId");
            return OperationResult.Success<ClientAttachmentFileSetId?>(id.Value);
        }

        /// <summary>
        /// 親予定ID をローカル ID へ変換します。
        /// </summary>
        /// <param name="response">同期応答。</param>
        /// <returns>変換結果。</returns>
        [NotNull]
        protected abstract OperationResult<ClientTaskId?> ResolveParentTaskIdOrNull([NotNull] TaskResponse response);

        /// <summary>
        /// ルート予定ID をローカル ID へ変換します。
        /// </summary>
        /// <param name="response">同期応答。</param>
        /// <returns>変換結果。</returns>
        [NotNull]
        protected abstract OperationResult<ClientTaskId> ResolveRootTaskIdOrNull([NotNull] TaskResponse response);
    }
}
