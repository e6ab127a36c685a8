/*
 * Read-only data shapes for task list rows: plain tasks, routines with their per-repetition
 * statuses and anomaly tasks, the anomaly tasks themselves, and label wrappers shared by all
 * three. Apart from storing fields, only the routine bundle computes anything: it indexes statuses
 * by repeat order and derives a date provider from the routine. Flags such as HasChildren,
 * HasAttachment and HasReminder come from the caller rather than being derived from the stored
 * data.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Garvivik.Client.Logics;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Logics;

namespace Garvivik.Client.Repositories
{
    /// <summary>
    /// One plain task row; the parent task is optional, while the ancestor array, the labels and
    /// the project are annotated NotNull.
    /// </summary>
    public class TaskListDataBundle
    {
        /// <summary>
        /// Every argument is stored unchanged, and no derived values are computed here.
        /// </summary>
        public TaskListDataBundle(
            [NotNull] TaskData task,
            TaskData parentTask,
            [NotNull] TaskData[] ancestorTasks,
            [NotNull] IReadOnlyList<TaskListLabelBundle> labels,
            UserTaskPreferenceData preference,
            UserTaskFamilyPositionData position,
            bool hasChildren,
            bool hasAttachment,
            bool hasReminder,
            [NotNull] ProjectData project
            )
        {
            Task = task;
            ParentTask = parentTask;
            AncestorTasks = ancestorTasks;
            Labels = labels;
            Preference = preference;
            Position = position;
            HasChildren = hasChildren;
            HasAttachment = hasAttachment;
            HasReminder = hasReminder;
            Project = project;
        }

        [NotNull]
        public TaskData Task { get; }

        public TaskData ParentTask { get; }

        [NotNull]
        public TaskData[] AncestorTasks { get; }

        [NotNull]
        public IReadOnlyList<TaskListLabelBundle> Labels { get; }

        public UserTaskPreferenceData Preference { get; }

        public UserTaskFamilyPositionData Position { get; }

        public bool HasChildren { get; }

        public bool HasAttachment { get; }

        public bool HasReminder { get; }

        [NotNull]
        public ProjectData Project { get; }
    }

    /// <summary>
    /// One routine row; CanGenerateRoutineItem and the attachment and reminder flags are passed in,
    /// and the routine task and the project may be null.
    /// </summary>
    public class TaskListRoutineDataBundle
    {
        public TaskListRoutineDataBundle(
            bool canGenerateRoutineItem,
            [NotNull] RoutineData routine,
            RoutineTaskData routineTask,
            [NotNull] IReadOnlyList<TaskListLabelBundle> labels,
            UserRoutineFamilyPreferenceData preference,
            UserTaskFamilyPositionData position,
            ProjectData project,
            [NotNull] IReadOnlyList<RoutineTaskStatusData> statuses,
            [NotNull] IReadOnlyList<TaskListAnomalyDataBundle> anomalyTasks,
            [NotNull] HashSet<RepeatOrder> anomalyRepeatOrders,
            bool hasAttachment,
            bool hasReminder
            )
        {
            CanGenerateRoutineItem = canGenerateRoutineItem;
            Routine = routine;
            RoutineTask = routineTask;
            Labels = labels;
            Preference = preference;
            Position = position;
            Project = project;
            // Same indexing as in ProjectListRoutineDataBundle: statuses are keyed by RepeatOrder,
            // and ToDistinctedDictionary resolves duplicates.
            StatusesByRepeatOrder = statuses.ToDistinctedDictionary(x => x.RepeatOrder);
            AnomalyTasks = anomalyTasks;
            AnomalyRepeatOrders = anomalyRepeatOrders;
            HasAttachment = hasAttachment;
            HasReminder = hasReminder;
            // Derived once from the routine at construction and shared by all readers.
            DateProvider = RoutineHelper.ToRoutineDateProvider(routine);
        }

        public bool CanGenerateRoutineItem { get; }

        [NotNull]
        public RoutineData Routine { get; }

        public RoutineTaskData RoutineTask { get; }

        [NotNull]
        public IReadOnlyList<TaskListLabelBundle> Labels { get; }

        public UserRoutineFamilyPreferenceData Preference { get; }

        public UserTaskFamilyPositionData Position { get; }

        public ProjectData Project { get; }

        [NotNull]
        public IReadOnlyDictionary<RepeatOrder, RoutineTaskStatusData> StatusesByRepeatOrder { get; }

        [NotNull]
        public IReadOnlyList<TaskListAnomalyDataBundle> AnomalyTasks { get; }

        /// <summary>
        /// The same HashSet instance the caller passed, so membership checks see any later changes
        /// made through that reference.
        /// </summary>
        [NotNull]
        public HashSet<RepeatOrder> AnomalyRepeatOrders { get; }

        public IRoutineDateProvider DateProvider { get; }

        public bool HasAttachment { get; }

        public bool HasReminder { get; }
    }

    /// <summary>
    /// One anomaly task row; its label list may be null, while the project is annotated NotNull.
    /// </summary>
    public class TaskListAnomalyDataBundle
    {
        public TaskListAnomalyDataBundle(
            [NotNull] AnomalyRoutineData anomalyRoutine,
            [NotNull] AnomalyTaskData anomalyTask,
            IReadOnlyList<TaskListLabelBundle> labels,
            UserRoutineFamilyPreferenceData preference,
            [NotNull] ProjectData project,
            bool? hasAttachment,
            bool? hasReminder
            )
        {
            AnomalyRoutine = anomalyRoutine;
            AnomalyTask = anomalyTask;
            Labels = labels;
            Preference = preference;
            Project = project;
            // Kept as nullable bools, so a missing value stays distinct from false, unlike the
            // plain bool flags on the other row bundles.
            HasAttachment = hasAttachment;
            HasReminder = hasReminder;
        }

        [NotNull]
        public AnomalyRoutineData AnomalyRoutine { get; }

        [NotNull]
        public AnomalyTaskData AnomalyTask { get; }

        public IReadOnlyList<TaskListLabelBundle> Labels { get; }

        public UserRoutineFamilyPreferenceData Preference { get; }

        [NotNull]
        public ProjectData Project { get; }

        public bool? HasAttachment { get; }

        public bool? HasReminder { get; }
    }

    /// <summary>
    /// Wraps one project-wide label definition so that task, routine and anomaly rows share one
    /// label type.
    /// </summary>
    public class TaskListLabelBundle
    {
        public TaskListLabelBundle([NotNull] ProjectGlobalLabelDefinitionData label)
        {
            Label = label;
        }

        [NotNull]
        public ProjectGlobalLabelDefinitionData Label { get; }
    }
}
