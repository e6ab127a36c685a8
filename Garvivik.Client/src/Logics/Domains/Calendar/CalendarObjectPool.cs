/*
 * Caches calendar data per date for display: each date maps to one CalendarDay object, and
 * schedules, tasks, diaries, stamps, routines and routine items are kept in separate dictionaries
 * keyed by their ids. GetDay and GetDays always hand back a day object at once, creating an empty
 * one if needed, while the actual data is filled in later by FetchDays. FetchDays runs as a job on
 * a queue backed by the task pool scheduler, queued by RequestFetchDays or
 * RequestFetchDaysAndCompactCache. It loads items for the dates that still lack data, registers
 * each item in its id dictionary, and then updates or creates the day. CompactCache and the clean
 * methods release days and items that are no longer wanted. Each dictionary has its own lock, and
 * FetchDays takes the item locks only while already holding _daysLock, with _routinesLock inside
 * _routineItemsLock, so any new nesting must keep that order to avoid deadlock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garvivik.Shared;
using Garvivik.Shared.Collections.Generic;
using Garvivik.Shared.Linq;
using Garvivik.Client.Collections.Generic;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Diagnostics;
using System.Reactive.Concurrency;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    /// <summary>
    ///     カレンダー表示のために利用される、日付単位のキャッシュクラス。
    /// </summary>
    internal sealed class CalendarObjectPool : IDisposable
    {
        /// <summary>
        /// Holds an extra reference to each day that FetchDays loaded, pinning the same objects
        /// that _weakDaysCache holds. Entries are dropped by CompactCache for dates outside the
        /// kept terms, and by the clean methods.
        /// </summary>
        private readonly SortedDictionary<UserDate, CalendarDay> _strongDaysCache;
        /// <summary>
        /// Every day lookup goes through this dictionary, and the strong dictionary never serves
        /// reads. Guarded by _daysLock.
        /// </summary>
        private readonly WeakDictionary<UserDate, CalendarDay> _weakDaysCache;

        /// <summary>
        /// Id lookups filled by FetchDays and AddOrUpdate and emptied by Remove, CompactCache and
        /// ForceClean. Each one is guarded by its matching lock field below.
        /// </summary>
        private readonly WeakDictionary<ClientScheduleId, Schedule> _schedules;
        private readonly WeakDictionary<ClientTaskId, TaskBase> _tasks;
        private readonly WeakDictionary<ClientDiaryId, Diary> _diaries;
        private readonly WeakDictionary<StampIdKey, Stamp> _stamps;
        private readonly WeakDictionary<ClientRoutineId, Routine> _routines;
        private readonly WeakDictionary<RoutineItemKey, RoutineItemBase> _routineItems;

        /// <summary>
        /// Fetch requests are queued here rather than run on the caller's thread, so the
        /// RequestFetch methods return before any data is loaded.
        /// </summary>
        private readonly JobQueue _fetchQueue = new JobQueue(TaskPoolScheduler.Default);
        /// <summary>
        /// Each lock guards the dictionary of the same name. Keeping them separate lets item
        /// lookups proceed while a different dictionary is in use.
        /// </summary>
        private readonly object _daysLock = new object();
        private readonly object _schedulesLock = new object();
        private readonly object _tasksLock = new object();
        private readonly object _diariesLock = new object();
        private readonly object _stampsLock = new object();
        private readonly object _routinesLock = new object();
        private readonly object _routineItemsLock = new object();

        public CalendarObjectPool()
        {
            _strongDaysCache = new SortedDictionary<UserDate, CalendarDay>();
            _weakDaysCache = new WeakDictionary<UserDate, CalendarDay>();

            _schedules = new WeakDictionary<ClientScheduleId, Schedule>();
            _tasks = new WeakDictionary<ClientTaskId, TaskBase>();
            _diaries = new WeakDictionary<ClientDiaryId, Diary>();
            _stamps = new WeakDictionary<StampIdKey, Stamp>();

            _routines = new WeakDictionary<ClientRoutineId, Routine>();
            _routineItems = new WeakDictionary<RoutineItemKey, RoutineItemBase>();
        }

        /// <summary>
        ///     指定の日付に対応するカレンダー日を取得する。
        /// </summary>
        /// <remarks>
        ///     対応する情報が未読み込みでも返却時点で存在しないということはない。
        /// </remarks>
        /// <param name="date">日付。</param>
        /// <returns>カレンダー日。</returns>
        public CalendarDay GetDay(UserDate date)
        {
            lock (_daysLock)
            {
                // If the date is not cached, this adds a CalendarDay built from the date alone.
                // That day is not loaded until FetchDays fills it in place, so callers can hold it
                // immediately and see the data later.
                return _weakDaysCache.GetOrAdd(date, x => new CalendarDay(x));
            }
        }

        /// <summary>
        ///     指定の期間に対応するカレンダー日を取得する。
        /// </summary>
        /// <remarks>
        ///     対応する情報が未読み込みでも返却時点で存在しないということはない。
        /// </remarks>
        /// <param name="term">期間。</param>
        /// <returns>カレンダー日の一覧。</returns>
        public ReadOnlySortedList<UserDate, CalendarDay> GetDays(UserTerm term)
        {
            // Every date in the term goes through GetDay, so the list has one entry per date even
            // for unfetched dates, ordered by Date.
            return new ReadOnlySortedList<UserDate, CalendarDay>(
                    term.Select(x => this.GetDay(x))
                        .ToSortedList(x => x.Date));
        }

        /// <summary>
        ///     現在読み込まれている全カレンダー日を列挙する。
        /// </summary>
        /// <remarks>
        ///     読み込み予約も、現在読み込まれているものに含まれない
        /// </remarks>
        /// <returns>カレンダー日の一覧。</returns>
        public IEnumerable<CalendarDay> EnumerateLoadedDays()
        {
            lock (_daysLock)
            {
                // The result is copied with ToArray while the lock is held, so the caller
                // enumerates a snapshot and never touches the dictionary unlocked. Days created by
                // GetDay but never fetched are excluded.
                return _weakDaysCache.Values
                                     .Where(x => x.IsDataLoaded)
                                     .ToArray();
            }
        }

        /// <summary>
        ///     指定の期間の情報取得予約を行う。
        /// </summary>
        /// <param name="term">期間。</param>
        /// <param name="useCache">キャッシュを使用するかどうか。</param>
        public void RequestFetchDays(UserTerm term, bool useCache = true)
        {
            // Only queues the work. FetchDays runs later on the queue's scheduler.
            _fetchQueue.Enqueue(() => this.FetchDays(term, useCache));
        }

        /// <summary>
        ///     指定の期間の情報取得を行い、指定の期間も加味したうえで、キャッシュのコンパクションを行う。
        /// </summary>
        /// <param name="term">期間。</param>
        /// <param name="remainingTerms">現在の表示期間。</param>
        /// <param name="useCache">キャッシュを使用するかどうか。</param>
        public void RequestFetchDaysAndCompactCache(UserTerm term,
            IReadOnlyList<UserTerm> remainingTerms,
            bool useCache = true)
        {
            // Fetch and compaction run in one job, so compaction sees the days this fetch just
            // pinned. Fetched dates outside remainingTerms are unpinned right away.
            _fetchQueue.Enqueue(() => {
                this.FetchDays(term, useCache);
                this.CompactCache(remainingTerms);
            });
        }

        /// <summary>
        ///     指定の期間の情報取得を行う。
        /// </summary>
        /// <param name="term">期間。</param>
        /// <param name="useCache">キャッシュを使用するかどうか。</param>
        private void FetchDays(UserTerm term, bool useCache)
        {
            // The session can be null, hence the null-conditional call below.
            using var p = Profiler.Instance.CreateSession("FetchDays", false, false);
            p?.SetDescription($"term={term}, useCache={useCache}");

            // Starts with every date of the term. Dates that are already loaded are removed next.
            var dates = new SortedSet<UserDate>(term);

            // With useCache, loaded days inside the term are skipped. Without it, every date is
            // refetched. Example: for a term from the 1st to the 7th with the 3rd and 4th loaded,
            // dates becomes {1,2,5,6,7}.
            var daysToGet = useCache
                              ? this.EnumerateLoadedDays().Where(x => term.Contains(x.Date)).ToArray()
                              : Array.Empty<CalendarDay>();

            dates.ExceptWith(daysToGet.Select(x => x.Date));

            // When every date is already loaded, nothing is fetched and no day is touched.
            if (dates.Any()) {
                // Items are requested for the whole span from dates.Min to dates.Max, which in the
                // example above still covers the 3rd and 4th. Only the dates left in the set are
                // rewritten below. A multi-day item is expanded to one (item, date) pair per date
                // where its term overlaps the span. A null overlap means no overlap, so the item
                // adds no pairs.
                var items = GarvivikApplication.Current.Calendar.CalendarSetItems
                                               .GetCalendarItems(dates.Min, dates.Max, p)
                                               .SelectMany(item => {
                                                   var itemTerm = item.CalendarTerm;
                                                   var overlap = itemTerm.Overlap(new UserTerm(dates.Min, dates.Max));
                                                   return overlap?.Select(date => (item, date))
                                                          ?? Enumerable.Empty<(ICalendarItem item, UserDate date)>();
                                               }).ToLookup(x => x.date, x => x.item);

                // The whole distribution loop runs under _daysLock, so GetDay and the other day
                // readers wait until all dates are updated.
                lock (_daysLock) {
                    foreach (var date in dates) {
                        // A lookup returns an empty sequence for a key it lacks. A date with no
                        // items therefore still gets its day updated with empty lists, which
                        // clears anything loaded before.
                        var thoseItems = items[date];

                        var schedules = new List<Schedule>();
                        var tasks = new List<TermedTask>();
                        var routineItems = new List<RoutineItemBase>();
                        var diaries = new List<Diary>();
                        var stamps = new List<Stamp>();
                        var readOnlySchedules = new List<ReadOnlySchedule>();
                        var khazadOutputClients = new List<IExternalItem>();


                        foreach (var thoseItem in thoseItems) {
                            // The first matching case wins, so the case order decides the list for
                            // a type that would match more than one. Items matching no case are
                            // dropped.
                            switch (thoseItem) {
                                case Schedule schedule: {
                                    schedules.Add(schedule);
                                    break;
                                }
                                case TermedTask task: {
                                    tasks.Add(task);
                                    break;
                                }
                                case RoutineItemBase routineItem: {
                                    routineItems.Add(routineItem);
                                    break;
                                }
                                case Diary diary: {
                                    diaries.Add(diary);
                                    break;
                                }
                                case Stamp stamp: {
                                    stamps.Add(stamp);
                                    break;
                                }
                                case ReadOnlySchedule readOnlySchedule: {
                                    readOnlySchedules.Add(readOnlySchedule);
                                    break;
                                }
                                case IExternalItem khazadOutputClient: {
                                    khazadOutputClients.Add(khazadOutputClient);
                                    break;
                                }
                            }
                        }


                        // 予定、タスク、ルーチンアイテム、ダイアリー、スタンプの順に全件をキャッシュに登録する。
                        if (schedules.Any()) {
                            // Item locks are taken while _daysLock is held. Each entry is
                            // overwritten by id, so a later fetch replaces the older object.
                            lock (_schedulesLock) {
                                foreach (var x in schedules) {
                                    _schedules[x.Id] = x;
                                }
                            }
                        }

                        if (tasks.Any()) {
                            lock (_tasksLock) {
                                foreach (var x in tasks) {
                                    _tasks[x.Id] = x;
                                }
                            }
                        }

                        if (routineItems.Any()) {
                            // _routinesLock is nested inside _routineItemsLock here. Any other
                            // code taking both must use this order.
                            lock (_routineItemsLock) {
                                lock (_routinesLock) {
                                    foreach (var x in routineItems) {
                                        _routineItems[x.Key] = x;
                                        // Routines enter the cache only through their items here.
                                        // AddOrUpdate(RoutineItemBase) does not register the
                                        // routine.
                                        _routines[x.Routine.RoutineId] = x.Routine;
                                    }
                                }
                            }
                        }

                        if (diaries.Any()) {
                            lock (_diariesLock) {
                                foreach (var x in diaries) {
                                    _diaries[x.Id] = x;
                                }
                            }
                        }

                        if (stamps.Any()) {
                            lock (_stampsLock) {
                                foreach (var x in stamps) {
                                    // Stamps are keyed by the value of GetId(), as in
                                    // AddOrUpdate(Stamp) and Remove(StampIdKey).
                                    _stamps[x.GetId()] = x;
                                }
                            }
                        }

                        // An existing day is updated in place, so objects already returned by
                        // GetDay see the new data. Otherwise a loaded day is created and stored.
                        if (this._weakDaysCache.TryGetValue(date, out var day)) {
                            // 指定日が存在する場合
                            day.Update(schedules, tasks, routineItems, diaries, stamps, khazadOutputClients,
                                       readOnlySchedules);
                        }
                        else {
                            // 指定日が存在しない場合
                            day = new CalendarDay(date,
                                                  schedules,
                                                  tasks,
                                                  routineItems,
                                                  diaries,
                                                  stamps,
                                                  khazadOutputClients,
                                                  readOnlySchedules);
                            this._weakDaysCache[date] = day;
                        }

                        // Pins the day so it stays in the cache until CompactCache or a clean
                        // releases it.
                        this._strongDaysCache[date] = day;
                    }
                }
            }
        }

        /// <summary>
        ///     キャッシュされている期間を取得する。
        /// </summary>
        /// <returns>キャッシュされている期間。</returns>
        public IEnumerable<UserTerm> GetCachedTerms()
        {
            // The snapshot is taken under the lock when enumeration starts, because this is a lazy
            // iterator, and the terms are then computed without the lock.
            UserDate[] loadedDays;
            lock (_daysLock) {
                loadedDays = this._weakDaysCache.Values
                                                .Where(x => x.IsDataLoaded)
                                                .Select(x => x.Date)
                                                .OrderBy(x => x)
                                                .ToArray();
            }

            // With no loaded days, no term is yielded.
            if (loadedDays.IsEmpty()) {
                yield break;
            }

            // Merges the sorted dates into runs of consecutive days. Example: loaded days 1, 2, 3,
            // 5 and 6 yield the terms 1–3 and 5–6.
            var min = loadedDays[0];
            var last = min;
            foreach (var date in loadedDays) {
                // A difference greater than one means a gap, so the current run from min to last
                // is closed and a new run starts at date.
                if (date - last > 1) {
                    yield return new UserTerm(min, last);
                    min = date;
                }

                last = date;
            }

            // Closes the final run, which always exists here because the array is not empty.
            yield return new UserTerm(min, loadedDays.Last());
        }

        /// <summary>
        ///     指定の期間一覧が、キャッシュ内で有効な期間となるようキャッシュをコンパクションする。
        /// </summary>
        /// <param name="remainingTerms">現在の表示期間。</param>
        public void CompactCache(IReadOnlyList<UserTerm> remainingTerms)
        {
            // 指定の期間に含まれるもの以外をキャッシュから削除、コンパクト。
            if (remainingTerms.Any()) {
                // The terms are flattened into a set of single dates, so overlapping terms simply
                // merge.
                var remainingDates = remainingTerms.SelectMany(x => x).ToHashSet();
                lock (this._daysLock) {
                    // The keys to drop are copied with ToArray first, because removing entries
                    // while enumerating Keys would break the enumeration.
                    foreach (var date in this._strongDaysCache.Keys.Except(remainingDates).ToArray()) {
                        this._strongDaysCache.Remove(date);
                    }

                    this._weakDaysCache.Compact(false);
                }
            }
            else {
                // With no terms given, every day is unpinned.
                lock (this._daysLock) {
                    _strongDaysCache.Clear();
                    _weakDaysCache.Compact(false);
                }
            }

            // The other dictionaries are compacted one at a time, each under its own lock and
            // never nested, so a reader is blocked only for its own type.
            lock (_schedulesLock) {
                _schedules.Compact(false);
            }

            lock (_tasksLock) {
                _tasks.Compact(false);
            }

            lock (_diariesLock) {
                _diaries.Compact(false);
            }

            lock (_stampsLock) {
                _stamps.Compact(false);
            }

            lock (_routinesLock) {
                _routines.Compact(false);
            }

            lock (_routineItemsLock) {
                _routineItems.Compact(false);
            }
        }

        /// <summary>
        ///     掃除を行う。
        /// </summary>
        public void Clean()
        {
            // First unpins every day and compacts all dictionaries through CompactCache with an
            // empty list.
            CompactCache(Array.Empty<UserTerm>());

            lock (_daysLock) {
                // Skips the enumeration when the count is zero. Otherwise it resets each remaining
                // day, so objects still held by callers are emptied rather than dropped.
                if (_weakDaysCache.RoughCount != 0) {
                    foreach (var day in _weakDaysCache.Values) {
                        day.Reset();
                    }
                }
            }
        }

        /// <summary>
        /// Unlike Clean, this empties every dictionary outright and does not reset the days. Days
        /// still held by callers keep their data, and the next GetDay for that date creates a new
        /// object.
        /// </summary>
        public void ForceClean()
        {
            lock (_daysLock) {
                _strongDaysCache.Clear();
                _weakDaysCache.Clear();
            }

            lock (_schedulesLock) {
                _schedules.Clear();
            }

            lock (_tasksLock) {
                _tasks.Clear();
            }

            lock (_diariesLock) {
                _diaries.Clear();
            }

            lock (_stampsLock) {
                _stamps.Clear();
            }

            lock (_routinesLock) {
                _routines.Clear();
            }

            lock (_routineItemsLock) {
                _routineItems.Clear();
            }
        }

        /// <summary>
        ///     指定の日における、カレンダー日を取得する。
        /// </summary>
        /// <param name="date">日付。</param>
        /// <returns>指定の日に対応するカレンダー日。</returns>
        /// <remarks>
        ///     キャッシュ情報が存在しない、もしくは未読み込みの場合はnullが返却される。
        /// </remarks>
        public CalendarDay? GetFetchedDay(UserDate date)
        {
            CalendarDay? day;
            lock (_daysLock) {
                // Returns null both when the date has no entry and, below, when the entry exists
                // but FetchDays has not filled it yet.
                if (!this._weakDaysCache.TryGetValue(date, out day)) {
                    return null;
                }
            }
            // IsDataLoaded is read after the lock is released, so the day may be filled at any
            // moment after this check.
            if (!day.IsDataLoaded) {
                return null;
            }

            return day;
        }

        /// <summary>
        ///     指定の予定IDに対応する予定を取得する。
        /// </summary>
        /// <param name="id">予定ID。</param>
        /// <returns>予定。</returns>
        public Schedule? Get(ClientScheduleId id)
        {
            lock (_schedulesLock) {
                // Returns null when the id is not cached. Each Get overload below works the same
                // way under its own lock.
                return _schedules.GetValueOrNull(id);
            }
        }

        /// <summary>
        ///     指定のタスクIDに対応するタスクを取得する。
        /// </summary>
        /// <param name="id">タスクID。</param>
        /// <returns>タスク。</returns>
        public TaskBase? Get(ClientTaskId id)
        {
            lock (_tasksLock) {
                return _tasks.GetValueOrNull(id);
            }
        }

        /// <summary>
        /// Routines are only found here after FetchDays has stored a routine item that belongs to
        /// them.
        /// </summary>
        public Routine? Get(ClientRoutineId id)
        {
            lock (_routinesLock) {
                return _routines.GetValueOrNull(id);
            }
        }

        /// <summary>
        ///     指定のダイアリーIDに対応するダイアリーを取得する。
        /// </summary>
        /// <param name="id">ダイアリーID。</param>
        /// <returns>ダイアリー。</returns>
        public Diary? Get(ClientDiaryId id)
        {
            lock (_diariesLock) {
                return _diaries.GetValueOrNull(id);
            }
        }


        public Stamp? Get(StampIdKey id)
        {
            lock (_stampsLock) {
                return _stamps.GetValueOrNull(id);
            }
        }

        /// <summary>
        ///     指定のルーチンIDに対応する通常ルーチンアイテムの一覧を取得する。
        /// </summary>
        /// <param name="routineId">ルーチンID。</param>
        /// <returns>ルーチンアイテムの一覧。</returns>
        public IReadOnlyList<NormalRoutineItemBase> GetRoutineItems(ClientRoutineId routineId)
        {
            lock (_routineItemsLock) {
                // Keeps only Normal keys whose Id equals routineId wrapped in the two-type id,
                // then casts each match to NormalRoutineItemBase.
                return _routineItems.Values.Where(x =>
                                         x.Key.Type == RoutineItemKeyType.Normal
                                         && x.Key.Id == new AnyOfObjectId<ClientRoutineId, ClientAnomalyRoutineId>(routineId))
                                    .Cast<NormalRoutineItemBase>()
                                    .ToArray();
            }
        }

        public IReadOnlyList<AnomalyRoutineItemBase> GetAnomalyRoutineItems(ClientRoutineId routineId)
        {
            lock (_routineItemsLock) {
                // Filters by key type first, so the cast runs only on Anomaly entries, then
                // matches by RoutineId.
                return _routineItems.Values.Where(x => x.Key.Type == RoutineItemKeyType.Anomaly)
                                    .Cast<AnomalyRoutineItemBase>()
                                    .Where(x => x.RoutineId == routineId)
                                    .ToArray();
            }
        }

        /// <summary>
        ///     キャッシュに対して予定の追加・更新を行う。
        /// </summary>
        /// <param name="obj">予定。</param>
        public void AddOrUpdate(Schedule obj)
        {
            lock (_schedulesLock) {
                // Overwrites any entry with the same id. The AddOrUpdate overloads below follow
                // the same rule for their own types.
                this._schedules[obj.Id] = obj;
            }
        }

        /// <summary>
        ///     キャッシュに対してタスクの追加・更新を行う。
        /// </summary>
        /// <param name="obj">タスク。</param>
        public void AddOrUpdate(TaskBase obj)
        {
            lock (_tasksLock) {
                this._tasks[obj.Id] = obj;
            }
        }

        /// <summary>
        ///     キャッシュに対してダイアリーの追加・更新を行う。
        /// </summary>
        /// <param name="obj">ダイアリー。</param>
        public void AddOrUpdate(Diary obj)
        {
            lock (_diariesLock) {
                this._diaries[obj.Id] = obj;
            }
        }

        /// <summary>
        ///     キャッシュに対してスタンプの追加・更新を行う。
        /// </summary>
        /// <param name="obj">スタンプ。</param>
        public void AddOrUpdate(Stamp obj)
        {
            lock (_stampsLock) {
                this._stamps[obj.GetId()] = obj;
            }
        }

        public void AddOrUpdate(RoutineItemBase obj)
        {
            lock (_routineItemsLock) {
                // Only the item is stored. Its routine is not added to _routines, unlike in
                // FetchDays.
                this._routineItems[obj.Key] = obj;
            }
        }

        /// <summary>
        ///     キャッシュに対して予定の削除を行う。
        /// </summary>
        /// <param name="id">予定ID。</param>
        public void Remove(ClientScheduleId id)
        {
            lock (_schedulesLock) {
                // Removes only the cached entry. Day objects that already list this item are not
                // changed.
                this._schedules.Remove(id);
            }
        }

        /// <summary>
        ///     キャッシュに対してタスクの削除を行う。
        /// </summary>
        /// <param name="id">タスクID。</param>
        public void Remove(ClientTaskId id)
        {
            lock (_tasksLock) {
                this._tasks.Remove(id);
            }
        }

        public void Remove(ClientRoutineId id)
        {
            lock (_routinesLock) {
                this._routines.Remove(id);
            }
        }

        public void Remove(RoutineItemKey id)
        {
            lock (_routineItemsLock) {
                this._routineItems.Remove(id);
            }
        }

        /// <summary>
        ///     キャッシュに対してダイアリーの削除を行う。
        /// </summary>
        /// <param name="id">ダイアリーID。</param>
        public void Remove(ClientDiaryId id)
        {
            lock (_diariesLock) {
                this._diaries.Remove(id);
            }
        }

        /// <summary>
        ///     キャッシュに対してスタンプの削除を行う。
        /// </summary>
        /// <param name="id">スタンプ。</param>
        public void Remove(StampIdKey id)
        {
            lock (_stampsLock) {
                this._stamps.Remove(id);
            }
        }

        /// <summary>
        ///     指定の添付ファイルセット IDが所有者と一致する予定を取得する。
        /// </summary>
        /// <param name="attachmentFileSetId">添付ファイルセット ID。</param>
        /// <returns>予定、予定が存在しなければNULL。</returns>
        public Schedule? GetScheduleByAttachmentFileSetId(ClientAttachmentFileSetId attachmentFileSetId)
        {
            lock (_schedulesLock) {
                // Scans every cached schedule and returns the first one found whose IsOwn accepts
                // the id, or null when none does.
                return _schedules.Values.FirstOrDefault(x => x.IsOwn(attachmentFileSetId));
            }
        }

        /// <summary>
        ///     指定の添付ファイルセットIDが所有者と一致するタスクを取得する。
        /// </summary>
        /// <param name="attachmentFileSetId">添付ファイルセットID。</param>
        /// <returns>タスク。タスクが存在しなければNULL。</returns>
        public TaskBase? GetTaskByAttachmentFileSetId(ClientAttachmentFileSetId attachmentFileSetId)
        {
            lock (_tasksLock) {
                return _tasks.Values.FirstOrDefault(x => x.IsOwn(attachmentFileSetId));
            }
        }

        /// <summary>
        ///     指定の添付ファイルセットIDが所有者と一致するダイアリーを取得する。
        /// </summary>
        /// <param name="attachmentFileSetId">添付ファイルセットID。</param>
        /// <returns>ダイアリー。ダイアリーが存在しなければNULL。</returns>
        public Diary? GetDiaryByAttachmentFileSetId(ClientAttachmentFileSetId attachmentFileSetId)
        {
            lock (this._diariesLock) {
                return this._diaries.Values.FirstOrDefault(x => x.IsOwn(attachmentFileSetId));
            }
        }


        /// <summary>
        ///     指定の添付ファイルセットIDが所有者と一致するルーチンアイテムを取得する。
        /// </summary>
        /// <param name="attachmentFileSetId">添付ファイルセットID。</param>
        /// <returns>ルーチンアイテム。ルーチンアイテムが存在しなければNULL。</returns>
        public RoutineItemBase? GetRoutineItemByAttachmentFileId(ClientAttachmentFileSetId attachmentFileSetId)
        {
            lock (_routineItemsLock) {
                // Only these four item types are checked. Any other routine item type never
                // matches, so the method can return null even when such an item is cached.
                return _routineItems.Values
                                    .FirstOrDefault(x => x switch {
                                         RoutineScheduleItem normal => normal.IsOwn(attachmentFileSetId),
                                         RoutineTaskItem normal => normal.IsOwn(attachmentFileSetId),
                                         AnomalySchedule anomaly => anomaly.IsOwn(attachmentFileSetId),
                                         AnomalyTask anomaly => anomaly.IsOwn(attachmentFileSetId),
                                         _ => false
                                     });
            }
        }

        public void Dispose()
        {
            // Disposes only the fetch queue. The cached dictionaries are left untouched.
            this._fetchQueue.Dispose();
        }
    }
}
