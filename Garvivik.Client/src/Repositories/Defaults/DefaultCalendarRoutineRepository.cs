/*
 * Implements the routine repository on top of the shared calendar-item repository base. It gives
 * routine-specific reads, inserts, updates and deletes for routines, their anomaly routines,
 * schedules, tasks, labels, reminders, stamps, preferences and task positions. Almost every method
 * forwards to a base-class helper, passing true as the trailing flag;
 * ForceGetLabelDefinitionOrNull passes false. Typed client ids are unwrapped with UnsafeGetValue
 * before they are compared in query predicates, and list results are turned into arrays. The
 * date-range queries convert UserDate bounds into a DateTimeOffset window that covers the whole
 * end date, and use two flags to choose which routine types are returned.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Linq.Expressions;
using System.Numerics;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Garvivik.Shared;
using Realms;

namespace Garvivik.Client.Repositories.Defaults
{
    /// <summary>
    /// デフォルトのカレンダールーチンリポジトリ。
    /// </summary>
    internal class DefaultCalendarRoutineRepository
        : DefaultCalendarItemCommonRepository, ICalendarRoutineRepository
    {

        #region | コンストラクタ |

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="args">引数。</param>
        public DefaultCalendarRoutineRepository(DefaultDbRepositoryConstructionArgs args) : base(args)
        {
        }

        #endregion | コンストラクタ |


        #region | メソッド |

        #region ・取得

        /// <summary>
        /// Non-nullable counterpart of GetRoutineOrNull. Both pass the same trailing true flag to
        /// their base helpers.
        /// </summary>
        public RoutineData GetRoutine(ClientRoutineId id)
        {
            return GetRoutineData(id, true);
        }

        public RoutineData? GetRoutineOrNull(ClientRoutineId id)
        {
            return GetRoutineDataOrNull(id, true);
        }

        public RoutineScheduleData? GetRoutineScheduleOrNull(ClientRoutineId id)
        {
            return GetRoutineScheduleDataOrNull(id, true);
        }

        public ScheduleFamilyLabelData? GetLabelOrNull(ClientRoutineId routineId, ClientCalendarLabelDefinitionId labelDefinitionId)
        {
            // The routine id is wrapped as the routine branch of the shared family id, and
            // ScheduleFamilyType.Routine selects the matching family.
            return GetScheduleFamilyLabelDataByScheduleFamilyTypeAndScheduleFamilyIdAndCalendarLabelDefinitionIdOrNull(ScheduleFamilyType.Routine, new AnyOfObjectId<ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId>(routineId), labelDefinitionId, true);
        }

        public ScheduleFamilyLabelData? GetLabelOrNull(ClientAnomalyRoutineId anomalyRoutineId, ClientCalendarLabelDefinitionId labelDefinitionId)
        {
            // The same lookup for an exception, using ScheduleFamilyType.Anomaly with the
            // exception id.
            return GetScheduleFamilyLabelDataByScheduleFamilyTypeAndScheduleFamilyIdAndCalendarLabelDefinitionIdOrNull(ScheduleFamilyType.Anomaly, new AnyOfObjectId<ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId>(anomalyRoutineId), labelDefinitionId, true);
        }

        /// <summary>
        /// The only lookup here that passes false instead of true as the trailing flag to its base
        /// helper; the Force prefix marks that difference for callers.
        /// </summary>
        public CalendarLabelDefinitionData? ForceGetLabelDefinitionOrNull(ClientCalendarLabelDefinitionId id)
        {
            return GetCalendarLabelDefinitionDataOrNull(id, false);
        }

        public RoutineTaskData? GetRoutineTaskOrNull(ClientRoutineId id)
        {
            return GetRoutineTaskDataOrNull(id, true);
        }
        
        public ProjectData? GetProjectOrNull(ClientProjectId id)
        {
            return GetProjectDataOrNull(id, true);
        }

        public TaskFamilyLabelData? GetLabelOrNull(ClientRoutineId routineId, ClientProjectGlobalLabelDefinitionId labelDefinitionId)
        {
            // Only global project labels (ProjectLabelType.Global) are looked up here.
            return GetTaskFamilyLabelDataByTaskFamilyTypeAndTaskFamilyIdAndLabelTypeAndProjectLabelDefinitionIdOrNull(TaskFamilyType.Routine, new AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId>(routineId), ProjectLabelType.Global, labelDefinitionId, true);
        }

        public TaskFamilyLabelData? GetLabelOrNull(ClientAnomalyRoutineId anomalyRoutineId, ClientProjectGlobalLabelDefinitionId labelDefinitionId)
        {
            // The same global label lookup for an exception, using TaskFamilyType.Anomaly.
            return GetTaskFamilyLabelDataByTaskFamilyTypeAndTaskFamilyIdAndLabelTypeAndProjectLabelDefinitionIdOrNull(TaskFamilyType.Anomaly, new AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId>(anomalyRoutineId), ProjectLabelType.Global, labelDefinitionId, true);
        }

        public RoutineStampData? GetRoutineStampOrNull(ClientRoutineId id)
        {
            return GetRoutineStampDataOrNull(id, true);
        }

        public AnomalyRoutineData GetAnomalyRoutine(ClientAnomalyRoutineId id)
        {
            return GetAnomalyRoutineData(id, true);
        }

        public AnomalyRoutineData? GetAnomalyRoutineOrNull(ClientAnomalyRoutineId id)
        {
            return GetAnomalyRoutineDataOrNull(id, true);
        }

        /// <summary>
        /// Finds an anomaly routine by its parent routine id and the occurrence's RepeatOrder,
        /// rather than by the anomaly routine's own id.
        /// </summary>
        public AnomalyRoutineData? GetAnomalyRoutineOrNull(ClientRoutineId id, RepeatOrder repeatOrder)
        {
            return GetAnomalyRoutineDataByRoutineIdAndRepeatOrderOrNull(id, repeatOrder, true);
        }

        public AnomalyScheduleData? GetAnomalyScheduleOrNull(ClientAnomalyRoutineId id)
        {
            return GetAnomalyScheduleDataOrNull(id, true);
        }

        public AnomalyTaskData? GetAnomalyTaskOrNull(ClientAnomalyRoutineId id)
        {
            return GetAnomalyTaskDataOrNull(id, true);
        }

        public AnomalyRoutineStampData? GetAnomalyRoutineStampOrNull(ClientAnomalyRoutineId id)
        {
            return GetAnomalyRoutineStampDataOrNull(id, true);
        }

        /// <summary>
        /// Task status is keyed the same way as the anomaly lookup above: the routine id plus the
        /// RepeatOrder of one occurrence.
        /// </summary>
        public RoutineTaskStatusData? GetRoutineTaskStatusOrNull(ClientRoutineId id, RepeatOrder repeatOrder)
        {
            return GetRoutineTaskStatusDataByRoutineIdAndRepeatOrderOrNull(id, repeatOrder, true);
        }

        /// <summary>
        /// The family id holds either a routine id or an anomaly routine id, and routineFamilyType
        /// says which one the helper should match.
        /// </summary>
        public UserRoutineFamilyPreferenceData? GetPreferenceOrNull(RoutineFamilyType routineFamilyType, AnyOfObjectId<ClientRoutineId, ClientAnomalyRoutineId> routineFamilyId)
        {
            return GetUserRoutineFamilyPreferenceDataByRoutineFamilyTypeAndRoutineFamilyIdOrNull(routineFamilyType, routineFamilyId, true);
        }

        public UserTaskFamilyPositionData? GetTaskFamilyPositionOrNull(TaskFamilyType taskFamilyType, AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId> taskFamilyId)
        {
            return GetUserTaskFamilyPositionDataByTaskFamilyTypeAndTaskFamilyIdOrNull(taskFamilyType, taskFamilyId, true);
        }

        public int GetLastTaskPosition(ClientProjectId projectId)
        {
            // The predicate below compares against the stored raw value, so the typed id is
            // unwrapped first.
            var rawProjectId = ClientProjectId.UnsafeGetValue(projectId);
            // Sorting by Position in descending order makes the first row the highest position in
            // the project. For stored positions 3, 7 and 5, the result is 7.
            var userTaskFamilyPositionData = EnumerateUserTaskFamilyPositionData(x => x.ProjectId == rawProjectId, x => x.Position, OrderMode.Descending, true)
                .FirstOrDefault();
            // A project with no position rows yields null from FirstOrDefault, so the method
            // returns 0.
            return userTaskFamilyPositionData?.Position ?? 0;
        }

        public IReadOnlyList<RoutineData> GetRoutines(UserDate from, UserDate to, bool requireSchedule, bool requireTask)
        {
            // Lower bound of the window: the point that `from` converts to.
            var fromDt = RealmConvert.UserDateToDateTimeOffset(from);
            // Upper bound: the point that `to` converts to, plus one day, minus one tick. For from
            // = to = the 10th, the window runs from the 10th's converted point to one tick before
            // the same point on the 11th, so the whole of `to` is included.
            var toDt = RealmConvert.UserDateToDateTimeOffset(to).AddDays(1).AddTicks(-1);
            // When both flags are set, no RoutineType filter is applied, so routines of every type
            // are returned.
            if (requireSchedule && requireTask)
            {
                // Overlap test: the routine starts on or before the window's end, and either has
                // no end (RepeatEndsOn is null, open-ended) or ends on or after the window's
                // start. A routine that starts before `from` and is still running is therefore
                // included.
                return EnumerateRoutineData(x => x.RepeatStartsOn <= toDt
                                                 && (x.RepeatEndsOn == null || x.RepeatEndsOn >= fromDt))
                    .ToArray();
            }
            if (requireSchedule)
            {
                // Schedule-only branch: the same overlap test, limited to RoutineType 1.
                return EnumerateRoutineData(x => x.RoutineType == 1
                                                 && x.RepeatStartsOn <= toDt
                                                 && (x.RepeatEndsOn == null || x.RepeatEndsOn >= fromDt))
                    .ToArray();
            }
            if (requireTask)
            {
                // Task-only branch: the same overlap test, limited to RoutineType 2.
                return EnumerateRoutineData(x => x.RoutineType == 2
                                                 && x.RepeatStartsOn <= toDt
                                                 && (x.RepeatEndsOn == null || x.RepeatEndsOn >= fromDt))
                    .ToArray();
            }
            // With neither flag set, no query runs and a shared empty array is returned.
            return Array.Empty<RoutineData>();
        }

        public IReadOnlyList<AnomalyRoutineData> GetAnomalyRoutines(UserDate from, UserDate to, bool requireSchedule, bool requireTask)
        {
            var fromDt = RealmConvert.UserDateToDateTimeOffset(from);
            // Builds the same inclusive window as GetRoutines.
            var toDt = RealmConvert.UserDateToDateTimeOffset(to).AddDays(1).AddTicks(-1);
            if (requireSchedule && requireTask)
            {
                // Unlike routines, anomaly routines are matched by a point test: StartDate must
                // lie inside the window. Only active rows are included. An anomaly routine that
                // starts on the day before `from` is excluded even if it runs into the window.
                return EnumerateAnomalyRoutineData(x => x.IsActive
                                                        && x.StartDate >= fromDt && x.StartDate <= toDt)
                    .ToArray();
            }
            if (requireSchedule)
            {
                // Schedule-only branch, limited to AnomalyRoutineType 1.
                return EnumerateAnomalyRoutineData(x => x.AnomalyRoutineType == 1
                                                        && x.IsActive
                                                        && x.StartDate >= fromDt && x.StartDate <= toDt)
                    .ToArray();
            }
            if (requireTask)
            {
                // Task-only branch, limited to AnomalyRoutineType 2.
                return EnumerateAnomalyRoutineData(x => x.AnomalyRoutineType == 2
                                                        && x.IsActive
                                                        && x.StartDate >= fromDt && x.StartDate <= toDt)
                    .ToArray();
            }
            // Neither flag set gives an empty result without a query.
            return Array.Empty<AnomalyRoutineData>();
        }

        public IReadOnlyList<AnomalyRoutineData> GetAnomalyRoutines(ClientRoutineId id)
        {
            var rawRoutineId = ClientRoutineId.UnsafeGetValue(id);
            // Only active anomaly routines belonging to the routine are returned; inactive rows
            // are skipped.
            return EnumerateAnomalyRoutineData(x => x.IsActive && x.RoutineId == rawRoutineId)
                .ToArray();
        }

        public IReadOnlyList<ScheduleFamilyLabelData> GetLabels(ScheduleFamilyType scheduleFamilyType, AnyOfObjectId<ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId> scheduleFamilyId)
        {
            // The raw value is taken out of the union id so it can be compared with the stored
            // ScheduleFamilyId.
            var rawScheduleFamilyId = AnyOfObjectId<ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId>.UnsafeGetValue(scheduleFamilyId);
            // Both the family type, cast to its stored int, and the raw id must match, and
            // inactive labels are left out.
            return EnumerateScheduleFamilyLabelData(x => x.IsActive
                                                         && x.ScheduleFamilyType == (int)scheduleFamilyType
                                                         && x.ScheduleFamilyId == rawScheduleFamilyId)
                .ToArray();
        }
        
        public IReadOnlyList<TaskFamilyLabelData> GetLabels(TaskFamilyType taskFamilyType, AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId> taskFamilyId)
        {
            // Same unwrapping as the schedule-family overload, here for task-family ids.
            var rawTaskFamilyId = AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId>.UnsafeGetValue(taskFamilyId);
            return EnumerateTaskFamilyLabelData(x => x.IsActive
                                                     && x.TaskFamilyType == (int)taskFamilyType
                                                     && x.TaskFamilyId == rawTaskFamilyId)
                .ToArray();
        }

        public IReadOnlyList<RoutineReminderData> GetReminders(ClientRoutineId id, RoutineReminderType reminderType)
        {
            // Passes null and x.MarginMinutes through to the base enumeration as its third and
            // fourth arguments; the results are turned into an array so the caller gets a fixed
            // list.
            return EnumerateRoutineReminderDataByRoutineIdAndRoutineReminderType(id, reminderType, null, x => x.MarginMinutes)
                .ToArray();
        }

        public IReadOnlyList<AnomalyRoutineReminderData> GetReminders(ClientAnomalyRoutineId id, AnomalyRoutineReminderType reminderType)
        {
            // Anomaly counterpart of the routine reminder query, with the same null and
            // MarginMinutes arguments.
            return EnumerateAnomalyRoutineReminderDataByAnomalyRoutineIdAndAnomalyRoutineReminderType(id, reminderType, null, x => x.MarginMinutes)
                .ToArray();
        }

        public IReadOnlyList<RoutineTaskStatusData> GetTaskStatuses(ClientRoutineId id)
        {
            var rawRoutineId = ClientRoutineId.UnsafeGetValue(id);
            // Returns every active task status row of the routine, across all of its occurrences.
            return EnumerateRoutineTaskStatusData(x => x.IsActive
                                                       && x.RoutineId == rawRoutineId)
                .ToArray();
        }

        #endregion ・取得


        #region ・登録

        /// <summary>
        /// Only this Insert overload returns the id that InsertData produces, so callers can then
        /// refer to the new anomaly routine.
        /// </summary>
        public ClientAnomalyRoutineId Insert(AnomalyRoutineData data)
        {
            return InsertData(data);
        }

        public void Insert(AnomalyScheduleData data)
        {
            // The other inserts ignore any value InsertData returns.
            InsertData(data);
        }

        public void Insert(RoutineTaskStatusData data)
        {
            InsertData(data);
        }

        public void Insert(AnomalyTaskData data)
        {
            InsertData(data);
        }

        public void Insert(AnomalyRoutineStampData data)
        {
            InsertData(data);
        }

        #endregion ・登録


        #region ・更新

        /// <summary>
        /// Each Update overload sends its data type to the matching UpdateData overload in the base
        /// class.
        /// </summary>
        public void Update(RoutineData data)
        {
            UpdateData(data);
        }

        public void Update(AnomalyRoutineData data)
        {
            UpdateData(data);
        }

        public void Update(RoutineScheduleData data)
        {
            UpdateData(data);
        }

        public void Update(AnomalyScheduleData data)
        {
            UpdateData(data);
        }

        public void Update(ScheduleFamilyLabelData data)
        {
            UpdateData(data);
        }

        public void Update(RoutineTaskData data)
        {
            UpdateData(data);
        }

        public void Update(TaskFamilyLabelData data)
        {
            UpdateData(data);
        }

        public void Update(UserRoutineFamilyPreferenceData data)
        {
            UpdateData(data);
        }

        public void Update(RoutineTaskStatusData data)
        {
            UpdateData(data);
        }

        public void Update(AnomalyTaskData data)
        {
            UpdateData(data);
        }

        public void Update(RoutineStampData data)
        {
            UpdateData(data);
        }

        public void Update(AnomalyRoutineStampData data)
        {
            UpdateData(data);
        }

        #endregion ・更新


        #region ・削除

        /// <summary>
        /// The current time is passed through to the base delete along with the routine id.
        /// </summary>
        public void Delete(ClientRoutineId id, JstClientDateTime now)
        {
            DeleteRoutine(id, now);
        }

        /// <summary>
        /// Deletes the stamp attached to a routine, not the routine itself.
        /// </summary>
        public void DeleteStamp(ClientRoutineId id, JstClientDateTime now)
        {
            DeleteRoutineStamp(id, now);
        }

        public void DeleteStamp(ClientStandaloneStampId id, JstClientDateTime now)
        {
            // Standalone stamps have their own id type, so this overload goes to a separate base
            // delete.
            DeleteStandaloneStamp(id, now);
        }

        #endregion ・削除


        #endregion | メソッド |

    }
}
