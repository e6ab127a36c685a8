/*
 * Holds the subtasks of one parent task as a single sortable list that has no routine entries.
 * Initial data comes from the repository's children-and-self query for the parent, filtered by
 * task availability and merged with an empty routine group set. New tasks are created under the
 * fixed parent and stored under the one Unit key, but only when the current plan enables subtasks.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Collections.Generic;
using Garvivik.Shared.Linq;
using TaskHelper = Garvivik.Client.Logics.Procedures.ToDo.TaskHelper;

namespace Garvivik.Client.Logics.Domains.ToDo
{
	public class SubtaskList : SortableTaskList
	{
		private readonly ClientTaskId _parentTaskId;
		/// <summary>
		/// Any two Unit keys compare equal, so every item shares one bucket.
		/// </summary>
		public override IEqualityComparer<Unit> KeyComparer { get; } = new AdHocEqualityComparer<Unit>(
				(_, __) => true,
				x => x.GetHashCode());

		public SubtaskList(ClientTaskId parentTaskId)
		{
			_parentTaskId = parentTaskId;
		}

		public override ITaskListItem CreateTask(string title, bool isStarred)
		{
			// Returns null and creates nothing when the plan lacks the Subtasks feature, so
			// callers must handle a null result.
			if (!GarvivikApplication.Current.UserContext.PlanStatus.CurrentPlan.Value.IsEnabled(PlanFeature.Subtasks)) return null;

			var task = CreateTask(default, default, _parentTaskId, default, title, isStarred);
			Items.Add(Unit.Default, task);
			return task;
		}

		protected override List<ITaskListItem> GetInitialDataCore()
		{
			var now = Now.ClientDateTime;
			DefaultTaskListItem Select(TaskListDataBundle x) => DefaultTaskListItem.FromDataBundle(UserId, x);

			using (var repo = DbRepositories.TaskList())
			{
				bool TaskFilter(TaskListDataBundle x, Dictionary<ClientTaskId, TaskData> taskCache, Dictionary<ClientProjectId, ProjectData> projectCache)
				{
					var task = x.Task;
					return TaskHelper.IsAvailableTask(task, now, taskCache, projectCache, id => repo.GetTaskByIdOrNull(id), id => repo.GetProjectByIdOrNull(id), true);
				}

				// ToArray makes the query run once, since bundles feeds both caches and the
				// filter.
				var bundles = repo.GetChildrenAndSelf(_parentTaskId).ToArray();
				// The caches hand IsAvailableTask the ancestors and projects already loaded;
				// anything missing is looked up through repo.
				var taskCache = bundles.SelectMany(x => x.AncestorTasks).ToDistinctedDictionary(x => x.TaskId);
				var projectCache = bundles.Select(x => x.Project).ToDistinctedDictionary(x => x.ProjectId);
				// ToList forces the filter to run before repo is disposed, because TaskFilter's
				// lookups call repo.
				return MergeAndSort(
						bundles.Where(x => TaskFilter(x, taskCache, projectCache)).Select(Select),
						Enumerable.Empty<TaskListBase.RoutineItemGroup>())
						.ToList();
			}
		}

		/// <summary>
		/// Subtask lists hold no routine items, so routine lookups find nothing and no key matches.
		/// </summary>
		protected override TaskListRoutineDataBundle GetByRoutineIdOrNull(ClientRoutineId routineId) => null;

		protected override IEnumerable<Unit> GetKeys(TaskListRoutineDataBundle bundle)
		{
			return EnumerableEx.Return(Unit.Default);
		}

		protected override bool IsMatchForKey(IRoutineTaskListItem item, Unit key) => false;
		protected override bool IsMatchForKey(TaskListRoutineDataBundle bundle, Unit key) => false;
	}
}
