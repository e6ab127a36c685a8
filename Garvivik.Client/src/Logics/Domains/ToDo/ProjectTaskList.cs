/*
 * Builds the task list of one project as a single group under the key Unit.Default. The initial
 * load uses one repository session to read the project's available tasks and its routine bundles,
 * turns each bundle into a routine item group and merges everything with MergeAndSort. The key
 * methods all return or match Unit, so every routine item lands in that one group. FinishProject
 * marks the project finished in a transaction, then refreshes the calendar's objects and sets.
 */
using Garvivik.Client.Logics.Procedures.ToDo;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Collections.Generic;
using Garvivik.Shared.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;

namespace Garvivik.Client.Logics.Domains.ToDo
{
    public class ProjectTaskList : SortableTaskList
    {
        private readonly ClientProjectId _projectId;

        /// <summary>
        /// Every Unit key compares equal, so the list only ever has one group.
        /// </summary>
        public override IEqualityComparer<Unit> KeyComparer { get; } = new AdHocEqualityComparer<Unit>(
            (_, __) => true,
            x => x.GetHashCode());

        public ProjectTaskList(ClientProjectId projectId)
        {
            _projectId = projectId;
        }

        public ProjectData GetProject()
        {
            using (var repo = DbRepositories.TaskList())
            {
                return repo.GetProjectByIdOrNull(_projectId);
            }
        }

        public override ITaskListItem CreateTask(string title, bool isStarred)
        {
            var project = GetProject();
            // No tasks are created in a missing or restricted project; callers get null.
            if (project == null || project.Attributes.HasFlag(ProjectAttributes.Restricted))
            {
                return null;
            }

            // The project id is given and no label.
            var newItem = CreateTask(_projectId, null, default, default, title, isStarred);

            // Every item goes under the single Unit.Default key.
            Items.Add(Unit.Default, newItem);

            return newItem;
        }

        protected override List<ITaskListItem> GetInitialDataCore()
        {
            // 現在日時はキャッシュ
            var now = Now.ClientDateTime;

            using (var repo = DbRepositories.TaskList())
            {
                // TaskData と ProjectData はキャッシュ（これを一回のロード中毎回参照すると重いため）
                var taskCache = new Dictionary<ClientTaskId, TaskData>();
                var projectCache = new Dictionary<ClientProjectId, ProjectData>();

                // The caches are shared across all predicate calls in this one load, so repeated
                // task or project lookups go to the repository once.
                var tasks = repo.GetTasksByProjectId(
                    _projectId,
                    x => TaskHelper.IsAvailableTask(
                        x,
                        now,
                        taskCache,
                        projectCache,
                        id => repo.GetTaskByIdOrNull(id),
                        id => repo.GetProjectByIdOrNull(id),
                        true));

                var routineBundles = repo.GetRoutineTasksByProjectId(_projectId, Now.ClientDateTime);

                var taskItems = tasks
                    .Select(x => DefaultTaskListItem.FromDataBundle(UserId, x));

                var itemGroups = routineBundles
                    .Select(x => GetRoutineItemGroup(x, Unit.Default, now));

                // ToList runs the lazy selections while the repository is still open.
                return MergeAndSort(taskItems, itemGroups).ToList();
            }
        }

        protected override TaskListRoutineDataBundle GetByRoutineIdOrNull(ClientRoutineId routineId)
        {
            TaskListRoutineDataBundle bundle;
            using (var repo = DbRepositories.TaskList())
            {
                bundle = repo.GetRoutineBundleOrNull(routineId);
            }
            if (bundle == null)
            {
                return null;
            }

            // A routine generates its own items here only when its project id equals this
            // project's.
            var canGenerateRoutineItem = bundle.Project?.ProjectId == _projectId;

            // このプロジェクトのものだけを取り出しておく
            var anomalyTasks = bundle.AnomalyTasks
                .Where(x =>
                {
                    // ルーティン自体がこのプロジェクトのものなら、プロジェクト未指定のものも含める
                    if (canGenerateRoutineItem && x.AnomalyTask.ProjectId == null)
                    {
                        // For example, a routine in this project with an anomaly task that has no
                        // project of its own keeps that task.
                        return true;
                    }

                    // An anomaly task with its own project is kept only if that project is this
                    // one. This holds even when the routine belongs elsewhere, so a task moved
                    // into this project still shows up.
                    return x.AnomalyTask.ProjectId == _projectId;
                })
                .ToArray();

            return new TaskListRoutineDataBundle(
                canGenerateRoutineItem,
                bundle.Routine,
                bundle.RoutineTask,
                bundle.Labels,
                bundle.Preference,
                bundle.Position,
                bundle.Project,
                bundle.StatusesByRepeatOrder.Values.ToArray(),
                anomalyTasks,
                bundle.AnomalyRepeatOrders,
                bundle.HasAttachment,
                bundle.HasReminder);
        }

        protected override IEnumerable<Unit> GetKeys(TaskListRoutineDataBundle bundle)
        {
            return EnumerableEx.Return(Unit.Default);
        }

        protected override bool IsMatchForKey(IRoutineTaskListItem item, Unit key) => true;

        protected override bool IsMatchForKey(TaskListRoutineDataBundle bundle, Unit key) => true;

        /// <summary>
        /// Marks the project finished; the Inbox is left untouched.
        /// </summary>
        public void FinishProject()
        {
            // Inbox の Project の場合は抜ける
            if (_projectId == GarvivikApplication.Current.UserContext.SpecialObjectIds.InboxProjectId) { return; }

            // Both timestamps below use this single clock reading.
            var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;

            using (var repository = DbRepositories.ProjectEditWithTransaction())
            {
                // データ取得
                var project = repository.GetById(_projectId);

                // Inbox の Project の場合に例外を投げる
                // （通常来る想定のパスではないが万一の検知のために念のため）
                if (project.Attributes.HasFlag(ProjectAttributes.Inbox)) { throw new ArgumentException("Inbox の Project は完了できません。", nameof(_projectId)); }

                // データ更新
                project.FinishedAt = now;
                project.ClientUpdatedAt = now;

                // DB 更新
                repository.Update(project);

                // The update is committed only here. An exception earlier, such as the Inbox
                // check, means this line and the calendar refresh below are never reached.
                repository.CompleteTransaction();
            }

            // カレンダーの Object を Clean する
            GarvivikApplication.Current.Calendar.Objects.Clean();

            // カレンダーの設定を Reload する
            GarvivikApplication.Current.Calendar.CalendarSetItems.Reload();
        }
    }
}
