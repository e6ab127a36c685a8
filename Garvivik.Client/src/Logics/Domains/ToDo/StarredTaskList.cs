/*
 * Builds and maintains the starred list, grouped by project. Starred tasks that are still
 * available and starred routines are merged per project, and the projects are sorted. Routine
 * bundles are filtered so that only starred anomalies, or ones kept after being unstarred, appear.
 * A routine can be listed under every project its anomalies belong to, and OnSetStar records
 * unstarred routine repeat orders that this filtering later keeps.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using Garvivik.Client.Logics.Procedures.ToDo;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using JetBrains.Annotations;

namespace Garvivik.Client.Logics.Domains.ToDo
{
    /// <summary>
    /// スター付き一覧画面のタスクリストの状態を制御します。
    /// </summary>
    public class StarredTaskList : TaskListBase<ProjectData>
    {
        public override IEqualityComparer<ProjectData> KeyComparer => ProjectComparer;

        /// <summary>
        /// Passes null for the four leading arguments of the wider CreateTask overload; an
        /// unstarred result is returned as null and not added, since it does not belong on this
        /// list.
        /// </summary>
        public override ITaskListItem CreateTask(string title, bool isStarred)
        {
            var task = CreateTask(null, null, null, null, title, isStarred);

            if (!task.IsStarred) {
                return null;
            }

            Items.Add(task.Project, task);
            return task;
        }

        protected override IndexedLookupBase<ProjectData, ITaskListItem> GetInitialData()
        {
            return new IndexedLookupWithoutEmptyKey<ProjectData, ITaskListItem>(GetItems());
        }

        [NotNull]
        private SortedList<ProjectData, List<ITaskListItem>> GetItems()
        {
            var now = Now.ClientDateTime;

            using var repo = DbRepositories.TaskList();
            // These caches go to every IsAvailableTask call along with ID lookups into this same
            // repository.
            var taskCache = new Dictionary<ClientTaskId, TaskData>();
            var projectCache = new Dictionary<ClientProjectId, ProjectData>();

            var taskBundles = repo.GetTasksStarred(x =>
                TaskHelper.IsAvailableTask(x, now, taskCache, projectCache,
                    id => repo.GetTaskByIdOrNull(id), id => repo.GetProjectByIdOrNull(id), keepUntilNextMidnight: true));

            var routineBundles = repo.GetRoutinesStarred(Now.ClientDateTime);

            var availableTaskItemsByProject = taskBundles
                .Select(x => DefaultTaskListItem.FromDataBundle(UserId, x))
                .ToLookup(x => x.Project, ProjectComparer);

            var routineProjects = routineBundles
                .SelectMany(x => GetKeys(x))
                .Distinct(ProjectComparer);

            // Projects come from both starred tasks and routine keys, so a project that has only
            // routines still gets a bucket, and ToLookup yields an empty sequence for a project
            // with no tasks.
            var items = availableTaskItemsByProject
                .Select(x => x.Key)
                .Union(routineProjects, ProjectComparer)
                .ToSortedList(x => x, project => GetList(project), SortComparers.Project);

            return items;

            [NotNull]
            List<ITaskListItem> GetList([NotNull] ProjectData project)
            {
                // Each routine bundle is passed with the current project to GetRoutineItemGroup,
                // and the groups are merged with that project's task items.
                var routineBundleGroups = routineBundles
                    .Select(x => GetRoutineItemGroup(x, project, now));

                return MergeAndSort(availableTaskItemsByProject[project], routineBundleGroups).ToList();
            }
        }

        protected override TaskListRoutineDataBundle GetByRoutineIdOrNull(ClientRoutineId routineId)
        {
            TaskListRoutineDataBundle bundle;

            using (var repo = DbRepositories.TaskList()) {
                bundle = repo.GetRoutineBundleOrNull(routineId);
            }

            if (bundle == null) {
                return null;
            }

            // Routine items are produced only when the routine itself is starred.
            var canGenerateRoutineItem = bundle.Preference?.IsStarred == true;

            // Read as (routine starred and anomaly has no star setting of its own) or anomaly
            // starred or its repeat order is kept.
            var starredAnomalies = bundle.AnomalyTasks.Where(x =>
                canGenerateRoutineItem && (x.Preference?.IsStarred is null)
           || x.Preference?.IsStarred == true
           || IsKeepRepeatOrder(routineId, x.AnomalyRoutine.RepeatOrder))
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
                starredAnomalies,
                bundle.AnomalyRepeatOrders,
                bundle.HasAttachment,
                bundle.HasReminder);
        }

        /// <summary>
        /// Keys are the projects of the routine and of each anomaly, with nulls dropped and
        /// duplicates merged, so one routine can appear under several projects.
        /// </summary>
        protected override IEnumerable<ProjectData> GetKeys(TaskListRoutineDataBundle bundle)
            => bundle.AnomalyTasks.Select(x => x.Project).Concat(new[] { bundle.Project }).WhereNotNull().Distinct(ProjectComparer);

        protected override bool IsMatchForKey(IRoutineTaskListItem item, ProjectData projectData)
            => ProjectComparer.Equals(item.Project, projectData);

        protected override bool IsMatchForKey(TaskListRoutineDataBundle bundle, ProjectData projectData)
        {
            // A bundle without a project never matches any key.
            if (bundle.Project == null) {
                return false;
            }

            return ProjectComparer.Equals(bundle.Project, projectData);
        }

        protected override void OnSetStar(ITaskListItem item, bool isStarred)
        {
            base.OnSetStar(item, isStarred);

            // 選択を解除した場合のみ退避しておく
            if (isStarred) {
                return;
            }

            if (!(item is IRoutineTaskListItem ri)) {
                return;
            }

            // Only unstarring a routine item records its repeat order, which GetByRoutineIdOrNull
            // checks through IsKeepRepeatOrder to keep that anomaly on the list.
            AddKeepRepeatOrder(ri.RoutineId, ri.RepeatOrder);
        }
    }
}
