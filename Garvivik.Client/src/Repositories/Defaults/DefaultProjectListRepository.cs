/*
 * Gathers the data the project list screen needs: open projects, global project labels, unfinished
 * tasks, and routine occurrences that are still pending. Each task, routine and occurrence is
 * packed into a bundle that holds its active global label ids and the user preference row for it,
 * or null. Routines are handled in two passes. The first pass bundles task routines from their
 * active routine tasks. The second pass groups the remaining task-type occurrences under routines
 * that are not task routines. The second pass reads the routine ids found by the first, so the
 * order of the passes matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garvivik.Shared;
using Garvivik.Shared.Linq;

namespace Garvivik.Client.Repositories.Defaults
{
    internal class DefaultProjectListRepository: DefaultDbRepositoryBase, IProjectListRepository
    {
        public DefaultProjectListRepository(DefaultDbRepositoryConstructionArgs args): base(args)
        {
        }

        /// <summary>
        /// A project counts as open while FinishedAt is null, and the query keeps only those.
        /// </summary>
        public IReadOnlyList<ProjectData> GetProjects()
            => EnumerateProjectData(x => x.FinishedAt == null, orderMode: OrderMode.Ascending).ToArray();

        public IReadOnlyList<ProjectListLabelDataBundle> GetProjectLabels()
            => EnumerateProjectGlobalLabelDefinitionData(orderMode: OrderMode.Ascending)
                .Select(labelDefinition => new ProjectListLabelDataBundle(labelDefinition)).ToArray();

        /// <summary>
        /// Each task that is not Finished gets its own label query and its own preference lookup.
        /// So the number of queries grows with the number of open tasks, and every label id set is
        /// built separately.
        /// </summary>
        public IReadOnlyCollection<ProjectListTaskDataBundle> GetUnfinishedTasks()
            => EnumerateTaskData(x => x.Status != (long) TaskStatus.Finished, orderMode: OrderMode.Ascending)
                .Select(taskData =>
                {
                    var rawTaskId = ClientTaskId.UnsafeGetValue(taskData.TaskId);
                    // Only label rows that are active, global and attached to this task as a
                    // Normal task family are counted, and the ids are collected into a set.
                    var labelDefinitionIds = EnumerateTaskFamilyLabelData(x => 
                            x.TaskFamilyType == (long) TaskFamilyType.Normal
                            && x.TaskFamilyId == rawTaskId
                            && x.LabelType == (long) ProjectLabelType.Global
                            && x.IsActive,
                        orderMode: OrderMode.Ascending)
                        .Select(x => x.ProjectLabelDefinitionId).ToHashSet();
                    
                    var taskPreference = GetUserTaskPreferenceDataByTaskIdOrNull(taskData.TaskId);
                    
                    return new ProjectListTaskDataBundle(taskData, labelDefinitionIds, taskPreference);
                }).ToArray();

        /// <summary>
        /// Builds two groups. The first holds uncompleted active task routines with their own
        /// task-occurrence items. The second holds task-occurrence items whose routine was not
        /// bundled and is not a task routine.
        /// </summary>
        public ProjectListRoutineListDataBundle GetUnfinishedRoutines()
        {
            // Routine tasks flagged Completed are skipped before any routine lookup happens.
            var routineBundles = EnumerateRoutineTaskData(x => x.IsActive, orderMode: OrderMode.Ascending)
                .Where(x => ((RoutineTaskAttributes) x.Attributes & RoutineTaskAttributes.Completed) == 0)
                .Select(routineTask =>
                {
                    // A null returned here, for a missing routine or one that is not a task
                    // routine, is dropped later by WhereNotNull.
                    var routine = GetRoutineDataOrNull(routineTask.RoutineId);
                    
                    if (routine == null) return null;
                    
                    if (routine.RoutineType != RoutineType.Task) return null;

                    var routineId = routine.RoutineId;
                    // The preference lookup takes an id of either kind, so the routine id is
                    // wrapped in the union type.
                    var anyOfRoutineId = new AnyOfObjectId<ClientRoutineId, ClientAnomalyRoutineId>(routineId);
                    var rawRoutineId = ClientRoutineId.UnsafeGetValue(routineId);
                    
                    var labelDefinitionIds = EnumerateTaskFamilyLabelData(x => 
                            x.TaskFamilyType == (long) TaskFamilyType.Routine
                            && x.TaskFamilyId == rawRoutineId
                            && x.LabelType == (long) ProjectLabelType.Global
                            && x.IsActive,
                        orderMode: OrderMode.Ascending)
                        .Select(x => x.ProjectLabelDefinitionId).ToHashSet();

                    var routinePreference = GetUserRoutineFamilyPreferenceDataByRoutineFamilyTypeAndRoutineFamilyIdOrNull(RoutineFamilyType.Routine, anyOfRoutineId);

                    var taskStatuses = EnumerateRoutineTaskStatusData(x => x.RoutineId == rawRoutineId, orderMode: OrderMode.Ascending).ToArray();
                    // Status rows are keyed by RepeatOrder. If two rows for this routine share a
                    // RepeatOrder, ToDictionary throws.
                    var statusesByRepeatOrder = taskStatuses.ToDictionary(x => x.RepeatOrder);

                    // Every active anomaly routine of this routine is loaded, whatever its type.
                    // The same array supplies both the occurrence bundles and the set of repeat
                    // orders.
                    var anomalyRoutines = EnumerateAnomalyRoutineData(x => x.IsActive && x.RoutineId == rawRoutineId,
                        orderMode: OrderMode.Ascending).ToArray();
                    
                    // Only Task-type occurrences that are not cancelled can become occurrence
                    // items.
                    var anomalyBundles = anomalyRoutines
                        .Where(x => x.AnomalyRoutineType == AnomalyRoutineType.Task && ((AnomalyRoutineAttributes) x.Attributes & AnomalyRoutineAttributes.Cancelled) == 0)
                        .Select(anomalyRoutine =>
                        {
                            // An occurrence already finished through an active status row needs no
                            // occurrence item, so it is left out.
                            if (statusesByRepeatOrder.TryGetValue(anomalyRoutine.RepeatOrder, out var routineTaskStatusData) 
                                && routineTaskStatusData.IsActive
                                && routineTaskStatusData.Status == TaskStatus.Finished)
                            {
                                return null;
                            }
                            
                            // An occurrence is dropped if it has no anomaly task row or if that
                            // row is inactive.
                            var anomalyTask = GetAnomalyTaskDataOrNull(anomalyRoutine.AnomalyRoutineId);
                            
                            if (anomalyTask == null) return null;
                            if (!anomalyTask.IsActive) return null;
                            
                            var anomalyPreference = GetUserRoutineFamilyPreferenceDataByRoutineFamilyTypeAndRoutineFamilyIdOrNull(RoutineFamilyType.Anomaly, new AnyOfObjectId<ClientRoutineId, ClientAnomalyRoutineId>(anomalyRoutine.AnomalyRoutineId));

                            // Labels are loaded only when the anomaly task carries OverrideLabel;
                            // otherwise the set stays null rather than empty.
                            HashSet<ClientProjectGlobalLabelDefinitionId>? anomalyLabelDefinitionIds = null;
                            if (anomalyTask.Attributes.HasFlag(AnomalyTaskAttributes.OverrideLabel))
                            {
                                var rawAnomalyId = ClientAnomalyRoutineId.UnsafeGetValue(anomalyRoutine.AnomalyRoutineId);
                                anomalyLabelDefinitionIds = EnumerateTaskFamilyLabelData(x => 
                                        x.TaskFamilyType == (long) TaskFamilyType.Anomaly
                                        && x.TaskFamilyId == rawAnomalyId
                                        && x.LabelType == (long) ProjectLabelType.Global
                                        && x.IsActive,
                                    orderMode: OrderMode.Ascending)
                                    .Select(x => x.ProjectLabelDefinitionId).ToHashSet();
                            }

                            return new ProjectListAnomalyDataBundle(anomalyRoutine, anomalyTask, anomalyLabelDefinitionIds, anomalyPreference);
                        }).WhereNotNull().ToArray();

                    // All active anomaly repeat orders are kept, including the ones filtered out
                    // above for being cancelled or finished.
                    var anomalyRepeatOrders = anomalyRoutines.Select(x => x.RepeatOrder).ToHashSet();

                    // Example: a routine has active anomaly rows at repeat orders 2 and 5. Order 2
                    // is cancelled, and order 5 has an active Finished status. The bundle then
                    // holds no occurrence items, but its repeat order set is {2, 5}.
                    return new ProjectListRoutineDataBundle(routine, routineTask, labelDefinitionIds, routinePreference, taskStatuses, anomalyBundles, anomalyRepeatOrders);
                }).WhereNotNull().ToArray();

            // These ids mark routines that already have a bundle, so the second pass leaves their
            // occurrences out.
            var bundledRoutineIds = routineBundles.Select(x => x.Routine.RoutineId).ToHashSet();
            
            // This pass runs over all active Task-type anomaly routines in the database, not only
            // those linked to a routine task. Occurrences that are cancelled or that belong to a
            // bundled routine are filtered out first.
            var anomalyBundlesRoutersIgnored = EnumerateAnomalyRoutineData(
                    x => x.AnomalyRoutineType == (long) AnomalyRoutineType.Task 
                            && x.IsActive,
                    orderMode: OrderMode.Ascending)
                .Where(x => !bundledRoutineIds.Contains(x.RoutineId) &&
                            !((AnomalyRoutineAttributes) x.Attributes).HasFlag(AnomalyRoutineAttributes.Cancelled))
                .Select(anomalyRtouine =>
                {
                    var anomalyTask = GetAnomalyTaskDataOrNull(anomalyRtouine.AnomalyRoutineId);
                    
                    if (anomalyTask == null) return null;
                    if (!anomalyTask.IsActive) return null;
                    
                    // There is no status dictionary in this pass, so each occurrence does its own
                    // lookup by routine id and repeat order.
                    var routineTaskStatus = GetRoutineTaskStatusDataByRoutineIdAndRepeatOrderOrNull(anomalyRtouine.RoutineId, anomalyRtouine.RepeatOrder);
                    if (routineTaskStatus != null
                        && routineTaskStatus.IsActive
                        && routineTaskStatus.Status == TaskStatus.Finished)
                    {
                        return null;
                    }

                    return new { anomalyRtouine, anomalyTask };
                }).WhereNotNull()
                .GroupBy(x => x.anomalyRtouine.RoutineId);
            
            var orphanAnomalyBundles = anomalyBundlesRoutersIgnored.Select(g =>
            {
                // A group is dropped when its routine row is missing.
                var routineId = g.Key;
                var routine = GetRoutineDataOrNull(routineId);
                if (routine == null) return null;
                // Task routines are skipped here because that type belongs to the first group.
                // An unbundled task routine, such as one whose routine task is completed or
                // inactive, therefore never appears in either group.
                if (routine.RoutineType == RoutineType.Task) return null;
                    
                var subBundles = g.Select(anomalyBundle =>
                {
                    var anomalyPreference = GetUserRoutineFamilyPreferenceDataByRoutineFamilyTypeAndRoutineFamilyIdOrNull(RoutineFamilyType.Anomaly, new AnyOfObjectId<ClientRoutineId, ClientAnomalyRoutineId>(anomalyBundle.anomalyRtouine.AnomalyRoutineId));
                                    
                    HashSet<ClientProjectGlobalLabelDefinitionId>? anomalyLabelDefinitionIds = null;
                    // As above, label ids are fetched only for OverrideLabel anomaly tasks and are
                    // null otherwise.
                    if (anomalyBundle.anomalyTask.Attributes.HasFlag(AnomalyTaskAttributes.OverrideLabel))
                    {
                        var rawAnomalyId = ClientAnomalyRoutineId.UnsafeGetValue(anomalyBundle.anomalyRtouine.AnomalyRoutineId);
                        anomalyLabelDefinitionIds = EnumerateTaskFamilyLabelData(x => 
                                x.TaskFamilyType == (long) TaskFamilyType.Anomaly
                                && x.TaskFamilyId == rawAnomalyId
                                && x.LabelType == (long) ProjectLabelType.Global
                                && x.IsActive,
                            orderMode: OrderMode.Ascending)
                            .Select(x => x.ProjectLabelDefinitionId).ToHashSet();
                    }

                    return new ProjectListAnomalyDataBundle(anomalyBundle.anomalyRtouine, anomalyBundle.anomalyTask, anomalyLabelDefinitionIds, anomalyPreference);
                }).ToArray();

                // The second argument is always null here. Only the routine and its occurrence
                // items are passed.
                return new ProjectListOrphanAnomalyBundle(routine, null, subBundles);
            }).WhereNotNull().ToArray();

            // The bundled task routines come first and the groups of unbundled occurrences second.
            return new ProjectListRoutineListDataBundle(routineBundles, orphanAnomalyBundles);
        }

        /// <summary>
        /// Returns whatever the inherited lookup returns, which may be null.
        /// </summary>
        public TaskData? GetTaskByIdOrNull(ClientTaskId id)
            => GetTaskDataOrNull(id);

        public ProjectData? GetProjectByIdOrNull(ClientProjectId id)
            => GetProjectDataOrNull(id);
    }
}
