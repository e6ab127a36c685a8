/*
 * Builds a day timeline from a calendar day's timed schedules and tasks and lays them out side by
 * side in columns. The constructor snapshots the day's non-all-day items into a sorted source
 * list. On each day update it rebuilds that list, which drops the cached layout, and then pushes
 * itself to an internal subject. GetItems gives each item a column and groups overlapping items
 * into clusters that share a column count. It then chains time-overlapping items in neighbouring
 * columns and splits horizontal space among each chain. The result is cached per column limit
 * until the next rebuild.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using Garvivik.Client.Data;
using Garvivik.Shared;
using Garvivik.Shared.Collections.Generic;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Media;
using ScheduleItem = System.ValueTuple<Garvivik.Client.Logics.Domains.Calendar.ScheduleTermBase, object, string>;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    public class CalendarTimeline : IDisposable
    {
        public UserDate Date => _calendarDay.Date;

        private readonly CalendarDay _calendarDay;
        /// <summary>
        /// Holds the calendar day subscription so Dispose can end it.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        private readonly ISubject<CalendarTimeline> _updated = new Subject<CalendarTimeline>();

        private IReadOnlyList<TimelineItem> _itemsSource;
        /// <summary>
        /// Last computed layout, valid only while _lineCountLimit equals the requested limit.
        /// </summary>
        private IReadOnlyList<ICalendarTimelineItem> _layoutedItems;
        /// <summary>
        /// Zero doubles as "nothing cached", since GetItems never lays out for a limit of zero.
        /// </summary>
        private int _lineCountLimit;

        public CalendarTimeline(CalendarDay calendarDay)
        {
            _calendarDay = calendarDay;

            _itemsSource = GetTimelineItemsSource();
            // The source is rebuilt before notifying, so a subscriber that calls GetItems sees the
            // new data rather than a stale cache.
            _disposables.Add(calendarDay.Updated.Subscribe((CalendarDayUpdatedArgs x) =>
            {
                _itemsSource = GetTimelineItemsSource();
                _updated.OnNext(this);
            }));
        }

        public IReadOnlyList<ICalendarTimelineItem> GetItems(int lineCountLimit)
        {
            // A zero limit returns an empty array and leaves the cache untouched.
            if (lineCountLimit == 0)
            {
                return Array.Empty<ICalendarTimelineItem>();
            }

            if (lineCountLimit == _lineCountLimit && _layoutedItems != null)
            {
                return _layoutedItems;
            }
            _lineCountLimit = lineCountLimit;

            // Fresh wrappers on every call, so column and neighbour state from an earlier layout
            // is never reused.
            var items = _itemsSource.Select(x => new TempTimelineItem(x)).ToList();

            // active holds items still running at the current start time. pending holds the items
            // of the current overlap cluster, which all receive the cluster's final lineCount once
            // it closes.
            var active = new HashSet<TempTimelineItem>();
            var lineCount = 1;
            var pending = new Queue<TempTimelineItem>();
            // Buckets arrive in start order because the source is sorted by start.
            foreach (var bucket in items.GroupBy(x => x.Start))
            {
                // An item ending exactly at the bucket's start is released, so back-to-back items
                // can reuse a column.
                active.RemoveWhere(x => bucket.Key >= x.End);
                // Nothing running means the previous cluster has closed. For example, with A 9–11,
                // B 10–12 and C 13–14, both A and B are released at 13, so they get lineCount 2
                // and C starts a new cluster at 1.
                if (!active.Any())
                {
                    foreach (var item in pending)
                    {
                        item.LineCount = lineCount;
                    }
                    pending.Clear();
                    lineCount = 1;
                }

                foreach (var item in bucket)
                {
                    if (active.Contains(item))
                    {
                        continue;
                    }

                    // Takes the lowest column not used by a running item. When all limit columns
                    // are busy, the item gets index limit and is removed below; with limit 2 and
                    // columns 0 and 1 taken, it gets 2. A negative limit makes Enumerable.Range
                    // throw here.
                    item.Index = Enumerable.Range(0, lineCountLimit).Except(active.Select(x => x.Index)).DefaultIfEmpty(lineCountLimit).First();
                    item.ItemWidth = 1;
                    if (item.Index + 1 > lineCount)
                    {
                        lineCount = Math.Min(item.Index + 1, lineCountLimit);
                    }
                    active.Add(item);
                    pending.Enqueue(item);
                }
            }

            // Overflowed items leave the result; any still in pending only receive a LineCount.
            items.RemoveAll(x => x.Index >= lineCountLimit);
            lineCount = Math.Min(lineCountLimit, lineCount);
            foreach (var item in pending)
            {
                item.LineCount = lineCount;
            }

            // Neighbours are items exactly one column to either side whose times strictly overlap.
            var byIndex = items.ToLookup(x => x.Index);
            foreach (var item in items)
            {
                item.LeftNeighbors.UnionWith(byIndex[item.Index - 1].Where(x => x.IsCollided(item)));
                item.RightNeighbors.UnionWith(byIndex[item.Index + 1].Where(x => x.IsCollided(item)));
            }

            // 衝突グループごとにバラし、ヘッド間で衝突しているグループ同士でさらにまとめる

            var groups = new Dictionary<TempTimelineItem, TimelineItemGroup>();

            // LINQで書き換え可能だけど遅くなるっぽい
            var src = new MutableLookup<int, TempTimelineItem>(byIndex);
            // Peels chains off from the highest column. It starts at the first remaining item
            // there and steps to a left neighbour still in src until none is found. The chain is
            // reversed, so Items runs from the lowest column upward and Head is the leftmost item.
            // Taken items leave src, so each item lands in one group.
            while (src.Any())
            {
                var head = src[src.Keys.Max()].First();
                var group = new TimelineItemGroup(head.Unfold(x => x.LeftNeighbors.FirstOrDefault(y => src.Contains(x.Index - 1, y))).TakeWhile(x => x != null).Reverse().ToArray());
                foreach (var item in group.Items)
                {
                    src.Remove(item.Index, item);
                }

                groups.Add(group.Head, group);
            }

            // ヘッドを重なっているアイテムの下段から決めていく
            foreach (var group in groups.Values.OrderByDescending(x => x.Head.Index + x.Items.Length))
            {
                // Groups reaching further right are laid out first, so items in higher columns
                // already have their ItemPosition when right and left look them up.
                var lastItem = group.Items.Last();
                // right is the smallest position of an item in the next column that overlaps the
                // whole group's time span. It scans outward from the last item's column, and with
                // no such item it is Head.LineCount, the full width.
                var right = Enumerable.Range(lastItem.Index, group.Head.LineCount - lastItem.Index)
                    .SelectMany(x => byIndex[x + 1].Where(y => y.IsCollided(x, group.Start, group.End)).OrderBy(y => y.ItemPosition).Take(1))
                    .FirstOrDefault()?.ItemPosition ?? group.Head.LineCount;
                // left repeats the scan with only the last item's own time span, so the last item
                // can get a different right edge from the shared one.
                var left = Enumerable.Range(lastItem.Index, group.Head.LineCount - lastItem.Index)
                    .SelectMany(x => byIndex[x + 1].Where(y => y.IsCollided(x, lastItem.Start, lastItem.End)).OrderBy(y => y.ItemPosition).Take(1))
                    .FirstOrDefault()?.ItemPosition ?? group.Head.LineCount;

                // 最初のアイテムの左端要素と、最後の次に右にある要素までの領域を、アイテム数で等分
                var max = group.Head.LeftNeighbors.Select(x => x.ItemPosition + x.ItemWidth).Cast<double?>().Max() ?? 0;
                // For example, three items in columns 0–2 with LineCount 3 and nothing beside them
                // give right 3, max 0, width 1 and positions 0, 1 and 2.
                var width = (right - max) / group.Items.Length;
                for (var i = group.Items.Length - 1; i >= 0; i--)
                {
                    group.Items[i].ItemPosition = max + width * i;
                    group.Items[i].ItemWidth = width;
                }

                // The last item's right edge is set to left, overriding its equal share.
                lastItem.ItemWidth = left - lastItem.ItemPosition;
            }

            // 左側に衝突があれば解決する（右側はここで解決しなくても大丈夫）
            foreach (var item in items.Where(x => x.LeftNeighbors.Any()))
            {
                // Positions are measured in units of each item's LineCount, so a neighbour's right
                // edge is rescaled by the ratio of line counts before comparing.
                var left = item.LeftNeighbors.Max(l => (l.ItemPosition + l.ItemWidth) * ((double)item.LineCount / l.LineCount));
                if (item.ItemPosition < left)
                {
                    // Start moves right while the right edge stays where it was.
                    item.ItemWidth -= left - item.ItemPosition;
                    item.ItemPosition = left;
                }
            }

            // Copies the layout onto the TimelineItem objects held in _itemsSource. A later call
            // with another limit rewrites these same objects, including those in a previously
            // returned list.
            _layoutedItems = items.ConvertAll(x => x.GetUpdatedItem());
            return _layoutedItems;
        }

        private IReadOnlyList<TimelineItem> GetTimelineItemsSource()
        {
            // キャッシュクリア
            _layoutedItems = null;
            // Resetting both cache fields forces the next GetItems call to lay out again.
            _lineCountLimit = 0;

            // All-day entries are excluded, and each remaining entry carries a key string used
            // only as the last sort tie-breaker.
            var schedules = _calendarDay.Schedules.Where(x => !x.IsAllday).Select(x => new ScheduleItem(x.Term, x, x.GetKeyString()));
            var tasks = _calendarDay.Tasks.Where(x => !x.IsAllday).Select(x => new ScheduleItem(x.Term, x, $"{(int) x.Id.Type}:{AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId>.UnsafeGetValue(x.Id.Value).ToString()}:{RepeatOrder.GetRawValue(x.Id.RepeatOrder)}"));
            // For equal starts the later end comes first, so longer items claim lower columns, and
            // the key keeps the order stable across rebuilds.
            return schedules.Concat(tasks)
                .OrderBy(x => x.Item1.StartsAt)
                .ThenByDescending(x => x.Item1.EndsAt)
                .ThenBy(x => x.Item3)
                .Select<(ScheduleTermBase term, object source, string), TimelineItem>(x =>
                {
                    switch (x.source)
                    {
                        case ISchedule schedule: return new TimelineItem(Date, schedule);
                        case ITermedTask task: return new TimelineItem(Date, task);
                        default: throw new ArgumentException();
                    }
                })
                .ToArray();
        }

        public void Dispose()
        {
            _disposables.Dispose();
        }

        private class TimelineItem : ICalendarTimelineItem
        {
            public UserDate Date { get; }
            public CalendarTimelineItemType Type { get; }
            public ICalendarItem Source { get; }
            /// <summary> 15分以下にならないよう調整済み </summary>
            public UserDateTime Start { get; }
            /// <summary> 15分以下にならないよう調整済み </summary>
            public UserDateTime End { get; }
            /// <summary>
            /// Floored, so 14.5 minutes counts as 14.
            /// </summary>
            public int TotalMinutes => (int) Math.Floor((End - Start).TotalMinutes);
            public Color Color { get; }
            public string Text { get; }

            public int LineCount { get; internal set; }
            public double ItemPosition { get; internal set; }
            public double ItemWidth { get; internal set; }

            private TimelineItem(UserDate date, ScheduleTermBase term)
            {
                Date = date;

                // Times are clipped to this day's midnight-to-midnight range.
                var end = Date.AddDays(1).ToUserDateTime();
                Start = DateTimeUtil.Later(Date.ToUserDateTime(), term.StartsAt);
                End = DateTimeUtil.Earlier(end, term.EndsAt);

                // Items shorter than 15 minutes are lengthened. For example, 10:00–10:05 becomes
                // 10:00–10:15, while 23:50–23:55 has only 10 minutes before midnight and becomes
                // 23:45–24:00.
                if (TotalMinutes < 15)
                {
                    if ((end - Start).TotalMinutes >= 15)
                    {
                        End = End.Add(TimeSpan.FromMinutes(15 - TotalMinutes));
                    }
                    else
                    {
                        Start = end.Add(-TimeSpan.FromMinutes(15));
                        End = end;
                    }
                }
            }

            public TimelineItem(UserDate date, ISchedule data) : this(date, data.Term)
            {
                Source = data;
                Type = CalendarTimelineItemType.Schedule;
                Color = data.GetColor();
                // An empty title falls back to a fixed label, one for stamp schedules and another
                // for all other schedules.
                Text = string.IsNullOrEmpty(data.Title) ? ((data is IStampSchedule) ? "スタンプ予定" : "タイトルなし") : data.Title;
            }

            public TimelineItem(UserDate date, ITermedTask data) : this(date, data.Term)
            {
                Source = data;
                // Finished tasks get a separate item type from incomplete ones.
                Type = data.HasFinished ? CalendarTimelineItemType.FinishedTask : CalendarTimelineItemType.IncompletedTask;
                Color = data.Color;
                Text = data.Title;
            }
        }

        /// <summary>
        /// Per-call working copy holding an item's column, neighbours and layout; GetUpdatedItem
        /// writes the results back onto the wrapped item.
        /// </summary>
        private class TempTimelineItem
        {
            private readonly TimelineItem _item;
            public UserDateTime Start => _item.Start;
            public UserDateTime End => _item.End;

            public int LineCount { get; set; }
            public double ItemPosition { get; set; }
            public double ItemWidth { get; set; }
            public HashSet<TempTimelineItem> RightNeighbors { get; }
            public bool IsCollided(int index, UserDateTime start, UserDateTime end)
            {
                // Needs adjacent columns and a strict time overlap, so 9–10 and 10–11 do not
                // collide.
                return Math.Abs(Index - index) == 1 && _item.Start < end && start < _item.End;
            }
            public bool IsCollided(TempTimelineItem other)
            {
                return IsCollided(other.Index, other._item.Start, other._item.End);
            }
            public HashSet<TempTimelineItem> LeftNeighbors { get; }
            public int Index { get; set; }

            public TempTimelineItem(TimelineItem item)
            {
                _item = item;
                LeftNeighbors = new HashSet<TempTimelineItem>();
                RightNeighbors = new HashSet<TempTimelineItem>();
            }

            public ICalendarTimelineItem GetUpdatedItem()
            {
                _item.LineCount = LineCount;
                _item.ItemPosition = ItemPosition;
                _item.ItemWidth = ItemWidth;
                return _item;
            }
        }

        /// <summary>
        /// A chain of items in consecutive columns; Start and End cover the earliest start and
        /// latest end among all its items.
        /// </summary>
        private class TimelineItemGroup
        {
            public TempTimelineItem Head => Items[0];
            public TempTimelineItem[] Items { get; }

            public UserDateTime Start { get; }
            public UserDateTime End { get; }

            public TimelineItemGroup(TempTimelineItem[] items)
            {
                Items = items;

                Start = Head.Start;
                End = Head.End;
                foreach (var item in items)
                {
                    if (item.Start < Start)
                    {
                        Start = item.Start;
                    }

                    if (item.End > End)
                    {
                        End = item.End;
                    }
                }
            }
        }
    }
}
