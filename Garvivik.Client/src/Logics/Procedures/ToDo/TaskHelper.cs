/*
 * Decides whether tasks should still be shown. A finished task stays visible only within a window
 * measured from its status change. A task counts as available only if it is not deleted, every
 * task on its parent chain passes the same test, and its project exists and is unfinished. Callers
 * pass dictionaries that are filled as a side effect, plus fetchers that are invoked only on cache
 * misses.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using TaskStatus = Garvivik.Shared.TaskStatus;

namespace Garvivik.Client.Logics.Procedures.ToDo
{
    public static class TaskHelper
    {
        /// <summary>
        /// The cutoff is found by adding two days to statusChangedAt and then taking GetDate of
        /// that moment; the check includes the boundary. If GetDate truncates to the start of the
        /// day, a task finished on the 10th at 15:00 stays visible through 00:00 on the 12th.
        /// </summary>
        public static bool IsVisibleFinishedTask(JstClientDateTime now, JstClientDateTime statusChangedAt)
        {
            return now <= statusChangedAt.Add(TimeSpan.FromDays(2)).GetDate();
        }

        /// <summary>
        /// A null result from GetEarliestFinishedAtInAncestors means no finished time was found, so
        /// the task is available. Otherwise that time is tested against the same window as
        /// IsVisibleFinishedTask.
        /// </summary>
        public static bool IsAvailable(this ITask task, JstClientDateTime now)
        {
            var statusChangedAt = task.GetEarliestFinishedAtInAncestors();
            if (statusChangedAt == null)
            {
                return true;
            }

            return IsVisibleFinishedTask(now, statusChangedAt.Value);
        }

        /// <summary>
        /// Only the starting task's project is checked; parents are not checked against their
        /// projects. Callers can reuse both caches across calls to avoid repeated fetches.
        /// </summary>
        public static bool IsAvailableTask(this TaskData task, JstClientDateTime now, Dictionary<ClientTaskId, TaskData> taskCache, Dictionary<ClientProjectId, ProjectData> projectCache, [InstantHandle] Func<ClientTaskId, TaskData> taskFetcher, [InstantHandle] Func<ClientProjectId, ProjectData> projectFetcher, bool keepUntilNextMidnight = true)
        {
            if (!projectCache.TryGetValue(task.ProjectId, out var project))
            {
                // Only non-null results are cached, so a missing project is fetched again on every
                // call.
                project = projectFetcher(task.ProjectId);
                if (project != null)
                {
                    projectCache[task.ProjectId] = project;
                }
            }

            if (project == null)
            {
                return false;
            }

            if (project.FinishedAt != null)
            {
                return false;
            }

            // The public wrapper covers the project; the private overload walks up the chain of
            // parent tasks.
            return IsAvailableTask(task, now, taskCache, taskFetcher, keepUntilNextMidnight);
        }

        /// <summary>
        /// The walk moves up through parents one level per recursive call and returns false at the
        /// first failing ancestor. It returns true only when a task without a parent is reached.
        /// </summary>
        private static bool IsAvailableTask(TaskData task, JstClientDateTime now, Dictionary<ClientTaskId, TaskData> taskCache, Func<ClientTaskId, TaskData> taskFetcher, bool keepUntilNextMidnight)
        {
            // Every visited task is written into the cache, which overwrites any earlier entry for
            // the same id.
            taskCache[task.TaskId] = task;

            if (task.ClientDeletedAt != null)
            {
                return false;
            }

            if (task.Status == TaskStatus.Finished)
            {
                // When keepUntilNextMidnight is false, a finished task, or a task with a finished
                // ancestor, is never available, whatever its timestamp.
                if (!keepUntilNextMidnight)
                {
                    return false;
                }

                // A finished task with no recorded status change cannot be placed in the
                // visibility window, so it is treated as unavailable.
                if (task.StatusChangedAt == null)
                {
                    return false;
                }

                if (!IsVisibleFinishedTask(now, task.StatusChangedAt.Value!))
                {
                    return false;
                }
            }

            if (task.ParentTaskId == null)
            {
                return true;
            }

            if (!taskCache.TryGetValue(task.ParentTaskId.Value, out var parentTask))
            {
                // As with projects, only parents that are found are cached; a null result leads to
                // another fetch on the next call.
                parentTask = taskFetcher(task.ParentTaskId.Value);
                if (parentTask != null)
                {
                    taskCache[task.ParentTaskId.Value] = parentTask;
                }
            }

            // A parent id that cannot be resolved makes the child unavailable.
            if (parentTask == null)
            {
                return false;
            }

            return IsAvailableTask(parentTask, now, taskCache, taskFetcher, keepUntilNextMidnight);
        }
    }
}
