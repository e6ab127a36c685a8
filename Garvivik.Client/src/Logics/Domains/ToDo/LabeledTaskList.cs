/*
 * Builds the to-do list for one global label, grouped by project. GetItems uses one repository
 * session to load the available tasks that carry the label and the routine bundles for it. It
 * groups those tasks by their project and joins those projects with every project a routine can
 * produce. It then builds one merged, sorted list per project, with the groups ordered by
 * SortComparers.Project. When one routine is reloaded, GetByRoutineIdOrNull keeps only the anomaly
 * tasks this label applies to, and GetKeys and IsMatchForKey map routine data to project groups.
 */
using Garvivik.Client.Logics.Procedures.ToDo;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Garvivik.Client.Logics.Domains.ToDo
{
    public class LabeledTaskList : TaskListBase<ProjectData>
    {
        private readonly ClientProjectGlobalLabelDefinitionId _labelDefinitionId;

        /// <summary>
        /// Project groups are matched with ProjectComparer, so the group keys, the lookup and the
        /// unions below all agree on when two projects are the same.
        /// </summary>
        public override IEqualityComparer<ProjectData> KeyComparer => ProjectComparer;

        public LabeledTaskList(ClientProjectGlobalLabelDefinitionId labelDefinitionId)
        {
            _labelDefinitionId = labelDefinitionId;
        }

        public ProjectGlobalLabelDefinitionData GetLabelDefinition()
        {
            using (var repo = DbRepositories.TaskList())
            {
                return repo.GetLabelDefinitionByIdOrNull(_labelDefinitionId);
            }
        }

        /// <summary>
        /// Returns null and adds nothing when the current plan lacks the ProjectLabels feature.
        /// </summary>
        public override ITaskListItem CreateTask(string title, bool isStarred)
        {
            if (!GarvivikApplication.Current.UserContext.PlanStatus.CurrentPlan.Value.IsEnabled(PlanFeature.ProjectLabels))
            {
                return null;
            }

            // Only the label id is passed; the other leading arguments stay at their defaults.
            var newItem = CreateTask(default, _labelDefinitionId, default, default, title, isStarred);

            // The new item is filed under its own Project, so it joins that project's group.
            Items.Add(newItem.Project, newItem);

            return newItem;
        }

        protected override IndexedLookupBase<ProjectData, ITaskListItem> GetInitialData()
        {
            // 一個も無い Project には空のリストを生成する必要は無いのでそれのハンドリングが出来るように変更
            return new IndexedLookupWithoutEmptyKey<ProjectData, ITaskListItem>(GetItems());
        }

        /// <summary>
        /// Keys are the projects, and each value is that project's tasks merged with its routine
        /// items.
        /// </summary>
        private SortedList<ProjectData, List<ITaskListItem>> GetItems()
        {
            // 現在日時はキャッシュ
            var now = Now.ClientDateTime;

            using (var repo = DbRepositories.TaskList())
            {
                // TaskData と ProjectData はキャッシュ（これを一回のロード中毎回参照すると重いため）
                var taskCache = new Dictionary<ClientTaskId, TaskData>();
                var projectCache = new Dictionary<ClientProjectId, ProjectData>();

                // The availability predicate runs once per candidate task; the shared caches let
                // later calls reuse tasks and projects that earlier calls already fetched.
                var tasks = repo.GetTasksByLabel(
                    _labelDefinitionId,
                    x => TaskHelper.IsAvailableTask(
                        x,
                        now,
                        taskCache,
                        projectCache,
                        id => repo.GetTaskByIdOrNull(id),
                        id => repo.GetProjectByIdOrNull(id),
                        true));

                var routineBundles = repo.GetRoutineTasksByLabel(_labelDefinitionId, Now.ClientDateTime);

                // タスク側の Project でグループ化
                var availableTaskItemsByProject = tasks
                    .Select(x => DefaultTaskListItem.FromDataBundle(UserId, x))
                    .ToLookup(x => x.Project, ProjectComparer);

                // ルーティンタスク側の Project
                var projects = routineBundles
                    .SelectMany(x => GetKeys(x))
                    .Distinct(ProjectComparer);

                // The union gives a group to a project that only routines produce, and
                // ProjectComparer keeps a project found on both sides from appearing twice.
                var keys = availableTaskItemsByProject
                    .Select(x => x.Key)
                    .Union(projects, ProjectComparer);

                // A project that has routine items but no plain tasks gets an empty sequence from
                // the lookup indexer, so MergeAndSort then sees only routine groups.
                return keys
                    .ToSortedList(
                        x => x,
                        project => MergeAndSort(
                            availableTaskItemsByProject[project],
                            routineBundles
                                .Select(bundle => GetRoutineItemGroup(
                                    bundle,
                                    project,
                                    now)))
                                .ToList(),
                        SortComparers.Project);
            }
        }

        /// <summary>
        /// Reloads one routine, or returns null if it no longer exists. The routine may generate
        /// items here only when one of its own labels is this label.
        /// </summary>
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

            var canGenerateRoutineItem = bundle.Labels.Any(x => x.Label.ProjectGlobalLabelDefinitionId == _labelDefinitionId);

            // OverrideLabel が false のもの、またはこのラベルが付いているもののみ取り出す
            var anomalyTasks = bundle.AnomalyTasks
                .Where(x => (canGenerateRoutineItem && !x.AnomalyTask.Attributes.HasFlag(AnomalyTaskAttributes.OverrideLabel))
                    || (x.Labels != null
                        && x.Labels.Any(label => label.Label.ProjectGlobalLabelDefinitionId == _labelDefinitionId)))
                .ToArray();

            // Rebuilds the bundle with the same data, replacing only the generation flag and the
            // filtered anomaly tasks; statuses are passed as an array of the dictionary's values.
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

        /// <summary>
        /// For example, a routine in project A with anomaly tasks in A, B and none yields A and B.
        /// Null projects are dropped and duplicates are removed by ProjectComparer.
        /// </summary>
        protected override IEnumerable<ProjectData> GetKeys(TaskListRoutineDataBundle bundle)
        {
            return bundle.AnomalyTasks
                .Select(x => x.Project)
                .Concat(new[] { bundle.Project })
                .WhereNotNull()
                .Distinct(ProjectComparer);
        }

        protected override bool IsMatchForKey(IRoutineTaskListItem item, ProjectData projectData)
        {
            return ProjectComparer.Equals(item.Project, projectData);
        }

        /// <summary>
        /// A routine bundle without a project never matches any project group.
        /// </summary>
        protected override bool IsMatchForKey(TaskListRoutineDataBundle bundle, ProjectData projectData)
        {
            if (bundle.Project == null)
            {
                return false;
            }

            return ProjectComparer.Equals(bundle.Project, projectData);
        }
    }
}
