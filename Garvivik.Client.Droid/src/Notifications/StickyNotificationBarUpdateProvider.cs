/*
 * Turns today's calendar schedules and tasks into a timed stream for a sticky notification bar.
 * Get points the calendar viewport at today and re-reads the day whenever the calendar restarts or
 * the day updates. From each read it builds a timeline of instants at which the bar's head item
 * and active count change, and emits each entry when its time arrives. GetEventsAsync returns a
 * one-off list once the day's data is loaded. Both use GetEvents, which drops finished items,
 * clips times to today and sorts them with the sticky-bar comparer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Garvivik.Client.Logics.Domains.Calendar;
using static Garvivik.Client.Logics.SortComparers;
using Garvivik.Shared;
using Garvivik.Shared.Linq;

namespace Garvivik.Client.Droid.Notifications
{
    public class StickyNotificationBarUpdateProvider
    {
        public IObservable<(UserDateTime Time, ICalendarItem? HeadItem, int Count)> Get(UserDate today)
        {
            GarvivikApplication.Current.Calendar.ChangeViewport(
                CalendarRangeType.StickyNotificationBar,
                new CalendarRange(
                    GarvivikApplication.Current.UserContext.UserPreference.HeadDayOfWeek
                        .Value.ToDayOfWeek(),
                    today,
                    today));

            // Prepend forces a first read right away. Switch drops the old day's update stream
            // after each restart, so only the latest day object feeds the timeline.
            return GarvivikApplication.Current.Calendar.Restarted
                .Prepend(Unit.Default)
                .Select(_ =>
                {
                    var day = GarvivikApplication.Current.Calendar.GetDay(today);
                    return day.Updated.Select(x => x.Day).Prepend(day).Select(__ => (day.Date, GetEvents(
                        day,
                        GarvivikApplication.Current.Clock.Now().UserDateTime)));
                })
                .Switch()

                .SelectMany(pair =>
                {
                    var (date, items) = pair;

                    var includeAllDay = items.Any(x => x.IsAllday);
                    // Boundaries are every start and the minute after every end, because an item
                    // still counts at its EndTime. Example: A 9:00–10:00 and B 9:30–11:00 give
                    // 9:00, 9:30, 10:01 and 11:01.
                    var times = items
                        .SelectMany(x => new[] { x.StartTime, x.EndTime.Add(TimeSpan.FromMinutes(1)) })
                        .OrderBy(x => x)
                        .Distinct()
                        .ToArray();

                    // The last boundary opens no segment. It becomes the closing entry with no
                    // item and a zero count, which is also the only entry when there are no items.
                    var events = times
                        .SkipLast(1)
                        .Select((x, i) =>
                        {
                            // The head is the first item, in sorted order, that has not ended at
                            // x. FirstOrDefault on the struct yields a default whose Item is null,
                            // so all-day items are the fallback. In the example, at 10:01 A has
                            // ended, so B is chosen with a count of 1.
                            var item = items.FirstOrDefault(e => x <= e.EndTime);
                            if (item.Item is null) item = items.FirstOrDefault(e => e.IsAllday);

                            // Without all-day items, the first segment is moved back to midnight
                            // so the bar shows the next item before it starts.
                            var startTime = includeAllDay || 0 < i ? date.Add(x) : date.Add(UserTime.Zero);
                            return (startTime, item: item.Item.AsNullable(), count: items.Count(e => x < e.EndTime));
                        })
                        .Where(y => y.item is {})
                        .Append((date.Add(times.LastOrDefault()), null, default))
                        .ToArray();

                    // Concat waits on each absolute timer in turn, so entries appear in time
                    // order. A time that has already passed fires at once.
                    return events
                        .Select(x => Observable.Timer(UserDateTime.ToDateTimeOffset(x.startTime)).Select(_ => x))
                        .Concat();
                });
        }

        public static async Task<IReadOnlyList<CalendarEvent>> GetEventsAsync(UserDateTime now)
        {
            GarvivikApplication.Current.Calendar.ChangeViewport(
                CalendarRangeType.StickyNotificationBar,
                new CalendarRange(
                    GarvivikApplication.Current.UserContext.UserPreference.HeadDayOfWeek
                        .Value.ToDayOfWeek(),
                    now.Date,
                    now.Date));

            var day = GarvivikApplication.Current.Calendar.GetDay(now.Date);

            // Waits until the day, as it is now or after a later update, reports its data loaded,
            // so an unloaded day is not read as empty.
            await day.Updated.Select(x => x.Day).Prepend(day).FirstAsync(x => x.IsDataLoaded);

            return GetEvents(day, now);
        }

        /// <summary>
        /// Keeps all-day items and those whose end is not before now. Schedules come before tasks
        /// ahead of the stable sort, so equally ranked items keep that order.
        /// </summary>
        private static IReadOnlyList<CalendarEvent> GetEvents(CalendarDay day, UserDateTime now) =>
            day.Schedules.Where(y => y.IsAllday || now <= y.Term.EndsAt)
                .Select(y => new CalendarEvent(
                    y,
                    GetStartTime(y.Term, now.Date),
                    GetEndTime(y.Term, now.Date),
                    y.IsAllday))
                .Concat(day.Tasks.Where(y => y.IsAllday || now <= y.Term.EndsAt)
                    .Select(y => new CalendarEvent(
                        y,
                        GetStartTime(y.Term, now.Date),
                        GetEndTime(y.Term, now.Date),
                        y.IsAllday)))
                .OrderBy(x => x.Item, CalendarItemInStickyNotificationBar)
                .ToArray();

        /// <summary>
        /// Items that start on any other day are clipped to midnight of today.
        /// </summary>
        private static UserTime GetStartTime(ScheduleTermBase t, UserDate today) => t switch
        {
            AlldayScheduleTerm => UserTime.Zero,
            _ when t.StartsAt.Date != today => UserTime.Zero,
            _ => t.StartsAt.TimeOfDay,
        };

        /// <summary>
        /// All-day items, and items that end on another day, are extended to the end of today.
        /// </summary>
        private static UserTime GetEndTime(ScheduleTermBase t, UserDate today) => t switch
        {
            AlldayScheduleTerm => UserTime.OneDay,
            _ when t.EndsAt.Date != today => UserTime.OneDay,
            _ => t.EndsAt.TimeOfDay,
        };

        /// <summary>
        /// Immutable snapshot of an item with its start and end already clipped to the requested
        /// day.
        /// </summary>
        public readonly struct CalendarEvent
        {
            public ICalendarItem Item { get; }
            public UserTime StartTime { get; }
            public UserTime EndTime { get; }
            public bool IsAllday { get; }

            public CalendarEvent(
                ICalendarItem item,
                UserTime startTime,
                UserTime endTime,
                bool isAllday)
            {
                this.Item = item;
                this.StartTime = startTime;
                this.EndTime = endTime;
                this.IsAllday = isAllday;
            }
        }
    }
}
