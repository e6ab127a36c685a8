/*
 * Turns stored repeating calendar entries and their per-occurrence exceptions into concrete
 * calendar items, and can cut a routine short at a chosen occurrence. The static GetItems
 * overloads each build a PredicateSet, open a repository for the call, and pass routines and
 * exceptions to GetRoutineItemsCore. That method builds exception items first and then expands
 * each routine's dates, skipping repeat orders that already have an exception. Routine objects
 * come from the shared CalendarObjectPool, then from per-call caches, and only then from
 * GetRoutineCore reading the repository; GetAnomalyItemCore builds exception items on top of the
 * parent routine. The GetItemOrNull overloads follow the same path for one item without local
 * caches, and Terminate writes its changes through an updater's repository.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Collections.Generic;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Logics;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    public abstract class Routine
    {
        /// <summary>
        /// Stored record this routine wraps; the identity, type, title and times below all read
        /// through it, and the constructor derives DateProvider from it.
        /// </summary>
        [NotNull]
        protected RoutineData RoutineData { get; }
        /// <summary>
        /// Preference record given at construction; it may be null, because GetRoutineCore passes
        /// the result of GetPreferenceOrNull unchanged.
        /// </summary>
        protected UserRoutineFamilyPreferenceData RoutinePreferenceData { get; }

        public ClientRoutineId RoutineId => RoutineData.RoutineId;

        public RoutineType RoutineType => RoutineData.RoutineType;

        public string Title => RoutineData.Title;

        public bool IsAllday => RoutineData.IsAllDay;

        /// <summary>
        /// An all-day routine reports no start time even though its record holds one, so callers
        /// must handle null here.
        /// </summary>
        public UserTime? StartTime => IsAllday ? null : (UserTime?) RoutineData.StartTime;

        /// <summary>
        /// Follows the same rule as StartTime: null for all-day routines, otherwise the stored end
        /// time.
        /// </summary>
        public UserTime? EndTime => IsAllday ? null : (UserTime?) RoutineData.EndTime;

        /// <summary>
        /// Read from DateProvider rather than from RoutineData, so the repeat rule and this value
        /// come from one source.
        /// </summary>
        public UserDate RepeatStartsOn => DateProvider.RepeatStartsOn;

        /// <summary>
        /// Null when the finish settings carry no end date, which is the case EnumerateDates bounds
        /// by Calendar.LastDate.
        /// </summary>
        public UserDate? RepeatEndsOn => DateProvider.FinishSettings.RepeatEndsOn;

        /// <summary>
        /// Built once in the constructor; GetDate, EnumerateDates, GetRoutineParameters and the
        /// repeat bounds all go through this one instance.
        /// </summary>
        [NotNull]
        public IRoutineDateProvider DateProvider { get; }

        protected Routine([NotNull]RoutineData routineData, UserRoutineFamilyPreferenceData routinePreferenceData)
        {
            // The record is stored before DateProvider is built because the conversion below reads
            // it through the property.
            RoutineData = routineData;
            RoutinePreferenceData = routinePreferenceData;

            // The whole date rule is derived here, so a subclass sees a ready DateProvider as soon
            // as the base constructor returns.
            DateProvider = RoutineHelper.ToRoutineDateProvider(RoutineData);
        }

        [NotNull]
        public RoutineParameters GetRoutineParameters()
        {
            // Converts the current date provider into parameter form; the result depends only on
            // DateProvider, not on any other field.
            return RoutineHelper.ToRoutineParameters(DateProvider);
        }

        /// <summary>
        /// Returns null when the repeat order does not map to a repeat count.
        /// </summary>
        public UserDate? GetDate(RepeatOrder repeatOrder)
        {
            // ToRepeatCount gives a nullable count, so some repeat orders have no position in the
            // repeat sequence.
            var repeatCount = repeatOrder.ToRepeatCount();
            if (!repeatCount.HasValue)
            {
                return null;
            }

            // The provider turns the numeric count back into the date of that occurrence.
            return DateProvider.GetDate(repeatCount.Value);
        }

        public IEnumerable<(RepeatOrder repeatOrder, UserDate userDate)> EnumerateDates()
        {
            // The provider yields each date with its numeric repeat count, and each count is
            // turned back into a RepeatOrder so callers can match occurrences against exceptions
            // and task statuses.
            foreach (var (date, repeatCount) in DateProvider.EnumerateDates())
            {
                // The conversion runs before the range check, so one value past the calendar's
                // last date is still converted before the loop stops.
                var repeatOrder = repeatCount.ToRepeatOrder();

                // Stops at the calendar's last date, so a routine with no end date still gives a
                // finite sequence.
                if (date > Calendar.LastDate)
                {
                    // Break rather than continue: dates are taken as ascending, so nothing after
                    // this one could fall inside the calendar.
                    break;
                }

                yield return (repeatOrder, date);
            }
        }

        /// <summary>
        /// Builds one occurrence. An active exception at that repeat order replaces the plain
        /// occurrence built from the routine.
        /// </summary>
        public static RoutineItemBase GetItemOrNull(ClientRoutineId id, RepeatOrder repeatOrder)
        {
            // Each call gets its own attachment editor, pool reference and project-existence map;
            // nothing is kept between calls.
            var attachmentFileEdit = Procedures.Attachment.AttachmentFileEdit.CreateInstance();
            var pool = GarvivikApplication.Current.Calendar.Objects;
            var existProjectById = new Dictionary<ClientProjectId, bool>();
            // The using declaration disposes the repository when the method returns, so every
            // lambda below that captures repo is only valid during this call.
            using var repo = DbRepositories.CalendarRoutine();
            // A missing routine record ends the lookup at once, before any exception or detail
            // record is read.
            var routineData = repo.GetRoutineOrNull(id);
            if (routineData == null)
            {
                return null;
            }
            // Both local-cache delegates are null, so GetRoutineCore neither reads nor fills a
            // cache; the routine comes from the pool or is built fresh.
            var routine = GetRoutineCore(routineData, pool, null, null, existProjectById, x => attachmentFileEdit.GetById(x, repo), repo);
            if (routine == null)
            {
                // Null here covers an inactive routine, a deleted label definition, a missing
                // project or an unknown type, as decided by GetRoutineCore.
                return null;
            }
            // Exceptions are looked up by routine id and repeat order, so at most one exception
            // record is expected for each occurrence.
            var anomalyRoutineData = repo.GetAnomalyRoutineOrNull(id, repeatOrder);
            // An inactive exception is treated as absent, so the plain occurrence is returned.
            if (anomalyRoutineData == null || !anomalyRoutineData.IsActive)
            {
                // The item kind follows the routine's type, and the cast guards below return null
                // when the built object does not match that type.
                switch (routine.RoutineType)
                {
                    case RoutineType.Schedule:
                    {
                        if (routine is not RoutineSchedule routineSchedule)
                        {
                            return null;
                        }

                        // The stamp belongs to the whole routine, not to this occurrence, so its
                        // presence decides the item class for every occurrence alike.
                        var stampData = repo.GetRoutineStampOrNull(routine.RoutineId);
                        if (stampData == null)
                        {
                            // Unlike the expansion in GetRoutineItemsCore, no date is passed here;
                            // only the repeat order identifies the occurrence.
                            return new RoutineScheduleItem(routineSchedule, repeatOrder);
                        }
                        else
                        {
                            return new RoutineStampScheduleItem(routineSchedule, repeatOrder, stampData);
                        }
                    }
                    case RoutineType.Task:
                    {
                        if (routine is not RoutineTask routineTask)
                        {
                            return null;
                        }

                        // The status may be null for an occurrence that was never given one, and
                        // the item is built either way.
                        var taskStatusData = repo.GetRoutineTaskStatusOrNull(routine.RoutineId, repeatOrder);
                        return new RoutineTaskItem(routineTask, repeatOrder, taskStatusData);
                    }
                    default:
                        return null;
                }
            }
            else
            {
                // The resolvers read straight from the repository with no cache; the status
                // resolver loads all statuses of the routine into a dictionary keyed by repeat
                // order, which ToDictionary rejects with an exception if two share one.
                return GetAnomalyItemCore(
                    anomalyRoutineData,
                    routine,
                    existProjectById,
                    x => attachmentFileEdit.GetById(x, repo),
                    x => repo.GetRoutineStampOrNull(x),
                    x => repo.GetTaskStatuses(x).ToDictionary(y => y.RepeatOrder),
                    repo);
            }
        }

        /// <summary>
        /// Returns null when the exception, its parent routine, or the built routine is missing.
        /// </summary>
        public static AnomalyRoutineItemBase GetItemOrNull(ClientAnomalyRoutineId id)
        {
            // Same setup as the other overload: fresh attachment editor, shared pool, and a
            // project map local to this call.
            var attachmentFileEdit = Procedures.Attachment.AttachmentFileEdit.CreateInstance();
            var pool = GarvivikApplication.Current.Calendar.Objects;
            var existProjectById = new Dictionary<ClientProjectId, bool>();
            using var repo = DbRepositories.CalendarRoutine();
            var anomalyRoutineData = repo.GetAnomalyRoutineOrNull(id);
            if (anomalyRoutineData == null)
            {
                return null;
            }
            // The parent routine is found through the exception's own RoutineId, so an exception
            // whose routine was removed yields null.
            var routineData = repo.GetRoutineOrNull(anomalyRoutineData.RoutineId);
            if (routineData == null)
            {
                return null;
            }
            // No local caches are used here either, as in the overload above.
            var routine = GetRoutineCore(routineData, pool, null, null, existProjectById, x => attachmentFileEdit.GetById(x, repo), repo);
            if (routine == null)
            {
                return null;
            }
            // Can still return null, since GetAnomalyItemCore rejects inactive or Cancelled
            // exceptions and missing or inactive detail records.
            return GetAnomalyItemCore(
                anomalyRoutineData,
                routine,
                existProjectById,
                x => attachmentFileEdit.GetById(x, repo),
                x => repo.GetRoutineStampOrNull(x),
                x => repo.GetTaskStatuses(x).ToDictionary(y => y.RepeatOrder),
                repo);
        }

        /// <summary>
        /// Expands a single routine, filtered by current labels and unfinished projects. Returns
        /// null when the routine does not exist, although the other overloads never return null.
        /// </summary>
        internal static GetManyResult GetItems(ClientRoutineId id, UserDate from, UserDate to, CalendarObjectPool pool)
        {
            // This overload opens its own repository and does not register a profiler session,
            // unlike the private GetItems below.
            using var repo = DbRepositories.CalendarRoutine();

            // All labels currently in the calendar set are accepted, with no selection by the
            // caller.
            var calendarLabelDefIds = GarvivikApplication.Current.Calendar.CalendarSetItems.CalendarLabels.Values.Select(x => x.Id).ToArray();
            // Only projects not yet finished are accepted, so task occurrences of finished
            // projects are left out of the result.
            var projectIds = GarvivikApplication.Current.Calendar.CalendarSetItems.GarvivikProjectInfos.Values.Where(x => !x.HasFinished).Select(x => x.Id).ToArray();
            var routineData = repo.GetRoutineOrNull(id);
            if (routineData == null)
            {
                return null;
            }
            // Every exception of the routine is loaded regardless of date; GetRoutineItemsCore
            // then keeps only those whose term overlaps the range.
            var anomalyRoutineDataList = repo.GetAnomalyRoutines(id);

            // Both kinds are required and each predicate checks membership in the two id arrays
            // captured above.
            var predications = new PredicateSet(
                routineSchedule => calendarLabelDefIds.Contains(routineSchedule.GetLabel().Id),
                routineTask => projectIds.Contains(routineTask.Project.Id),
                anomalySchedule => calendarLabelDefIds.Contains(anomalySchedule.GetLabel().Id),
                anomalyTask => projectIds.Contains(anomalyTask.Project.Id),
                requireSchedule: true,
                requireTask: true);

            // The routine is passed as the only routine in range, whatever its dates; the
            // expansion's SkipWhile and TakeWhile do the date filtering.
            return GetRoutineItemsCore(from, to, predications, new[] {routineData}, anomalyRoutineDataList, pool, repo);
        }

        /// <summary>
        /// Label-filtered query: a schedule or schedule exception is kept only when its label id is
        /// in the given collection.
        /// </summary>
        [NotNull]
        internal static GetManyResult GetItems(UserDate from, UserDate to, IReadOnlyCollection<ClientCalendarLabelDefinitionId> calendarLabelDefinitionIds, CalendarObjectPool pool, IProfilerSession profilerSession = null)
        {
            // Only schedules are loaded; tasks are cut off by the repository flags and the
            // always-false predicates.
            var predications = new PredicateSet(
                routineSchedule => calendarLabelDefinitionIds.Contains(routineSchedule.GetLabel().Id),
                routineTask => false,
                anomalySchedule => calendarLabelDefinitionIds.Contains(anomalySchedule.GetLabel().Id),
                anomalyTask => false,
                requireSchedule: true,
                requireTask: false);
            // Delegates to the private overload, which loads by range and kind before these
            // predicates run.
            return GetItems(from, to, predications, pool, profilerSession);
        }

        /// <summary>
        /// Project-filtered query, the mirror of the label overload: only tasks are loaded and both
        /// schedule predicates reject everything.
        /// </summary>
        [NotNull]
        internal static GetManyResult GetItems(UserDate from, UserDate to, IReadOnlyCollection<ClientProjectId> projectIds, CalendarObjectPool pool, IProfilerSession profilerSession = null)
        {
            var predications = new PredicateSet(
                routineSchedule => false,
                routineTask => projectIds.Contains(routineTask.Project.Id),
                anomalySchedule => false,
                anomalyTask => projectIds.Contains(anomalyTask.Project.Id),
                requireSchedule: false,
                requireTask: true);
            // Same shared path as the label overload, differing only in the predicate set.
            return GetItems(from, to, predications, pool, profilerSession);
        }

        /// <summary>
        /// Shared loader for the label and project overloads; the repository lives only for this
        /// call.
        /// </summary>
        [NotNull]
        private static GetManyResult GetItems(UserDate from, UserDate to, PredicateSet predications, CalendarObjectPool pool, IProfilerSession profilerSession = null)
        {
            using var repo = DbRepositories.CalendarRoutine();
            // The caller's profiler session, which may be null, is attached before any query runs,
            // so every read below is recorded under it.
            repo.RegisterParentProfilerSession(profilerSession);

            // The repository narrows by range and kind first; the predicates then filter the built
            // items.
            var routines = repo.GetRoutines(from, to, predications.RequireSchedule, predications.RequireTask);
            var anomalies = repo.GetAnomalyRoutines(from, to, predications.RequireSchedule, predications.RequireTask);

            // The range-filtered routines become the seed for the routine cache inside
            // GetRoutineItemsCore.
            return GetRoutineItemsCore(from, to, predications, routines, anomalies, pool, repo);
        }

        /// <summary>
        /// Builds all items in two passes. The first builds exception items and keeps those
        /// overlapping [from, to] that pass their predicate; the second expands each routine's
        /// dates within the range, skipping repeat orders that have an exception. The dictionary
        /// caches are only read and written inside the sequential Select stages, which ToArray
        /// completes before each Parallel.ForEach starts; the parallel parts only add to the
        /// ConcurrentBag collectors.
        /// </summary>
        [NotNull]
        private static GetManyResult GetRoutineItemsCore(UserDate from, UserDate to, PredicateSet predications, IReadOnlyCollection<RoutineData> routinesInRange,
            IReadOnlyCollection<AnomalyRoutineData> anomalyRoutineCandidates, CalendarObjectPool pool, ICalendarRoutineRepository repo)
        {
            // Seeded with the routines in range so exceptions whose parent is already loaded need
            // no extra read. Missing parents are cached as null too, so each one is read once.
            var routineDataCache = routinesInRange.ToDictionary(x => x.RoutineId, x => (RoutineData?) x);
            // Holds built Routine objects, including null for rejected ones, and is shared by both
            // passes so a routine is built at most once per call.
            var routineCache = new Dictionary<ClientRoutineId, Routine>();
            // Project existence results are shared with GetRoutineCore and GetAnomalyItemCore, so
            // each project id is checked against the repository once per call.
            var existProjectById = new Dictionary<ClientProjectId, bool>();
            // Keyed by attachment set id; a null id never reaches this cache because
            // ReadAttachmentFileDataWithCache returns an empty list for it first.
            var attachmentFileCache = new Dictionary<ClientAttachmentFileSetId, IReadOnlyList<AttachmentFileData>>();
            var attachmentFileEdit = Procedures.Attachment.AttachmentFileEdit.CreateInstance();
            // Routine-level stamps by routine id, shared by exception schedules and normal
            // occurrences of the same routine.
            var routineStampCache = new Dictionary<ClientRoutineId, RoutineStampData>();
            // Task statuses for each routine, keyed by repeat order, loaded once per routine for
            // both passes.
            var routineTaskStatusCache = new Dictionary<ClientRoutineId, Dictionary<RepeatOrder, RoutineTaskStatusData>>();
            // ConcurrentBag is needed because the Parallel.ForEach steps add to these collectors
            // from several threads at once.
            var anomalyRoutineItemsCollector = new ConcurrentBag<AnomalyRoutineItemBase>();
            var routineStampsCollector = new ConcurrentBag<Stamp>();
            var routineItemCollector = new ConcurrentBag<NormalRoutineItemBase>();

            // AnomalyRoutine
            {
                // Exceptions whose kind the caller did not ask for are dropped before any database
                // reads are made for them.
                var anomalyRoutineItems = anomalyRoutineCandidates
                    .Where(x => x.AnomalyRoutineType switch
                    {
                        AnomalyRoutineType.Schedule => predications.RequireSchedule,
                        AnomalyRoutineType.Task => predications.RequireTask,
                        _ => false
                    })
                    .Select(anomalyRoutine =>
                    {
                        // Parents already in range come from the seeded dictionary; others are
                        // read once and cached, including a null for a missing parent.
                        var routineData = ReadRoutineDataWithCache(routineDataCache, anomalyRoutine.RoutineId);
                        if (routineData == null)
                        {
                            // An exception whose parent record no longer exists is dropped
                            // silently.
                            return null;
                        }

                        // The shared routine cache means a parent with several exceptions is built
                        // once and reused by the normal-routine pass below.
                        var routine = GetRoutineCore(routineData, pool, x => routineCache.GetValueOrDefault(x), (id, data) => routineCache[id] = data, existProjectById, x => ReadAttachmentFileDataWithCache(attachmentFileCache, attachmentFileEdit, x), repo);
                        if (routine == null)
                        {
                            return null;
                        }

                        // The exception item is built on the parent routine, which supplies
                        // whatever data the exception does not override.
                        var item = GetAnomalyItemCore(
                            anomalyRoutine,
                            routine,
                            existProjectById,
                            x => ReadAttachmentFileDataWithCache(attachmentFileCache, attachmentFileEdit, x),
                            x => ReadRoutineStampDataWithCache(routineStampCache, x),
                            x => ReadRoutineTaskStatusDataWithCache(routineTaskStatusCache, x),
                            repo);
                        // Null items from any of the checks are removed by WhereNotNull before the
                        // parallel step.
                        return item;
                    })
                    .WhereNotNull()
                    .ToArray();

                // Runs on worker threads; it only reads the item and the predicates and adds to
                // ConcurrentBag collectors.
                void SegregateAnomalyRoutineItems(AnomalyRoutineItemBase item)
                {
                    // Kept when its term overlaps [from, to]; for example a term from the 30th to
                    // the 2nd still counts for a range starting on the 1st.
                    if (item.CalendarTerm.Start > to || item.CalendarTerm.End < from)
                    {
                        return;
                    }

                    // Items that are neither a schedule exception nor a task exception are left
                    // out without error.
                    if (item is AnomalySchedule anomalySchedule)
                    {
                        // The predicate runs only after the term check, so label lookups happen
                        // only for items in range.
                        if (!predications.AnomalySchedule(anomalySchedule))
                        {
                            return;
                        }

                        if (anomalySchedule is AnomalyStampSchedule anomalyStampSchedule)
                        {
                            // A stamped exception contributes its stamp to the result alongside
                            // the item.
                            routineStampsCollector.Add(anomalyStampSchedule.Stamp);
                        }

                        anomalyRoutineItemsCollector.Add(anomalySchedule);
                    }
                    else if (item is AnomalyTask anomalyTask)
                    {
                        if (!predications.AnomalyTask(anomalyTask))
                        {
                            return;
                        }

                        anomalyRoutineItemsCollector.Add(anomalyTask);
                    }
                }

                // Each item only adds to ConcurrentBag collectors, so the order of results in
                // GetManyResult is not fixed.
                Parallel.ForEach(anomalyRoutineItems, SegregateAnomalyRoutineItems);
            }

            // Routine
            {
                // Routines of a kind the caller did not ask for are skipped before any detail or
                // exception record is read for them.
                var routineWithAnomalyRepeatOrders = routinesInRange.Where(x => x.RoutineType switch
                {
                    RoutineType.Schedule => predications.RequireSchedule,
                    RoutineType.Task => predications.RequireTask,
                    _ => false
                })
                    .Select(routineData =>
                    {
                        // A routine already built as the parent of an exception in the first pass
                        // is taken from routineCache instead of being rebuilt.
                        var routine = GetRoutineCore(routineData, pool, x => routineCache.GetValueOrDefault(x), (id, data) => routineCache[id] = data, existProjectById, x => ReadAttachmentFileDataWithCache(attachmentFileCache, attachmentFileEdit, x), repo);
                        if (routine == null)
                        {
                            // Default makes the whole tuple empty with a null Routine, which the
                            // Where below removes.
                            return default;
                        }

                        // The repeat orders that already have an exception, whether active or not,
                        // are skipped when expanding, so an exception always replaces its
                        // occurrence instead of showing next to it.
                        var routineAnomalyRepeatOrders = repo.GetAnomalyRoutines(routineData.RoutineId).Select(x => x.RepeatOrder).ToHashSet();
                        // May be null; null means occurrences are built as plain schedule items.
                        var routineStampData = ReadRoutineStampDataWithCache(routineStampCache, routine.RoutineId);
                        // Read even for schedule routines; the dictionary is only used in the task
                        // branch below.
                        var routineTaskStatusData = ReadRoutineTaskStatusDataWithCache(routineTaskStatusCache, routine.RoutineId);

                        return (Routine: routine,
                            RoutineAnomalyRepeatOrders: routineAnomalyRepeatOrders,
                            Stamp: routineStampData,
                            TaskStatus: routineTaskStatusData);
                    })
                    .Where(x => x.Routine != null)
                    .Select(x => (Routine: x.Routine!, x.RoutineAnomalyRepeatOrders, x.Stamp, x.TaskStatus))
                    .ToArray();

                // Runs once per routine on worker threads; it reads only the tuple and the
                // captured range and predicates, and writes to the collectors.
                void SegregateNormalRoutineItems((Routine Routine, HashSet<RepeatOrder> RoutineAnomalyRepeatOrders, RoutineStampData Stamp, Dictionary<RepeatOrder, RoutineTaskStatusData> TaskStatus) routineWithAnomalyRepeatOrders)
                {
                    // treatedRepeatOrders is the set of repeat orders that have an exception
                    // record.
                    var (routine, treatedRepeatOrders, stampData, taskStatusData) = routineWithAnomalyRepeatOrders;
                    // SkipWhile and TakeWhile assume EnumerateDates yields dates in ascending
                    // order; the take also stops the enumeration once past the range.
                    var routineDatesWithRepeatOrders = routine.EnumerateDates()
                        .SkipWhile(x => x.userDate < from)
                        .TakeWhile(x => x.userDate <= to)
                        .Where(x => !treatedRepeatOrders.Contains(x.repeatOrder))
                        .ToArray();

                    // A routine with no occurrence left in range produces nothing, and its
                    // predicate is never evaluated.
                    if (routineDatesWithRepeatOrders.Length == 0)
                    {
                        return;
                    }

                    // The type switch and cast guards mirror GetItemOrNull; a type other than
                    // Schedule or Task adds nothing.
                    switch (routine.RoutineType)
                    {
                        case RoutineType.Schedule:
                        {
                            if (routine is not RoutineSchedule routineSchedule)
                            {
                                return;
                            }

                            // The predicate is tested once per routine, so one label or project
                            // check covers all of its occurrences.
                            if (!predications.RoutineSchedule(routineSchedule))
                            {
                                return;
                            }

                            foreach (var (repeatOrder, userDate) in routineDatesWithRepeatOrders)
                            {
                                // A routine-level stamp turns every occurrence into a stamped item
                                // and adds its stamp to the results.
                                if (stampData == null)
                                {
                                    // Here the concrete date is passed, since the occurrence was
                                    // found by enumeration.
                                    var routineScheduleItem = new RoutineScheduleItem(routineSchedule, repeatOrder, userDate);
                                    routineItemCollector.Add(routineScheduleItem);
                                }
                                else
                                {
                                    var routineStampScheduleItem = new RoutineStampScheduleItem(routineSchedule, repeatOrder, userDate, stampData);
                                    routineItemCollector.Add(routineStampScheduleItem);
                                    // The stamp is added once per stamped occurrence, so a routine
                                    // with three occurrences in range adds three entries to
                                    // Stamps.
                                    routineStampsCollector.Add(routineStampScheduleItem.Stamp);
                                }
                            }
                            break;
                        }
                        case RoutineType.Task:
                        {
                            if (routine is not RoutineTask routineTask)
                            {
                                return;
                            }

                            if (!predications.RoutineTask(routineTask))
                            {
                                return;
                            }

                            foreach (var (repeatOrder, userDate) in routineDatesWithRepeatOrders)
                            {
                                // Occurrences with no stored status get a null status.
                                var taskStatus = taskStatusData.GetValueOrDefault(repeatOrder);
                                // The date from the enumeration is passed together with the repeat
                                // order and the looked-up status.
                                var routineTaskItem = new RoutineTaskItem(routineTask, repeatOrder, taskStatus, userDate);
                                routineItemCollector.Add(routineTaskItem);
                            }
                            break;
                        }
                    }
                }

                // Each routine is expanded in parallel; within one routine the occurrences are
                // added in date order, but routines interleave.
                Parallel.ForEach(routineWithAnomalyRepeatOrders, SegregateNormalRoutineItems);
            }

            // Exception items come first, then normal items, each in no fixed order.
            return new GetManyResult(anomalyRoutineItemsCollector.Concat<RoutineItemBase>(routineItemCollector).ToArray(), routineStampsCollector);

            // Missing routines are stored as null in the seeded dictionary, so a second exception
            // of the same missing parent causes no second read.
            RoutineData ReadRoutineDataWithCache(Dictionary<ClientRoutineId, RoutineData?> cache, ClientRoutineId id) => Shallowcache(cache, id, x => repo.GetRoutineOrNull(id));

            // Resolver passed to GetRoutineCore and GetAnomalyItemCore; attachment sets shared by
            // several routines or exceptions are read once per call.
            IReadOnlyList<AttachmentFileData> ReadAttachmentFileDataWithCache(Dictionary<ClientAttachmentFileSetId, IReadOnlyList<AttachmentFileData>> cache, Procedures.Attachment.AttachmentFileEdit edit, ClientAttachmentFileSetId? id)
            {
                // An entry with no attachment set gets an empty list and never touches the cache
                // or the repository.
                if (id == null)
                {
                    return Array.Empty<AttachmentFileData>();
                }

                // The editor reads the files of the set through the same repository as the rest of
                // this call.
                return Shallowcache(cache, id.Value, _ => edit.GetById(id, repo));
            }

            // A routine without a stamp is cached as null, so the stamp is looked up once per
            // routine.
            RoutineStampData ReadRoutineStampDataWithCache(Dictionary<ClientRoutineId, RoutineStampData> cache, ClientRoutineId id) => Shallowcache(cache, id, x => repo.GetRoutineStampOrNull(id));

            // The statuses become a dictionary keyed by repeat order; ToDictionary throws if two
            // statuses share one repeat order.
            Dictionary<RepeatOrder, RoutineTaskStatusData> ReadRoutineTaskStatusDataWithCache(Dictionary<ClientRoutineId, Dictionary<RepeatOrder, RoutineTaskStatusData>> cache, ClientRoutineId id) => Shallowcache(cache, id, x => repo.GetTaskStatuses(id).ToDictionary(y => y.RepeatOrder));

            // GetOrAdd stores the generated value even when it is null, so a missing record is not
            // asked for again.
            T Shallowcache<TKey, T>(IDictionary<TKey, T?> cache, TKey id, Func<TKey, T?> gen) where T : class => cache.GetOrAdd(id, gen);
        }

        /// <summary>
        /// Returns the pooled instance first, then the local cache, and only then builds from
        /// storage. Returns null for an inactive schedule or task, a schedule whose label
        /// definition has been deleted, a task whose project is missing, or an unknown type. A null
        /// result is still cached, so a rejected routine is not rebuilt within the same call.
        /// </summary>
        private static Routine? GetRoutineCore([NotNull]RoutineData routineData, [NotNull]CalendarObjectPool pool, Func<ClientRoutineId, Routine?> getOrNullFromLocalCache, Action<ClientRoutineId, Routine> addToLocalCache, [NotNull]Dictionary<ClientProjectId, bool> existProjectById, [NotNull]Func<ClientAttachmentFileSetId?, IReadOnlyList<AttachmentFileData>> attachmentFileResolver, [NotNull]ICalendarRoutineRepository repo)
        {
            // Cached once and used by both local builders below.
            var routineId = routineData.RoutineId;

            // The shared pool wins over everything else, and a pooled routine is not copied into
            // the local cache.
            var routine = pool.Get(routineId);
            if (routine != null)
            {
                return routine;
            }

            // A null delegate, as passed by GetItemOrNull, skips the local cache and always falls
            // through to building.
            routine = getOrNullFromLocalCache?.Invoke(routineId);
            if (routine == null)
            {
                // A null result from either builder or an unknown type still reaches the cache
                // below.
                routine = routineData.RoutineType switch
                {
                    RoutineType.Schedule => GetSchedule(),
                    RoutineType.Task => GetTask(),
                    _ => null
                };

                // Written only when the routine was not found in the local cache, so a cached
                // value is never overwritten.
                if (addToLocalCache != null)
                {
                    addToLocalCache(routineId, routine);
                }
            }

            return routine;

            // Builds a schedule routine from its detail record, its first label, preference, start
            // reminders and attachments.
            RoutineSchedule? GetSchedule()
            {
                var scheduleData = repo.GetRoutineScheduleOrNull(routineId);
                if (scheduleData == null)
                {
                    // A routine whose schedule detail record is missing is treated like an
                    // inactive one.
                    return null;
                }
                if (!scheduleData.IsActive)
                {
                    return null;
                }

                // Only the first label is used; a schedule routine is treated as having at most
                // one label.
                var routineLabel = repo.GetLabels(ScheduleFamilyType.Routine, new AnyOfObjectId<ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId>(routineId)).FirstOrDefault();
                // A label whose definition has been deleted hides the whole routine schedule.
                if (routineLabel != null && repo.ForceGetLabelDefinitionOrNull(routineLabel.CalendarLabelDefinitionId)?.ClientDeletedAt is not null)
                {
                    return null;
                }

                // May be null, and is passed to the constructor unchanged.
                var preferenceData = repo.GetPreferenceOrNull(RoutineFamilyType.Routine, new AnyOfObjectId<ClientRoutineId, ClientAnomalyRoutineId>(routineId));

                // Schedules load only start reminders; tasks below load start and end reminders.
                var reminderData = repo.GetReminders(routineId, RoutineReminderType.Start);

                // Goes through the resolver, so within GetRoutineItemsCore a shared attachment set
                // is read once.
                var attachmentFileData = attachmentFileResolver(scheduleData.AttachmentFileSetId);

                var routine = new RoutineSchedule(routineData, preferenceData, scheduleData, routineLabel, reminderData, attachmentFileData);
                return routine;
            }

            // Builds a task routine once its detail record is active and its project exists, then
            // loads labels, preference, reminders and attachments.
            RoutineTask? GetTask()
            {
                var taskData = repo.GetRoutineTaskOrNull(routineId);
                if (taskData == null)
                {
                    return null;
                }
                if (!taskData.IsActive)
                {
                    return null;
                }
                // Project existence is cached for each call, since many routines and exceptions
                // share one project.
                if (!existProjectById.TryGetValue(taskData.ProjectId, out var hasProjectValue))
                {
                    // Stores both true and false, so a missing project is also remembered and not
                    // read again.
                    existProjectById[taskData.ProjectId] = hasProjectValue = repo.GetProjectOrNull(taskData.ProjectId) != null;
                }
                if (!hasProjectValue)
                {
                    // A task whose project no longer exists is hidden entirely.
                    return null;
                }

                // Unlike schedules, all labels are kept, not just the first.
                var labelData = repo.GetLabels(TaskFamilyType.Routine, new AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId>(routineId));
                var preferenceData = repo.GetPreferenceOrNull(RoutineFamilyType.Routine, new AnyOfObjectId<ClientRoutineId, ClientAnomalyRoutineId>(routineId));

                // Start reminders feed the schedule side of the task item and end reminders the
                // task side.
                var scheduleItemReminderData = repo.GetReminders(routineId, RoutineReminderType.Start);
                var taskItemReminderData = repo.GetReminders(routineId, RoutineReminderType.End);

                // Same resolver as for schedules; a null set id gives an empty list through the
                // caching resolver.
                var attachmentFileData = attachmentFileResolver(taskData.AttachmentFileSetId);

                var routine = new RoutineTask(routineData, preferenceData, taskData, labelData, scheduleItemReminderData, taskItemReminderData, attachmentFileData);
                return routine;
            }
        }

        /// <summary>
        /// Returns null when the exception is inactive, marked deleted, its detail record is
        /// missing or inactive, or its project no longer exists. Label, reminder and attachment
        /// data are loaded only when the matching override flag is set; null means the parent
        /// routine's data applies.
        /// </summary>
        private static AnomalyRoutineItemBase GetAnomalyItemCore(AnomalyRoutineData anomalyRoutineData, Routine routine, [NotNull]Dictionary<ClientProjectId, bool> existProjectById, [NotNull]Func<ClientAttachmentFileSetId?, IReadOnlyList<AttachmentFileData>> attachmentFileResolver, [NotNull]Func<ClientRoutineId, RoutineStampData> stampResolver, [NotNull]Func<ClientRoutineId, Dictionary<RepeatOrder, RoutineTaskStatusData>> statusResolver, ICalendarRoutineRepository repo)
        {
            // The parent routine has already been built by the caller; these checks only concern
            // the exception itself.
            if (!anomalyRoutineData.IsActive)
            {
                return null;
            }
            // A Cancelled exception yields no item, though the callers still treat its repeat
            // order as taken, so the occurrence disappears.
            if (anomalyRoutineData.Attributes.HasFlag(AnomalyRoutineAttributes.Cancelled))
            {
                return null;
            }

            switch (anomalyRoutineData.AnomalyRoutineType)
            {
                case AnomalyRoutineType.Schedule:
                    // The schedule case is handled in the local function below because of its
                    // label and stamp rules.
                    return GetSchedule();
                case AnomalyRoutineType.Task:
                {
                    // Task exceptions keep their detail in a separate record looked up by the
                    // exception id.
                    var anomalyTaskData = repo.GetAnomalyTaskOrNull(anomalyRoutineData.AnomalyRoutineId);
                    if (anomalyTaskData == null)
                    {
                        return null;
                    }
                    if (!anomalyTaskData.IsActive)
                    {
                        return null;
                    }

                    // When the exception names its own project, that project must exist; the check
                    // shares the per-call project map with GetRoutineCore.
                    if (anomalyTaskData.ProjectId.HasValue)
                    {
                        if (!existProjectById.TryGetValue(anomalyTaskData.ProjectId.Value, out var hasProjectValue))
                        {
                            existProjectById[anomalyTaskData.ProjectId.Value] = hasProjectValue = repo.GetProjectOrNull(anomalyTaskData.ProjectId.Value) != null;
                        }
                        if (!hasProjectValue)
                        {
                            return null;
                        }
                    }
                    else if (routine.RoutineType != RoutineType.Task)
                    {
                        return null;
                    }

                    // Preferences of an exception are stored under the Anomaly family and the
                    // exception id, not the routine id.
                    var preferenceData = repo.GetPreferenceOrNull(RoutineFamilyType.Anomaly, new AnyOfObjectId<ClientRoutineId, ClientAnomalyRoutineId>(anomalyRoutineData.AnomalyRoutineId));

                    // The status comes from the parent routine's statuses at this exception's
                    // repeat order; the null-conditional lets a resolver return null.
                    var taskStatusData = statusResolver(routine.RoutineId)?.GetValueOrDefault(anomalyRoutineData.RepeatOrder);

                    // Null means no override, and the parent routine's labels apply instead.
                    var labelData = anomalyTaskData.Attributes.HasFlag(AnomalyTaskAttributes.OverrideLabel) ? repo.GetLabels(TaskFamilyType.Anomaly, new AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId>(anomalyRoutineData.AnomalyRoutineId)) : null;
                    // Both reminder sets share the one OverrideReminder flag, so start and end
                    // reminders are overridden together or not at all.
                    var scheduleItemReminderData = anomalyTaskData.Attributes.HasFlag(AnomalyTaskAttributes.OverrideReminder) ? repo.GetReminders(anomalyRoutineData.AnomalyRoutineId, AnomalyRoutineReminderType.Start) : null;
                    var taskItemReminderData = anomalyTaskData.Attributes.HasFlag(AnomalyTaskAttributes.OverrideReminder) ? repo.GetReminders(anomalyRoutineData.AnomalyRoutineId, AnomalyRoutineReminderType.End) : null;

                    // A null set id with the override flag still goes to the resolver, which gives
                    // an empty list in GetRoutineItemsCore.
                    var attachmentFileData = anomalyTaskData.Attributes.HasFlag(AnomalyTaskAttributes.OverrideAttachmentFile) ? attachmentFileResolver(anomalyTaskData.AttachmentFileSetId) : null;

                    // The constructor receives the parent routine together with every override,
                    // null ones included.
                    return new AnomalyTask(routine, anomalyRoutineData, preferenceData, anomalyTaskData, taskStatusData, labelData, scheduleItemReminderData, taskItemReminderData, attachmentFileData);
                }
                default:
                    return null;
            }

            // Builds a schedule exception from its detail record, optional overridden label,
            // reminders and attachments, and chooses its stamp.
            AnomalySchedule GetSchedule()
            {
                var anomalyScheduleData = repo.GetAnomalyScheduleOrNull(anomalyRoutineData.AnomalyRoutineId);
                if (anomalyScheduleData == null)
                {
                    // As with routines, a missing detail record hides the exception just like an
                    // inactive one.
                    return null;
                }
                if (!anomalyScheduleData.IsActive)
                {
                    return null;
                }

                // The label is loaded only under OverrideLabel, and only the first label is taken.
                var anomalyLabel = anomalyScheduleData.Attributes.HasFlag(AnomalyScheduleAttributes.OverrideLabel) ? repo.GetLabels(ScheduleFamilyType.Anomaly, new AnyOfObjectId<ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId>(anomalyRoutineData.AnomalyRoutineId)).FirstOrDefault() : null;
                // Same rule as for routine schedules: a label whose definition was deleted hides
                // the exception.
                if (anomalyLabel != null && repo.ForceGetLabelDefinitionOrNull(anomalyLabel.CalendarLabelDefinitionId)?.ClientDeletedAt is not null)
                {
                    return null;
                }

                var preferenceData = repo.GetPreferenceOrNull(RoutineFamilyType.Anomaly, new AnyOfObjectId<ClientRoutineId, ClientAnomalyRoutineId>(anomalyRoutineData.AnomalyRoutineId));

                // Only start reminders exist for schedule exceptions, loaded only under
                // OverrideReminder.
                var reminderData = anomalyScheduleData.Attributes.HasFlag(AnomalyScheduleAttributes.OverrideReminder) ? repo.GetReminders(anomalyRoutineData.AnomalyRoutineId, AnomalyRoutineReminderType.Start) : null;

                var attachmentFileData = anomalyScheduleData.Attributes.HasFlag(AnomalyScheduleAttributes.OverrideAttachmentFile) ? attachmentFileResolver(anomalyScheduleData.AttachmentFileSetId) : null;

                // The routine-level stamp is read through the resolver, so in GetRoutineItemsCore
                // it comes from the shared stamp cache.
                var stampData = stampResolver(routine.RoutineId);
                // Read straight from the repository, since each exception has its own stamp
                // record.
                var anomalyStampData = repo.GetAnomalyRoutineStampOrNull(anomalyRoutineData.AnomalyRoutineId);

                AnomalySchedule anomalySchedule;
                // The exception's own active stamp wins over the routine's stamp; with neither,
                // the item is built without a stamp.
                if (anomalyStampData is {IsActive: true})
                {
                    // The exception's own stamp applies only while active; an inactive one falls
                    // back to the routine's stamp.
                    anomalySchedule = new AnomalyStampSchedule(routine, anomalyRoutineData, preferenceData, anomalyScheduleData, anomalyLabel, reminderData, attachmentFileData, anomalyStampData);
                }
                else if (stampData is not null)
                {
                    anomalySchedule = new AnomalyStampSchedule(routine, anomalyRoutineData, preferenceData, anomalyScheduleData, anomalyLabel, reminderData, attachmentFileData, stampData);
                }
                else
                {
                    anomalySchedule = new AnomalySchedule(routine, anomalyRoutineData, preferenceData, anomalyScheduleData, anomalyLabel, reminderData, attachmentFileData);
                }

                return anomalySchedule;
            }
        }

        /// <summary>
        /// Result of the GetItems methods: built items of both kinds together with the stamps met
        /// while building them.
        /// </summary>
        internal class GetManyResult
        {
            /// <summary>
            /// Holds exception items and normal occurrences together; callers tell them apart by
            /// type.
            /// </summary>
            public IReadOnlyCollection<RoutineItemBase> RoutineItems { get; }

            /// <summary>
            /// May hold the same stamp data more than once, because an entry is added per stamped
            /// item.
            /// </summary>
            public IReadOnlyCollection<Stamp> Stamps { get; }

            public GetManyResult(IReadOnlyCollection<RoutineItemBase> routineItems, IReadOnlyCollection<Stamp> stamps)
            {
                RoutineItems = routineItems;
                Stamps = stamps;
            }
        }

        /// <summary>
        /// The Require flags decide what is loaded, and the predicates filter what was built. A
        /// kind whose flag is false is never tested.
        /// </summary>
        private class PredicateSet
        {
            /// <summary>
            /// Tested once per routine schedule in the expansion pass, before its occurrences are
            /// added.
            /// </summary>
            public Func<RoutineSchedule, bool> RoutineSchedule { get; }

            public Func<RoutineTask, bool> RoutineTask { get; }

            public Func<AnomalySchedule, bool> AnomalySchedule { get; }

            public Func<AnomalyTask, bool> AnomalyTask { get; }

            /// <summary>
            /// Passed to the repository queries and used to drop candidates of the other kind
            /// before any detail is read.
            /// </summary>
            public bool RequireSchedule { get; }

            public bool RequireTask { get; }

            public PredicateSet(Func<RoutineSchedule, bool> routineSchedule, Func<RoutineTask, bool> routineTask, Func<AnomalySchedule, bool> anomalySchedule, Func<AnomalyTask, bool> anomalyTask, bool requireSchedule, bool requireTask)
            {
                RoutineSchedule = routineSchedule;
                RoutineTask = routineTask;
                AnomalySchedule = anomalySchedule;
                AnomalyTask = anomalyTask;
                RequireSchedule = requireSchedule;
                RequireTask = requireTask;
            }
        }

        /// <summary>
        /// Ends the routine just before the target occurrence: sets an earlier end date, cancels
        /// live exceptions on or after the target, releases attachment sets no other exception
        /// still uses, and marks the target cancelled. All writes go through updater.Repository and
        /// use updater.Now as their timestamp.
        /// </summary>
        internal void Terminate(UserDate targetDate, RepeatOrder targetRepeatOrder, IHappySet<ICalendarRoutineRepository> updater)
        {
            // Marked first so the calendar refreshes this routine for every change made below.
            updater.CalendarUpdater.MarkAsAffected(RoutineId);

            // One editor is shared by all attachment releases below.
            var attachmentFileEdit = Procedures.Attachment.AttachmentFileEdit.CreateInstance();
            // Every exception of the routine is loaded once and used both for the end date and for
            // the cancellation loop.
            var anomalyRoutineDataList = updater.Repository.GetAnomalyRoutines(RoutineId);
            // Repeat orders of all exceptions, Cancelled ones included, used below to skip rule
            // dates that an exception has taken over.
            var anomalyRepeatOrders = anomalyRoutineDataList.Select(x => x.RepeatOrder).ToHashSet();

            // Deleted exceptions and the target's own exception are left out, so a moved or
            // removed occurrence cannot hold the end date later than it should be.
            var dteTemp1 = anomalyRoutineDataList.Where(x => x.RepeatOrder != targetRepeatOrder && !x.Attributes.HasFlag(AnomalyRoutineAttributes.Cancelled) && x.StartDate < targetDate).Select(x => x.StartDate);
            // Occurrences that already have an exception are skipped here because their real date
            // comes from the exception's StartDate in the first set, not from the rule.
            var dteTemp2 = EnumerateDates().TakeWhile(x => x.userDate < targetDate).Where(x => x.repeatOrder != targetRepeatOrder && !anomalyRepeatOrders.Contains(x.repeatOrder)).Select(x => x.userDate);
            // The new end date is the latest date still kept before the target: either a live
            // exception moved earlier than the target, or a normal occurrence before it that has
            // no exception. If neither exists it falls back to the day before the target, so the
            // target occurrence is never included.
            var terminalRepeatEndsOn = dteTemp1.Concat(dteTemp2).DefaultIfEmpty(targetDate.AddDays(-1)).Max();

            // For example, a daily routine from the 1st terminated at the 5th with no exceptions
            // gives rule dates 1st to 4th, so the end becomes the 4th. If the 4th's occurrence had
            // an exception moved to the 2nd, the rule set gives 1st to 3rd, the exception gives
            // the 2nd, and the end becomes the 3rd.
            var routineData = RoutineData.ShallowClone();
            // The finish type becomes Date so that RepeatEndsOn set below bounds the repetition.
            routineData.FinishType = RepeatFinishType.Date;
            // The existing end date is kept when it is already earlier, so terminating never
            // lengthens a routine.
            routineData.RepeatEndsOn = DateTimeUtil.Earlier(routineData.RepeatEndsOn, terminalRepeatEndsOn);
            // The timestamp comes from the updater so every record changed in this call carries
            // the same time.
            routineData.ClientUpdatedAt = updater.Now;
            updater.Repository.Update(routineData);

            // Schedule and task detail records are read for every exception up front, since both
            // the attachment map and the loop need them.
            var targetItems = anomalyRoutineDataList.Select(x => (
                item: x,
                schedule: updater.Repository.GetAnomalyScheduleOrNull(x.AnomalyRoutineId),
                task: updater.Repository.GetAnomalyTaskOrNull(x.AnomalyRoutineId))).ToArray();
            // Maps each attachment set to every exception that points at it, from both the
            // schedule and the task side. A set is only cleared once the last exception using it
            // lets go of it, so a shared set survives while others still use it.
            var metWantedAttachments = targetItems.SelectMany(x => new[]
            {
                (x.item.AnomalyRoutineId, x.schedule?.AttachmentFileSetId),
                (x.item.AnomalyRoutineId, x.task?.AttachmentFileSetId)
            }).Where(x => x.Item2 != null).GroupBy(x => x.Item2!.Value).ToDictionary(g => g.Key, g => g.Select(x => x.AnomalyRoutineId).ToHashSet());
            // The target's own exception is handled in the block after the loop, which also covers
            // a target without an exception.
            foreach (var x in targetItems)
            {
                // Only live exceptions dated on or after the target are removed; earlier ones stay
                // as part of the shortened routine.
                if (x.item.Attributes.HasFlag(AnomalyRoutineAttributes.Cancelled) || x.item.StartDate < targetDate)
                {
                    continue;
                }
                
                // The flag is set on a clone and the clone is written, leaving the loaded list
                // used by the loop unchanged.
                var dataClone = x.item.ShallowClone();
                dataClone.Attributes |= AnomalyRoutineAttributes.Cancelled;
                dataClone.ClientUpdatedAt = updater.Now;
                updater.Repository.Update(dataClone);

                // Either side may be missing; the null-conditional and the ?? false skip a side
                // that has no detail record.
                var deletingSchedule = x.schedule?.ShallowClone();
                if (deletingSchedule?.Attributes.HasFlag(AnomalyScheduleAttributes.OverrideAttachmentFile) ?? false)
                {
                    if (deletingSchedule.AttachmentFileSetId is { } setId)
                    {
                        // The indexer has no fallback: the set id must appear in the map built
                        // above from the same exception list, otherwise a KeyNotFoundException is
                        // thrown.
                        var dic = metWantedAttachments[setId];
                        // Removing this exception from the set's users is what lets the emptiness
                        // test below see when the last user is gone.
                        dic.Remove(dataClone.AnomalyRoutineId);
                        // For example, a set used by two exceptions is only emptied when the
                        // second of them is processed.
                        if (dic.IsEmpty())
                        {
                            // An empty file list is passed so the attachment set's contents are
                            // emptied once nothing refers to it any more.
                            attachmentFileEdit.CreateOrUpdateOrDelete(deletingSchedule.AttachmentFileSetId, AttachmentTargetType.Schedule, Array.Empty<IAttachmentFile>(), updater.Now, updater.Repository);
                        }
                        // The override flag is cleared together with the set id so the schedule no
                        // longer claims its own attachments.
                        deletingSchedule.AttachmentFileSetId = null;
                        deletingSchedule.Attributes &= ~AnomalyScheduleAttributes.OverrideAttachmentFile;
                        deletingSchedule.ClientUpdatedAt = updater.Now;
                        // The schedule record is written even when the set stays in use elsewhere,
                        // because this exception no longer refers to it.
                        updater.Repository.Update(deletingSchedule);
                    }
                }

                var deletingTask = x.task?.ShallowClone();
                if (deletingTask?.Attributes.HasFlag(AnomalyTaskAttributes.OverrideAttachmentFile) ?? false)
                {
                    if (deletingTask.AttachmentFileSetId is { } setId)
                    {
                        // The task side uses the same map, so a set shared between a schedule and
                        // a task of different exceptions is counted together.
                        var dic = metWantedAttachments[setId];
                        dic.Remove(dataClone.AnomalyRoutineId);
                        if (dic.IsEmpty())
                        {
                            // Task attachments are emptied with the Task target type, matching the
                            // side they were attached on.
                            attachmentFileEdit.CreateOrUpdateOrDelete(deletingTask.AttachmentFileSetId, AttachmentTargetType.Task, Array.Empty<IAttachmentFile>(), updater.Now, updater.Repository);
                        }
                        deletingTask.AttachmentFileSetId = null;
                        deletingTask.Attributes &= ~AnomalyTaskAttributes.OverrideAttachmentFile;
                        deletingTask.ClientUpdatedAt = updater.Now;
                        // Written like the schedule side: the set id and override flag are
                        // cleared, and the timestamp updated.
                        updater.Repository.Update(deletingTask);
                    }
                }
            }

            {
                // The target occurrence itself is then marked deleted through an exception record,
                // creating one if none exists, so it no longer appears even if the end date alone
                // would not hide it.
                var anomalyRoutine = updater.Repository.GetAnomalyRoutineOrNull(RoutineId, targetRepeatOrder);
                // The target exception is looked up again from the repository rather than taken
                // from the list loaded above.
                if (anomalyRoutine == null)
                {
                    // CreateAnomaly is supplied by the subclass and returns the new id, which is
                    // then read back to get the record to update.
                    var newId = CreateAnomaly(targetRepeatOrder, updater);
                    anomalyRoutine = updater.Repository.GetAnomalyRoutine(newId);
                    anomalyRoutine.IsActive = true;
                    // A new record carries no attachment set, so this branch has nothing to
                    // release.
                    anomalyRoutine.Attributes |= AnomalyRoutineAttributes.Cancelled;
                    updater.Repository.Update(anomalyRoutine);
                }
                else if (!anomalyRoutine.IsActive || !anomalyRoutine.Attributes.HasFlag(AnomalyRoutineAttributes.Cancelled))
                {
                    anomalyRoutine.IsActive = true;
                    anomalyRoutine.Attributes |= AnomalyRoutineAttributes.Cancelled;
                    updater.Repository.Update(anomalyRoutine);

                    // The existing target exception may hold its own attachments, released under
                    // the same shared-use rule as in the loop.
                    var anomalyScheduleData = updater.Repository.GetAnomalyScheduleOrNull(anomalyRoutine.AnomalyRoutineId);
                    if (anomalyScheduleData?.Attributes.HasFlag(AnomalyScheduleAttributes.OverrideAttachmentFile) ?? false)
                    {
                        if (anomalyScheduleData.AttachmentFileSetId is { } setId)
                        {
                            // Same lookup as above: the exception at the target must have been
                            // among the loaded exceptions, or this indexer throws.
                            var dic = metWantedAttachments[setId];
                            dic.Remove(anomalyRoutine.AnomalyRoutineId);
                            if (dic.IsEmpty())
                            {
                                attachmentFileEdit.CreateOrUpdateOrDelete(anomalyScheduleData.AttachmentFileSetId, AttachmentTargetType.Schedule, Array.Empty<IAttachmentFile>(), updater.Now, updater.Repository);
                            }
                            anomalyScheduleData.AttachmentFileSetId = null;
                            anomalyScheduleData.Attributes &= ~AnomalyScheduleAttributes.OverrideAttachmentFile;
                            anomalyScheduleData.ClientUpdatedAt = updater.Now;
                            updater.Repository.Update(anomalyScheduleData);
                        }
                    }

                    // The task side of the target exception follows the same release steps as the
                    // schedule side.
                    var anomalyTaskData = updater.Repository.GetAnomalyTaskOrNull(anomalyRoutine.AnomalyRoutineId);
                    if (anomalyTaskData?.Attributes.HasFlag(AnomalyTaskAttributes.OverrideAttachmentFile) ?? false)
                    {
                        if (anomalyTaskData.AttachmentFileSetId is { } setId)
                        {
                            var dic = metWantedAttachments[setId];
                            dic.Remove(anomalyRoutine.AnomalyRoutineId);
                            if (dic.IsEmpty())
                            {
                                attachmentFileEdit.CreateOrUpdateOrDelete(anomalyTaskData.AttachmentFileSetId, AttachmentTargetType.Task, Array.Empty<IAttachmentFile>(), updater.Now, updater.Repository);
                            }
                            anomalyTaskData.AttachmentFileSetId = null;
                            anomalyTaskData.Attributes &= ~AnomalyTaskAttributes.OverrideAttachmentFile;
                            anomalyTaskData.ClientUpdatedAt = updater.Now;
                            updater.Repository.Update(anomalyTaskData);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Implemented by each subclass; the collection names attachment sets already handled by
        /// the caller.
        /// </summary>
        internal abstract void Delete(IReadOnlyCollection<ClientAttachmentFileSetId?> treatedAttachmentFiles, IHappySet<ICalendarRoutineRepository> updater, bool clearAttachmentFileSetId = false);

        /// <summary>
        /// Creates an exception record at the given repeat order and returns its id; Terminate uses
        /// it when the target has none.
        /// </summary>
        internal abstract ClientAnomalyRoutineId CreateAnomaly(RepeatOrder repeatOrder, IHappySet<ICalendarRoutineRepository> updater);
    }
}
