/*
 * Computes counts of unfinished work for each project, each label, starred items and the seven
 * days starting today, all read in one repository session, and packages them in display order.
 * GetAll loads projects, labels, unfinished tasks and routines, and keeps only the tasks that
 * TaskHelper reports as available. Each count adds available tasks to a routine count from
 * GetRoutineCount. GetRoutineCount is driven by predicates that pick target routines and which
 * anomaly items and generated dates count. CanCreateNewProject gates project creation on the plan
 * or a count limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garvivik.Client.Logics.Procedures;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Logics;

namespace Garvivik.Client.Logics.Procedures.ToDo
{
    public class ProjectList : ProcedureBase
    {
        public GetAllResult GetAll()
        {
            // The clock is read once so every comparison below uses the same today and now. The
            // window from today to to spans seven days inclusive: day 1 through day 7.
            var clock = GarvivikApplication.Current.Clock.Now();
            var today = clock.UserDate;
            var to = today.AddDays(6);
            var now = clock.ClientDateTime;

            // The repository is disposed at the end of this block, and the lookup lambdas passed
            // to IsAvailableTask use it, so every count must be computed inside.
            using (var repo = DbRepositories.ProjectList())
            {
                var projects = repo.GetProjects();
                var labelBundles = repo.GetProjectLabels();
                var taskBundles = repo.GetUnfinishedTasks();
                var routineBundle = repo.GetUnfinishedRoutines();

                var taskCache = taskBundles.Select(x => x.Task).ToDistinctedDictionary(x => x.TaskId);
                var projectCache = projects.ToDistinctedDictionary(x => x.ProjectId);
                // The task and project caches and the two repository lookups go to IsAvailableTask
                // with now. Only tasks that pass this filter feed any of the task counts below.
                var availableTaskBundles = taskBundles
                    .Where(x => TaskHelper.IsAvailableTask(x.Task, now, taskCache, projectCache, id => repo.GetTaskByIdOrNull(id), id => repo.GetProjectByIdOrNull(id)))
                    .ToArray();
                // A project id with no available tasks yields an empty group from the lookup, so
                // its task count is 0.
                var availableTaskBundlesByProjectId = availableTaskBundles.ToLookup(x => x.Task.ProjectId);

                var projectInfos = projects.Select(project =>
                {
                    var projectId = project.ProjectId;

                    var taskCount = availableTaskBundlesByProjectId[projectId].Count();
                    // Target routines are those whose routine task is in this project. Their
                    // anomalies count when they have no project of their own or this project.
                    // Anomalies in other routines count only when explicitly assigned here. Dates
                    // are enumerated until the first date at or after today, which is folded into
                    // a single grouped item.
                    var routineCount = GetRoutineCount(
                        routineBundle,
                        today,
                        projectCache,
                        x => x.RoutineTask.ProjectId == projectId,
                        x => true,
                        x => x.AnomalyTask.ProjectId is null || x.AnomalyTask.ProjectId.Value == projectId,
                        x => x.AnomalyTask.ProjectId.HasValue && x.AnomalyTask.ProjectId.Value == projectId,
                        x => x.Date < today || !x.GroupsFutureItem,
                        true);
                    return new ProjectInfo(project, taskCount + routineCount);
                }).ToArray();

                var labelInfos = labelBundles.Select(labelBundle =>
                {
                    var labelId = labelBundle.LabelDefinition.ProjectGlobalLabelDefinitionId;

                    // Tasks count once for each label whose id is in their LabelIds.
                    var taskCount = availableTaskBundles.Count(x => x.LabelIds.Contains(labelId));
                    var routineCount = GetRoutineCount(
                        routineBundle,
                        today,
                        projectCache,
                        x => x.LabelIds.Contains(labelId),
                        x => true,
                        x => (x.LabelIds?.Contains(labelId) ?? true),
                        x => (x.LabelIds?.Contains(labelId) ?? false),
                        x => x.Date < today || !x.GroupsFutureItem,
                        true);
                    return new ProjectLabelInfo(labelBundle.LabelDefinition, taskCount + routineCount);
                }).ToArray();

                var starredTaskCount = availableTaskBundles.Count(x => x.Preference?.IsStarred == true);
                var starredRoutineCount = GetRoutineCount(
                    routineBundle,
                    today,
                    projectCache,
                    x => x.Preference?.IsStarred == true,
                    x => true,
                    x => x.Preference?.IsStarred ?? true,
                    x => x.Preference?.IsStarred == true,
                    x => x.Date < today || !x.GroupsFutureItem,
                    true);
                var starredCount = starredTaskCount + starredRoutineCount;

                // The end date wins, with the start date as a fallback. A task with neither date
                // is never overdue.
                var overdueTaskCount = availableTaskBundles.Count(x =>
                {
                    if (x.Task.EndsAt is null && x.Task.StartsAt is null) return false;
                    return (x.Task.EndsAt ?? x.Task.StartsAt.Value).Date < today;
                });
                // Each of the seven dates counts every task whose span covers it, and the per-date
                // counts are summed. A task running from yesterday to tomorrow adds 2, for today
                // and tomorrow. A task with only a start adds 1, on its start date.
                int thisWeekTaskCount = new UserTerm(today, to).Select(date => availableTaskBundles.Count(taskBundle =>
                {
                    var start = taskBundle.Task.StartsAt ?? taskBundle.Task.EndsAt;
                    var end = taskBundle.Task.EndsAt ?? taskBundle.Task.StartsAt;
                    if (start.HasValue)
                    {
                        if (start.Value.Date > date) return false;
                        if (!end.HasValue) return true;
                        return end.Value.Date >= date;
                    }
                    if (!end.HasValue) return false;
                    return end.Value.Date >= date;
                })).Sum();
                // Every routine is a target here, and grouping is off. Each qualifying occurrence
                // through to counts separately, and anomalies starting before today also count.
                var thisWeekRoutineCount = GetRoutineCount(
                    routineBundle,
                    today,
                    projectCache,
                    x => true,
                    x => x.Date <= to,
                    x => x.AnomalyRoutine.StartDate <= to,
                    x => x.AnomalyRoutine.StartDate <= to,
                    x => x.Date <= to,
                    false);
                // These counts do not overlap. An overdue task's end, or its start when it has no
                // end, falls before today, so it covers none of the seven dates.
                var thisWeekCount = overdueTaskCount + thisWeekTaskCount + thisWeekRoutineCount;

                return new GetAllResult(projectInfos, labelInfos, starredCount, thisWeekCount);
            }
        }

        /// <summary>
        /// Runs three passes that share one set of routine ids, so each routine is counted by at
        /// most one pass. The first pass covers routines matching predicateForRoutine, including
        /// their anomalies and generated dates. The second covers anomalies in all other routines.
        /// The third covers anomalies in orphan bundles. With groupFutureItem set, all items of one
        /// routine dated today or later add just 1.
        /// </summary>
        private int GetRoutineCount(
            Repositories.ProjectListRoutineListDataBundle bundle,
            UserDate today,
            IReadOnlyDictionary<ClientProjectId, ProjectData> projectsById,
            Func<ProjectListRoutineDataBundle, bool> predicateForRoutine,
            Func<(UserDate Date, RepeatOrder RepeatOrder), bool> predicateForNormalRoutineItem,
            Func<ProjectListAnomalyDataBundle, bool> predicateForAnomalyInTargetRoutine,
            Func<ProjectListAnomalyDataBundle, bool> predicateForAnomalyInNonTargetRoutine,
            Func<(UserDate Date, RepeatOrder RepeatOrder, bool GroupsFutureItem), bool> predicateForNormalRoutineItemEnumeration,
            bool groupFutureItem)
        {
            var routineBundles = bundle.RoutineBundles.Where(x => predicateForRoutine(x)).ToArray();
            var distincter = new System.Collections.Generic.HashSet<ClientRoutineId>();
            var result = 0;

            foreach (var routineBundle in routineBundles)
            {
                // Add returns false for an id already seen, so a routine listed twice is skipped.
                if (distincter.Add(routineBundle.Routine.RoutineId))
                {
                    bool groupsFutureItem = false;

                    // A routine's project counts as active only if it is in the cache and not
                    // finished.
                    var isRoutineProjectActive = projectsById.TryGetValue(routineBundle.RoutineTask.ProjectId, out var routineProject) && routineProject.FinishedAt is null;

                    foreach (var anomalyTaskBundle in routineBundle.AnomalyTasks)
                    {
                        if (predicateForAnomalyInTargetRoutine(anomalyTaskBundle))
                        {
                            // An anomaly with its own project needs that project cached and
                            // unfinished. An anomaly without one falls back to the routine's
                            // project.
                            if (anomalyTaskBundle.AnomalyTask.ProjectId is ClientProjectId anomalyTaskProjectId)
                            {
                                if (!projectsById.TryGetValue(anomalyTaskProjectId, out var anomalyTaskProject)) continue;
                                if (anomalyTaskProject.FinishedAt is not null) continue;
                            }
                            else
                            {
                                if (!isRoutineProjectActive) continue;
                            }

                            // Items dated before today always count individually. Later ones
                            // either count individually or only set the flag that adds one grouped
                            // item after the loops.
                            if (anomalyTaskBundle.AnomalyRoutine.StartDate < today)
                            {
                                result++;
                            }
                            else
                            {
                                groupsFutureItem = true;
                                if (!groupFutureItem) result++;
                            }
                        }
                    }

                    // Generated dates are considered only while the routine's project is active.
                    if (isRoutineProjectActive)
                    {
                        foreach (var item in routineBundle.DateProvider.EnumerateDates())
                        {
                            var (date, repeatOrder) = (item.Item1, item.Item2.ToRepeatOrder());

                            // Enumeration ends at the calendar's last date even if the provider
                            // yields more.
                            if (date > Domains.Calendar.Calendar.LastDate) break;
                            // This is a break, not a skip. GetAll's predicates end enumeration at
                            // the first item past the grouping point or past to.
                            if (!predicateForNormalRoutineItemEnumeration((date, repeatOrder, groupsFutureItem))) break;
                            // Repeat orders that have anomaly entries are not counted here.
                            if (routineBundle.AnomalyRepeatOrders.Contains(repeatOrder)) continue;

                            var status = routineBundle.StatusesByRepeatOrder.GetValueOrDefault(repeatOrder);
                            // An occurrence whose status is active and Finished is left out.
                            if (status is not null && status.IsActive && status.Status == Shared.TaskStatus.Finished) continue;

                            if (predicateForNormalRoutineItem((date, repeatOrder)))
                            {
                                if (date < today)
                                {
                                    result++;
                                }
                                else
                                {
                                    groupsFutureItem = true;
                                    if (!groupFutureItem) result++;
                                }
                            }
                        }
                    }

                    // Example: two future anomalies and one future date in grouped mode add 1 in
                    // total, not 3.
                    if (groupFutureItem && groupsFutureItem) result++;
                }
            }

            // Routines already handled in the first pass are in the set. Each remaining routine
            // contributes only anomalies that pass the non-target predicate, and its generated
            // dates are not counted.
            foreach (var routineBundle in bundle.RoutineBundles)
            {
                if (distincter.Add(routineBundle.Routine.RoutineId))
                {
                    bool groupsFutureItem = false;

                    var isRoutineProjectActive = projectsById.TryGetValue(routineBundle.RoutineTask.ProjectId, out var routineProject) && routineProject.FinishedAt is null;

                    foreach (var anomalyTaskBundle in routineBundle.AnomalyTasks)
                    {
                        if (predicateForAnomalyInNonTargetRoutine(anomalyTaskBundle))
                        {
                            if (anomalyTaskBundle.AnomalyTask.ProjectId is ClientProjectId anomalyTaskProjectId)
                            {
                                if (!projectsById.TryGetValue(anomalyTaskProjectId, out var anomalyTaskProject)) continue;
                                if (anomalyTaskProject.FinishedAt is not null) continue;
                            }
                            else
                            {
                                if (!isRoutineProjectActive) continue;
                            }

                            if (anomalyTaskBundle.AnomalyRoutine.StartDate < today)
                            {
                                result++;
                            }
                            else
                            {
                                groupsFutureItem = true;
                                if (!groupFutureItem) result++;
                            }
                        }
                    }

                    if (groupFutureItem && groupsFutureItem) result++;
                }
            }

            // An orphan may lack a routine task. It then has no active routine project, so only
            // anomalies with their own unfinished project count.
            foreach (var orphanBundle in bundle.OrphanBundles)
            {
                if (distincter.Add(orphanBundle.Routine.RoutineId))
                {
                    bool groupsFutureItem = false;

                    var isRoutineProjectActive = orphanBundle.RoutineTask is not null && projectsById.TryGetValue(orphanBundle.RoutineTask.ProjectId, out var routineProject) && routineProject.FinishedAt is null;

                    foreach (var anomalyTaskBundle in orphanBundle.AnomalyTasks)
                    {
                        if (predicateForAnomalyInNonTargetRoutine(anomalyTaskBundle))
                        {
                            if (anomalyTaskBundle.AnomalyTask.ProjectId is ClientProjectId anomalyTaskProjectId)
                            {
                                if (!projectsById.TryGetValue(anomalyTaskProjectId, out var anomalyTaskProject)) continue;
                                if (anomalyTaskProject.FinishedAt is not null) continue;
                            }
                            else
                            {
                                if (!isRoutineProjectActive) continue;
                            }

                            if (anomalyTaskBundle.AnomalyRoutine.StartDate < today)
                            {
                                result++;
                            }
                            else
                            {
                                groupsFutureItem = true;
                                if (!groupFutureItem) result++;
                            }
                        }
                    }

                    if (groupFutureItem && groupsFutureItem) result++;
                }
            }

            return result;
        }

        /// <summary>
        /// A plan that enables ProjectLabels allows unlimited projects. Otherwise the current count
        /// must be strictly below the limit: with a limit of 3, a count of 3 returns false.
        /// </summary>
        public bool CanCreateNewProject(int currentNormalProjectCount)
        {
            if (GarvivikApplication.Current.UserContext.PlanStatus.CurrentPlan.Value.IsEnabled(PlanFeature.ProjectLabels)) return true;
            return UserLimitations.MaxProjectCount > currentNormalProjectCount;
        }

        public class GetAllResult
        {
            public ProjectInfo InboxProject { get; }
            public int StarredTaskCount { get; }
            public int ThisWeekTaskCount { get; }
            public IReadOnlyList<ProjectInfo> NormalProjects { get; }
            public IReadOnlyList<ProjectInfo> RestrictedProjects { get; }
            public IReadOnlyList<ProjectLabelInfo> LabelDefinitions { get; }

            public GetAllResult(IReadOnlyList<ProjectInfo> projects, IReadOnlyList<ProjectLabelInfo> labelDefinitions, int starredTaskCount, int thisWeekTaskCount)
            {
                // Projects are sorted first, so every group keeps the SortComparers.Project order.
                // First requires at least one project flagged Inbox and throws otherwise.
                var grouped = projects.OrderBy(x => x.Project, SortComparers.Project).ToLookup(x => (x.Project.Attributes & ProjectAttributes.Inbox) != 0);
                this.InboxProject = grouped[true].First();
                this.StarredTaskCount = starredTaskCount;
                this.ThisWeekTaskCount = thisWeekTaskCount;
                // Non-inbox projects are split by the Restricted flag into two disjoint lists.
                this.NormalProjects = grouped[false].Where(x => !x.Project.Attributes.HasFlag(ProjectAttributes.Restricted)).ToArray();
                this.RestrictedProjects = grouped[false].Where(x => x.Project.Attributes.HasFlag(ProjectAttributes.Restricted)).ToArray();
                // Labels are ordered by name alone, independently of the project order.
                this.LabelDefinitions = labelDefinitions.OrderBy(x => x.LabelDefinition.Name).ToArray();
            }
        }

        public class ProjectInfo
        {
            public ProjectData Project { get; }
            /// <summary>
            /// Holds available tasks plus routine items as computed in GetAll, not tasks alone.
            /// </summary>
            public int UnfinishedTaskCount { get; }

            public ProjectInfo(ProjectData project, int unfinishedTaskCount)
            {
                Project = project;
                UnfinishedTaskCount = unfinishedTaskCount;
            }
        }

        public class ProjectLabelInfo
        {
            public ProjectGlobalLabelDefinitionData LabelDefinition { get; }
            /// <summary>
            /// Holds counts derived the same way as a project's, but matched by label id.
            /// </summary>
            public int UnfinishedTaskCount { get; }

            public ProjectLabelInfo(ProjectGlobalLabelDefinitionData labelDefinition, int unfinishedTaskCount)
            {
                LabelDefinition = labelDefinition;
                UnfinishedTaskCount = unfinishedTaskCount;
            }
        }
    }
}
