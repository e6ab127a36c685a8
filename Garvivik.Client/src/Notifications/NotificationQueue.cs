/*
 * Keeps a per-day sorted store of upcoming notification entries for the calendar's reminder range
 * and emits them through Notifications when they come due. Start fills the store for each day of
 * the current reminder range and replaces a day's entries when that day reports an update. It also
 * arms a minute-aligned timer that takes out the entries that are due. Date changes, calendar
 * restarts, set reloads and margin changes call Reset, which re-requests the reminder viewport.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using JetBrains.Annotations;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Reactive;
using Garvivik.Shared;

namespace Garvivik.Client.Notifications
{
    public sealed partial class NotificationQueue<TEntry> : IDisposable
        where TEntry : NotificationEntry
    {
        /// <summary>
        /// Serial holders let a repeated Start replace the previous range and reset subscriptions,
        /// disposing the old ones.
        /// </summary>
        private readonly SerialDisposable _calendarRangeSubscription;
        private readonly SerialDisposable _resetTriggerSubscription;
        private IDisposable _raiseTimerSubscription;
        [UsedImplicitly] private object _listenDays;
        private readonly INotificationEntryProvider<TEntry> _notificationEntryProvider;
        private bool _isInitialized;
        private readonly Subject<TEntry> _notifications;
        /// <summary>
        /// Entries grouped by their OriginDate. They are filled by Add and the range subscription,
        /// and read by the timer and GetEntries.
        /// </summary>
        private readonly SortedLookup<UserDate, TEntry> _entries;

        public bool IsRunning { get; private set; }

        public IObservable<TEntry> Notifications => _notifications;

        public NotificationQueue(INotificationEntryProvider<TEntry> notificationEntryProvider)
        {
            _notifications = new Subject<TEntry>();
            _notificationEntryProvider = notificationEntryProvider;
            _entries = new SortedLookup<UserDate, TEntry>();

            _calendarRangeSubscription = new SerialDisposable();
            _resetTriggerSubscription = new SerialDisposable();
        }

        public void Start()
        {
            // The timer is built once, so later Start calls skip it while still replacing the
            // other two subscriptions.
            void InitializeIfNeeded()
            {
                if (_isInitialized)
                    return;

                var now = GarvivikApplication.Current.Clock.Now();
                var first = now.UserDateTime;

                // Ticks once 5 seconds after start, then on each whole minute. Started at
                // 10:23:41, the second timer fires at 10:24:00, 10:25:00 and so on, because the
                // seconds are trimmed before a minute is added.
                _raiseTimerSubscription = Observable.Concat(
                        Observable.Timer(TimeSpan.FromSeconds(5)),
                        Observable.Timer(
                            UserDateTime.ToDateTimeOffset(first.TrimSeconds().Add(TimeSpan.FromMinutes(1))),
                            TimeSpan.FromMinutes(1))
                    )
                    .Where(_ => IsRunning)
                    .SelectMany(_ =>
                    {
                        var time = GarvivikApplication.Current.Clock.Now().UserDateTime;

                        // Only entries that ExceptWhere yields for RaiseAt at or before now, and
                        // that are no more than a minute late, are emitted. At 10:24:00 that means
                        // RaiseAt from 10:23:00 to 10:24:00.
                        var notifications = _entries
                            .ExceptWhere(x => x.RaiseAt <= time)
                            .Where(x => x.RaiseAt >= time.Add(TimeSpan.FromMinutes(-1)))
                            .ToArray();
                        notifications.Any();

                        return notifications;
                    }).Subscribe(_notifications);

                _isInitialized = true;
            }

            InitializeIfNeeded();

            // Each new reminder range clears the store, loads up to 200 enabled future entries per
            // day and merges the days' Updated streams. Switch drops the previous range's day
            // streams, and a range with no value leaves the store empty.
            _calendarRangeSubscription.Disposable = GarvivikApplication.Current.Calendar.GetCurrentRange(CalendarRangeType.Reminder)
                .ObserveOn(TaskPoolScheduler.Default)
                .Select(range =>
                {
                    _entries.Clear();

                    if (!range.HasValue)
                        return Observable.Empty<CalendarDayUpdatedArgs>();

                    var now = GarvivikApplication.Current.Clock.Now().UserDateTime;

                    var days = GarvivikApplication.Current
                        .Calendar
                        .GetDays(range.Value.Term)
                        .Values
                        .ToArray();
                    _listenDays = days;

                    return Observable.Merge(
                        days.Select(day =>
                        {
                            Add(_notificationEntryProvider.EnumerateNotificationEntries(day)
                                .Where(x => x.RaiseAt >= now && x.IsEnabled)
                                .Take(200));
                            return day.Updated;
                        })
                    );
                })
                .Switch()
                .Subscribe(e =>
                {
                    var now = GarvivikApplication.Current.Clock.Now().UserDateTime;

                    // An updated day's entries are swapped as a whole under its Date key, with the
                    // same 200-entry cap and the same enabled, future-only filter.
                    _entries.Replace(e.Day.Date, _notificationEntryProvider.EnumerateNotificationEntries(e.Day)
                        .Where(x => x.RaiseAt >= now && x.IsEnabled)
                        .Take(200)
                        .ToArray());
                });

            // Any of these four signals re-requests the reminder viewport through Reset.
            _resetTriggerSubscription.Disposable = Observable.Merge(
                    GarvivikApplication.Current.Clock.DateChanged.Select(_ => Unit.Default),
                    GarvivikApplication.Current.Calendar.Restarted,
                    GarvivikApplication.Current.Calendar.CalendarSetItems.Reloaded,
                    GarvivikApplication.Current.UserContext.DailyReminderPreference.MarginMinutes.SkipLatestValueOnSubscribe().Select(_ => Unit.Default)
                )
                .Subscribe(_ => Reset());

            IsRunning = true;
        }

        public void Add(TEntry entry)
        {
            _entries.Add(entry.OriginDate, entry);
        }
        
        public void Add(IEnumerable<TEntry> entries)
        {
            foreach (var entry in entries)
                Add(entry);
        }
        
        /// <summary>
        /// Takes the first count enabled entries that are not yet due. If a reminder range exists,
        /// it adds filler entries from now up to the last taken entry's OriginDate when count was
        /// reached, or up to the range end otherwise. It then sorts by RaiseAt and trims back to
        /// count.
        /// </summary>
        public IReadOnlyList<TEntry> GetEntries(int count)
        {
            var now = GarvivikApplication.Current.Clock.Now().UserDateTime;

            var entries = _entries
                .SelectMany(xs => xs)
                .Where(x => x.RaiseAt >= now && x.IsEnabled)
                .Take(count)
                .ToArray();

            var ranges = GarvivikApplication.Current.Calendar
                .GetCurrentRange(CalendarRangeType.Reminder)
                .Value;

            if (ranges.HasValue)
            {
                entries = entries.Concat(_notificationEntryProvider.EnumerateFillerNotificationEntries(now, 
                        entries.Length == count
                            ? entries.Last().OriginDate
                            : ranges.Value.Term.End,
                        count))
                    .OrderBy(x => x.RaiseAt)
                    .Take(count)
                    .ToArray();
            }

            return entries;
        }

        public void Reset()
        {
            // Re-centres the reminder viewport on today's date, on the same reminder range that
            // Start subscribes to through GetCurrentRange.
            var day = GarvivikApplication.Current.Clock.Now().UserDate;
            GarvivikApplication.Current.Calendar.ChangeViewport(
                CalendarRangeType.Reminder, Calendar.GetCalendarRange(day, 0, 12), true);
        }

        public void Dispose()
        {
            // Null-conditional because the timer exists only after Start has run.
            _raiseTimerSubscription?.Dispose();
            _listenDays = null;
            _entries.Dispose();
            _calendarRangeSubscription.Dispose();
            _resetTriggerSubscription.Dispose();

            _notifications.Dispose();
        }
    }
}
