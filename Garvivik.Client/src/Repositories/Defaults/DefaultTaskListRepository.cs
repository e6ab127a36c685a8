/*
 * Reads task-list data from the local store, turns it into display bundles, and writes tasks,
 * labels, preferences and positions back through inherited helpers. Plain tasks go through
 * GetBundleOrNull, which adds the parent chain, labels, preference, position and flags for
 * children, attachments and reminders. Routine queries follow a shared pattern. They first select
 * routines that have a usable routine task, then gather each routine's active task occurrences and
 * build it with GetRoutineBundleOrNull. Occurrences whose routine was not selected are then
 * grouped by routine id and built with GetOrphanRoutineBundleOrNull. Most lookups drop rows whose
 * referenced record is missing rather than failing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Garvivik.Client.Data;
using Garvivik.Client.Logics.Procedures.ToDo;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using JetBrains.Annotations;
using Realms;
using ClientAnyRoutineFamilyId = Garvivik.Shared.AnyOfObjectId<Garvivik.Client.ClientRoutineId, Garvivik.Client.ClientAnomalyRoutineId>;
using ClientAnyTaskFamilyId = Garvivik.Shared.AnyOfObjectId<Garvivik.Client.ClientTaskId, Garvivik.Client.ClientRoutineId, Garvivik.Client.ClientAnomalyRoutineId>;

namespace Garvivik.Client.Repositories.Defaults
{
	/// <summary>
	/// The data access helpers called throughout (Enumerate..., Get...OrNull, Count..., InsertData,
	/// UpdateData) are inherited through DefaultAttachmentFileRepository.
	/// </summary>
	internal class DefaultTaskListRepository : DefaultAttachmentFileRepository, ITaskListRepository
	{
		public DefaultTaskListRepository([NotNull] DefaultDbRepositoryConstructionArgs args) : base(args) { }

		/// <summary>
		/// Builds the display bundle for one plain task. It returns null when the task's project
		/// cannot be found, or when the task names a parent that is missing or soft-deleted, so
		/// such tasks vanish from every list built with this method. Callers that already hold the
		/// project, such as GetTasksByProjectId, pass it to avoid one project query per task.
		/// </summary>
		[CanBeNull]
		private TaskListDataBundle GetBundleOrNull([NotNull] TaskData task, [CanBeNull] ProjectData project = null)
		{
			project = project ?? GetProjectByIdOrNull(task.ProjectId);
			if (project == null) {
				return null;
			}

			// The raw id is what the query lambdas compare against. rawTaskIdN is the same value
			// as long?, used for the ParentTaskId comparison in the child count.
			var rawTaskId = ClientTaskId.UnsafeGetValue(task.TaskId);
			long? rawTaskIdN = rawTaskId;
#pragma warning disable IDE0037
			// ReSharper disable once ConvertClosureToMethodGroup
			var ancestors = new[] { task }
				.TraverseDepthFirst(x => {
					// Walks up the parent chain, one step per recorded ParentTaskId. The walk ends
					// at a task without a parent, or where GetTaskByIdOrNull finds nothing and
					// WhereNotNull yields no next step. The chain is materialized once and serves
					// both as the ancestor list and as the source for the direct parent.
					if (!x.ParentTaskId.HasValue) {
						return Enumerable.Empty<TaskData>();
					}

					return new[] { GetTaskByIdOrNull(x.ParentTaskId.Value) }
						.WhereNotNull();
				})
				.ToArray();
#pragma warning restore IDE0037

			TaskData parent = null;
			if (task.ParentTaskId.HasValue) {
				// The parent is taken from the loaded chain instead of being read again. It is
				// absent there only if the lookup during the walk failed, and then the whole
				// bundle is null.
				parent = ancestors.FirstOrDefault(x => x.TaskId == task.ParentTaskId.Value);
				if (parent == null) {
					return null;
				}

				// A soft-deleted parent hides its child too, even though the child itself may not
				// be deleted.
				if (parent.ClientDeletedAt.HasValue) {
					return null;
				}
			}

			// Only active global labels attached to this task as a Normal family member count.
			// Definitions that no longer exist are skipped, and the rest are sorted by name so the
			// order is stable.
			var taskLabels = EnumerateTaskFamilyLabelData(x => x.TaskFamilyType == (int)TaskFamilyType.Normal && x.TaskFamilyId == rawTaskId && x.LabelType == (int)ProjectLabelType.Global && x.IsActive)
				.Select(x => GetProjectGlobalLabelDefinitionDataOrNull(x.ProjectLabelDefinitionId))
				.WhereNotNull()
				.OrderBy(x => x.Name)
				.Select(x => new TaskListLabelBundle(x))
				.ToArray();
			// Preference and position may each be missing; null then goes into the bundle.
			var preference = EnumerateUserTaskPreferenceData(x => x.TaskId == rawTaskId).FirstOrDefault();
			var position = EnumerateUserTaskFamilyPositionData(x => x.TaskFamilyType == (int)TaskFamilyType.Normal && x.TaskFamilyId == rawTaskId).FirstOrDefault();
			// True when at least one task names this task as its parent, whatever that child's
			// status or deletion state.
			var hasChildTasks = CountTaskData(x => x.ParentTaskId == rawTaskIdN) > 0;
			var hasAttachments = false;
			// The flag needs both a linked attachment set and at least one file in it, so an empty
			// set counts as no attachments.
			if (task.AttachmentFileSetId.HasValue) {
				var rawAttachmentId = ClientAttachmentFileSetId.UnsafeGetValue(task.AttachmentFileSetId.Value);
				hasAttachments = CountAttachmentFileData(x => x.AttachmentFileSetId == rawAttachmentId) > 0;
			}

			// Either a start or an end reminder sets the flag. The second query runs only
			// when the first finds nothing.
			var hasReminders = EnumerateTaskReminderDataByTaskIdAndTaskReminderType(task.TaskId, TaskReminderType.Start)
				.Any()
				|| EnumerateTaskReminderDataByTaskIdAndTaskReminderType(task.TaskId, TaskReminderType.End)
					.Any();

			return new(task, parent, ancestors, taskLabels, preference, position, hasChildTasks, hasAttachments, hasReminders, project);
		}

		/// <summary>
		/// Builds the display bundle for a routine from a routine bundle and the occurrence bundles
		/// the caller has already chosen. The project is the one given, else the routine task's
		/// project, else the user's inbox project when there is no routine task. Null is returned
		/// only if that project is not found.
		/// </summary>
		[CanBeNull]
		private TaskListRoutineDataBundle GetRoutineBundleOrNull([NotNull] RoutineTaskDataBundle routineBundle, [NotNull] [ItemNotNull] IReadOnlyList<AnomalyTaskDataBundle> anomalyBundles, [CanBeNull] ProjectData project = null)
		{
			project = project ?? GetProjectByIdOrNull(routineBundle.RoutineTask?.ProjectId ?? GarvivikApplication.Current.UserContext.SpecialObjectIds.InboxProjectId);
			if (project == null) {
				return null;
			}

			var routineId = routineBundle.Routine.RoutineId;
			// The same routine id is viewed as a routine-family id for the preference lookup, as a
			// task-family id for the position lookup, and as a raw value for query lambdas.
			ClientAnyRoutineFamilyId anyRoutineFamilyId = routineId;
			ClientAnyTaskFamilyId anyTaskFamilyId = routineId;
			var rawRoutineId = ClientRoutineId.UnsafeGetValue(routineId);

			// Routine labels are stored under the Routine family type with the routine's raw id,
			// and are filtered and sorted like plain task labels.
			var taskLabels = EnumerateTaskFamilyLabelData(x => x.TaskFamilyType == (int)TaskFamilyType.Routine && x.TaskFamilyId == rawRoutineId && x.LabelType == (int)ProjectLabelType.Global && x.IsActive)
				.Select(x => GetProjectGlobalLabelDefinitionDataOrNull(x.ProjectLabelDefinitionId))
				.WhereNotNull()
				.OrderBy(x => x.Name)
				.Select(x => new TaskListLabelBundle(x))
				.ToArray();
			var preference = GetUserRoutineFamilyPreferenceDataByRoutineFamilyTypeAndRoutineFamilyIdOrNull(RoutineFamilyType.Routine, anyRoutineFamilyId);
			var position = GetUserTaskFamilyPositionDataByTaskFamilyTypeAndTaskFamilyIdOrNull(TaskFamilyType.Routine, anyTaskFamilyId);
			// All status rows recorded for this routine, in the order the store returns them.
			var statuses = EnumerateRoutineTaskStatusData(x => x.RoutineId == rawRoutineId).ToArray();
			var hasAttachments = false;
			// Without a routine task nothing holds an attachment set, so the flag stays false.
			if (routineBundle.RoutineTask?.AttachmentFileSetId != null) {
				var rawAttachmentId = ClientAttachmentFileSetId.UnsafeGetValue(routineBundle.RoutineTask.AttachmentFileSetId.Value);
				hasAttachments = CountAttachmentFileData(x => x.AttachmentFileSetId == rawAttachmentId) > 0;
			}

			// Same short-circuit as for plain tasks: the End reminder query runs only when no
			// Start reminder exists.
			var hasReminders = EnumerateRoutineReminderDataByRoutineIdAndRoutineReminderType(routineId, RoutineReminderType.Start)
				.Any()
				|| EnumerateRoutineReminderDataByRoutineIdAndRoutineReminderType(routineId, RoutineReminderType.End)
					.Any();
			// Each occurrence becomes its own sub-bundle. An occurrence whose project cannot be
			// resolved is dropped, while the routine bundle is still returned.
			var anomalyTaskBundles = anomalyBundles.Select(anomalyBundle => {
					// An occurrence keeps the routine's project unless it names a different one.
					// Example: routine in project 10 and occurrence with ProjectId 20 → project 20
					// is read; occurrence with ProjectId 10 or none → the loaded project 10 is
					// reused.
					var anomalyProject = anomalyBundle.AnomalyTask.ProjectId.HasValue && anomalyBundle.AnomalyTask.ProjectId != project.ProjectId
						? GetProjectByIdOrNull(anomalyBundle.AnomalyTask.ProjectId.Value)
						: project;
					if (anomalyProject == null) {
						return null;
					}

					// An occurrence's preference is stored under the Anomaly family type with its
					// own id, separate from the routine's preference.
					var anomalyRoutineFamilyPreference = GetUserRoutineFamilyPreferenceDataByRoutineFamilyTypeAndRoutineFamilyIdOrNull(RoutineFamilyType.Anomaly, anomalyBundle.AnomalyRoutine.AnomalyRoutineId);
					var anomalyRawRoutineId = ClientAnomalyRoutineId.UnsafeGetValue(anomalyBundle.AnomalyRoutine.AnomalyRoutineId);

					// Stays null, not empty, when the occurrence lacks the OverrideLabel attribute.
					// Callers can then tell "no own labels" from "own label set that is empty".
					IReadOnlyList<TaskListLabelBundle> anomalyTaskLabels = null;
					if (anomalyBundle.AnomalyTask.Attributes.HasFlag(AnomalyTaskAttributes.OverrideLabel)) {
						anomalyTaskLabels = EnumerateTaskFamilyLabelData(x => x.TaskFamilyType == (int)TaskFamilyType.Anomaly && x.TaskFamilyId == anomalyRawRoutineId && x.LabelType == (int)ProjectLabelType.Global && x.IsActive)
							.Select(x => GetProjectGlobalLabelDefinitionDataOrNull(x.ProjectLabelDefinitionId))
							.WhereNotNull()
							.OrderBy(x => x.Name)
							.Select(x => new TaskListLabelBundle(x))
							.ToArray();
					}

					// Null when the OverrideAttachmentFile attribute is absent. False when the attribute is
					// present but no attachment set is linked.
					bool? hasAttachments = null;
					if (anomalyBundle.AnomalyTask.Attributes.HasFlag(AnomalyTaskAttributes.OverrideAttachmentFile)) {
						if (anomalyBundle.AnomalyTask.AttachmentFileSetId.HasValue) {
							var rawAttachmentId = ClientAttachmentFileSetId.UnsafeGetValue(anomalyBundle.AnomalyTask.AttachmentFileSetId.Value);
							hasAttachments = CountAttachmentFileData(x => x.AttachmentFileSetId == rawAttachmentId) > 0;
						} else {
							hasAttachments = false;
						}
					}

					// Null when the OverrideReminder attribute is absent. Otherwise true if either
					// reminder type exists for this occurrence.
					bool? hasReminders = null;
					if (anomalyBundle.AnomalyTask.Attributes.HasFlag(AnomalyTaskAttributes.OverrideReminder)) {
						hasReminders = EnumerateAnomalyRoutineReminderDataByAnomalyRoutineIdAndAnomalyRoutineReminderType(
								anomalyBundle.AnomalyRoutine.AnomalyRoutineId,
								AnomalyRoutineReminderType.Start
							)
							.Any()
							|| EnumerateAnomalyRoutineReminderDataByAnomalyRoutineIdAndAnomalyRoutineReminderType(
									anomalyBundle.AnomalyRoutine.AnomalyRoutineId,
									AnomalyRoutineReminderType.End
								)
								.Any();
					}

					return new TaskListAnomalyDataBundle(anomalyBundle.AnomalyRoutine, anomalyBundle.AnomalyTask, anomalyTaskLabels, anomalyRoutineFamilyPreference, anomalyProject, hasAttachments, hasReminders);
				})
				.WhereNotNull()
				.ToArray();
			// RepeatOrder values of every active occurrence row of this routine, whatever its
			// occurrence type and whether or not an occurrence task exists.
			var repeatOrders = EnumerateAnomalyRoutineData(x => x.IsActive && x.RoutineId == rawRoutineId)
				.Select(x => x.RepeatOrder)
				.ToHashSet();

			// The first argument records whether a routine task is present.
			return new(routineBundle.RoutineTask != null, routineBundle.Routine, routineBundle.RoutineTask, taskLabels, preference, position, project, statuses, anomalyTaskBundles, repeatOrders, hasAttachments, hasReminders);
		}

		/// <summary>
		/// Pairs a routine with its routine task, which may be absent, so filters can test both
		/// before a bundle is built.
		/// </summary>
		private class RoutineTaskDataBundle
		{
			[NotNull]
			public RoutineData Routine { get; }

			[CanBeNull]
			public RoutineTaskData RoutineTask { get; }

			public RoutineTaskDataBundle([NotNull] RoutineData routine, [CanBeNull] RoutineTaskData routineTask)
			{
				Routine = routine;
				RoutineTask = routineTask;
			}
		}

		/// <summary>
		/// Pairs an occurrence row with its occurrence task. Both are required, so callers drop
		/// rows where either lookup fails before creating one.
		/// </summary>
		private class AnomalyTaskDataBundle
		{
			[NotNull]
			public AnomalyRoutineData AnomalyRoutine { get; }

			[NotNull]
			public AnomalyTaskData AnomalyTask { get; }

			public AnomalyTaskDataBundle([NotNull] AnomalyRoutineData anomalyRoutine, [NotNull] AnomalyTaskData anomalyTask)
			{
				AnomalyRoutine = anomalyRoutine;
				AnomalyTask = anomalyTask;
			}
		}

		/// <summary>
		/// Builds a bundle for a routine that is listed only because some of its occurrences
		/// matched. Returns null if the routine record is missing. The routine task is read without
		/// checking its type or activity, and its project may be null. The bundle is always created
		/// with false as the first flag and an empty repeat-order set.
		/// </summary>
		[CanBeNull]
		private TaskListRoutineDataBundle GetOrphanRoutineBundleOrNull(ClientRoutineId routineId, [NotNull] [ItemNotNull] IReadOnlyList<AnomalyTaskDataBundle> anomalyBundles)
		{
			ClientAnyRoutineFamilyId anyRoutineFamilyId = routineId;
			ClientAnyTaskFamilyId anyTaskFamilyId = routineId;
			var rawRoutineId = ClientRoutineId.UnsafeGetValue(routineId);
			var routine = GetRoutineDataOrNull(routineId);
			if (routine == null) {
				return null;
			}

			var routineTask = GetRoutineTaskDataOrNull(routineId);
			var project = routineTask != null ? GetProjectByIdOrNull(routineTask.ProjectId) : null;
			var position = GetUserTaskFamilyPositionDataByTaskFamilyTypeAndTaskFamilyIdOrNull(TaskFamilyType.Routine, anyTaskFamilyId);
			IReadOnlyList<TaskListLabelBundle> taskLabels;
			UserRoutineFamilyPreferenceData routineFamilyPreference = null;
			bool hasReminders;
			// Labels, routine preference and reminders are read only when a routine task exists.
			// Otherwise the bundle gets an empty label list and no reminders.
			if (routineTask != null) {
				taskLabels = EnumerateTaskFamilyLabelData(x => x.TaskFamilyType == (int)TaskFamilyType.Routine && x.TaskFamilyId == rawRoutineId && x.LabelType == (int)ProjectLabelType.Global && x.IsActive)
					.Select(x => GetProjectGlobalLabelDefinitionDataOrNull(x.ProjectLabelDefinitionId))
					.WhereNotNull()
					.OrderBy(x => x.Name)
					.Select(x => new TaskListLabelBundle(x))
					.ToArray();
				routineFamilyPreference = GetUserRoutineFamilyPreferenceDataByRoutineFamilyTypeAndRoutineFamilyIdOrNull(RoutineFamilyType.Routine, anyRoutineFamilyId);
				hasReminders = EnumerateRoutineReminderDataByRoutineIdAndRoutineReminderType(routineId, RoutineReminderType.Start)
					.Any()
					|| EnumerateRoutineReminderDataByRoutineIdAndRoutineReminderType(routineId, RoutineReminderType.End)
						.Any();
			} else {
				taskLabels = Array.Empty<TaskListLabelBundle>();
				hasReminders = false;
			}

			var statuses = EnumerateRoutineTaskStatusData(x => x.RoutineId == rawRoutineId).ToArray();
			var hasAttachments = false;
			if (routineTask != null) {
				if (routineTask.AttachmentFileSetId.HasValue) {
					var rawAttachmentId = ClientAttachmentFileSetId.UnsafeGetValue(routineTask.AttachmentFileSetId.Value);
					hasAttachments = CountAttachmentFileData(x => x.AttachmentFileSetId == rawAttachmentId) > 0;
				}
			}

			var anomalyTaskBundles = anomalyBundles.Select(anomalyBundle => {
					// Same project rule as the regular builder, except that the routine's project
					// may be null. project?.ProjectId is then null, so an occurrence with its own
					// ProjectId triggers a lookup, while one without stays null and is skipped
					// below.
					var anomalyProject = anomalyBundle.AnomalyTask.ProjectId.HasValue && anomalyBundle.AnomalyTask.ProjectId != project?.ProjectId
						? GetProjectByIdOrNull(anomalyBundle.AnomalyTask.ProjectId.Value)
						: project;
					if (anomalyProject == null) {
						return null;
					}

					var anomalyRoutineFamilyPreference = GetUserRoutineFamilyPreferenceDataByRoutineFamilyTypeAndRoutineFamilyIdOrNull(RoutineFamilyType.Anomaly, anomalyBundle.AnomalyRoutine.AnomalyRoutineId);
					var anomalyRawRoutineId = ClientAnomalyRoutineId.UnsafeGetValue(anomalyBundle.AnomalyRoutine.AnomalyRoutineId);

					// Override-dependent values follow the same null-versus-empty rules as in
					// GetRoutineBundleOrNull.
					IReadOnlyList<TaskListLabelBundle> anomalyTaskLabels = null;
					if (anomalyBundle.AnomalyTask.Attributes.HasFlag(AnomalyTaskAttributes.OverrideLabel)) {
						anomalyTaskLabels = EnumerateTaskFamilyLabelData(x => x.TaskFamilyType == (int)TaskFamilyType.Anomaly && x.TaskFamilyId == anomalyRawRoutineId && x.LabelType == (int)ProjectLabelType.Global && x.IsActive)
							.Select(x => GetProjectGlobalLabelDefinitionDataOrNull(x.ProjectLabelDefinitionId))
							.WhereNotNull()
							.OrderBy(x => x.Name)
							.Select(x => new TaskListLabelBundle(x))
							.ToArray();
					}

					bool? hasAttachments = null;
					if (anomalyBundle.AnomalyTask.Attributes.HasFlag(AnomalyTaskAttributes.OverrideAttachmentFile)) {
						if (anomalyBundle.AnomalyTask.AttachmentFileSetId.HasValue) {
							var rawAttachmentId = ClientAttachmentFileSetId.UnsafeGetValue(anomalyBundle.AnomalyTask.AttachmentFileSetId.Value);
							hasAttachments = CountAttachmentFileData(x => x.AttachmentFileSetId == rawAttachmentId) > 0;
						} else {
							hasAttachments = false;
						}
					}

					bool? hasReminders = null;
					if (anomalyBundle.AnomalyTask.Attributes.HasFlag(AnomalyTaskAttributes.OverrideReminder)) {
						hasReminders = EnumerateAnomalyRoutineReminderDataByAnomalyRoutineIdAndAnomalyRoutineReminderType(
								anomalyBundle.AnomalyRoutine.AnomalyRoutineId,
								AnomalyRoutineReminderType.Start
							)
							.Any()
							|| EnumerateAnomalyRoutineReminderDataByAnomalyRoutineIdAndAnomalyRoutineReminderType(
									anomalyBundle.AnomalyRoutine.AnomalyRoutineId,
									AnomalyRoutineReminderType.End
								)
								.Any();
					}

					return new TaskListAnomalyDataBundle(anomalyBundle.AnomalyRoutine, anomalyBundle.AnomalyTask, anomalyTaskLabels, anomalyRoutineFamilyPreference, anomalyProject, hasAttachments, hasReminders);
				})
				.WhereNotNull()
				.ToArray();

			// new() creates the empty repeat-order set, so orphan entries report no repeat orders.
			return new(false, routine, routineTask, taskLabels, routineFamilyPreference, position, project, statuses, anomalyTaskBundles, new(), hasAttachments, hasReminders);
		}

		[CanBeNull]
		public TaskData GetTaskByIdOrNull(ClientTaskId taskId)
		{
			return GetTaskDataOrNull(taskId);
		}

		[CanBeNull]
		public ProjectData GetProjectByIdOrNull(ClientProjectId projectId)
		{
			return GetProjectDataOrNull(projectId);
		}

		/// <summary>
		/// The result is declared non-null. What happens for an unknown id is decided by
		/// GetProjectGlobalLabelDefinitionData, unlike the OrNull variant below.
		/// </summary>
		[NotNull]
		public ProjectGlobalLabelDefinitionData GetLabelDefinitionById(ClientProjectGlobalLabelDefinitionId labelDefinitionId)
		{
			return GetProjectGlobalLabelDefinitionData(labelDefinitionId);
		}

		[CanBeNull]
		public ProjectGlobalLabelDefinitionData GetLabelDefinitionByIdOrNull(ClientProjectGlobalLabelDefinitionId labelDefinitionId)
		{
			return GetProjectGlobalLabelDefinitionDataOrNull(labelDefinitionId);
		}

		/// <summary>
		/// Public entry for a single routine. Returns null when the routine record is missing, or
		/// when the private builder cannot resolve a project.
		/// </summary>
		[CanBeNull]
		public TaskListRoutineDataBundle GetRoutineBundleOrNull(ClientRoutineId routineId)
		{
			var routine = GetRoutineDataOrNull(routineId);
			if (routine == null) {
				return null;
			}

			var routineTask = GetRoutineTaskDataOrNull(routineId);
			if (routineTask != null) {
				// The routine task is discarded unless the routine is a task routine and the
				// task is active. The bundle is still built from the routine alone.
				if (routine.RoutineType != RoutineType.Task) {
					routineTask = null;
				} else if (!routineTask.IsActive) {
					routineTask = null;
				}
			}

			var routineBundle = new RoutineTaskDataBundle(routine, routineTask);
			var rawRoutineId = ClientRoutineId.UnsafeGetValue(routineId);
			// Only active task occurrences that have an active occurrence task are kept.
			var anomalyBundles = EnumerateAnomalyRoutineData(x => x.IsActive && x.RoutineId == rawRoutineId && x.AnomalyRoutineType == (int)AnomalyRoutineType.Task)
				.Select(x => {
					var anomalyTask = GetAnomalyTaskDataOrNull(x.AnomalyRoutineId);
					if (anomalyTask == null) {
						return null;
					}

					return new AnomalyTaskDataBundle(x, anomalyTask);
				})
				.WhereNotNull()
				.Where(x => x.AnomalyTask.IsActive)
				.ToArray();

			// No project is passed, so the private builder resolves it from the kept routine task
			// or falls back to the inbox project.
			return GetRoutineBundleOrNull(routineBundle, anomalyBundles);
		}

		/// <summary>
		/// Bundles for the direct children of a task, followed by the task itself; grandchildren
		/// are not included. Any of them for which GetBundleOrNull returns null, for example under
		/// a deleted parent, is left out.
		/// </summary>
		[NotNull]
		[ItemNotNull]
		public IReadOnlyList<TaskListDataBundle> GetChildrenAndSelf(ClientTaskId taskId)
		{
			long? rawTaskId = ClientTaskId.UnsafeGetValue(taskId);
			return EnumerateTaskData(x => x.ParentTaskId == rawTaskId)
				.Concat(new[] { GetTaskData(taskId) })
				.Select(x => GetBundleOrNull(x))
				.WhereNotNull()
				.ToArray();
		}

		[CanBeNull]
		public UserTaskPreferenceData GetUserTaskPreferenceByTaskIdOrNull(ClientTaskId taskId)
		{
			return GetUserTaskPreferenceDataByTaskIdOrNull(taskId);
		}

		/// <summary>
		/// Plain tasks of one project. fastFilter runs before bundling, so rejected tasks cost no
		/// bundle queries. An unknown project gives an empty list.
		/// </summary>
		[NotNull]
		[ItemNotNull]
		public IReadOnlyList<TaskListDataBundle> GetTasksByProjectId(ClientProjectId projectId, [NotNull][InstantHandle] Func<TaskData, bool> fastFilter)
		{
			var project = GetProjectDataOrNull(projectId);
			if (project == null) {
				return Array.Empty<TaskListDataBundle>();
			}

			return EnumerateTaskDataByProjectId(projectId)
				.Where(x => fastFilter(x))
				.Select(x => GetBundleOrNull(x, project))
				.WhereNotNull()
				.ToArray();
		}

		/// <summary>
		/// Routine entries shown in a project: routines whose active routine task lies in the
		/// project, plus orphan entries for occurrences placed in the project from routines that
		/// live elsewhere. A completed routine task stays only while
		/// TaskHelper.IsVisibleFinishedTask accepts now and its last update time.
		/// </summary>
		[NotNull]
		[ItemNotNull]
		public IReadOnlyList<TaskListRoutineDataBundle> GetRoutineTasksByProjectId(ClientProjectId projectId, JstClientDateTime now)
		{
			var project = GetProjectDataOrNull(projectId);
			if (project == null) {
				return Array.Empty<TaskListRoutineDataBundle>();
			}

			var rawProjectId = ClientProjectId.UnsafeGetValue(projectId);
			var routineBundles = EnumerateRoutineTaskData(x => x.ProjectId == rawProjectId && x.IsActive)
				.Where(x => !x.Attributes.HasFlag(RoutineTaskAttributes.Completed) || TaskHelper.IsVisibleFinishedTask(now, x.ClientUpdatedAt))      // 完了表示中
				.Select(x => {
					var routine = GetRoutineDataOrNull(x.RoutineId);
					if (routine == null) {
						return null;
					}

					return new RoutineTaskDataBundle(routine, x);
				})
				.WhereNotNull()
				.Where(x => x.Routine.RoutineType == RoutineType.Task)
				.ToArray();
			// Ids of routines already listed. Orphan occurrences of these routines are skipped, so
			// no routine appears twice.
			var targetRoutineIds = routineBundles.Select(x => x.Routine.RoutineId).ToHashSet();
			var routineTasks = routineBundles.Select(routineBundle => {
					var rawRoutineId = ClientRoutineId.UnsafeGetValue(routineBundle.Routine.RoutineId);
					var anomalyBundles = EnumerateAnomalyRoutineData(x => x.IsActive && x.RoutineId == rawRoutineId && x.AnomalyRoutineType == (int)AnomalyRoutineType.Task)
						.Select(x => {
							var anomalyTask = GetAnomalyTaskDataOrNull(x.AnomalyRoutineId);
							if (anomalyTask == null) {
								return null;
							}

							return new AnomalyTaskDataBundle(x, anomalyTask);
						})
						.WhereNotNull()
						.Where(x => {
							if (x.AnomalyTask.IsActive) {
								if (x.AnomalyTask.ProjectId != null) {
									if (x.AnomalyTask.ProjectId != projectId) {
										return false;
									}
								}

								return true;
							} else {
								return false;
							}
						})
						.ToArray();

					return GetRoutineBundleOrNull(routineBundle, anomalyBundles, project);
				})
				.ToArray();
			// Occurrence tasks whose own project is this one. Example: routine 7 keeps its routine
			// task in project 3 and one occurrence is placed here in project 5. Routine 7 is not
			// in targetRoutineIds, so that occurrence is grouped under 7 and becomes an orphan
			// entry, and its ProjectId 5 differs from 3, so it resolves to project 5.
			var orphanRoutineTasks = EnumerateAnomalyTaskDataByProjectId(projectId)
				.Where(x => x.IsActive)
				.Select(x => {
					var anomalyRoutine = GetAnomalyRoutineDataOrNull(x.AnomalyRoutineId);
					if (anomalyRoutine == null) {
						return null;
					}

					return new AnomalyTaskDataBundle(anomalyRoutine, x);
				})
				.WhereNotNull()
				.Where(x => x.AnomalyRoutine.AnomalyRoutineType == AnomalyRoutineType.Task && !targetRoutineIds.Contains(x.AnomalyRoutine.RoutineId))
				.ToLookup(x => x.AnomalyRoutine.RoutineId)
				.Select(g => GetOrphanRoutineBundleOrNull(g.Key, g.ToArray()));

			// orphanRoutineTasks is lazy and is evaluated here; null bundles from either part are
			// removed.
			return routineTasks
				.Concat(orphanRoutineTasks)
				.WhereNotNull()
				.ToArray();
		}

		/// <summary>
		/// Plain tasks carrying an active global label of this definition. The label row's family
		/// id is cast to a task id, and rows whose task is gone are skipped.
		/// </summary>
		[NotNull]
		[ItemNotNull]
		public IReadOnlyList<TaskListDataBundle> GetTasksByLabel(ClientProjectGlobalLabelDefinitionId labelDefinitionId, [NotNull][InstantHandle] Func<TaskData, bool> fastFilter)
		{
			var rawLabelDefinitionId = ClientProjectGlobalLabelDefinitionId.UnsafeGetValue(labelDefinitionId);
			return EnumerateTaskFamilyLabelData(x => x.TaskFamilyType == (int)TaskFamilyType.Normal && x.LabelType == (int)ProjectLabelType.Global && x.ProjectLabelDefinitionId == rawLabelDefinitionId && x.IsActive)
				.Select(x => GetTaskDataOrNull(x.TaskFamilyId.Cast(ClientObjectId.Task)))
				.WhereNotNull()
				.Where(x => fastFilter(x))
				.Select(x => GetBundleOrNull(x))
				.WhereNotNull()
				.ToArray();
		}

		/// <summary>
		/// Routine entries for a label: routines labelled directly with a visible routine task,
		/// plus orphan entries for occurrences that carry the label themselves.
		/// </summary>
		[NotNull]
		[ItemNotNull]
		public IReadOnlyList<TaskListRoutineDataBundle> GetRoutineTasksByLabel(ClientProjectGlobalLabelDefinitionId labelDefinitionId, JstClientDateTime now)
		{
			var rawLabelDefinitionId = ClientProjectGlobalLabelDefinitionId.UnsafeGetValue(labelDefinitionId);
			// Routines qualify only as Task routines with an active routine task that is either
			// not completed or still visible as finished.
			var routineBundles = EnumerateTaskFamilyLabelData(x => x.TaskFamilyType == (int)TaskFamilyType.Routine && x.LabelType == (int)ProjectLabelType.Global && x.ProjectLabelDefinitionId == rawLabelDefinitionId && x.IsActive)
				.Select(x => {
					var routineId = x.TaskFamilyId.Cast(ClientObjectId.Routine);
					var routine = GetRoutineDataOrNull(routineId);
					if (routine == null) {
						return null;
					}

					var routineTask = GetRoutineTaskDataOrNull(routineId);

					return new RoutineTaskDataBundle(routine, routineTask);
				})
				.WhereNotNull()
				.Where(x => x.Routine.RoutineType == RoutineType.Task && x.RoutineTask != null && x.RoutineTask.IsActive && (!x.RoutineTask.Attributes.HasFlag(RoutineTaskAttributes.Completed) || TaskHelper.IsVisibleFinishedTask(now, x.RoutineTask.ClientUpdatedAt)))
				.ToArray();
			var routineTasks = routineBundles.Select(routineBundle => {
					var rawRoutineId = ClientRoutineId.UnsafeGetValue(routineBundle.Routine.RoutineId);
					var anomalyBundles = EnumerateAnomalyRoutineData(x => x.IsActive && x.RoutineId == rawRoutineId && x.AnomalyRoutineType == (int)AnomalyRoutineType.Task)
						.Select(x => {
							var anomalyTask = GetAnomalyTaskDataOrNull(x.AnomalyRoutineId);
							if (anomalyTask == null) {
								return null;
							}

							return new AnomalyTaskDataBundle(x, anomalyTask);
						})
						.WhereNotNull()
						.Where(x => {
							if (!x.AnomalyTask.IsActive) {
								return false;
							}

							if (!x.AnomalyTask.Attributes.HasFlag(AnomalyTaskAttributes.OverrideLabel)) {
								return true;
							}

							var anomalyLabel = GetTaskFamilyLabelDataByTaskFamilyTypeAndTaskFamilyIdAndLabelTypeAndProjectLabelDefinitionIdOrNull(TaskFamilyType.Anomaly, x.AnomalyRoutine.AnomalyRoutineId, ProjectLabelType.Global, labelDefinitionId);
							return anomalyLabel?.IsActive ?? false;
						})
						.ToArray();

					return GetRoutineBundleOrNull(routineBundle, anomalyBundles);
				})
				.ToArray();
			var targetRoutineIds = routineBundles.Select(x => x.Routine.RoutineId).ToHashSet();
			// Occurrences labelled directly, whose routine was not listed above, become orphan
			// entries grouped by routine. They must have the OverrideLabel attribute for their own label
			// to count.
			var orphanRoutineTasks = EnumerateTaskFamilyLabelData(x => x.TaskFamilyType == (int)TaskFamilyType.Anomaly && x.LabelType == (int)ProjectLabelType.Global && x.ProjectLabelDefinitionId == rawLabelDefinitionId && x.IsActive)
				.Select(x => {
					var anomalyRoutineId = x.TaskFamilyId.Cast(ClientObjectId.AnomalyRoutine);
					var anomalyRoutine = GetAnomalyRoutineDataOrNull(anomalyRoutineId);
					if (anomalyRoutine == null) {
						return null;
					}

					var anomalyTask = GetAnomalyTaskDataOrNull(anomalyRoutineId);
					if (anomalyTask == null) {
						return null;
					}

					return new AnomalyTaskDataBundle(anomalyRoutine, anomalyTask);
				})
				.WhereNotNull()
				.Where(x => x.AnomalyRoutine.IsActive && x.AnomalyRoutine.AnomalyRoutineType == AnomalyRoutineType.Task && x.AnomalyTask.IsActive && x.AnomalyTask.Attributes.HasFlag(AnomalyTaskAttributes.OverrideLabel) && !targetRoutineIds.Contains(x.AnomalyRoutine.RoutineId))
				.ToLookup(x => x.AnomalyRoutine.RoutineId)
				.Select(g => GetOrphanRoutineBundleOrNull(g.Key, g.ToArray()));

			return routineTasks
				.Concat(orphanRoutineTasks)
				.WhereNotNull()
				.ToArray();
		}

		/// <summary>
		/// Plain tasks whose user preference is starred; preferences pointing to missing tasks are
		/// skipped.
		/// </summary>
		[NotNull]
		[ItemNotNull]
		public IReadOnlyList<TaskListDataBundle> GetTasksStarred([NotNull][InstantHandle] Func<TaskData, bool> fastFilter)
		{
			return EnumerateUserTaskPreferenceData(x => x.IsStarred)
				.Select(x => GetTaskDataOrNull(x.TaskId))
				.WhereNotNull()
				.Where(x => fastFilter(x))
				.Select(x => GetBundleOrNull(x))
				.WhereNotNull()
				.ToArray();
		}

		/// <summary>
		/// Starred routines with a visible routine task, each listed with all its active task
		/// occurrences, whether or not they are starred. Orphan entries are added for starred
		/// occurrences whose routine was not listed.
		/// </summary>
		[NotNull]
		[ItemNotNull]
		public IReadOnlyList<TaskListRoutineDataBundle> GetRoutinesStarred(JstClientDateTime now)
		{
			var routineBundles = EnumerateUserRoutineFamilyPreferenceData(x => x.RoutineFamilyType == (int)RoutineFamilyType.Routine && x.IsStarred == true)
				.Select(x => {
					var routineId = x.RoutineFamilyId.Cast(ClientObjectId.Routine);
					var routine = GetRoutineDataOrNull(routineId);
					if (routine == null) {
						return null;
					}

					var routineTask = GetRoutineTaskDataOrNull(routineId);

					return new RoutineTaskDataBundle(routine, routineTask);
				})
				.WhereNotNull()
				.Where(x => x.Routine.RoutineType == RoutineType.Task && x.RoutineTask != null && x.RoutineTask.IsActive && (!x.RoutineTask.Attributes.HasFlag(RoutineTaskAttributes.Completed) || TaskHelper.IsVisibleFinishedTask(now, x.RoutineTask.ClientUpdatedAt)))
				.ToArray();
			// With no ToArray here, these bundles are built lazily when the final result is
			// materialized.
			var routineTasks = routineBundles.Select(routineBundle => {
					var rawRoutineId = ClientRoutineId.UnsafeGetValue(routineBundle.Routine.RoutineId);
					var anomalyBundles = EnumerateAnomalyRoutineData(x => x.IsActive && x.RoutineId == rawRoutineId && x.AnomalyRoutineType == (int)AnomalyRoutineType.Task)
						.Select(x => {
							var anomalyTask = GetAnomalyTaskDataOrNull(x.AnomalyRoutineId);
							if (anomalyTask == null) {
								return null;
							}

							return new AnomalyTaskDataBundle(x, anomalyTask);
						})
						.WhereNotNull()
						.Where(x => x.AnomalyTask.IsActive)
						.ToArray();

					return GetRoutineBundleOrNull(routineBundle, anomalyBundles);
				});
			var targetRoutineIds = routineBundles.Select(x => x.Routine.RoutineId).ToHashSet();
			// Occurrences starred on their own. The occurrence row must be active and of task
			// type, with an active occurrence task.
			var orphanRoutineTasks = EnumerateUserRoutineFamilyPreferenceData(x => x.RoutineFamilyType == (int)RoutineFamilyType.Anomaly && x.IsStarred == true)
				.Select(x => {
					var anomalyRoutineId = x.RoutineFamilyId.Cast(ClientObjectId.AnomalyRoutine);
					var anomalyRoutine = GetAnomalyRoutineDataOrNull(anomalyRoutineId);
					if (anomalyRoutine == null) {
						return null;
					}

					var anomalyTask = GetAnomalyTaskDataOrNull(anomalyRoutineId);
					if (anomalyTask == null) {
						return null;
					}

					return new AnomalyTaskDataBundle(anomalyRoutine, anomalyTask);
				})
				.WhereNotNull()
				.Where(x => x.AnomalyRoutine.IsActive && x.AnomalyRoutine.AnomalyRoutineType == AnomalyRoutineType.Task && x.AnomalyTask.IsActive && !targetRoutineIds.Contains(x.AnomalyRoutine.RoutineId))
				.ToLookup(x => x.AnomalyRoutine.RoutineId)
				.Select(g => GetOrphanRoutineBundleOrNull(g.Key, g.ToArray()));

			return routineTasks
				.Concat(orphanRoutineTasks)
				.WhereNotNull()
				.ToArray();
		}

		/// <summary>
		/// Plain tasks that touch the inclusive date range from..to. The upper bound is the last
		/// tick of the to day: start of to plus one day minus one tick.
		/// </summary>
		[NotNull]
		[ItemNotNull]
		public IReadOnlyList<TaskListDataBundle> GetTasksBetween(UserDate from, UserDate to, [NotNull][InstantHandle] Func<TaskData, bool> fastFilter)
		{
			DateTimeOffset? fromDto = RealmConvert.UserDateToDateTimeOffset(from);
			DateTimeOffset? toDto = RealmConvert.UserDateToDateTimeOffset(to).AddDays(1).AddTicks(-1);

			// Since && binds tighter than ||, a task matches if it starts in the range, ends in
			// the range, or starts on or before from and ends on or after to. Example: range 3rd
			// to 5th; a task from the 1st to the 10th matches only by the third clause.
			return EnumerateTaskData(x => x.StartsAt >= fromDto && x.StartsAt <= toDto || x.EndsAt >= fromDto && x.EndsAt <= toDto || x.StartsAt <= fromDto && x.EndsAt >= toDto)
				.Where(x => fastFilter(x))
				.Select(x => GetBundleOrNull(x))
				.WhereNotNull()
				.ToArray();
		}

		[NotNull]
		[ItemNotNull]
		public IReadOnlyList<TaskListDataBundle> GetTasksNotFinished([NotNull][InstantHandle] Func<TaskData, bool> fastFilter)
		{
			// Plain tasks whose status is anything but Finished.
			return EnumerateTaskData(x => x.Status != (int)TaskStatus.Finished)
				.Where(x => fastFilter(x))
				.Select(x => GetBundleOrNull(x))
				.WhereNotNull()
				.ToArray();
		}

		/// <summary>
		/// Routine entries relevant up to the end of the to day. Routine and occurrence start dates
		/// are compared against the same last-tick bound. Routines without a usable routine task
		/// are dropped.
		/// </summary>
		[NotNull]
		[ItemNotNull]
		public IReadOnlyList<TaskListRoutineDataBundle> GetRoutinesBefore(UserDate to, JstClientDateTime now)
		{
			DateTimeOffset? toDto = RealmConvert.UserDateToDateTimeOffset(to).AddDays(1).AddTicks(-1);

			// Task routines whose repetition starts on or before the end of the "to" day.
			var routineBundles = EnumerateRoutineData(x => x.RoutineType == (int)RoutineType.Task && x.RepeatStartsOn <= toDto)
				.Select(x => {
					var routineId = x.RoutineId;
					var routineTask = GetRoutineTaskDataOrNull(routineId);

					return new RoutineTaskDataBundle(x, routineTask);
				})
				.Where(x => x.RoutineTask != null && x.RoutineTask.IsActive && (!x.RoutineTask.Attributes.HasFlag(RoutineTaskAttributes.Completed) || TaskHelper.IsVisibleFinishedTask(now, x.RoutineTask.ClientUpdatedAt)))
				.ToArray();
			var routineTasks = routineBundles.Select(routineBundle => {
					var rawRoutineId = ClientRoutineId.UnsafeGetValue(routineBundle.Routine.RoutineId);
					// Only occurrences starting on or before the bound are attached, so later
					// occurrences of a listed routine are not shown.
					var anomalyBundles = EnumerateAnomalyRoutineData(x => x.IsActive && x.RoutineId == rawRoutineId && x.AnomalyRoutineType == (int)AnomalyRoutineType.Task && x.StartDate <= toDto)
						.Select(x => {
							var anomalyTask = GetAnomalyTaskDataOrNull(x.AnomalyRoutineId);
							if (anomalyTask == null) {
								return null;
							}

							return new AnomalyTaskDataBundle(x, anomalyTask);
						})
						.WhereNotNull()
						.Where(x => {
							if (x.AnomalyTask.IsActive) {
								return true;
							}

							return false;
						})
						.ToArray();

					return GetRoutineBundleOrNull(routineBundle, anomalyBundles);
				})
				.ToArray();
			var targetRoutineIds = routineBundles.Select(x => x.Routine.RoutineId).ToHashSet();
			// Orphans here need no shared project or label. Any active task occurrence starting by
			// the bound qualifies, provided its routine was not listed and its occurrence task is
			// active.
			var orphanRoutineTasks = EnumerateAnomalyRoutineData(x => x.IsActive && x.AnomalyRoutineType == (int)AnomalyRoutineType.Task && x.StartDate <= toDto)
				.Select(x => {
					var anomalyRoutineId = x.AnomalyRoutineId;
					var anomalyTask = GetAnomalyTaskDataOrNull(anomalyRoutineId);
					if (anomalyTask == null) {
						return null;
					}

					return new AnomalyTaskDataBundle(x, anomalyTask);
				})
				.WhereNotNull()
				.Where(x => x.AnomalyTask.IsActive && !targetRoutineIds.Contains(x.AnomalyRoutine.RoutineId))
				.ToLookup(x => x.AnomalyRoutine.RoutineId)
				.Select(g => GetOrphanRoutineBundleOrNull(g.Key, g.ToArray()));

			return routineTasks
				.Concat(orphanRoutineTasks)
				.WhereNotNull()
				.ToArray();
		}

		/// <summary>
		/// Plain tasks found by text. One expression is built per fragment, testing title, comment
		/// and location case-insensitively. These, plus an optional creation-time floor, are passed
		/// together to EnumerateTaskData; fastFilter and bundling then run in memory.
		/// </summary>
		[NotNull]
		[ItemNotNull]
		public IReadOnlyList<TaskListDataBundle> GetTasksByQuery([NotNull] [ItemNotNull] IReadOnlyList<string> queryFragments, [CanBeNull] JstClientDateTime? minimumCreatedAt, [NotNull] [InstantHandle] Func<TaskData, bool> fastFilter)
		{
			var queryExpressions = queryFragments
				.Select(f => (Expression<Func<TaskRealmObjectV1, bool>>)(x => Realms.StringExtensions.Contains(x.Title, f, StringComparison.OrdinalIgnoreCase) || Realms.StringExtensions.Contains(x.Comment, f, StringComparison.OrdinalIgnoreCase) || Realms.StringExtensions.Contains(x.Location, f, StringComparison.OrdinalIgnoreCase)));
			if (minimumCreatedAt != null) {
				var realmMinimumCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(minimumCreatedAt.Value);
				// The floor is converted to the store's DateTimeOffset form before it is captured
				// in the expression.
				queryExpressions = queryExpressions.Concat(new Expression<Func<TaskRealmObjectV1, bool>>[] { x => x.ClientCreatedAt >= realmMinimumCreatedAt });
			}

			return EnumerateTaskData(queryExpressions)
				.Where(x => fastFilter(x))
				.Select(x => GetBundleOrNull(x))
				.WhereNotNull()
				.ToArray();
		}

		/// <summary>
		/// Routine entries found by text, matched in memory. A routine matches when every fragment
		/// appears, ignoring case, in its title, its routine task's comment or its location; a null
		/// field never matches. Example: fragments milk and shop against title Buy milk and
		/// location Shop A match, and adding fragment bread drops the routine. An empty fragment
		/// list matches everything, since All is true on an empty sequence.
		/// </summary>
		[NotNull]
		[ItemNotNull]
		public IReadOnlyList<TaskListRoutineDataBundle> GetRoutinesByQuery([NotNull] [ItemNotNull] IReadOnlyList<string> queryFragments, JstClientDateTime now)
		{
			var routineBundles = EnumerateRoutineData(x => x.RoutineType == (int)RoutineType.Task)
				.Select(x => {
					var routineId = x.RoutineId;
					var routineTask = GetRoutineTaskDataOrNull(routineId);

					return new RoutineTaskDataBundle(x, routineTask);
				})
				.Where(x => {
					if (x.RoutineTask != null && x.RoutineTask.IsActive) {
						if (!x.RoutineTask.Attributes.HasFlag(RoutineTaskAttributes.Completed) || TaskHelper.IsVisibleFinishedTask(now, x.RoutineTask.ClientUpdatedAt)) {      // 完了表示中
							bool isMatch(string title, string comment, string location)
							{
								return queryFragments.All(f => (title?.IndexOf(f, StringComparison.OrdinalIgnoreCase) ?? -1) >= 0
									|| (comment?.IndexOf(f, StringComparison.OrdinalIgnoreCase) ?? -1) >= 0
									|| (location?.IndexOf(f, StringComparison.OrdinalIgnoreCase) ?? -1) >= 0
								);
							}

							return isMatch(x.Routine.Title, x.RoutineTask.Comment, x.RoutineTask.Location);
						} else {
							return false;
						}
					} else {
						return false;
					}
				})
				.ToArray();
			var routineTasks = routineBundles.Select(routineBundle => {
					var rawRoutineId = ClientRoutineId.UnsafeGetValue(routineBundle.Routine.RoutineId);
					var anomalyBundles = EnumerateAnomalyRoutineData(x => x.IsActive && x.RoutineId == rawRoutineId && x.AnomalyRoutineType == (int)AnomalyRoutineType.Task)
						.Select(x => {
							var anomalyTask = GetAnomalyTaskDataOrNull(x.AnomalyRoutineId);
							if (anomalyTask == null) {
								return null;
							}

							return new AnomalyTaskDataBundle(x, anomalyTask);
						})
						.WhereNotNull()
						.Where(x => {
							if (!x.AnomalyTask.IsActive) {
								return false;
							}

							bool isMatch(string title, string comment, string location)
							{
								return queryFragments.All(f => (title?.IndexOf(f, StringComparison.OrdinalIgnoreCase) ?? -1) >= 0
									|| (comment?.IndexOf(f, StringComparison.OrdinalIgnoreCase) ?? -1) >= 0
									|| (location?.IndexOf(f, StringComparison.OrdinalIgnoreCase) ?? -1) >= 0
								);
							}

							// Occurrence fields fall back to the routine's values when null.
							// RoutineTask is non-null here because routines without one were
							// filtered out above.
							var title = x.AnomalyRoutine.Title ?? routineBundle.Routine.Title;
							var comment = x.AnomalyTask.Comment ?? routineBundle.RoutineTask.Comment;
							var location = x.AnomalyTask.Location ?? routineBundle.RoutineTask.Location;
							return isMatch(title, comment, location);
						})
						.ToArray();

					return GetRoutineBundleOrNull(routineBundle, anomalyBundles);
				})
				.ToArray();
			var targetRoutineIds = routineBundles.Select(x => x.Routine.RoutineId).ToHashSet();
			// Orphan occurrences are matched on their own fields only, with no fallback to the
			// routine's values.
			var orphanRoutineTasks = EnumerateAnomalyRoutineData(x => x.IsActive && x.AnomalyRoutineType == (int)AnomalyRoutineType.Task)
				.Select(x => {
					var anomalyTask = GetAnomalyTaskDataOrNull(x.AnomalyRoutineId);
					if (anomalyTask == null) {
						return null;
					}

					return new AnomalyTaskDataBundle(x, anomalyTask);
				})
				.WhereNotNull()
				.Where(x => {
					if (x.AnomalyTask.IsActive) {
						if (!targetRoutineIds.Contains(x.AnomalyRoutine.RoutineId)) {
							bool isMatch(string title, string comment, string location)
							{
								return queryFragments.All(f => (title?.IndexOf(f, StringComparison.OrdinalIgnoreCase) ?? -1) >= 0
									|| (comment?.IndexOf(f, StringComparison.OrdinalIgnoreCase) ?? -1) >= 0
									|| (location?.IndexOf(f, StringComparison.OrdinalIgnoreCase) ?? -1) >= 0
								);
							}

							return isMatch(x.AnomalyRoutine.Title, x.AnomalyTask.Comment, x.AnomalyTask.Location);
						} else {
							return false;
						}
					} else {
						return false;
					}
				})
				.ToLookup(x => x.AnomalyRoutine.RoutineId)
				.Select(g => GetOrphanRoutineBundleOrNull(g.Key, g.ToArray()));

			return routineTasks
				.Concat(orphanRoutineTasks)
				.WhereNotNull()
				.ToArray();
		}

		/// <summary>
		/// Highest stored position among all position rows of the project, whatever their family
		/// type, or 0 when there are none.
		/// </summary>
		public int GetLastTaskPosition(ClientProjectId projectId)
		{
			var rawProjectId = ClientProjectId.UnsafeGetValue(projectId);
			return EnumerateUserTaskFamilyPositionData(x => x.ProjectId == rawProjectId, x => x.Position, OrderMode.Descending)
				.FirstOrDefault()?.Position ?? 0;
		}

		/// <summary>
		/// Position records for the project's plain tasks, for Task routines whose routine task is
		/// in the project, and for routines that have task occurrences in the project.
		/// </summary>
		[NotNull]
		[ItemNotNull]
		public IReadOnlyList<UserTaskFamilyPositionData> GetRootPositions(ClientProjectId projectId)
		{
			var tasks = EnumerateTaskDataByProjectId(projectId)
				.Select(x => GetUserTaskFamilyPositionDataByTaskFamilyTypeAndTaskFamilyIdOrNull(TaskFamilyType.Normal, x.TaskId))
				.WhereNotNull()
				.ToArray();
			var routineTasks = EnumerateRoutineTaskDataByProjectId(projectId)
				.Select(x => {
					var routine = GetRoutineDataOrNull(x.RoutineId);
					if (routine == null) {
						return null;
					}

					return new RoutineTaskDataBundle(routine, x);
				})
				.WhereNotNull()
				.Where(x => x.Routine.RoutineType == RoutineType.Task)
				.Select(x => GetUserTaskFamilyPositionDataByTaskFamilyTypeAndTaskFamilyIdOrNull(TaskFamilyType.Routine, x.Routine.RoutineId))
				.WhereNotNull()
				.ToArray();
			// An occurrence contributes its routine's position record under the Routine family
			// type, not a record of its own.
			var anomalyTasks = EnumerateAnomalyTaskDataByProjectId(projectId)
				.Select(x => {
					var anomalyRoutine = GetAnomalyRoutineDataOrNull(x.AnomalyRoutineId);
					if (anomalyRoutine == null) {
						return null;
					}

					return new AnomalyTaskDataBundle(anomalyRoutine, x);
				})
				.WhereNotNull()
				.Where(x => x.AnomalyRoutine.AnomalyRoutineType == AnomalyRoutineType.Task)
				.Select(x => GetUserTaskFamilyPositionDataByTaskFamilyTypeAndTaskFamilyIdOrNull(TaskFamilyType.Routine, x.AnomalyRoutine.RoutineId))
				.WhereNotNull()
				.ToArray();

			// Routine positions reached through both a routine task and occurrences are merged by
			// TaskFamilyId, so each routine contributes one record. Plain task positions are not
			// passed through this step.
			return tasks
				.Concat(routineTasks
					.Concat(anomalyTasks)
					.Distinct(x => x.TaskFamilyId))
				.ToArray();
		}

		/// <summary>
		/// Position records of the direct children of one task; children without a position record
		/// are skipped.
		/// </summary>
		[NotNull]
		[ItemNotNull]
		public IReadOnlyList<UserTaskFamilyPositionData> GetPositionsByParentTaskId(ClientTaskId parentTaskId)
		{
			var rawParentTaskId = ClientTaskId.UnsafeGetValue(parentTaskId);
			return EnumerateTaskData(x => x.ParentTaskId == rawParentTaskId)
				.Select(x => GetUserTaskFamilyPositionDataByTaskFamilyTypeAndTaskFamilyIdOrNull(TaskFamilyType.Normal, x.TaskId))
				.WhereNotNull()
				.ToArray();
		}

		#region CUD

		/// <summary>
		/// Returns the id InsertData produces for the stored task.
		/// </summary>
		public ClientTaskId Insert(TaskData task)
		{
			return InsertData(task);
		}

		public void Insert(TaskFamilyLabelData taskLabel)
		{
			InsertData(taskLabel);
		}

		public void Insert(UserTaskPreferenceData taskPreference)
		{
			InsertData(taskPreference);
		}

		public void Insert(UserTaskFamilyPositionData taskPosition)
		{
			InsertData(taskPosition);
		}

		public void Update(TaskData task)
		{
			UpdateData(task);
		}

		public void Update(UserTaskPreferenceData taskPreference)
		{
			UpdateData(taskPreference);
		}

		public void Update(UserTaskFamilyPositionData taskPosition)
		{
			UpdateData(taskPosition);
		}

		#endregion
	}
}
