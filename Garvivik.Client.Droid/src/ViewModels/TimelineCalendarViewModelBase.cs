/*
 * A paged timeline calendar keeps the current page info and publishes it only once the page holds
 * at least one day. Each published page moves the base class's current date to that page's first
 * day. Per-page data is built on first request as a PageDataSet from the current page info and
 * cached by page index. Each PageDataSet loads its days from the application calendar and exposes
 * all-day bands and day update streams. A heartbeat republishes the clock's time every second.
 * SetInitialDateAsync waits for Prepared, because the target page is derived from the current page
 * info.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Garvivik.Client.Collections.Generic;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Shared.Disposables;

namespace Garvivik.Client.Droid.ViewModels
{
    public abstract class TimelineCalendarViewModelBase<TSerializable> : CalendarPerspectiveViewModelBase<TSerializable>
    {
        /// <summary>
        /// Keyed by page index; an entry is built from the page info current at its first request
        /// and reused afterwards.
        /// </summary>
        private readonly WeakDictionary<int, PageDataSet> _pageDataSets = new();
        private readonly ReactiveProperty<TimelineCalendarPageInfo> _currentPageInfo = new();

        public IReadOnlyReactiveProperty<TimelineCalendarPageInfo> CurrentPageInfo { get; }

        public ReactiveProperty<(int? pageIndex, NormalizedScrollPosition position)> ScrollPosition { get; } = new();

        public ReactiveProperty<int> BandAreaHeight { get; } = new();

        public IReadOnlyReactiveProperty<UserDateTime> Heartbeat { get; }

        /// <summary>
        /// The last date's page index plus one; if Calendar.LastDate falls on page 9, there are 10
        /// pages.
        /// </summary>
        public int PageCount => CurrentPageInfo.Value.WithDate(Calendar.LastDate).PageIndex + 1;

        public override UserDate DateForAnotherPerspective => CurrentDate.Value;

        protected TimelineCalendarViewModelBase(IViewStateLifecycle lifecycle) : base(lifecycle)
        {
            // Null infos and infos with no days are filtered out, so the unset initial value of
            // _currentPageInfo never reaches subscribers.
            CurrentPageInfo = _currentPageInfo.Where(x => x?.DaysInPage > 0).ToReadOnlyReactiveProperty();
            // GetTerm()[0] is the first date of the page's term.
            CurrentPageInfo.Subscribe(x => SetCurrentDate(x.GetTerm()[0]))
                .AddTo(Disposables);

            // Prepend(0) makes the first tick immediate, and the clock-based initial value gives
            // Heartbeat a value before any tick.
            Heartbeat = Observable.Interval(TimeSpan.FromSeconds(1))
                .Prepend(0)
                .Select(_ => GarvivikApplication.Current.Clock.Now().UserDateTime)
                .ToReadOnlyReactiveProperty(GarvivikApplication.Current.Clock.Now().UserDateTime);
        }

        public override async Task SetInitialDateAsync(UserDate dateInterested)
        {
            // CurrentPageInfo.Value is the template for the new page, so it must exist before
            // WithDate is called.
            await ((IObservable<bool>)Prepared).FirstAsync(x => x);
            _currentPageInfo.Value = CurrentPageInfo.Value.WithDate(dateInterested);
        }

        protected void UpdatePageInfo(TimelineCalendarPageInfo pageInfo)
        {
            _currentPageInfo.Value = pageInfo;
        }
        
        public void UpdatePageIndex(int pageIndex)
        {
            UpdatePageInfo(_currentPageInfo.Value.WithPageIndex(pageIndex));
        }

        public CalendarItemCreation GetCalendarItemCreation(UserDate date, UserTime? time)
        {
            if (time.HasValue)
            {
                var start = date.Add(time.Value);
                // The start is rounded down to the half hour and its seconds are dropped: 10:47
                // becomes 10:30, and 10:12 becomes 10:00.
                var startRounded = start.Minute >= 30
                    ? new UserDateTime(start.Year, start.Month, start.Day, start.Hour, 30, 0)
                    : new UserDateTime(start.Year, start.Month, start.Day, start.Hour, 0, 0);
                // The default length is one hour, but a start at 23:00 or 23:30 ends at 23:59 so
                // the item stays on the same day.
                var end = startRounded.Hour >= 23
                    ? startRounded.Date.Add(new UserTime(new TimeSpan(23, 59, 0)))
                    : startRounded.Add(TimeSpan.FromHours(1));

                return CalendarItemCreation.TimeSchedule(startRounded, end);
            }
            else
                return CalendarItemCreation.AlldaySchedule(date);
        }

        public PageDataSet GetPageDataSet(int pageIndex) =>
            _pageDataSets.GetOrAdd(pageIndex, x => new PageDataSet(CurrentPageInfo.Value.WithPageIndex(x)));

        public class PageDataSet
        {
            private readonly CalendarTerm _calendarTerm;

            public TimelineCalendarPageInfo PageInfo { get; }

            public ImmutableSortedDictionary<UserDate, CalendarDay> Days { get; }

            public IReadOnlyReactiveProperty<IReadOnlyList<CalendarBand>> AlldayBands { get; }

            public int MaxAlldayBandStep => _calendarTerm.MaxBandStep;

            public IObservable<CalendarDayUpdatedArgs> DayUpdated { get; }

            public PageDataSet(TimelineCalendarPageInfo pageInfo)
            {
                PageInfo = pageInfo;
                
                var term = PageInfo.GetTerm();

                // The days are stored sorted by date.
                Days = ((IEnumerable<KeyValuePair<UserDate, CalendarDay>>)GarvivikApplication.Current.Calendar.GetDays(term))
                    .ToImmutableSortedDictionary(x => x.Key, x => x.Value);

                // The term over this page's days supplies the all-day bands, the maximum band step
                // and the per-date event counts.
                _calendarTerm = new CalendarTerm(term, Days.Values, null, new CalendarDisplayOptions(true, true, true));

                // Starts with the current bands and then takes the bands from each Updated
                // notification.
                AlldayBands = _calendarTerm.Updated.Select(x => x.Bands)
                    .ToReadOnlyReactiveProperty(_calendarTerm.Bands);

                // A single stream raises the updates of every day in the page.
                DayUpdated = Days.Values.Select(x => x.Updated).Merge();
            }

            public bool Contains(UserDate date) => Days.ContainsKey(date);

            /// <summary>
            /// Days[date] throws for a date outside this page, so Contains can be checked first;
            /// only items placed below lineCountLimit are kept.
            /// </summary>
            public IEnumerable<ICalendarTimelineItem> EnumerateTimelineItems(UserDate date, int lineCountLimit) =>
                new CalendarTimeline(Days[date]).GetItems(lineCountLimit)
                    .Where(x => x.ItemPosition < lineCountLimit);

            public int GetAlldayEventCount(UserDate date) => _calendarTerm.GetEventCount(date);
        }
    }
}
