/*
 * Builds a project-grouped task list that holds only the items matching a free-text search. A
 * query is staged with RegisterSearchQuery and applied when the base class calls GetInitialData.
 * That call either returns the current Items unchanged, narrows the cached items and routine
 * bundles, or reruns the repository search. An item matches when every space-separated fragment
 * appears, ignoring case, in its title, comment or location. Routine bundles are kept in
 * _routineBundlesCache and are refiltered through RequeryRoutineBundle both when narrowing and
 * when a single routine is loaded.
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
    public class SearchedTaskList : TaskListBase<ProjectData>
    {
        /// <summary>
        /// The query that GetInitialData last applied. It is compared with the next query to decide
        /// between reusing, narrowing and a full search.
        /// </summary>
        private string _query = "";

        /// <summary>
        /// Fragments used by IsMatch. They are replaced only when a non-empty query is searched, so
        /// an empty query leaves the previous fragments in place.
        /// </summary>
        private IReadOnlyList<string> _queryFragments = Array.Empty<string>();

        /// <summary>
        /// Staged query, consumed by the next GetInitialData.
        /// </summary>
        private string _executionQuery = "";

        /// <summary>
        /// Sticky flag: it stays true until GetInitialData reads and clears it.
        /// </summary>
        private bool _invalidateCache;

        /// <summary>
        /// Routine bundles from the last search. This is null before any search, which forces
        /// RequireRequery to return true.
        /// </summary>
        private IReadOnlyList<TaskListRoutineDataBundle> _routineBundlesCache;

        public override ITaskListItem CreateTask(string title, bool isStarred)
        {
            // Search results are read-only, so tasks cannot be created here.
            throw new NotSupportedException();
        }

        /// <param name="invalidateCache">キャッシュを無視したい場合に指定</param>
        public void RegisterSearchQuery(string query, bool invalidateCache)
        {
            query ??= "";
            // 前後の空白を削除
            query = query.Trim(' ', '　');

            _executionQuery = query;
            // This only ever sets the flag. A later call passing false cannot cancel an
            // invalidation that is still pending.
            if (invalidateCache && !_invalidateCache)
            {
                _invalidateCache = true;
            }
        }

        public bool RequireRequery(string newQuery)
        {
            // Checks against the applied query, not the staged one, and never forces invalidation.
            return RequireRequery(_query, newQuery, invalidateCache: false);
        }

        private bool RequireRequery(string previousQuery, string newQuery, bool invalidateCache)
        {
            // Example: "meet" followed by "meeting" starts with the old text, so the cached
            // results are narrowed. "meeting" followed by "meet" needs a full search, because a
            // shorter query can match items that were never cached.
            return Items == null
                   || Items.IsEmpty()
                   || _routineBundlesCache == null
                   || invalidateCache
                   // 1. 直前の検査が Query であることを要請しても、ここで制約することはできない。無意味だし、パフォーマンスの悪化要因になるだけ
                   // 2. 同じ検索結果に確実に到達させるために StartsWith 条件を追加
                   || string.IsNullOrEmpty(previousQuery)
                   || !newQuery.StartsWith(previousQuery, StringComparison.OrdinalIgnoreCase);
        }

        public override IEqualityComparer<ProjectData> KeyComparer => ProjectComparer;

        protected override IndexedLookupBase<ProjectData, ITaskListItem> GetInitialData()
        {
            // The flag is cleared before searching, so it affects exactly one rebuild.
            bool invalidateCache = _invalidateCache;
            _invalidateCache = false;

            string previousQuery = _query;
            string query = _executionQuery;

            // クエリを保存
            _query = query;

            // An identical query with no invalidation returns the same lookup instance.
            if (!invalidateCache && previousQuery == query && Items != null)
            {
                // 前回と同じ結果を要求している場合はパフォーマンスのためにそのまま返す
                return Items;
            }

            return GetSearchResult(previousQuery, query, invalidateCache);
        }

        protected override TaskListRoutineDataBundle GetByRoutineIdOrNull(ClientRoutineId routineId)
        {
            TaskListRoutineDataBundle bundle;
            // The repository is disposed before filtering, because RequeryRoutineBundle works only
            // in memory.
            using (var repo = DbRepositories.TaskList())
            {
                bundle = repo.GetRoutineBundleOrNull(routineId);
            }
            if (bundle == null)
            {
                return null;
            }

            return RequeryRoutineBundle(bundle);
        }

        protected override IEnumerable<ProjectData> GetKeys(TaskListRoutineDataBundle bundle)
        {
            // A routine can be listed under several projects: its own project plus those of its
            // anomaly tasks, with nulls dropped and duplicates removed.
            return bundle.AnomalyTasks.Select(x => x.Project).Concat(new[] { bundle.Project }).WhereNotNull().Distinct(
                ProjectComparer);
        }

        protected override bool IsMatchForKey(IRoutineTaskListItem item, ProjectData key)
        {
            if (!ProjectComparer.Equals(item.Project, key))
            {
                return false;
            }

            return IsMatch(item);
        }

        protected override bool IsMatchForKey(TaskListRoutineDataBundle bundle, ProjectData key)
        {
            // Bundles with no project never match any key.
            if (bundle.Project == null)
            {
                return false;
            }

            if (!ProjectComparer.Equals(bundle.Project, key))
            {
                return false;
            }

            return IsMatch(bundle.Routine.Title, bundle.RoutineTask?.Comment, bundle.RoutineTask?.Location);
        }

        private IndexedLookupBase<ProjectData, ITaskListItem> GetSearchResult(
            string previousQuery,
            string query,
            bool invalidateCache)
        {
            // An empty query yields an empty lookup without touching the repository.
            if (string.IsNullOrEmpty(query))
            {
                return new IndexedLookupWithoutEmptyKey<ProjectData, ITaskListItem>(SortComparers.Project);
            }

            _queryFragments = query.Split(new[] { ' ', '　' }, StringSplitOptions.RemoveEmptyEntries);

            if (RequireRequery(previousQuery, query, invalidateCache))
            {
                // 一年以内に実際に実行したルーチンとタスクは含めない
                JstClientDateTime? lastOupUpperBound;
                // Without the SearchRange plan feature, the bound is the date one year before now.
                // With the feature, the bound is null.
                if (!GarvivikApplication.Current.UserContext.PlanStatus.CurrentPlan.Value.IsEnabled(PlanFeature.SearchRange))
                {
                    lastOupUpperBound = GarvivikApplication.Current.Clock.Now().ClientDateTime.AddYears(-1).GetDate();
                }
                else
                {
                    lastOupUpperBound = null;
                }

                using (var repo = DbRepositories.TaskList())
                {
                    // These caches are shared by every availability check in this search, so each
                    // task or project is fetched at most once.
                    var taskCache = new Dictionary<ClientTaskId, TaskData>();
                    var projectCache = new Dictionary<ClientProjectId, ProjectData>();

                    var bundles = repo.GetTasksByQuery(
                        _queryFragments,
                        lastOupUpperBound,
                        x => TaskHelper.IsAvailableTask(
                            x,
                            Now.ClientDateTime,
                            taskCache,
                            projectCache,
                            id => repo.GetTaskByIdOrNull(id),
                            id => repo.GetProjectByIdOrNull(id),
                            keepUntilNextMidnight: true));

                    // Routines are searched only when there is no bound, that is, only when the
                    // plan enables SearchRange.
                    var routineBundles =
                        lastOupUpperBound != null ? Array.Empty<TaskListRoutineDataBundle>() : repo.GetRoutinesByQuery(
                            _queryFragments,
                            Now.ClientDateTime);

                    // Only the raw routine bundles are cached; routine items are rebuilt from them
                    // for each project.
                    _routineBundlesCache = routineBundles;

                    var availableTaskItemsByProject =
                        bundles
                            .Select(
                                x => DefaultTaskListItem.FromDataBundle(UserId, x))
                            .ToLookup(
                                x =>
                                    x.Project,
                                ProjectComparer);

                    var projects = routineBundles
                        .SelectMany(x => GetKeys(x))
                        .Distinct(ProjectComparer);

                    // Keys are the union of the projects that have tasks and the projects of the
                    // routines. Each project's list merges its tasks with the routine groups
                    // generated for that project.
                    return new IndexedLookupWithoutEmptyKey<ProjectData, ITaskListItem>(
                        availableTaskItemsByProject.Select(
                            x => x.Key)
                            .Union(
                                projects,
                                ProjectComparer)
                            .ToSortedList(
                                x => x,
                                project =>
                                    TaskListBase.MergeAndSort(
                                        availableTaskItemsByProject[project],
                                        routineBundles.Select(
                                            bundle => GetRoutineItemGroup(bundle, project, Now.ClientDateTime))).ToList(),
                                SortComparers.Project));
                }
            }
            else
            {
                // 検索結果が前回と同じで、かつ、再要求していない場合は、キャッシュの結果から絞り込む
                var availableTaskItemsByProject =
                    Items.SelectMany(
                            x =>
                                x)
                        .OfType<DefaultTaskListItem>()
                        .Where(x => IsMatch(x))
                        .ToLookup(
                            x => x.Project,
                            ProjectComparer);

                // Routine items are rebuilt from the cached bundles rather than taken from Items.
                // A bundle is kept only if it still yields a routine item or has matching anomaly
                // tasks. The narrowed set replaces the cache, so the next narrowing starts from
                // it.
                var newRoutineBundles = (_routineBundlesCache ?? Array.Empty<TaskListRoutineDataBundle>()).Select(
                                            x =>
                                                RequeryRoutineBundle(x))
                    .Where(x => x.CanGenerateRoutineItem || x.AnomalyTasks.Any())
                    .ToArray();
                _routineBundlesCache = newRoutineBundles;

                // Only projects already in Items are considered, because narrowing can remove
                // projects but never add them.
                var list = Items.Keys.ToSortedList(x => x, project =>
                                   TaskListBase.MergeAndSort(
                                           availableTaskItemsByProject[project],
                                           newRoutineBundles.Select(
                                               bundle => GetRoutineItemGroup(bundle, project, Now.ClientDateTime)))
                                       .ToList(),
                               SortComparers.Project);

                // Projects left with no items are dropped. The keys are copied to an array first
                // so the list can be modified while iterating.
                foreach (var emptyProject in list.Keys.Where(x => list[x].Count <= 0).ToArray())
                {
                    list.Remove(emptyProject);
                }

                // The sorted list built above is wrapped directly.
                return new IndexedLookupWithoutEmptyKey<ProjectData, ITaskListItem>(list);
            }
        }

        private bool IsMatch(ITaskListItem item)
        {
            return IsMatch(item.Title, item.Comment, item.Location);
        }

        private bool IsMatch(string title, string comment, string location)
        {
            // Every fragment must occur in at least one field. A null field never matches, because
            // a lifted null compared with >= 0 is false. An empty fragment list makes All return
            // true.
            return _queryFragments.All(
                f =>
                    title?.IndexOf(f, StringComparison.OrdinalIgnoreCase) >= 0 || comment?.IndexOf(
                        f,
                        StringComparison.OrdinalIgnoreCase) >= 0 || location?.IndexOf(
                        f,
                        StringComparison.OrdinalIgnoreCase) >= 0);
        }

        /// <summary>
        /// Returns a copy of the bundle whose first constructor argument is the routine match
        /// result. Its anomaly tasks are limited to the matching ones, and other data is passed
        /// through unchanged.
        /// </summary>
        private TaskListRoutineDataBundle RequeryRoutineBundle(TaskListRoutineDataBundle bundle)
        {
            bool matchRoutine;
            if (bundle.CanGenerateRoutineItem)
            {
                matchRoutine = IsMatch(bundle.Routine.Title, bundle.RoutineTask?.Comment, bundle.RoutineTask?.Location);
            }
            else
            {
                // A bundle that could not generate a routine item still cannot after refiltering.
                matchRoutine = false;
            }

            // Each anomaly task is matched on its own values, falling back to the routine's
            // values. For example, an anomaly with a null comment is matched against the routine
            // task's comment.
            var anomalyTasks = bundle.AnomalyTasks.Where(
                                         x => IsMatch(
                                             x.AnomalyRoutine.Title ?? bundle.Routine.Title,
                                             x.AnomalyTask.Comment ?? bundle.RoutineTask?.Comment,
                                             x.AnomalyTask.Location ?? bundle.RoutineTask?.Location))
                                     .ToArray();

            return new TaskListRoutineDataBundle(
                matchRoutine,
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
    }
}
