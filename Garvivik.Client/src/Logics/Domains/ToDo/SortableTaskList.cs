/*
 * Reorders the items of a single-bucket task list by rewriting their stored position rows in the
 * repository. GetInitialData puts the subclass's GetInitialDataCore list under the one Unit key.
 * MoveTo reads that bucket to find the moved item and its target, then renumbers their sibling
 * position rows inside one transaction. IsMatchedPosition links cached list items to stored rows
 * and treats an anomaly item as its original routine; MoveTo uses it both to find existing rows
 * and to locate the target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Reactive;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Client.Logics.Procedures.ToDo;
using JetBrains.Annotations;

namespace Garvivik.Client.Logics.Domains.ToDo
{
    /// <summary>
    /// かんばんビューや検索結果ビューなどの並び替えをサポートする ITaskList です。
    /// </summary>
    public abstract class SortableTaskList : TaskListBase<Unit>
    {
        /// <summary>
        /// Every pair of Unit keys compares as equal, which is enough because the sorted list built
        /// in GetInitialData only ever holds the single Unit.Default key.
        /// </summary>
        private class UnitComparer : IComparer<Unit>
        {
            public int Compare(Unit x, Unit y) => 0;
        }

        /// <summary>
        /// 現在のキャッシュされているデータから初期値となるタスクリストを構築して返します。
        /// </summary>
        /// <returns>現在のキャッシュされているデータから構築した初期値となるタスクリストを返します。</returns>
        [NotNull, ItemNotNull]
        protected abstract List<ITaskListItem> GetInitialDataCore();

        /// <summary>
        /// 指定した <paramref name="sourceId"/> を持つアイテムを <paramref name="targetId"/> の上または下の位置に移動します。
        /// </summary>
        /// <param name="sourceId">移動対象のタスク/ルーチンファミリーのIDを指定します。</param>
        /// <param name="targetId">移動先のタスク/ルーチンファミリーのIDを指定します。</param>
        /// <param name="nextToTarget">
        /// <see langword="true"/> を指定すると <paramref name="sourceId"/> を <paramref name="targetId"/> のすぐ下に移動させます。
        /// <see langword="false"/> を指定すると <paramref name="sourceId"/> を <paramref name="targetId"/> のすぐ上に移動させます。
        /// </param>
        /// <exception cref="ArgumentException">
        /// 指定された <paramref name="sourceId"/> を見つけることができない場合にスローされます。
        /// 指定された <paramref name="targetId"/> を見つけることができない場合にスローされます。
        /// </exception>
        public void MoveTo(TaskFamilyId sourceId, TaskFamilyId targetId, bool nextToTarget)
        {
            // キャッシュ上のアイテムを見つける
            var sourceItem = Items[Unit.Default].FirstOrDefault(x => x.Id == sourceId);

            if (sourceItem == null) {
                Errors.UserDataNotExists("sourceItem");
            }

            var targetItem = Items[Unit.Default].FirstOrDefault(x => x.Id == targetId);

            if (targetItem == null) {
                Errors.UserDataNotExists("targetItem");
            }

            // One timestamp is taken so that every row inserted or updated by this move gets the
            // same client time.
            var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;

            // All inserts and updates below go through this transactional repository, and
            // CompleteTransaction is only reached after the renumbering loop finishes, so an
            // exception thrown before it skips that call.
            using var repo = DbRepositories.TaskListWithTransaction();

            // 移動元が現在の階層以外に移る場合はサポートしません
            if (sourceItem.HierarchicalLevel != targetItem.HierarchicalLevel
                || sourceItem.Parent?.Id != targetItem.Parent?.Id) {
                // Both the level and the parent ID must agree, because positions are fetched per
                // parent task, or per project for root items, and only that one set is renumbered.
                throw new InvalidOperationException("並び替えは同じ階層でのみサポートされてます");
            }

            // 現在の階層の位置データ一式を取得
            var currentPositions = sourceItem.Parent != null
                ? repo.GetPositionsByParentTaskId(sourceItem.Parent.Id.Value.Cast(ClientObjectId.Task))
                : repo.GetRootPositions(sourceItem.Project.ProjectId);

            // 移動元の位置データを検索 (RDB 上にデータがない場合(位置情報の挿入がまだない場合)は null)
            var sourcePositionData = currentPositions
                .FirstOrDefault(x => IsMatchedPosition(x, sourceItem));

            // Rows are renumbered from 1 in Position order with the source left out; with A=1,
            // B=2, C=3, moving C above A gives C=1, A=2, B=3, while moving it below A gives A=1,
            // C=2, B=3.
            var i = 0;

            // 移動元データを除外し、Position プロパティで並び替えた上で、残りのデータにそれぞれ新しい位置を割り当てる
            foreach (var positionData in currentPositions
                .Where(x => sourcePositionData == null || x.UserTaskFamilyPositionId != sourcePositionData.UserTaskFamilyPositionId)
                .OrderBy(x => x.Position))
            {
                i++;

                var position = i;

                // ターゲットを見つけたら
                if (IsMatchedPosition(positionData, targetItem)) {
                    int sourcePosition;

                    // Below the target, the source takes the slot after it; above, the source
                    // takes the target's slot and the target moves down by one, and the extra i++
                    // further on keeps later rows clear of the slot used.
                    if (nextToTarget) {
                        sourcePosition = position + 1;
                    } else {
                        sourcePosition = position;
                        position = sourcePosition + 1;
                    }

                    // 移動元の位置を割り当てる。
                    // 移動元データが存在しない場合(つまり最初から新しいデータを挿入する必要がある場合)はここで挿入する。
                    if (sourcePositionData == null) {
                        // Reached only when the source has no stored row yet, so a new one is
                        // built at the computed slot; if no stored row matches the target, the
                        // source is given no position in this call.
                        var taskFamilyId = sourceItem.Id.Value;
                        var taskFamilyType = sourceItem.Id.Type;

                        // アノマリールーチンは保存する位置情報をオリジナルのルーチンIDに読み替える
                        if (taskFamilyType == TaskFamilyType.Anomaly) {
                            if (!(sourceItem is IRoutineTaskListItem anomaly)) {
                                throw new InvalidOperationException("Type が Anomaly なのに sourceItem が IRoutineTaskListItem ではありません");
                            }

                            // Stored as a routine row under the routine ID, the form that
                            // IsMatchedPosition's Anomaly case looks for when it locates this item
                            // later.
                            taskFamilyId = new AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId>(anomaly.RoutineId);
                            taskFamilyType = TaskFamilyType.Routine;
                        }

                        var id = AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId>.UnsafeGetValue(taskFamilyId);

                        sourcePositionData = new UserTaskFamilyPositionData
                        {
                            UserId = UserId,
                            ProjectId = sourceItem.Project.ProjectId,
                            Position = sourcePosition,
                            TaskFamilyType = taskFamilyType,
                            TaskFamilyId = new AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId>(id),
                            ClientCreatedAt = now,
                            ClientUpdatedAt = now,
                            ClientDeletedAt = null,
                        };

                        repo.Insert(sourcePositionData);
                    } else if (sourcePositionData.Position != sourcePosition) {
                        // 移動元が存在する場合はそのインスタンスの位置を更新する
                        sourcePositionData.Position = sourcePosition;
                        sourcePositionData.ClientUpdatedAt = now;
                        repo.Update(sourcePositionData);
                    }

                    // ターゲットを見つけたらその分カウンターを1つ増やしておく
                    i++;
                }

                // 位置に変更があるときだけ更新するようにする
                if (positionData.Position != position) {
                    // Only rows whose number actually changes are written, so a short move touches
                    // few rows.
                    positionData.Position = position;
                    positionData.ClientUpdatedAt = now;
                    repo.Update(positionData);
                }
            }

            repo.CompleteTransaction();
        }

        /// <summary>
        /// Puts the subclass list in the only bucket, under Unit.Default, the key that MoveTo reads
        /// through Items.
        /// </summary>
        protected override IndexedLookupBase<Unit, ITaskListItem> GetInitialData()
        {
            return new IndexedLookupWithEmptyKey<Unit, ITaskListItem>(
                new SortedList<Unit, List<ITaskListItem>>(new UnitComparer())
                {
                    { Unit.Default, GetInitialDataCore() }
                });
        }

        /// <summary>
        /// Matches a stored row to a list item by family type and ID; a row of another type never
        /// matches.
        /// </summary>
        private bool IsMatchedPosition(UserTaskFamilyPositionData position, ITaskListItem item)
        {
            switch (item.Id.Type) {
            case TaskFamilyType.Normal:
                return position.TaskFamilyType == TaskFamilyType.Normal
                       && position.TaskFamilyId.Cast(ClientObjectId.Task) == item.Id.Value.Cast(ClientObjectId.Task);

            case TaskFamilyType.Routine:
                return position.TaskFamilyType == TaskFamilyType.Routine
                       && position.TaskFamilyId.Cast(ClientObjectId.Routine) == item.Id.Value.Cast(ClientObjectId.Routine);

            // Anomaly items have no rows of their own; they match the routine row that carries
            // their RoutineId, and never match if the item is not an IRoutineTaskListItem.
            case TaskFamilyType.Anomaly:
                return position.TaskFamilyType == TaskFamilyType.Routine
                       && item is IRoutineTaskListItem anomalyTaskItem
                       && position.TaskFamilyId.Cast(ClientObjectId.Routine) == anomalyTaskItem.RoutineId;
            }

            return false;
        }
    }
}
