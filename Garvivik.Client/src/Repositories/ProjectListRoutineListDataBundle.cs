/*
 * Read-only data shapes for routines in a project list. A container holds per-routine bundles and
 * orphan anomaly bundles; each routine bundle holds its task, label ids, preference, statuses and
 * anomaly tasks; each anomaly bundle describes a single anomaly task. Only the routine bundle does
 * work in its constructor: it indexes statuses by repeat order and builds a date provider from the
 * routine.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Garvivik.Client.Logics;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Logics;

namespace Garvivik.Client.Repositories
{
    public class ProjectListRoutineListDataBundle
    {
        public ProjectListRoutineListDataBundle(IReadOnlyList<ProjectListRoutineDataBundle> routineBundles, IReadOnlyList<ProjectListOrphanAnomalyBundle> orphanBundles)
        {
            RoutineBundles = routineBundles;
            OrphanBundles = orphanBundles;
        }

        public IReadOnlyList<ProjectListRoutineDataBundle> RoutineBundles { get; }

        public IReadOnlyList<ProjectListOrphanAnomalyBundle> OrphanBundles { get; }
    }

    /// <summary>
    /// Collects everything needed for one routine; the label id set and the anomaly repeat order
    /// set are exposed as the same HashSet instances the caller passed.
    /// </summary>
    public class ProjectListRoutineDataBundle
    {
        public ProjectListRoutineDataBundle(
            [NotNull] RoutineData routine,
            [NotNull] RoutineTaskData routineTask,
            [NotNull] HashSet<ClientProjectGlobalLabelDefinitionId> labelIds,
            UserRoutineFamilyPreferenceData preference,
            [NotNull] IReadOnlyList<RoutineTaskStatusData> statuses,
            [NotNull] IReadOnlyList<ProjectListAnomalyDataBundle> anomalyTasks,
            [NotNull] HashSet<RepeatOrder> anomalyRepeatOrders
            )
        {
            Routine = routine;
            RoutineTask = routineTask;
            LabelIds = labelIds;
            Preference = preference;
            // Indexes the status list by RepeatOrder so that the status for a given repetition is
            // a dictionary lookup; ToDistinctedDictionary decides how duplicate repeat orders are
            // resolved.
            StatusesByRepeatOrder = statuses.ToDistinctedDictionary(x => x.RepeatOrder);
            AnomalyTasks = anomalyTasks;
            AnomalyRepeatOrders = anomalyRepeatOrders;
            // Built once from the routine here, so every reader of DateProvider shares the same
            // provider.
            DateProvider = RoutineHelper.ToRoutineDateProvider(routine);
        }

        [NotNull]
        public RoutineData Routine { get; }

        [NotNull]
        public RoutineTaskData RoutineTask { get; }

        [NotNull]
        public HashSet<ClientProjectGlobalLabelDefinitionId> LabelIds { get; }

        public UserRoutineFamilyPreferenceData Preference { get; }

        [NotNull]
        public IReadOnlyDictionary<RepeatOrder, RoutineTaskStatusData> StatusesByRepeatOrder { get; }

        [NotNull]
        public IReadOnlyList<ProjectListAnomalyDataBundle> AnomalyTasks { get; }

        [NotNull]
        public HashSet<RepeatOrder> AnomalyRepeatOrders { get; }

        public IRoutineDateProvider DateProvider { get; }
    }

    /// <summary>
    /// Anomaly tasks grouped under a routine; unlike ProjectListRoutineDataBundle it has no
    /// statuses or labels, and its routine task may be null.
    /// </summary>
    public class ProjectListOrphanAnomalyBundle
    {
        public ProjectListOrphanAnomalyBundle([NotNull] RoutineData routine, RoutineTaskData routineTask, [NotNull] IReadOnlyList<ProjectListAnomalyDataBundle> anomalyTasks)
        {
            Routine = routine;
            AnomalyTasks = anomalyTasks;
            RoutineTask = routineTask;
        }

        [NotNull]
        public RoutineData Routine { get; }

        public RoutineTaskData RoutineTask { get; }

        [NotNull]
        public IReadOnlyList<ProjectListAnomalyDataBundle> AnomalyTasks { get; }
    }

    /// <summary>
    /// The label ids and preference carry no NotNull annotation here, so either may be null, unlike
    /// the label set on the routine bundle.
    /// </summary>
    public class ProjectListAnomalyDataBundle
    {
        public ProjectListAnomalyDataBundle(
            [NotNull] AnomalyRoutineData anomalyRoutine,
            [NotNull] AnomalyTaskData anomalyTask,
            HashSet<ClientProjectGlobalLabelDefinitionId> labelIds,
            UserRoutineFamilyPreferenceData preference
            )
        {
            AnomalyRoutine = anomalyRoutine;
            AnomalyTask = anomalyTask;
            LabelIds = labelIds;
            Preference = preference;
        }

        [NotNull]
        public AnomalyRoutineData AnomalyRoutine { get; }

        [NotNull]
        public AnomalyTaskData AnomalyTask { get; }

        public HashSet<ClientProjectGlobalLabelDefinitionId> LabelIds { get; }

        public UserRoutineFamilyPreferenceData Preference { get; }
    }
}
