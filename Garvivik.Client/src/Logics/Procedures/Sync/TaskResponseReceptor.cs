/*
 * Maps a task response's parent and root server IDs to local task IDs, returning a failure that
 * names the field when a lookup finds nothing. It also clears a duplicate attachment set from any
 * other local task. For a top-level task it afterwards points RootTaskId at the task itself and
 * records the server ID with the Synchronized state.
 */
using Garvivik.Client.Repositories;
using Garvivik.Shared.Responses.Synchronization;
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public class TaskResponseReceptor : TaskResponseReceptorBase
    {
        public TaskResponseReceptor(UserId userId, [NotNull] IOutboundSyncRepositoryImpl repository)
            : base(userId, repository) { }

        protected override OperationResult<ClientTaskId?> ResolveParentTaskIdOrNull(TaskResponse response)
        {
            // Having no parent counts as success with a null ID, which is kept apart from a lookup
            // that failed.
            if (response.ParentTaskId == null) return OperationResult.Success<ClientTaskId?>(default);

            var retVal = OutboundIdResolver.ResolveServerTaskIdOrNull(response.ParentTaskId.Value, Repository, false);
            // A parent ID that is present but has no local task is a failure, not a null parent.
            if (retVal == null) return OperationResult.Failure<ClientTaskId?>("ID resolving failed: ParentTaskId");
            return OperationResult.Success<ClientTaskId?>(retVal);
        }

        protected override OperationResult<ClientTaskId> ResolveRootTaskIdOrNull(TaskResponse response)
        {
            // Level 0 marks a top-level task. Its root is returned as the default ID here, and
            // PostProcess later sets it to the task's own ID.
            if (response.HierarchicalLevel == 0)
            {
                return OperationResult.Success<ClientTaskId>(default);
            }

            // Tasks below the top level must resolve their root; for example, a level-2 task whose
            // root has no local match fails here.
            var rootTaskId = OutboundIdResolver.ResolveServerTaskIdOrNull(response.RootTaskId, Repository, false);
            if (rootTaskId == null)
            {
                return OperationResult.Failure<ClientTaskId>("ID resolving failed: RootTaskId");
            }

            return OperationResult.Success(rootTaskId.Value);
        }


        protected override TaskData CorrectUpdatedDataOrNull(TaskData updatedData, TaskResponse response, TaskData originalData)
        {
            // Without an attachment set nothing can collide, so the data passes through unchanged.
            if (updatedData.AttachmentFileSetId == null) return updatedData;

            // NOTE: TaskData を参照するのは「Update 直前に指定されているローカルデータ」であり「Updateの結果、ローカルデータに保存されるデータ」では無い。
            // NOTE: そもそもからして、Writer 側で Update(upatedData) する前の状態なので。
            // NOTE: 今回は、Update 直後の、ローカルのデータを参照したいので、新しく生成して取得する。
            var gotData = Repository.GetTaskDataByAttachmentFileSetIdOrNull(updatedData.AttachmentFileSetId.Value, false);
            if (gotData == null) return updatedData;
            // The holder is this same task, so there is no conflict.
            if (gotData.TaskId == updatedData.TaskId) return updatedData;

            // NOTE: アタッチメントセットの重複を解消する為に、自身が持つアタッチメントセットIDを解除する
            gotData.AttachmentFileSetId = null;
            // Only the other task is written; updatedData itself is returned unmodified.
            Repository.Update(gotData);

            return updatedData;
        }

        /// <summary>
        /// Does nothing for tasks below level 0.
        /// </summary>
        protected override void PostProcess(TaskData updatedData, TaskResponse response, TaskData originalData)
        {
            // NOTE: RootTaskId のセルフレファレンスの問題があるので、ここも実行のタイミングをどう解決するか。
            // 暫定対応として、この処理を挟んでおく。
            if (response.HierarchicalLevel == 0)
            {
                // Fills in the root left as default by ResolveRootTaskIdOrNull, then saves the
                // record.
                updatedData.RootTaskId = updatedData.TaskId;
                Repository.Update(updatedData);
                // Stores the response's TaskId as the server ID of this local task and marks it
                // Synchronized.
                Repository.UpdateTaskServerIdAndSynchronizationState(updatedData.TaskId, response.TaskId, SynchronizationState.Synchronized);
            }
        }
    }
}
