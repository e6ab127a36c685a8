/*
 * Holds one user date's calendar contents (schedules, tasks, routine items, diaries, stamps,
 * external items and read-only schedules), each in a dictionary keyed by its id. Every change to a
 * dictionary is followed by a rebuild of the matching sorted snapshot list (Schedules, AllTasks
 * and Tasks, Diaries, Stamps), which is what readers see. Incoming items pass a visibility check
 * in Update and AddOrUpdate, and items that fail it are dropped or removed. Subscribers learn of
 * changes through Updated, which fires from Update, Reset or an explicit NotifyUpdated call, never
 * from the constructors or the single-item methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Garvivik.Client.Logics.Procedures.ToDo;
using Garvivik.Shared;
using Garvivik.Shared.Linq;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    public class CalendarDay
    {
        /// <summary>
        /// Backs Updated; only NotifyUpdated pushes into it, and Updated wraps it with AsObservable
        /// so subscribers cannot push values themselves.
        /// </summary>
        private readonly ISubject<CalendarDayUpdatedArgs> _updated;

        /// <summary>
        /// Source dictionaries keyed by id, so re-adding an item with the same key replaces the
        /// earlier one. Update swaps them for new instances and Reset clears them.
        /// </summary>
        private Dictionary<ClientScheduleId, Schedule> _schedulesById;
        private Dictionary<ClientTaskId, TermedTask> _allTasksById;
        private Dictionary<ClientDiaryId, Diary> _diariesById;
        private Dictionary<RoutineItemKey, RoutineItemBase> _routineItemsByKey;
        private Dictionary<StampIdKey, Stamp> _stampsByKey;
        private Dictionary<ExternalItemKey, IExternalItem> _externalItemsByKey;
        private Dictionary<ReadOnlyScheduleId, ReadOnlySchedule> _readOnlySchedules;

        public UserDate Date { get; }

        /// <summary>
        /// The public lists are sorted snapshots rebuilt as whole new arrays; a caller holding an
        /// earlier array keeps seeing its old contents.
        /// </summary>
        public IReadOnlyList<ISchedule> Schedules { get; private set; } = Array.Empty<ISchedule>();

        public IReadOnlyList<ITermedTask> AllTasks { get; private set; } = Array.Empty<ITermedTask>();

        public IReadOnlyList<ITermedTask> Tasks { get; private set; } = Array.Empty<ITermedTask>();

        public IReadOnlyList<Diary> Diaries { get; private set; } = Array.Empty<Diary>();

        public IReadOnlyList<Stamp> Stamps { get; private set; } = Array.Empty<Stamp>();

        public IObservable<CalendarDayUpdatedArgs> Updated => _updated.AsObservable();

        /// <summary>
        /// False until data arrives through the loading constructor or Update, and false again
        /// after Reset.
        /// </summary>
        public bool IsDataLoaded { get; private set; }
        
        /// <summary>
        /// Creates an empty day awaiting data. The rebuild calls still run so every list is an
        /// empty array, and UpdateTasks already reads the application's user preference and clock
        /// here.
        /// </summary>
        public CalendarDay(UserDate date)
        {
            _updated = new Subject<CalendarDayUpdatedArgs>();

            Date = date;
            IsDataLoaded = false;
            
            _schedulesById = new Dictionary<ClientScheduleId, Schedule>();
            _allTasksById = new Dictionary<ClientTaskId, TermedTask>();
            _routineItemsByKey = new Dictionary<RoutineItemKey, RoutineItemBase>();
            _diariesById = new Dictionary<ClientDiaryId, Diary>();
            _stampsByKey = new Dictionary<StampIdKey, Stamp>();
            _externalItemsByKey = new Dictionary<ExternalItemKey, IExternalItem>();
            _readOnlySchedules = new Dictionary<ReadOnlyScheduleId, ReadOnlySchedule>();
            
            UpdateSchedules();
            UpdateTasks();
            UpdateDiaries();
            UpdateStamps();
        }

        /// <summary>
        /// Creates a day already holding data. Unlike Update, items are stored without the
        /// visibility check and no Updated event is raised. ToDictionary throws if two items share
        /// a key.
        /// </summary>
        public CalendarDay(
            UserDate date,
            IEnumerable<Schedule> schedules,
            IEnumerable<TermedTask> tasks,
            IEnumerable<RoutineItemBase> routines,
            IEnumerable<Diary> diaries,
            IEnumerable<Stamp> stamps,
            IEnumerable<IExternalItem> externalItems,
            IEnumerable<ReadOnlySchedule> readOnlySchedules)
        {
            _updated = new Subject<CalendarDayUpdatedArgs>();

            Date = date;
            IsDataLoaded = true;
            
            _schedulesById = schedules.ToDictionary(x => x.Id);
            _allTasksById = tasks.ToDictionary(x => x.Id);
            _routineItemsByKey = routines.ToDictionary(x => x.Key);
            _diariesById = diaries.ToDictionary(x => x.Id);
            _stampsByKey = stamps.ToDictionary(x => x.GetId());
            _externalItemsByKey = externalItems.ToDistinctedDictionary(x => x.Key);
            _readOnlySchedules = readOnlySchedules.ToDictionary(x => x.Id);
            
            UpdateSchedules();
            UpdateTasks();
            UpdateDiaries();
            UpdateStamps();
        }

        /// <summary>
        /// Replaces all contents at once, keeping only items that pass BelongToAvailableSource,
        /// then rebuilds every list and raises a non-urgent Updated. A duplicate key makes
        /// ToDictionary throw before IsDataLoaded is set, after the dictionaries assigned above it
        /// have already been replaced.
        /// </summary>
        public void Update(
            IEnumerable<Schedule> schedules,
            IEnumerable<TermedTask> tasks,
            IEnumerable<RoutineItemBase> routines,
            IEnumerable<Diary> diaries,
            IEnumerable<Stamp> stamps,
            IEnumerable<IExternalItem> externalItems,
            IEnumerable<ReadOnlySchedule> readOnlySchedules)
        {
            _schedulesById = schedules.Where(x => BelongToAvailableSource(x)).ToDictionary(x => x.Id);
            _allTasksById = tasks.Where(x => BelongToAvailableSource(x)).ToDictionary(x => x.Id);
            _routineItemsByKey = routines.Where(x => BelongToAvailableSource(x)).ToDictionary(x => x.Key);
            _diariesById = diaries.Where(x => BelongToAvailableSource(x)).ToDictionary(x => x.Id);
            _stampsByKey = stamps.Where(x => BelongToAvailableSource(x)).ToDictionary(x => x.GetId());
            _externalItemsByKey = externalItems.Where(x => BelongToAvailableSource(x)).ToDistinctedDictionary(x => x.Key);
            _readOnlySchedules = readOnlySchedules.Where(x => BelongToAvailableSource(x)).ToDictionary(x => x.Id);
            IsDataLoaded = true;
            
            UpdateSchedules();
            UpdateTasks();
            UpdateDiaries();
            UpdateStamps();
            
            NotifyUpdated();
        }

        /// <summary>
        /// OnNext on a plain Subject runs the subscribers on the calling thread before returning.
        /// Single-item edits raise nothing, so the caller invokes this after its batch of changes.
        /// </summary>
        internal void NotifyUpdated(bool isUrgent = false)
        {
            _updated.OnNext(new CalendarDayUpdatedArgs(this, isUrgent));
        }

        /// <summary>
        /// Stores or replaces the schedule when its label is visible. If the label is hidden, any
        /// copy already held is removed, so hiding a label takes effect as each item is next
        /// updated.
        /// </summary>
        internal void AddOrUpdate(Schedule schedule)
        {
            if (BelongToAvailableSource(schedule))
            {
                _schedulesById[schedule.Id] = schedule;
                UpdateSchedules();
            }
            else
            {
                Remove(schedule.Id);
            }
        }

        /// <summary>
        /// Rebuilds Schedules only when something was actually removed; an unknown id changes
        /// nothing.
        /// </summary>
        internal void Remove(ClientScheduleId id)
        {
            if (_schedulesById.Remove(id))
            {
                UpdateSchedules();
            }
        }

        internal void AddOrUpdate(TermedTask task)
        {
            if (BelongToAvailableSource(task))
            {
                _allTasksById[task.Id] = task;
                UpdateTasks();
            }
            else
            {
                Remove(task.Id);
            }
        }

        internal void Remove(ClientTaskId id)
        {
            if (_allTasksById.Remove(id))
            {
                UpdateTasks();
            }
        }

        internal void AddOrUpdate(Diary diary)
        {
            if (BelongToAvailableSource(diary))
            {
                _diariesById[diary.Id] = diary;
                UpdateDiaries();
            }
            else
            {
                Remove(diary.Id);
            }
        }

        internal void Remove(ClientDiaryId id)
        {
            if (_diariesById.Remove(id))
            {
                UpdateDiaries();
            }
        }

        /// <summary>
        /// Stamps are keyed by GetId(), which is also the sort key of the Stamps list.
        /// </summary>
        internal void AddOrUpdate(Stamp stamp)
        {
            if (BelongToAvailableSource(stamp))
            {
                _stampsByKey[stamp.GetId()] = stamp;
                UpdateStamps();
            }
            else
            {
                Remove(stamp.GetId());
            }
        }

        internal void Remove(StampIdKey key)
        {
            if (_stampsByKey.Remove(key))
            {
                UpdateStamps();
            }
        }
        
        /// <summary>
        /// Routine items feed both Schedules and Tasks, so the list to rebuild is picked by Type.
        /// An unknown Type throws ArgumentOutOfRangeException after the item has already been
        /// stored.
        /// </summary>
        internal void AddOrUpdate(RoutineItemBase routineItem)
        {
            if (BelongToAvailableSource(routineItem))
            {
                _routineItemsByKey[routineItem.Key] = routineItem;
                switch (routineItem.Type)
                {
                    case RoutineItemType.NormalSchedule:
                    case RoutineItemType.AnomalySchedule:
                        UpdateSchedules();
                        break;
                    case RoutineItemType.NormalTask:
                    case RoutineItemType.AnomalyTask:
                        UpdateTasks();
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            else
            {
                Remove(routineItem.Key);
            }
        }
        
        /// <summary>
        /// Looks the item up first because the rebuild depends on its runtime type: a schedule
        /// rebuilds Schedules, a task rebuilds Tasks, and anything else is removed with no rebuild.
        /// </summary>
        internal void Remove(RoutineItemKey key)
        {
            var target = _routineItemsByKey.GetValueOrDefault(key);
            if (target == null)
            {
                return;
            }

            _routineItemsByKey.Remove(key);
            switch (target)
            {
                case ISchedule _:
                    UpdateSchedules();
                    break;
                case ITermedTask _:
                    UpdateTasks();
                    break;
            }
        }

        /// <summary>
        /// Here the list to rebuild is chosen by the item's interfaces rather than a Type value; an
        /// item that is neither ISchedule nor ITermedTask is stored but triggers no rebuild.
        /// </summary>
        internal void AddOrUpdate(IExternalItem externalItem)
        {
            if (BelongToAvailableSource(externalItem))
            {
                _externalItemsByKey[externalItem.Key] = externalItem;
                switch (externalItem)
                {
                    case ISchedule _:
                        UpdateSchedules();
                        break;
                    case ITermedTask _:
                        UpdateTasks();
                        break;
                }
            }
            else
            {
                Remove(externalItem.Key);
            }
        }

        private void Remove(ExternalItemKey key)
        {
            var target = _externalItemsByKey.GetValueOrDefault(key);
            if (target == null)
            {
                return;
            }

            _externalItemsByKey.Remove(key);
            switch (target)
            {
                case ISchedule _:
                    UpdateSchedules();
                    break;
                case ITermedTask _:
                    UpdateTasks();
                    break;
            }
        }
        
        /// <summary>
        /// Drops every external item and reports whether any were held; false means nothing changed
        /// and no list was rebuilt. Diaries and stamps are untouched.
        /// </summary>
        internal bool RemoveExternalItems()
        {
            if (_externalItemsByKey.Count == 0)
            {
                return false;
            }

            _externalItemsByKey.Clear();
            UpdateSchedules();
            UpdateTasks();
            return true;
        }

        /// <summary>
        /// Returns to the not-loaded state with empty lists and raises a non-urgent Updated so
        /// subscribers see the emptied day.
        /// </summary>
        public void Reset()
        {
            _schedulesById.Clear();
            _allTasksById.Clear();
            _routineItemsByKey.Clear();
            _diariesById.Clear();
            _stampsByKey.Clear();
            _externalItemsByKey.Clear();
            _readOnlySchedules.Clear();
            IsDataLoaded = false;
            
            UpdateSchedules();
            UpdateTasks();
            UpdateDiaries();
            UpdateStamps();

            NotifyUpdated(false);
        }

        /// <summary>
        /// Cases are tested in order and the first matching type wins. Schedule-like items and
        /// attached stamps follow their label's IsVisible, external items their source's (no source
        /// counts as hidden), and read-only schedules their calendar's. Tasks, diaries and
        /// standalone stamps always pass, and any other type is rejected.
        /// </summary>
        private bool BelongToAvailableSource(ICalendarItem item)
        {
            switch (item)
            {
                case Schedule sch:
                    return sch.GetLabel().Settings.IsVisible;
                case TaskBase tsk:
                    return true;
                case RoutineScheduleItem sch:
                    return sch.GetLabel().Settings.IsVisible;
                case RoutineTaskItem tsk:
                    return true;
                case AnomalySchedule sch:
                    return sch.GetLabel().Settings.IsVisible;
                case AnomalyTask tsk:
                    return true;
                case Diary dry:
                    return true;
                case StandaloneStamp stp:
                    return true;
                case ScheduleAttachedStamp stp:
                    return stp.GetLabel().Settings.IsVisible;
                case NormalRoutineItemAttachedStamp stp:
                    return stp.GetLabel().Settings.IsVisible;
                case AnomalyRoutineItemAttachedStamp stp:
                    return stp.GetLabel().Settings.IsVisible;
                case IExternalItem ext:
                    var extSource = ext.GetSource();
                    return extSource?.Settings.IsVisible ?? false;
                case ReadOnlySchedule rsc:
                    return rsc.GetCalendar().Settings.IsVisible;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Merges own, routine, external and read-only schedules, ordered by start. OrderBy is
        /// stable, so equal start times keep this concatenation order; for example, an own schedule
        /// at 9:00 stays ahead of a read-only one at 9:00.
        /// </summary>
        private void UpdateSchedules()
        {
            Schedules = _schedulesById.Values.Concat<ISchedule>(_routineItemsByKey.Values.OfType<ISchedule>()).Concat(_externalItemsByKey.Values.OfType<ISchedule>())
                .Concat(_readOnlySchedules.Values)
                .OrderBy(x => x.Term.StartsAt)
                .ToArray();
        }

        private void UpdateTasks()
        {
            // Preference and clock are read on every rebuild, and now is taken once so all tasks
            // are judged against the same instant. The lists do not change by themselves as time
            // passes.
            var tasksVisibility = GarvivikApplication.Current.UserContext.UserPreference.TasksVisibility.Value;
            var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;
            // An available task passes only if the preference has the Incomplete flag, an
            // unavailable one only with Finished; tasks of finished projects are always
            // left out. Timed tasks sort before all-day ones (false before true), then by start.
            AllTasks = _allTasksById.Values.Concat<ITermedTask>(_routineItemsByKey.Values.OfType<ITermedTask>()).Concat(_externalItemsByKey.Values.OfType<ITermedTask>())
                .Where(x => !x.HasProjectFinished)
                .Where(x => tasksVisibility.HasFlag(TaskHelper.IsAvailable(x, now) ? TasksVisibility.Incomplete : TasksVisibility.Finished))
                .OrderBy(x => x.IsAllday)
                .ThenBy(x => x.Term.StartsAt)
                .ToArray();
            // Tasks is the subset of AllTasks whose project is visible, in the same order.
            Tasks = AllTasks.Where(x => x.Project.Settings.IsVisible).ToArray();
        }

        private void UpdateDiaries()
        {
            // Diaries are sorted by date and stamps by their id key.
            Diaries = _diariesById.Values.OrderBy(x => x.Date).ToArray();
        }

        private void UpdateStamps()
        {
            Stamps = _stampsByKey.Values.OrderBy(x => x.GetId()).ToArray();
        }
    }
}
