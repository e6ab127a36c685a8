/*
 * Keeps the calendar's viewed date ranges, one reactive property per range type, and turns their
 * changes into fetch and cache-trim requests on a shared object pool. Start wires three
 * subscriptions. Range changes (the calendar range throttled, the reminder range moved to the task
 * pool) drive fetching and compaction. Preference and date changes re-fetch every cached term. A
 * change in the set of master calendar ids triggers a full reset. ResetAllAsync reloads item
 * sources and then calls Start again, which drops the previous subscriptions first. Day, days and
 * term reads all go to the same pool.
 */
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Reactive;
using Garvivik.Client.Reactive.Linq;
using Garvivik.Shared;
using Garvivik.Shared.Collections.Generic;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Responses;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    public sealed class Calendar : IDisposable
    {
        /// <summary>
        /// Default wait between emissions of the throttled calendar range; it is copied into
        /// _daysUpdateDueTime, which is what MakeFilteredRange passes on.
        /// </summary>
        static readonly TimeSpan _defaultDaysUpdateDueTime = TimeSpan.FromMilliseconds(1000);

        /// <summary>
        /// Weeks added on each side of the base week by GetCalendarRange when the caller gives no
        /// size.
        /// </summary>
        static int _extraRangeWeekSize = 24;
        static TimeSpan _daysUpdateDueTime = _defaultDaysUpdateDueTime;
        /// <summary>
        /// Largest gap, in weeks between range starts, that the throttle emits on the next tick;
        /// larger jumps wait one more tick (see RequireFire).
        /// </summary>
        static int _daysUpdateWeekDiff = 1000;
        /// <summary>
        /// Months added to both ends of each current range before compaction, so cached days within
        /// that margin survive a trim.
        /// </summary>
        static int _objectPoolRemainingMonths = 12;

        public static UserDate FirstDate { get; } = new UserDate(1900, 1, 1);
        public static UserDate LastDate { get; } = new UserDate(2120, 12, 31);
        static readonly UserTerm _masterDateLimit = new UserTerm(FirstDate, LastDate);

        /// <summary>
        /// One property per CalendarRangeType value, all created in the constructor, so lookups in
        /// GetCurrentRange, ApplyStates and ChangeViewport find every type until Dispose clears the
        /// dictionary.
        /// </summary>
        readonly Dictionary<CalendarRangeType, ReactiveProperty<CalendarRange?>> _currentRanges;
        public CalendarUpdatedTimestamps UpdatedTimestamps { get; } = new CalendarUpdatedTimestamps();
        internal CalendarUpdater BeginUpdate() => GarvivikApplication.Current.CreateCalendarUpdater(this);
        internal CalendarObjectPool Objects { get; }

        public CalendarItemSourceManager CalendarSetItems { get; }
        public StampSetSelection StampSetSelection { get; }
        public DayColor DayColor { get; }

        /// <summary>
        /// Holds the composite subscription built by Start; assigning a new value, or null,
        /// disposes the previous one, so a restart never leaves two pipelines running.
        /// </summary>
        readonly SerialDisposable _disposable = new SerialDisposable();
        /// <summary>
        /// Guards Start against running on two threads at the same time.
        /// </summary>
        readonly object _gate = new object();

        internal Calendar(ClientCalendarSetId defaultCalendarSetId, IProfilerSession session)
        {
            using (session?.Profile("FieldInitialize", ProfilerCategory.Logics))
            {
                HasStarted = false;
                Objects = new CalendarObjectPool();
                CalendarSetItems = new CalendarItemSourceManager(Objects, defaultCalendarSetId);
                StampSetSelection = new StampSetSelection();
                DayColor = new DayColor();
            }

            using (session?.Profile("CreateCurrentRanges", ProfilerCategory.Logics))
            {
                _currentRanges = Enum.GetValues(typeof(CalendarRangeType))
                    .Cast<CalendarRangeType>()
                    .ToDictionary(x => x, _ => new ReactiveProperty<CalendarRange?>());
            }

            using (session?.Profile("ListenReloaded", ProfilerCategory.Logics))
            {
                // Each reload of item sources refreshes day colors.
                CalendarSetItems.Reloaded.Subscribe(_ => DayColor.Refresh());
            }
        }

        /// <summary>
        /// Fires at the end of every Start, including restarts from ResetAllAsync.
        /// </summary>
        readonly Subject<Unit> _restarted = new Subject<Unit>();

        public IObservable<Unit> Restarted => _restarted;

        /// <summary>
        /// Set only by Start; ResetAllAsync does nothing until it is true.
        /// </summary>
        internal bool HasStarted { get; private set; }

        public IReadOnlyReactiveProperty<CalendarRange?> GetCurrentRange(CalendarRangeType type) => _currentRanges[type];

        /// <summary>
        /// Counted from the user's chosen first day of week, so the result can change when that
        /// preference changes.
        /// </summary>
        public static UserWeek GetFirstWeek()
        {
            return FirstDate.ToWeek(GetHeadDayOfWeek());
        }

        public static UserWeek GetLastWeek()
        {
            return LastDate.ToWeek(GetHeadDayOfWeek());
        }

        /// <summary>
        /// Worked example with the defaults: a date in week W gives weeks W-24 to W+24. Near the
        /// limits the start is raised to GetFirstWeek and the end lowered to GetLastWeek, so a date
        /// in the first week gives the first week through first+24.
        /// </summary>
        public static CalendarRange GetCalendarRange(UserDate date, int? backwardExtraWeekSize = null, int? forwardExtraWeekSize = null)
        {
            if (backwardExtraWeekSize == null)
                backwardExtraWeekSize = _extraRangeWeekSize;
            if (forwardExtraWeekSize == null)
                forwardExtraWeekSize = _extraRangeWeekSize;

            var baseWeek = date.ToWeek(GetHeadDayOfWeek());
            return new CalendarRange(
                 start: UserWeek.Later(baseWeek.Add(-backwardExtraWeekSize.Value), GetFirstWeek()),
                 end: UserWeek.Earlier(baseWeek.Add(forwardExtraWeekSize.Value), GetLastWeek()));
        }

        static DayOfWeek GetHeadDayOfWeek()
        {
            return GarvivikApplication.Current.UserContext.UserPreference.HeadDayOfWeek.Value.ToDayOfWeek();
        }

        public void Start(bool initializeCurrentRanges)
        {
            // TryEnter does not wait: while another thread holds the gate, this call returns
            // without starting, without setting HasStarted and without raising Restarted.
            if (!Monitor.TryEnter(_gate)) return;

            try
            {
                // Resetting the ranges before subscribing makes the new pipeline start from the
                // initial states.
                if (initializeCurrentRanges)
                {
                    foreach (var range in CalendarStates.GetInitial().Ranges)
                        _currentRanges[range.Key].Value = range.Value;
                }
                // The pool is cleared and the old subscriptions dropped before new ones are built,
                // so no stale pipeline writes into the fresh pool.
                Objects.ForceClean();
                _disposable.Disposable = null;

                var streams = _currentRanges
                    .Select(x => MakeFilteredRange(x.Key, x.Value))
                    .ToArray();

                // Each emission is read below as the newest range, a flag for whether every stream
                // has a value yet, and the combined ranges.
                var lastRangesStream = streams.CombineLatestWithLatestValue(true);

                // Shared by every emission of this Start; it is cleared on the first full
                // emission.
                var isFirstFullValue = true;

                // The three subscriptions are bundled so one assignment ends them together. The
                // last one resets the calendar only when master calendar ids are added or removed:
                // it compares the key sets of consecutive dictionaries and ignores changes that
                // keep the same ids.
                _disposable.Disposable = StableCompositeDisposable.Create(new[]
                {
                    lastRangesStream.Subscribe(value =>
                    {
                        try
                        {
                            var latestRange = value.Latest;
                            var hasFullValue = value.HasFullValue;
                            var combinedRanges = value.Combined;

                            // The first emission in which every range has a value is handled like
                            // a partial one: it fetches the latest range but skips compaction, so
                            // the pool is not trimmed on the initial set of ranges.
                            if (hasFullValue && isFirstFullValue)
                            {
                                hasFullValue = false;
                                isFirstFullValue = false;
                            }

                            if (hasFullValue)
                            {
                                // Each non-null range is widened on both ends. With the default of
                                // 12, a range covering one month keeps cached days from twelve
                                // months before its start to twelve months after its end.
                                var terms = combinedRanges
                                    .WhereNotNull()
                                    .Select(range =>
                                    {
                                        var term = range.Term;
                                        return new UserTerm(term.Start.AddMonths(-_objectPoolRemainingMonths), term.End.AddMonths(_objectPoolRemainingMonths));
                                    })
                                    .ToArray();
                                // When the changed range is non-null, its fetch and the compaction
                                // go in one request; when it became null there is nothing to
                                // fetch, so the pool is only compacted.
                                if (latestRange.HasValue)
                                    Objects.RequestFetchDaysAndCompactCache(latestRange.Value.Term, terms, true);
                                else
                                    Objects.CompactCache(terms);
                            }
                            else if (latestRange.HasValue)
                            {
                                // Until all ranges have values, only the changed range is fetched
                                // and nothing is evicted.
                                Objects.RequestFetchDays(latestRange.Value.Term, true);
                            }
                        }
                        catch (Exception e)
                        {
                            // Rethrowing after logging lets the error still reach the
                            // subscription.
                            Logger.Error(e);
                            throw;
                        }
                    }),

                    Observable.Merge(
                         GarvivikApplication.Current.UserContext.UserPreference.StampScheduleShowType.SkipLatestValueOnSubscribe().Select(_ => Unit.Default),
                         GarvivikApplication.Current.UserContext.UserPreference.TasksVisibility.SkipLatestValueOnSubscribe().Select(_ => Unit.Default),
                         GarvivikApplication.Current.Clock.DateChanged.Select(_ => Unit.Default))
                        .Subscribe(_ =>
                        {
                            // Compacts to the current ranges without the month margin, then
                            // refetches each term still cached, so the days reflect the new
                            // preference or date.
                            var ranges = _currentRanges.Values
                                .Select(x => x.Value)
                                .WhereNotNull()
                                .Select(x => x.Term)
                                .ToArray();

                            Objects.CompactCache(ranges);

                            var cachedTerms = Objects.GetCachedTerms().ToArray();
                            // With nothing cached there is nothing to refetch.
                            if (cachedTerms.IsEmpty())
                                return;
                            foreach (var term in cachedTerms)
                                Objects.RequestFetchDays(term);
                        }),

                    GarvivikApplication.Current.Repositories.Master.ReadOnlyCalendarsById.Pairwise()
                        .Where(pair => !pair.Current.Keys.IsSameSet(pair.Previous.Keys))
                        .Subscribe(_ => ResetAllAsync().Forget()),
                });
            }
            finally
            {
                // Runs even when setup throws, so HasStarted is set, Restarted fires and the gate
                // is released in either case.
                HasStarted = true;
                _restarted.OnNext(Unit.Default);
                Monitor.Exit(_gate);
            }

        }

        /// <summary>
        /// Runs Start on the thread pool; the task also completes when Start returns early because
        /// the gate is held.
        /// </summary>
        public Task StartAsync(bool initializeCurrentRanges)
        {
            return Task.Run(() => Start(initializeCurrentRanges));
        }

        /// <summary>
        /// After start, the restart runs once the reload task ends, whether or not it faulted, and
        /// Unwrap makes the returned task finish when the restart does.
        /// </summary>
        public Task ResetAllAsync()
        {
            if (!HasStarted)
                return Task.CompletedTask;

            return CalendarSetItems.ReloadAsync()
                .ContinueWith(_ => StartAsync(initializeCurrentRanges: true)).Unwrap();
        }


        /// <summary>
        /// Calendar ranges are throttled, reminder ranges are moved to the task pool, and
        /// others pass through unchanged.
        /// </summary>
        internal static IObservable<CalendarRange?> MakeFilteredRange(CalendarRangeType type, IObservable<CalendarRange?> source)
        {
            // For the calendar type, with the defaults, a value passes through and then at most
            // one value follows per second.
            switch (type)
            {
                case CalendarRangeType.Calendar:
                    return new CalendarRangeThrottleObservable(source, _daysUpdateDueTime, _daysUpdateWeekDiff, Scheduler.Default);

                case CalendarRangeType.Reminder:
                    return source.ObserveOn(TaskPoolScheduler.Default);

                default:
                    return source;
            }
        }

        public CalendarDay GetDay(UserDate date)
        {
            return Objects.GetDay(date);
        }

        public IReadOnlyDictionary<UserDate, CalendarDay> GetDays(UserTerm term)
        {
            return Objects.GetDays(term);
        }

        /// <summary>
        /// Band capacity and display options are handed to CalendarTerm unchanged.
        /// </summary>
        public CalendarTerm GetTerm(UserTerm term, int? bandCapacityInCell = null, CalendarDisplayOptions? options = null)
        {
            var days = Objects.GetDays(term);
            return new CalendarTerm(term, days.Values, bandCapacityInCell, options);
        }

        /// <summary>
        /// Only the types present in states change; the others keep their current values.
        /// </summary>
        internal void ApplyStates(CalendarStates states)
        {
            foreach (var range in states.Ranges)
                _currentRanges[range.Key].Value = range.Value;
        }

        /// <summary>
        /// Synchronous reset: cleans the pool, reloads item sources with the user's default
        /// calendar set, then applies the initial ranges, which the running pipeline picks up; the
        /// subscriptions are not rebuilt.
        /// </summary>
        public void Reset()
        {
            Objects.Clean();
            this.CalendarSetItems.Reload(GarvivikApplication.Current.UserContext.SpecialObjectIds.DefaultCalendarSetId);

            ApplyStates(CalendarStates.GetInitial());
        }

        public void ChangeViewport(UserDate date)
        {
            ChangeViewport(CalendarRangeType.Calendar, GetCalendarRange(date), false);
        }

        /// <summary>
        /// With force, SetValueAndForceNotify is used, so an equal range can be sent again;
        /// otherwise the plain setter is used.
        /// </summary>
        public void ChangeViewport(CalendarRangeType type, CalendarRange? range, bool force = false)
        {
            if (force)
                _currentRanges[type].SetValueAndForceNotify(range);
            else
                _currentRanges[type].Value = range;
        }

        /// <summary>
        /// The range properties go last, and the dictionary is then cleared, so any later range
        /// lookup throws KeyNotFoundException.
        /// </summary>
        public void Dispose()
        {
            _restarted.Dispose();
            _disposable.Dispose();
            Objects.Dispose();
            CalendarSetItems.Dispose();
            DayColor.Dispose();

            foreach (var range in _currentRanges.Values)
                range?.Dispose();
            _currentRanges.Clear();
        }

        /// <summary>
        /// The first value after an idle period passes at once and starts a timer. Values arriving
        /// while it runs are buffered, and each tick emits the newest buffered value when
        /// RequireFire allows, then rearms. A tick with nothing buffered stops the timer, so the
        /// next value passes at once again.
        /// </summary>
        class CalendarRangeThrottleObservable : OperatorObservableBase<CalendarRange?>
        {
            readonly IObservable<CalendarRange?> _source;
            readonly TimeSpan _dueTime;
            readonly int _weeks;
            readonly IScheduler _scheduler;

            public CalendarRangeThrottleObservable(IObservable<CalendarRange?> source, TimeSpan dueTime, int weeks, IScheduler scheduler)
                : base(scheduler == Scheduler.CurrentThread)
            {
                _source = source;
                _dueTime = dueTime;
                _weeks = weeks;
                _scheduler = scheduler;
            }

            protected override IDisposable SubscribeCore(IObserver<CalendarRange?> observer, IDisposable cancel)
            {
                return new CalendarRangeThrottle(this, observer, cancel).Run();
            }

            class CalendarRangeThrottle : OperatorObserverBase<CalendarRange?, CalendarRange?>
            {
                readonly CalendarRangeThrottleObservable _parent;
                readonly object _gate = new object();
                readonly SerialDisposable _timerDisposable = new SerialDisposable();
                /// <summary>
                /// True from a passed-through value until a tick finds nothing buffered.
                /// </summary>
                bool _isTimerRunning;
                bool _hasValue;
                CalendarRange? _latestValue;
                /// <summary>
                /// The value the next tick compares against; it is updated on every tick that has a
                /// buffered value.
                /// </summary>
                CalendarRange? _valueBeforeTimer;

                public CalendarRangeThrottle(CalendarRangeThrottleObservable parent, IObserver<CalendarRange?> observer, IDisposable cancel)
                    : base(observer, cancel)
                {
                    _parent = parent;
                }

                public IDisposable Run()
                {
                    // Disposing the result ends the source subscription and any pending timer.
                    return StableCompositeDisposable.Create(
                        _parent._source.Subscribe(this),
                        _timerDisposable);
                }

                void StartTimer()
                {
                    _timerDisposable.Disposable = _parent._scheduler.Schedule(_parent._dueTime, TimerProc);
                }

                void TimerProc()
                {
                    var hasValue = false;
                    CalendarRange? latestValue = null;

                    lock (_gate)
                    {
                        // An idle tick stops the timer without rearming.
                        if (!_hasValue)
                        {
                            _isTimerRunning = false;
                            return;
                        }
                        // A rejected jump stays buffered, but the baseline moves to it, so if
                        // nothing newer arrives, the next tick compares it with itself and emits
                        // it.
                        if (RequireFire(_latestValue, _valueBeforeTimer))
                        {
                            latestValue = _latestValue;
                            _hasValue = false;
                            hasValue = true;
                        }
                        _valueBeforeTimer = _latestValue;
                    }

                    if (hasValue)
                        Observer.OnNext(latestValue);

                    // Rearms after every tick that had a buffered value, whether or not it
                    // emitted.
                    StartTimer();
                }

                /// <summary>
                /// Both null, or only one null, always fires. Otherwise, with the default of 1000,
                /// start weeks 10 and 500 differ by 490 and fire, while 10 and 1200 differ by 1190
                /// and hold for one more tick.
                /// </summary>
                bool RequireFire(CalendarRange? latestValue, CalendarRange? valueBeforeTimer)
                {
                    if (latestValue == null && valueBeforeTimer == null)
                        return true;
                    if (latestValue != null ^ valueBeforeTimer != null)
                        return true;
                    return Math.Abs(latestValue.Value.Start.WeekNumber - valueBeforeTimer.Value.Start.WeekNumber) <= _parent._weeks;
                }

                public override void OnNext(CalendarRange? value)
                {
                    var isFirst = false;
                    lock (_gate)
                    {
                        // While the timer runs, only the newest value is kept; earlier buffered
                        // ones are dropped.
                        if (_isTimerRunning)
                        {
                            _latestValue = value;
                            _hasValue = true;
                        }
                        else
                        {
                            _hasValue = false;
                            _valueBeforeTimer = value;
                            isFirst = true;
                            _isTimerRunning = true;
                        }
                    }
                    if (isFirst)
                    {
                        // Emitting outside the lock keeps the observer from running while the gate
                        // is held.
                        Observer.OnNext(value);
                        StartTimer();
                    }
                }

                public override void OnError(Exception error)
                {
                    try
                    {
                        _timerDisposable.Dispose();
                        Observer.OnError(error);
                    }
                    finally
                    {
                        Dispose();
                    }
                }

                public override void OnCompleted()
                {
                    try
                    {
                        _timerDisposable.Dispose();
                        // A still-buffered value is flushed before completion is signalled.
                        if (_hasValue)
                            Observer.OnNext(_latestValue);
                        Observer.OnCompleted();
                    }
                    finally
                    {
                        Dispose();
                    }
                }
            }
        }
    }
}
