/*
 * Runs a text search over calendar schedules and tasks that spreads outward from today in 84-day
 * blocks. Each raw query change is throttled, compared with the previous query, and turned into a
 * search operation: a fresh search, a narrowing of the current hits, or a range extension. These
 * operations run on a cancelable job queue on the injected scheduler. Operations share the result
 * store, the searched date span and a per-routine match cache through a context, guarded by one
 * reader-writer lock, and may queue follow-ups. Each new query first cancels and disposes the
 * running queue; when a queue stops, the state becomes Idle, Completed or NoData.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Reactive;
using Garvivik.Client.Reactive.Linq;
using Garvivik.Shared;
using Garvivik.Shared.Disposables;
using Garvivik.Shared.Threading;
using Realms;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    public partial class CalendarSearch : IDisposable
    {
        /// <summary>
        /// Lifecycle reported through CurrentState: Initial with no searchable query, FirstSearch
        /// while the first batch for a query runs, Search during a manual extension, Canceled while
        /// the previous queue is torn down, and Idle, Completed or NoData once the queue stops.
        /// </summary>
        public enum State
        {
            Initial,
            FirstSearch,
            Search,
            /// <summary>
            /// Queue stopped with room left to grow; the only state in which manual extension is
            /// accepted.
            /// </summary>
            Idle,
            /// <summary>
            /// Completed and NoData are set only when neither direction can grow, depending on
            /// whether any item is held.
            /// </summary>
            Completed,
            NoData,
            Canceled
        }

        /// <summary>
        /// Raw query edits closer together than this restart the wait, so only text that stays
        /// unchanged for 300 ms reaches Query.
        /// </summary>
        private static readonly TimeSpan _queryThrottleSpan = TimeSpan.FromMilliseconds(300);
        /// <summary>
        /// Item categories whose update timestamps, when newer than the last search, make
        /// GetNeedsRequery report stale results.
        /// </summary>
        private static readonly IReadOnlyList<CalendarUpdatedItemType> _targetItemTypes = new[]
        {
            CalendarUpdatedItemType.Schedule,
            CalendarUpdatedItemType.Task,
            CalendarUpdatedItemType.Routine,
            CalendarUpdatedItemType.ExternalItem
        };

        /// <summary>
        /// Scheduler on which query pairs are handled and the job queue runs its operations.
        /// </summary>
        private readonly IScheduler _searchScheduler;
        /// <summary>
        /// Checked by queued jobs and the queue listener so work arriving after Dispose does
        /// nothing.
        /// </summary>
        private bool _isDisposed = false;
        private readonly CompositeDisposable _lifetimeDisposable = new CompositeDisposable();

        /// <summary>
        /// Created lazily by EnqueueOperation and set to null by CancelCurrentSearch, so each query
        /// gets its own queue.
        /// </summary>
        private CancelableAsyncJobQueue _searchQueue = null;

        /// <summary>
        /// UTC time the last initial search was queued; null after a non-searchable query, which
        /// makes GetNeedsRequery true once the query becomes searchable again.
        /// </summary>
        private DateTimeOffset? _lastSearchTime = null;
        /// <summary>
        /// UTC time a preference change asked for a requery; it counts only when later than
        /// _lastSearchTime.
        /// </summary>
        private DateTimeOffset? _requeryReservationTime = null;
        /// <summary>
        /// Match result per routine id, reused for every occurrence with that id; cleared on each
        /// new query because it depends on the query text. Concurrent because filtering runs inside
        /// Parallel.ForEach.
        /// </summary>
        private readonly ConcurrentDictionary<ClientRoutineId, bool> _routineResultCache
            = new ConcurrentDictionary<ClientRoutineId, bool>();

        /// <summary>
        /// Held for writing while results and range are changed together, and for reading while
        /// items are counted.
        /// </summary>
        private readonly ReaderWriterLockSlim _resultLock = new ReaderWriterLockSlim();
        /// <summary>
        /// Searched date span plus the allowed limits around today.
        /// </summary>
        private readonly SearchRange _searchRange = new SearchRange();
        /// <summary>
        /// Matching items grouped by date, with batched change notification.
        /// </summary>
        private readonly SearchResult _result = new SearchResult();
        /// <summary>
        /// Pushed by RequeryIfNeeded to re-run the current query from scratch.
        /// </summary>
        private readonly Subject<Unit> _requerySubject = new Subject<Unit>();
        /// <summary>
        /// Holds the subscription to the current queue's IsRunning; cleared before cancelling so a
        /// stopping queue cannot overwrite the Canceled state.
        /// </summary>
        private readonly SerialDisposable _queueListener = new SerialDisposable();

        /// <summary>
        /// Text as typed; Query is derived from it after throttling.
        /// </summary>
        public ReactiveProperty<string> RawQuery { get; } = new ReactiveProperty<string>("");

        /// <summary>
        /// Date the user is looking at; Compaction keeps the results nearest to it.
        /// </summary>
        public ReactiveProperty<UserDate?> ViewingDate { get; } = new ReactiveProperty<UserDate?>();

        private readonly ReactiveProperty<State> _currentState = new ReactiveProperty<State>(State.Initial);

        /// <summary>
        /// Wires the query pipeline and the preference watcher. Searches start only when Query
        /// yields a pair, so nothing runs until the raw query changes or a requery is requested.
        /// </summary>
        public CalendarSearch(IScheduler searchScheduler)
        {
            _searchScheduler = searchScheduler;

            // Starts the viewing date at today so compaction has an anchor before the view reports
            // one.
            ViewingDate.Value = this._searchRange.Today.Value;

            // True while the first batch for a query runs and either the range can still grow
            // backward or no item has been found; re-evaluated on each state, flag or result
            // batch.
            this._isInitialLoading = this.CurrentState.CombineLatest(this._searchRange.CanExtendBackward, this._result.ItemChanged,
                    (state, canExtendBackward, itemChanged)
                        => state == State.FirstSearch && (canExtendBackward || this._result.GetItemCount() == 0))
                .ToReadOnlyReactiveProperty(false)
                .AddTo(this._lifetimeDisposable);
            // Manual extension is offered only when the queue has stopped with room left to grow.
            this.CanManualExtend = System.Reactive.Linq.Observable.Select<State, bool>(this.CurrentState, x => x == State.Idle)
                .ToReadOnlyReactiveProperty()
                .AddTo(this._lifetimeDisposable);

            // The current value is skipped on subscribe and supplied by StartWith instead, so
            // Query holds the initial query at once while later values arrive only after 300 ms
            // without typing, on the task pool.
            Query = RawQuery.SkipLatestValueOnSubscribe()
                .Throttle(_queryThrottleSpan, System.Reactive.Concurrency.TaskPoolScheduler.Default)
                .Select(x => new SearchQuery(x))
                .StartWith(new SearchQuery(RawQuery.Value))
                .ToReadOnlyReactiveProperty()
                .AddTo(_lifetimeDisposable);

            // Pairs each query with the one before it; a requery is injected as a pair with an
            // empty previous query. Every pair first awaits cancellation of the running queue and
            // is then handled on the search scheduler, so operations for an old query do not run
            // alongside the new one.
            Query.Pairwise()
                .Merge(_requerySubject.Select(_ => new Pair<SearchQuery>(new SearchQuery(""), Query.Value)))
                .SelectMany(pair => CancelCurrentSearch()
                    .ToObservable()
                    .Select(_ => pair))
                .ObserveOn(_searchScheduler)
                .Subscribe(pair => {
                    // Routine matches depend on the query, so answers cached for the previous
                    // query are dropped.
                    this._routineResultCache.Clear();
                    if (pair.Current.CanSearch == false) // 検索しない場合
                    {
                        // Clearing results, state and range under one write lock keeps readers
                        // from seeing a cleared range with stale items.
                        using (this._resultLock.WriteLock())
                        {
                            this._result.Clear();
                            this._currentState.Value = State.Initial;
                            this._searchRange.ClearRange();
                        }
                        // Raised after the lock is released; flushes the buffered removal events
                        // to ItemChanged subscribers.
                        this._result.InvokeItemChanged();
                        this._lastSearchTime = null;
                        return;
                    }

                    // When a range was already searched and the new query Contains the previous
                    // one, as SearchQuery defines it, the held hits are filtered in place instead
                    // of reloading days.
                    if ((this.CurrentRange.Value.HasValue == true) && pair.Current.Contains(pair.Previous))
                    {
                        this._currentState.Value = State.FirstSearch;
                        this.EnqueueOperation(new NarrowQuery(pair.Current));
                        return;
                    }

                    // Otherwise starts over with the 168-day window around today: 84 days back
                    // through 83 days ahead.
                    var searchRange = this._searchRange.GetInitialRange();
                    this._currentState.Value = State.FirstSearch;
                    this.EnqueueOperation(new InitialSearch(searchRange, pair.Current));
                    // Recorded only for a full initial search; GetNeedsRequery compares update
                    // timestamps against it.
                    this._lastSearchTime = DateTimeOffset.UtcNow;
                })
                .AddTo(this._lifetimeDisposable);

            // A change in tasks visibility only reserves a requery; the search reruns when
            // RequeryIfNeeded is next called.
            System.Reactive.Linq.Observable.Merge(
                    ObserveChangesAsUnit(GarvivikApplication.Current.UserContext.UserPreference.TasksVisibility))
                .Subscribe(_ =>
            {
                this._requeryReservationTime = DateTimeOffset.UtcNow;
            }).AddTo(this._lifetimeDisposable);
        }

        /// <summary>
        /// Triggers a full re-search of the current query and returns true when GetNeedsRequery
        /// finds results stale; otherwise does nothing and returns false.
        /// </summary>
        public bool RequeryIfNeeded()
        {
            if (GetNeedsRequery() == false)
                return false;

            _requerySubject.OnNext(Unit.Default);
            return true;
        }

        /// <summary>
        /// Queues one operation, creating the queue and its stop listener on first use after a
        /// cancellation. Operations run one after another and may queue follow-ups through
        /// SearchContext.
        /// </summary>
        private void EnqueueOperation(ISearchOperation operation)
        {
            if (_isDisposed)
                return;

            if (_searchQueue == null)
            {
                _searchQueue = new CancelableAsyncJobQueue(_searchScheduler);
                // SkipLatestValueOnSubscribe ignores the queue's running flag at subscription, so
                // only a later transition to not running sets the resting state.
                _queueListener.Disposable = _searchQueue.IsRunning.SkipLatestValueOnSubscribe().Where(x => x == false).Subscribe(x =>
                {
                    if (_isDisposed)
                        return;

                    // With no room left in either direction the result is final. IsFullRange is
                    // also true when no range is set, since both flags are false then.
                    if (_searchRange.IsFullRange)
                    {
                        bool hasItems;
                        using (_resultLock.ReadLock())
                        {
                            hasItems = _result.GetItemCount() > 0;
                        }
                        _currentState.Value = hasItems ? State.Completed : State.NoData;
                    }
                    else
                        _currentState.Value = State.Idle;

                });
            }
            // The job builds a fresh SearchContext when it runs; after Dispose it completes at
            // once without searching.
            _searchQueue.Enqueue(cancel =>
                _isDisposed == false
                    ? operation.Search(new SearchContext(this), cancel)
                    : Task.FromResult(Unit.Default));
        }

        public void ExtendRangeForward() => ExtendRangeCore(true);
        public void ExtendRangeBackward() => ExtendRangeCore(false);

        /// <summary>
        /// Guard order: the queue must be idle, then the requested direction must have room.
        /// GetNextSearchRange can still return null when clamping leaves an empty span.
        /// </summary>
        private void ExtendRangeCore(bool isForward)
        {
            if (CanManualExtend.Value == false)
                return;
            if (isForward && CanExtendForward.Value == false)
                return;
            if (isForward == false && CanExtendBackward.Value == false)
                return;

            var searchRange = this._searchRange.GetNextSearchRange(isForward);
            if (searchRange == null)
                return;

            // Set before queuing so CanManualExtend turns false and repeated calls are ignored
            // until the queue stops.
            _currentState.Value = State.Search;
            var operation = new ManualExtendRange(searchRange.Value, isForward, this.Query.Value);
            EnqueueOperation(operation);
        }

        /// <summary>
        /// Detaches the stop listener, marks the state Canceled, then cancels and awaits the
        /// running job before disposing the queue. The next EnqueueOperation builds a new queue.
        /// </summary>
        private async Task<Unit> CancelCurrentSearch()
        {
            this._queueListener.Disposable = null;
            this._currentState.Value = State.Canceled;
            if (this._searchQueue != null)
            {
                await this._searchQueue.CancelAndWait();
                this._searchQueue.Dispose();
            }
            this._searchQueue = null;

            return Unit.Default;
        }

        /// <summary>
        /// Decides whether results are stale. Example: last search at 10:00 and a task updated at
        /// 10:05 give true. A non-searchable query gives false, and a searchable query with no
        /// recorded search gives true.
        /// </summary>
        private bool GetNeedsRequery()
        {
            if (this.Query.Value.CanSearch == false)
                return false;

            if (this._lastSearchTime.HasValue == false)
                return true;

            if (this._requeryReservationTime.HasValue && this._requeryReservationTime > this._lastSearchTime)
                return true;

            // A null timestamp for a type means no recorded update, so that type is skipped.
            foreach (var itemType in _targetItemTypes)
            {
                var updated = GarvivikApplication.Current.Calendar.UpdatedTimestamps[itemType];
                if (updated.HasValue && updated > this._lastSearchTime)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Tests an item against the query's title, comment and location. A routine occurrence is
        /// matched once per routine id and later occurrences with that id are answered from
        /// routineCache; item types not listed never match.
        /// </summary>
        private static bool IsMatch(SearchQuery query, ICalendarItem item, ConcurrentDictionary<ClientRoutineId, bool> routineCache)
        {
            switch (item)
            {
                case RoutineScheduleItem routineSchedule:
                {
                    if (routineCache.TryGetValue(routineSchedule.RoutineId, out var cached))
                        return cached;

                    var isMatch = query.IsMatch(new[] { routineSchedule.Title, routineSchedule.Comment, routineSchedule.Location });
                    routineCache[routineSchedule.RoutineId] = isMatch;
                    return isMatch;
                }
                case RoutineTaskItem routineTask:
                {
                    if (routineCache.TryGetValue(routineTask.RoutineId, out var cached))
                        return cached;

                    var isMatch = query.IsMatch(new[] { routineTask.Title, routineTask.Comment, routineTask.Location });
                    routineCache[routineTask.RoutineId] = isMatch;
                    return isMatch;
                }
                // Checked after the routine cases, so a routine item that also implements
                // ISchedule or ITermedTask still goes through the cache.
                case ISchedule schedule:
                    return query.IsMatch(new[] { schedule.Title, schedule.Comment, schedule.Location });
                case ITermedTask task:
                    return query.IsMatch(new[] { task.Title, task.Comment, task.Location });
                default:
                    return false;
            }
        }

        /// <summary>
        /// Overload chosen for schedule collections; only routine schedules use the cache.
        /// </summary>
        private static bool IsMatch(SearchQuery query, ISchedule item, ConcurrentDictionary<ClientRoutineId, bool> routineCache)
        {
            if (item is RoutineScheduleItem routineSchedule)
            {
                if (routineCache.TryGetValue(routineSchedule.RoutineId, out var cached))
                    return cached;

                var isMatch = query.IsMatch(new[] { routineSchedule.Title, routineSchedule.Comment, routineSchedule.Location });
                routineCache[routineSchedule.RoutineId] = isMatch;
                return isMatch;
            }

            return query.IsMatch(new[] { item.Title, item.Comment, item.Location });
        }

        /// <summary>
        /// Overload chosen for task collections; only routine tasks use the cache.
        /// </summary>
        private static bool IsMatch(SearchQuery query, ITermedTask item, ConcurrentDictionary<ClientRoutineId, bool> routineCache)
        {
            if (item is RoutineTaskItem routineTask)
            {
                if (routineCache.TryGetValue(routineTask.RoutineId, out var cached))
                    return cached;

                var isMatch = query.IsMatch(new[] { routineTask.Title, routineTask.Comment, routineTask.Location });
                routineCache[routineTask.RoutineId] = isMatch;
                return isMatch;
            }

            return query.IsMatch(new[] { item.Title, item.Comment, item.Location });
        }

        /// <summary>
        /// Repeated calls return early. _isDisposed is set first so jobs and the listener that
        /// still run see it; then subscriptions, queue, range, result buffer and lock are released.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed)
                return;

            _isDisposed = true;
            _lifetimeDisposable.Dispose();
            _requerySubject.Dispose();
            _queueListener.Dispose();
            _searchQueue?.Dispose();
            _searchRange.Dispose();
            _result.Dispose();
            _resultLock.Dispose();
        }

        /// <summary>
        /// Emits a unit for each real change of the property after subscription, ignoring its
        /// current value and repeats of the same value.
        /// </summary>
        internal static IObservable<Unit> ObserveChangesAsUnit<T>(IReadOnlyReactiveProperty<T> source)
        {
            return source.SkipLatestValueOnSubscribe()
                .DistinctUntilChanged()
                .Select(_ => Unit.Default);
        }

        /// <summary>
        /// Handle given to each operation run. It exposes the parent's private result store, lock,
        /// range, cache and viewing date, and lets operations queue follow-ups.
        /// </summary>
        private class SearchContext
        {
            private readonly CalendarSearch _parent;

            public SearchContext(CalendarSearch parent)
            {
                _parent = parent;
            }

            public SearchResult Result => _parent._result;
            public ConcurrentDictionary<ClientRoutineId, bool> RoutineResultCache => _parent._routineResultCache;
            public ReaderWriterLockSlim ResultLock => _parent._resultLock;

            public SearchRange Range => _parent._searchRange;
            /// <summary>
            /// Read on access, so an operation sees the viewing date at that moment rather than
            /// when it was queued.
            /// </summary>
            public UserDate? ViewingDate => _parent.ViewingDate.Value;

            public void EnqueueOperation(ISearchOperation operation)
            {
                _parent.EnqueueOperation(operation);
            }

        }

        /// <summary>
        /// One unit of queued search work; the token is cancelled when a new query cancels the
        /// queue.
        /// </summary>
        private interface ISearchOperation
        {
            Task<Unit> Search(SearchContext context, CancellationToken cancel);
        }

        private abstract class SeachOperationBase : ISearchOperation
        {
            public abstract Task<Unit> Search(SearchContext context, CancellationToken cancel);

            /// <summary>
            /// Auto-extension rule: while fewer than 20 items are held, queue an AutoExtendRange
            /// using the next block in the given direction, or in the opposite one when the given
            /// direction is exhausted. Returns false only when neither direction has a block; with
            /// 20 or more items nothing is queued and it returns true.
            /// </summary>
            protected virtual bool EnqueueNextIfNeeded(SearchContext context, SearchQuery query, bool isNextForward)
            {
                using (context.ResultLock.ReadLock())
                {
                    if (context.Result.GetItemCount() < 20)
                    {
                        var nextSearchRange = context.Range.GetNextSearchRange(isNextForward);
                        if (nextSearchRange == null)
                        {
                            nextSearchRange = context.Range.GetNextSearchRange(isNextForward == false);
                            if (nextSearchRange == null)
                                return false;
                        }

                        var nextOperation = new AutoExtendRange(nextSearchRange.Value, isNextForward, query);
                        context.EnqueueOperation(nextOperation);
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Re-filters the items already held against the new query without loading days again; the
        /// searched range stays as it was.
        /// </summary>
        private class NarrowQuery : SeachOperationBase
        {
            private readonly SearchQuery _query;

            public NarrowQuery(SearchQuery query)
            {
                _query = query;
            }

            public override Task<Unit> Search(SearchContext context, CancellationToken cancel)
            {
                if (cancel.IsCancellationRequested)
                    return Task.FromResult(Unit.Default);

                using (context.ResultLock.WriteLock())
                {
                    // A snapshot is taken before clearing, and the removal events are flushed at
                    // once so subscribers see the old hits go before the filtered ones arrive.
                    var current = context.Result.GetCurrentItems();
                    context.Result.Clear();
                    context.Result.InvokeItemChanged();
                    var result = new ConcurrentDictionary<UserDate, IReadOnlyList<ICalendarItem>>();
                    // Days are filtered in parallel, so results go into a concurrent dictionary
                    // and the routine cache must be concurrent too.
                    Parallel.ForEach(current, kvp =>
                    {
                            var day = kvp.Value;
                            var filtered = day.Where(x => IsMatch(_query, x, context.RoutineResultCache))
                                .ToArray();
                            result.TryAdd(kvp.Key, filtered);
                    });
                    // Add skips days left with no match.
                    context.Result.Add(result);
                }

                // Publishes the re-added items as one batch.
                context.Result.InvokeItemChanged();

                // If narrowing leaves fewer than 20 items, auto-extension continues backward.
                EnqueueNextIfNeeded(context, _query, false);
                return Task.FromResult(Unit.Default);
            }
        }

        /// <summary>
        /// Trims the results around the viewing date once they grow large, and shrinks the recorded
        /// range to the dates still held.
        /// </summary>
        private class Compaction : SeachOperationBase
        {
            private readonly UserDate _viewingDate;

            public Compaction(UserDate viewingDate)
            {
                _viewingDate = viewingDate;
            }

            public override Task<Unit> Search(SearchContext context, CancellationToken cancel)
            {
                var result = Task.FromResult(Unit.Default);
                if (cancel.IsCancellationRequested)
                    return result;

                using (context.ResultLock.WriteLock())
                {
                    var currentRange = context.Range.CurrentRange.Value;
                    if (currentRange.HasValue == false)
                        return result;

                    // At 2,000 items or fewer nothing is trimmed; above that the store is cut
                    // toward 1,000.
                    if (context.Result.GetItemCount() <= 2000)
                        return result;

                    // Example: 2,500 items over range 1..400 with viewing date 300: day 1 is 299
                    // away and day 400 is 100 away, so left dates go first; if the last date
                    // removed is 120, the new range is 121..400.
                    var newRange = context.Result.Compact(1000, _viewingDate, currentRange.Value);
                    context.Range.SetRange(newRange);
                }

                context.Result.InvokeItemChanged();
                return Task.FromResult(Unit.Default);
            }
        }

        /// <summary>
        /// Shared base for operations that load days from the calendar and filter them by Query.
        /// </summary>
        private abstract class CalendarSearchBase : SeachOperationBase
        {
            protected SearchQuery Query { get; }

            protected CalendarSearchBase(SearchQuery query)
            {
                Query = query;
            }

            /// <summary>
            /// Returns matches per date for searchRange, or null when cancellation is seen before
            /// filtering starts; cancellation during filtering skips the remaining days. Days with
            /// no match get an empty list, which AddOrUpdate uses to drop the date.
            /// </summary>
            protected async Task<IReadOnlyDictionary<UserDate, IReadOnlyList<ICalendarItem>>?> SearchCore(
                UserTerm searchRange, ConcurrentDictionary<ClientRoutineId, bool> routineResultCache, CancellationToken cancel)
            {
                if (cancel.IsCancellationRequested)
                    return null;

                // The calendar range uses the first day of the week from the user's preferences.
                var calendarRange = new CalendarRange(GarvivikApplication.Current.UserContext.UserPreference.HeadDayOfWeek.Value.ToDayOfWeek(), searchRange.Start, searchRange.End);
                if (cancel.IsCancellationRequested)
                    return null;

                // Points the calendar's search viewport at this range before its days are read.
                GarvivikApplication.Current.Calendar.ChangeViewport(CalendarRangeType.SearchCalendar, calendarRange, false);
                if (cancel.IsCancellationRequested)
                    return null;
                var days = GarvivikApplication.Current.Calendar.GetDays(searchRange).Values.ToArray();

                // Waits only when some day has not finished loading.
                if (days.Any(x => x.IsDataLoaded == false))
                {
                    if (cancel.IsCancellationRequested)
                        return null;

                    // 保険
                    var intervalTrigger = System.Reactive.Linq.Observable.Select<long, Unit>(System.Reactive.Linq.Observable.Interval(TimeSpan.FromMilliseconds(200)), _ => Unit.Default);
                    // Re-tests on every day update and on a 200 ms tick, completing at the first
                    // test where all days are loaded or cancellation was requested. The tick makes
                    // the condition be re-tested even when no day emits.
                    await System.Reactive.Linq.Observable.Merge(
                            days.Select(x => x.Updated)
                                .Merge()
                                .Select(_ => Unit.Default),
                            intervalTrigger).Timeout(TimeSpan.FromSeconds(30))
                        .Where(__
                            => days.All(x => x.IsDataLoaded) || cancel.IsCancellationRequested)
                        .Take(1)
                        .ToTask();
                }

                var dic = new ConcurrentDictionary<UserDate, IReadOnlyList<ICalendarItem>>();
                if (cancel.IsCancellationRequested)
                    return null;

                // Days are filtered in parallel; schedules and tasks are matched separately, then
                // merged and sorted with the calendar item comparer.
                Parallel.ForEach(days, day =>
                {
                    if (cancel.IsCancellationRequested)
                        return;

                    var schedules = day.Schedules.Where(x => IsMatch(Query, x, routineResultCache))
                        .Cast<ICalendarItem>();
                    var tasks = day.Tasks.Where(x => IsMatch(Query, x, routineResultCache))
                        .Cast<ICalendarItem>();
                    dic.TryAdd(day.Date, schedules.Concat(tasks).OrderBy(x => x, SortComparers.CalendarItem).ToArray());
                });

                return dic;
            }
        }

        /// <summary>
        /// Fresh search for a new query over a fixed window: clears results, loads and filters the
        /// window, then records it as the searched range.
        /// </summary>
        private class InitialSearch : CalendarSearchBase
        {
            private readonly UserTerm _searchRange;

            public InitialSearch(UserTerm searchRange, SearchQuery query)
                : base(query)
            {
                _searchRange = searchRange;
            }

            public override async Task<Unit> Search(SearchContext context, CancellationToken cancel)
            {
                if (cancel.IsCancellationRequested)
                    return Unit.Default;

                // Emptying and announcing the clear before the load lets subscribers drop old hits
                // while days load.
                using (context.ResultLock.WriteLock())
                {
                    context.Result.Clear();
                }
                context.Result.InvokeItemChanged();

                var searchResult = await SearchCore(_searchRange, context.RoutineResultCache, cancel);

                if (searchResult == null)
                    return Unit.Default;
                if (cancel.IsCancellationRequested)
                    return Unit.Default;

                // Cancellation is checked again after taking the lock, just before results and
                // range are written.
                using (context.ResultLock.WriteLock())
                {
                    if (cancel.IsCancellationRequested)
                        return Unit.Default;
                    context.Result.Clear();
                    context.Result.Clear();
                    context.Result.Add(searchResult);
                    // The range becomes exactly the searched window, replacing any earlier range.
                    context.Range.SetRange(_searchRange);
                }
                context.Result.InvokeItemChanged();

                if (cancel.IsCancellationRequested)
                    return Unit.Default;

                // With fewer than 20 hits, auto-extension starts backward.
                EnqueueNextIfNeeded(context, this.Query, false);
                return Unit.Default;
            }
        }

        /// <summary>
        /// Follow-up queued by EnqueueNextIfNeeded while hits are few; it searches the part of its
        /// window not yet covered and merges the result.
        /// </summary>
        private class AutoExtendRange : CalendarSearchBase
        {
            private readonly UserTerm _searchRange;
            private readonly bool _isForward;

            public AutoExtendRange(UserTerm searchRange, bool isForward, SearchQuery query) :
                base(query)
            {
                _searchRange = searchRange;
                _isForward = isForward;
            }

            public override async Task<Unit> Search(SearchContext context, CancellationToken cancel)
            {
                // Example: range 0..167 and window 168..251 give 168..251. A window fully inside
                // the range gives null, and the chain moves on without loading.
                var searchRange = context.Range.GetExcludedRange(_searchRange);
                if (searchRange == null)
                {
                    // Passes the opposite of its own direction as the next direction.
                    EnqueueNextIfNeeded(context, Query, _isForward == false);
                    return Unit.Default;
                }

                var actualSearchRange = searchRange.Value;
                if (cancel.IsCancellationRequested)
                    return Unit.Default;

                var searchResult = await SearchCore(_searchRange, context.RoutineResultCache, cancel);
                if (searchResult == null)
                    return Unit.Default;

                if (cancel.IsCancellationRequested)
                    return Unit.Default;
                using (context.ResultLock.WriteLock())
                {
                    if (cancel.IsCancellationRequested)
                        return Unit.Default;
                    // AddOrUpdate replaces each date's items, so overlapping dates are not
                    // duplicated; the range is widened to include the uncovered window.
                    context.Result.AddOrUpdate(searchResult);
                    context.Range.AddRange(actualSearchRange);
                }
                context.Result.InvokeItemChanged();

                if (cancel.IsCancellationRequested)
                    return Unit.Default;

                // The chain continues only while fewer than 20 items are held.
                EnqueueNextIfNeeded(context, Query, _isForward == false);
                return Unit.Default;
            }
        }

        private partial class ManualExtendRange : CalendarSearchBase
        {
            private readonly UserTerm _searchRange;
            private readonly bool _isForward;

            public ManualExtendRange(UserTerm searchRange, bool isForward, SearchQuery query)
                : base(query)
            {
                _searchRange = searchRange;
                _isForward = isForward;
            }

            /// <summary>
            /// User-requested extension: searches the uncovered part of the window and merges it.
            /// While a step finds nothing it keeps going in the same direction; a step with hits
            /// queues a compaction instead.
            /// </summary>
            public override async Task<Unit> Search(SearchContext context, CancellationToken cancel)
            {
                var range = context.Range.GetExcludedRange(_searchRange);
                if (range == null)
                {
                    EnqueueNextIfNeeded(context, Query, _isForward);
                    return Unit.Default;
                }

                var actualSearchRange = range.Value;
                if (cancel.IsCancellationRequested)
                    return Unit.Default;

                var searchResult = await SearchCore(_searchRange, context.RoutineResultCache, cancel);
                if (searchResult == null)
                    return Unit.Default;

                if (cancel.IsCancellationRequested)
                    return Unit.Default;

                using (context.ResultLock.WriteLock())
                {
                    if (cancel.IsCancellationRequested)
                        return Unit.Default;
                    context.Result.AddOrUpdate(searchResult);
                    context.Range.AddRange(actualSearchRange);
                }
                context.Result.InvokeItemChanged();

                if (cancel.IsCancellationRequested)
                    return Unit.Default;

                // No hits in this step, so the next block in the same direction is tried; one user
                // action advances until something is found or the limit is reached.
                if (searchResult.Values.Sum(x => x.Count) <= 0)
                {
                    EnqueueNextIfNeeded(context, Query, _isForward);
                    return Unit.Default;
                }

                if (cancel.IsCancellationRequested)
                    return Unit.Default;

                // Runs only after a step that added hits, so growth from manual extension is
                // trimmed back around the viewing date.
                EnqueueCompactionIfNeeded(context);

                return Unit.Default;
            }

            /// <summary>
            /// Replaces the item-count rule: queues the next ManualExtendRange in this operation's
            /// own direction whatever the item count, and ignores isNextForward. Returns false once
            /// that direction reaches its limit.
            /// </summary>
            protected override bool EnqueueNextIfNeeded(SearchContext context, SearchQuery query,
                bool isNextForward)
            {
                var nextSearchRange = context.Range.GetNextSearchRange(_isForward);
                if (nextSearchRange == null)
                    return false;

                var nextOperation = new ManualExtendRange(nextSearchRange.Value, _isForward, Query);
                context.EnqueueOperation(nextOperation);
                return true;
            }

            /// <summary>
            /// Queues a compaction around the viewing date; with no viewing date nothing is queued.
            /// The compaction itself trims only past its item limit.
            /// </summary>
            private void EnqueueCompactionIfNeeded(SearchContext context)
            {
                var viewingDate = context.ViewingDate;
                if (viewingDate == null)
                    return;

                context.EnqueueOperation(new Compaction(viewingDate.Value));
            }
        }

        /// <summary>
        /// Tracks the contiguous date span already searched and the span allowed around today. It
        /// computes the next block to search and the uncovered part of a window.
        /// </summary>
        private class SearchRange : IDisposable
        {
            public IReadOnlyReactiveProperty<UserTerm?> CurrentRange => _currentRange;
            public IReadOnlyReactiveProperty<UserDate> Today { get; }

            public IReadOnlyReactiveProperty<bool> CanExtendForward { get; }
            public IReadOnlyReactiveProperty<bool> CanExtendBackward { get; }

            /// <summary>
            /// Earliest reachable date: 50 years before today with the SearchRange plan feature,
            /// otherwise 1 year.
            /// </summary>
            private readonly IReadOnlyReactiveProperty<UserDate> _minDateForSearch;
            private readonly IReadOnlyReactiveProperty<UserDate> _maxDateForSearch;
            /// <summary>
            /// True when neither direction can grow; also true when no range is set, since both
            /// flags are false then.
            /// </summary>
            public bool IsFullRange
            {
                get
                {
                    if (CanExtendForward.Value)
                        return false;
                    if (CanExtendBackward.Value)
                        return false;
                    return true;
                }
            }

            private readonly CompositeDisposable _lifetimeDisposable = new CompositeDisposable();

            private readonly ReactiveProperty<UserTerm?> _currentRange = new ReactiveProperty<UserTerm?>();

            public SearchRange()
            {
                // Follows the clock's date changes, starting from the current user date, so the
                // allowed span moves with the day.
                this.Today = System.Reactive.Linq.Observable.Select<IClock, UserDate>(GarvivikApplication.Current.Clock.DateChanged, x => x.UserDate)
                    .StartWith(GarvivikApplication.Current.Clock.Now().UserDate)
                    .ToReadOnlyReactiveProperty()
                    .AddTo(this._lifetimeDisposable);

                this._minDateForSearch = this.Today.CombineLatest(GarvivikApplication.Current.UserContext.PlanStatus.CurrentPlan, (today, plan) =>
                    {
                        var years = plan.IsEnabled(PlanFeature.SearchRange) ? 50 : 1;
                        return today.AddYears(-years);
                    })
                    .ToReadOnlyReactiveProperty()
                    .AddTo(this._lifetimeDisposable);
                // Latest reachable date: 10 years after today.
                _maxDateForSearch = this.Today.Select(x => x.AddYears(10))
                    .ToReadOnlyReactiveProperty()
                    .AddTo(_lifetimeDisposable);
                // Forward growth is allowed while a range exists and ends before the max date;
                // backward growth is the same check against the min date.
                this.CanExtendForward = this.CurrentRange.CombineLatest(this._maxDateForSearch, (currentRange, maxDateForSearch) => currentRange.HasValue && currentRange.Value.End < maxDateForSearch)
                    .ToReadOnlyReactiveProperty()
                    .AddTo(this._lifetimeDisposable);
                this.CanExtendBackward = this.CurrentRange.CombineLatest(this._minDateForSearch, (currentRange, minDateForSearch) => currentRange.HasValue && currentRange.Value.Start > minDateForSearch)
                    .ToReadOnlyReactiveProperty()
                    .AddTo(this._lifetimeDisposable);
                // Starts as a one-day range on today so CurrentRange has a value before any
                // search.
                this._currentRange.Value = new UserTerm(Today.Value, Today.Value);
            }

            public void ClearRange()
            {
                _currentRange.Value = null;
            }

            public void SetRange(UserTerm range)
            {
                _currentRange.Value = range;
            }

            /// <summary>
            /// Widens the current range to cover both it and searchedRange. Example: 0..167 plus
            /// 168..251 gives 0..251. With no current range, searchedRange is taken as is.
            /// </summary>
            public void AddRange(UserTerm searchedRange)
            {
                var currentRange = this._currentRange.Value;
                if (currentRange.HasValue == false)
                {
                    _currentRange.Value = searchedRange;
                    return;
                }


                var currentStart = currentRange.Value.Start;
                var currentEnd = currentRange.Value.End;

                if (searchedRange.Start < currentStart)
                    currentStart = searchedRange.Start;

                if (searchedRange.End > currentEnd)
                    currentEnd = searchedRange.End;

                _currentRange.Value = new UserTerm(currentStart, currentEnd);
            }

            /// <summary>
            /// 168 days: 84 back through 83 ahead of today.
            /// </summary>
            public UserTerm GetInitialRange()
            {
                var date = Today.Value;
                return new UserTerm(date.AddDays(-84), date.AddDays(83));
            }

            /// <summary>
            /// Next 84-day block next to the range, clamped to the allowed span. Example: from
            /// range -84..83, forward gives 84..167 and backward gives -168..-85. Null when no
            /// range is set, the range already reaches the limit, or clamping leaves nothing.
            /// </summary>
            public UserTerm? GetNextSearchRange(bool isForward)
            {
                var currentRange = this._currentRange.Value;
                if (currentRange == null)
                    return null;

                var start = currentRange.Value.Start;
                var end = currentRange.Value.End;

                var maxDate = this._maxDateForSearch.Value;
                var minDate = this._minDateForSearch.Value;

                // Clamps into minDate..maxDate: Earlier caps the date at maxDate, then Later
                // raises it to minDate.
                UserDate Normalize(UserDate date) => DateTimeUtil.Later(DateTimeUtil.Earlier(date, maxDate), minDate);

                UserDate nextStart, nextEnd;
                if (isForward)
                {
                    if (end >= maxDate)
                        return null;
                    nextStart = end.AddDays(1);
                    nextEnd = end.AddDays(84);
                }
                else
                {
                    if (start <= minDate)
                        return null;

                    nextStart = start.AddDays(-84);
                    nextEnd = start.AddDays(-1);
                }

                nextStart = Normalize(nextStart);
                nextEnd = Normalize(nextEnd);
                // Example: forward from an end 30 days before maxDate gives end+1..end+84, clamped
                // to end+1..maxDate.
                if (nextStart > nextEnd)
                    return null;


                return new UserTerm(nextStart, nextEnd);
            }

            /// <summary>
            /// Trims the overlap with the current range off one end of searchRange. Example: range
            /// 0..10 with window 5..20 gives 11..20, and window -5..5 gives -5..-1. Window 2..8
            /// gives null; with no range the window is returned unchanged.
            /// </summary>
            public UserTerm? GetExcludedRange(UserTerm searchRange)
            {
                var currentRange = this._currentRange.Value;
                if (currentRange.HasValue == false)
                    return searchRange;

                var start = currentRange.Value.Start;
                var end = currentRange.Value.End;

                var searchStart = searchRange.Start;
                var searchEnd = searchRange.End;

                if (searchRange.Start >= start && searchRange.Start <= end)
                    searchStart = end.AddDays(1);

                if (searchRange.End >= start && searchRange.End <= end)
                    searchEnd = start.AddDays(-1);

                // Both ends inside the range push start past end, meaning nothing is left to
                // search.
                if (searchStart > searchEnd)
                    return null;

                return new UserTerm(searchStart, searchEnd);
            }

            public void Dispose()
            {
                this._lifetimeDisposable.Dispose();
            }
        }

        private partial class SearchResult : IDisposable
        {
            /// <summary>
            /// Buffer boundary: change events from _items collect until InvokeItemChanged pushes
            /// here.
            /// </summary>
            private readonly Subject<Unit> _bufferingSubject;
            private readonly IndexedLookupWithoutEmptyKey<UserDate, ICalendarItem> _items;
            
            /// <summary>
            /// Batches of change events, emitted only when InvokeItemChanged is called and at least
            /// one change has occurred since the last call.
            /// </summary>
            public IObservable<IList<IndexedLookupChangedEvent<UserDate, ICalendarItem>>> ItemChanged { get; }

            public SearchResult()
            {
                _bufferingSubject = new Subject<Unit>();
                _items = new IndexedLookupWithoutEmptyKey<UserDate, ICalendarItem>();


                // _items is itself the source of change events.
                this.ItemChanged = System.Reactive.Linq.Observable.Buffer<IndexedLookupChangedEvent<UserDate, ICalendarItem>, Unit>(this._items, this._bufferingSubject)
                    .Where(x => x.Count > 0);
            }

            /// <summary>
            /// Called after mutations, mostly after the lock is released, to publish what changed
            /// as one batch.
            /// </summary>
            public void InvokeItemChanged()
            {
                this._bufferingSubject.OnNext(Unit.Default);
            }

            public void Clear()
            {
                _items.Clear();
            }

            /// <summary>
            /// Total item count across all dates, recomputed on every call.
            /// </summary>
            public int GetItemCount() => System.Linq.Enumerable.Sum<UserDate>(this._items.Keys, x => this._items[x].Count);

            /// <summary>
            /// Builds a new date-to-items dictionary from the grouping of each date.
            /// </summary>
            public IReadOnlyDictionary<UserDate, IReadOnlyList<ICalendarItem>> GetCurrentItems()
            {
                var dic = new Dictionary<UserDate, IReadOnlyList<ICalendarItem>>();
                foreach (var date in _items.Keys)
                {
                    var grouping = _items[date];
                    dic[date] = grouping.Items;
                }

                return dic;
            }

            /// <summary>
            /// Appends items per date and skips dates with empty lists; callers clear the store
            /// first.
            /// </summary>
            public void Add(IReadOnlyDictionary<UserDate, IReadOnlyList<ICalendarItem>> itemsByDate)
            {
                foreach (var kvp in itemsByDate.Where(x => x.Value.Count > 0))
                {
                    UserDate date = kvp.Key;
                    IReadOnlyList<ICalendarItem> items = kvp.Value;
                    _items[date].AddRange(items);
                }
            }

            /// <summary>
            /// Replaces each date's items with the given list; an empty list removes the date.
            /// </summary>
            public void AddOrUpdate(IReadOnlyDictionary<UserDate, IReadOnlyList<ICalendarItem>> itemsByDate)
            {
                foreach (var kvp in itemsByDate)
                {
                    UserDate date = kvp.Key;
                    IReadOnlyList<ICalendarItem> items = kvp.Value;
                    if (items.Count <= 0)
                    {
                        _items.Remove(date);
                        continue;
                    }

                    var grouping = _items[date];
                    grouping.Clear();
                    grouping.AddRange(items);

                }
            }

            /// <summary>
            /// Removes whole dates from the outer ends, always the end farther from dateInterested
            /// and the left end on a tie, until the count is at most targetCount. Returns
            /// originalTerm shrunk past the removed dates.
            /// </summary>
            public UserTerm Compact(int targetCount, UserDate dateInterested, UserTerm originalTerm)
            {
                var compactedDates = new HashSet<UserDate>();
                var leftEnd = System.Linq.Enumerable.First<UserDate>(this._items.Keys);
                var rightEnd = System.Linq.Enumerable.Last<UserDate>(this._items.Keys);

                var newStart = originalTerm.Start;
                var newEnd = originalTerm.End;

                var currentCount = this.GetItemCount();
                while (currentCount > targetCount)
                {
                    var leftNeighbor = System.Math.Abs(dateInterested - leftEnd);
                    var rightNeighbor = System.Math.Abs(dateInterested - rightEnd);
                    if (leftNeighbor >= rightNeighbor)
                    {
                        var remove = this._items[leftEnd];
                        // Stops before a removal would leave fewer than 20 items, so the count can
                        // stay above targetCount.
                        if (currentCount - remove.Count < 20)
                            break;

                        currentCount -= remove.Count;
                        this._items.Remove(leftEnd);
                        compactedDates.Add(leftEnd);
                        newStart = leftEnd.AddDays(1);
                        // After a removal, the new outer key on that side becomes the next
                        // candidate.
                        leftEnd = System.Linq.Enumerable.First<UserDate>(this._items.Keys);
                    }
                    else
                    {
                        var remove = this._items[rightEnd];
                        if (currentCount - remove.Count < 20)
                            break;

                        currentCount -= remove.Count;
                        this._items.Remove(rightEnd);
                        compactedDates.Add(rightEnd);
                        newEnd = rightEnd.AddDays(-1);
                        rightEnd = System.Linq.Enumerable.Last<UserDate>(this._items.Keys);
                    }
                }

                return new UserTerm(newStart, newEnd);
            }

            public void Dispose()
            {
                this._bufferingSubject.Dispose();
            }
        }

        /// <summary>
        /// Throttled query in effect; its changes, taken in pairs, drive the searches.
        /// </summary>
        public IReadOnlyReactiveProperty<SearchQuery> Query { get; }
        public IReadOnlyReactiveProperty<UserTerm?> CurrentRange => _searchRange.CurrentRange;
        public IReadOnlyReactiveProperty<UserDate> Today => _searchRange.Today;
        public IReadOnlyReactiveProperty<State> CurrentState => _currentState;
        /// <summary>
        /// True only in State.Idle.
        /// </summary>
        public IReadOnlyReactiveProperty<bool> CanManualExtend { get; }
        public IReadOnlyReactiveProperty<bool> CanExtendForward => _searchRange.CanExtendForward;
        public IReadOnlyReactiveProperty<bool> CanExtendBackward => _searchRange.CanExtendBackward;

        private readonly IReadOnlyReactiveProperty<bool> _isInitialLoading;

        /// <summary>
        /// Batched result changes from SearchResult, for subscribers to apply.
        /// </summary>
        public IObservable<IList<IndexedLookupChangedEvent<UserDate, ICalendarItem>>> ItemChanged =>
            _result.ItemChanged;
    }



}
