/*
 * Builds the displayable rows of one calendar term from its days. The constructor indexes the days
 * by date, lays out the bands, collects the stamps and subscribes to every day's Updated stream.
 * Each day change calls Update, which rebuilds Bands and Stamps and then pushes this instance on
 * Updated, so observers should read the properties after that signal. Band layout gives each
 * schedule or task a row (Step) per day, limited by the cell capacity, and drops bands that never
 * find a free row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    /// <summary>
    /// カレンダーの一行を表す値オブジェクト。
    /// </summary>
    public class CalendarTerm : IDisposable
    {
        /// <summary>
        /// Number of band rows a day cell can show; steps 0 to this value minus one are visible.
        /// </summary>
        private readonly int _bandCapacityInCell;
        private readonly CalendarDisplayOptions _options;
        private readonly CompositeDisposable _disposables;
        private readonly ISubject<CalendarTerm> _updated;
        private static readonly TimeSpan _weeksUpdateDueTime = TimeSpan.FromMilliseconds(500);

        /// <summary>
        /// 対象期間
        /// </summary>
        public UserTerm Term { get; }

        /// <summary>
        /// <see cref="CalendarDay"/> の列。
        /// 持っている全てのデータを含む。
        /// 指定された期間のものとは限らない。
        /// </summary>
        public IReadOnlyDictionary<UserDate, CalendarDay> Days { get; }

        /// <summary>
        /// Bands
        /// </summary>
        public CalendarBand[] Bands { get; private set; }

        /// <summary>
        /// 最大の Band 段数（Step）。
        /// 0 が返ることもあり得る（Bands が empty のとき）。
        /// </summary>
        public int MaxBandStep => Bands.Select(x => x.Step)
            .DefaultIfEmpty()
            .Max();

        /// <summary>
        /// カレンダーに表示するスタンプ。
        /// </summary>
        public IReadOnlyList<Stamp> Stamps { get; private set; }

        public IObservable<CalendarTerm> Updated => _updated.AsObservable();

        public CalendarTerm(UserTerm term,
            IEnumerable<CalendarDay> days,
            int? bandCapacityInCell = null,
            CalendarDisplayOptions? options = null)
        {
            _updated = new Subject<CalendarTerm>();
            // Defaults to 4 and is clamped to at least 0; with 0 no row is free, so every band
            // gets Step 1 and CreateBands returns none.
            _bandCapacityInCell = Math.Max(0, bandCapacityInCell ?? 4);
            _options = options.GetValueOrDefault();
            Term = term;
            // Throws if two days share a date, since ToDictionary needs unique keys.
            Days = days.ToDictionary(x => x.Date);
            Bands = CreateBands();
            Stamps = GetStamps();

            // Urgent day changes update at once; non-urgent ones are throttled, so a burst updates
            // once after 500 ms with no further non-urgent change.
            _disposables = new CompositeDisposable(
                Days.Values.Select(x => x.Updated)
                    .Merge()
                    .GroupBy(x => x.IsUrgent)
                    .SelectMany(xs =>
                    {
                        if (!xs.Key)
                        {
                            // throttle 0.5sec
                            return xs.Throttle(_weeksUpdateDueTime);
                        }

                        return xs;
                    })
                    .Select(x => x.Day)
                    .Subscribe(_ => { Update(); }));
        }

        /// <summary>
        /// Event 更新時に Bands と Stamps を更新する。
        /// </summary>
        public void Update()
        {
            Bands = CreateBands();
            Stamps = GetStamps();

            _updated.OnNext(this);
        }

        /// <summary>
        /// 同日の予定をまとめて Band 化する。
        ///
        /// <see cref="CalendarBand"/>
        /// </summary>
        /// <returns></returns>
        public CalendarBand[] CreateBands()
        {
            // The sets remove duplicates, because an item spanning several days is listed under
            // each of those days.
            var sched = new HashSet<ISchedule>();
            var task = new HashSet<ITermedTask>();

            foreach (var x in Days.Values)
            {
                sched.UnionWith(x.Schedules
                    .Where(SchedulePredicate));

                task.UnionWith(x.Tasks
                    .Where(TaskPredicate));
            }

            // A band is kept only when its start date or its end date falls inside the term.
            var bandsAll = sched
                .Select(x => new CalendarBand(x, Term))
                .Concat(task.Select(x => new CalendarBand(x, Term)))
                .Where(x => Term.Contains(x.Start.Date) || Term.Contains(x.End.Date))
                .ToArray();
            try
            {
                // Sort order decides which band claims a free row first; an inconsistent comparer
                // makes Array.Sort throw ArgumentException, which is rewrapped with the band
                // counts.
                Array.Sort(bandsAll, (x, y) => SortComparers.CalendarItem.Compare(x.BaseItem, y.BaseItem));
            }
            catch (ArgumentException ex)
            {
                throw new InvalidOperationException(
                    $"{Term} の Band 作成用ソートで例外となりました。BandCount: {bandsAll.Length}, ExternalScheduleCount: {bandsAll.Select(x => x.BaseItem).OfType<IExternalItem>().Count()}", ex);
            }

            // Expands each band into one entry per date it covers, so a band from the 3rd to the
            // 5th appears under all three dates, in sorted order within each date.
            var bandsDayGroup = bandsAll
                .SelectMany(band =>
                    Enumerable.Range(0, band.End.Date - band.Start.Date + 1)
                        .Select(i => (date: band.Start.Date.AddDays(i), band)))
                .ToLookup(x => x.date, x => x.band);

            // Bands occupying the date being processed, carried over from earlier buckets.
            var dayBands = new HashSet<CalendarBand>();
            foreach (var bucket in bandsDayGroup)
            {
                // Drops bands that no longer cover this date, freeing their rows.
                dayBands.RemoveWhere(x => !(x.Start.Date <= bucket.Key && bucket.Key <= x.End.Date));
                foreach (var item in bucket)
                {
                    // A placed band keeps its row on later dates; only one that overflowed gets
                    // another try, and its Start moves to this date, keeping the time of day.
                    if (dayBands.Contains(item))
                    {
                        if (item.Step >= _bandCapacityInCell)
                        {
                            item.Start = bucket.Key.Add(item.Start.TimeOfDay);
                        }
                        else
                        {
                            continue;
                        }
                    }

                    // Lowest row not used on this date; when all are taken it gets capacity plus
                    // one, e.g. capacity 4 with rows 0 to 3 busy gives Step 5, which hides it.
                    item.Step = Enumerable.Range(0, _bandCapacityInCell)
                        .Except(dayBands.Select(x => x.Step))
                        .DefaultIfEmpty(_bandCapacityInCell + 1)
                        .First();
                    dayBands.Add(item);
                }
            }

            // Keeps only bands with a visible row; Distinct removes the copies made per date.
            return bandsDayGroup
                .SelectMany(xs => xs.Where(x => x.Step < _bandCapacityInCell))
                .Distinct()
                .ToArray();
        }

        private bool SchedulePredicate(ISchedule x)
        {
            return _options.IsMatch(x);
        }

        private bool TaskPredicate(ITermedTask x)
        {
            return _options.IsMatch(x);
        }

        /// <summary>
        /// 現在の情報でカレンダーに表示すべき Stamp を返す。
        /// </summary>
        /// <returns></returns>
        public Stamp[] GetStamps()
        {
            // Includes stamps of every held day, which may lie outside Term.
            return Days.SelectMany(x => x.Value.Stamps).ToArray();
        }

        /// <summary>
        /// 期間内のイベント数を返す。対象期間外を指定した場合には ArgumentOutOfRangeException がスローされる。
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public int GetEventCount(UserDate date)
        {
            if (!Term.Contains(date))
            {
                throw new ArgumentOutOfRangeException(nameof(date));
            }

            // A date inside the term with no day entry counts as zero events.
            if (Days.GetValueOrDefault(date) is var day && day == null)
            {
                return 0;
            }

            // Uses the same display filters as CreateBands.
            return day.Schedules.Count(SchedulePredicate) + day.Tasks.Count(TaskPredicate);
        }

        public void Dispose()
        {
            // Ends the day subscriptions, so later day changes no longer call Update.
            _disposables.Dispose();
        }
    }
}
