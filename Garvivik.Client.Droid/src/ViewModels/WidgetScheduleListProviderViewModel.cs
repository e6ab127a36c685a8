/*
 * Builds the flat row list for a schedule-list widget. Each day in a span of whole weeks gets a
 * date header row, followed by that day's schedules and tasks. PrepareAsync points the shared
 * calendar's widget viewport at the span and waits until every day's data is loaded. It then
 * converts, sorts and preloads stamp images day by day, and replaces Items in a single assignment.
 * Each WidgetScheduleItem copies display fields from a schedule or task and builds a
 * CalendarItemArgs that identifies the item's owner by kind and id. CalendarItemArgs is
 * MessagePack-serializable under fixed integer keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Android.Graphics;
using AndroidX.Annotations;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Shared;
using Garvivik.Shared.Logics;
using MessagePack;

namespace Garvivik.Client.Droid.ViewModels
{
    public partial class WidgetScheduleListProviderViewModel
    {
        /// <summary>
        /// Stays empty until the first PrepareAsync completes, and is swapped wholesale on each
        /// later call.
        /// </summary>
        public IReadOnlyList<IWidgetScheduleItem> Items => _items;
        public bool IsShowRokuyo { get; private set; }

        List<IWidgetScheduleItem> _items = new List<IWidgetScheduleItem>();

        public WidgetScheduleListProviderViewModel()
        {
        }

        /// <summary>
        /// The span ends 7 * needWeeks days after startDate, with startDate's weekday as the week
        /// start; for example, needWeeks = 2 puts the end 14 days later.
        /// </summary>
        public async Task PrepareAsync(UserDate startDate, int needWeeks)
        {
            // Read once per call, so the header rows follow the preference as it was when the list
            // was prepared.
            IsShowRokuyo = GarvivikApplication.Current.UserContext.UserPreference.ShowRokuyo.Value;
            var items = new List<IWidgetScheduleItem>();

            var term = new CalendarRange(startDate.DayOfWeek, startDate, startDate.AddDays(7 * needWeeks));
            // The span is registered under the widget-list range type before GetDays reads the
            // days for it.
            GarvivikApplication.Current.Calendar.ChangeViewport(CalendarRangeType.WidgetListService, term);
            var dic = GarvivikApplication.Current.Calendar.GetDays(term.Term);

            // Only subscribes when some day is still unloaded. The merged Updated streams are then
            // awaited until the first notification after which every day reports loaded data.
            if (dic.Any(x => !x.Value.IsDataLoaded))
            {
                await dic.Select(x => x.Value.Updated)
                    .Merge()
                    .FirstAsync(_ => dic.Values.All(x => x.IsDataLoaded));
            }

            // Sorted by date key so headers come out in calendar order whatever the dictionary's
            // order.
            foreach (var (userDate, day) in dic.OrderBy(x => x.Key))
            {
                var targets = toScheduleItem(day);

                // 読み込みにはファイル I/O が発生するので次のループまで待つ
                if (targets.Any())
                {
                    // A day's stamp images load concurrently. A day with no items gets no header,
                    // so empty days are left out of the list.
                    await Task.WhenAll(targets.Select(x => x.LoadImageAsync()));

                    items.Add(new WidgetScheduleDayHeaderItem(userDate));
                    items.AddRange(targets);
                }
            }

            // The finished list replaces the old one in one step, so Items never shows a
            // half-built result.
            _items = items;

            static WidgetScheduleItem[] toScheduleItem(CalendarDay day)
            {
                // Holiday calendar schedules are dropped, as the daily notification drops them;
                // schedules that are not ReadOnlySchedule are always kept, because the null check
                // yields a non-Holiday result.
                var targets = day.Schedules.Where(x => (x as ReadOnlySchedule)?.GetCalendar().CalendarType != ReadOnlyCalendarType.Holiday)
                                           .Cast<ICalendarItem>().Concat(day.Tasks)
                                           .ToArray();
                // An empty day yields an empty array, which the caller's Any() check skips.
                if (!targets.Any())
                {
                    return Array.Empty<WidgetScheduleItem>();
                }

                // One comparer orders the mixed schedules and tasks together.
                Array.Sort(targets, SortComparers.CalendarItemInDrawer);

                var source = from x in targets
                             select new WidgetScheduleItem(x);
                return source.ToArray();
            }
        }

        /// <summary>
        /// One widget row for a schedule or task, with its display values fixed at construction;
        /// only Bitmap is set later.
        /// </summary>
        public class WidgetScheduleItem : IWidgetScheduleItem
        {
            public Color Color { get; }
            public UserDateTime StartTime { get; }
            public bool IsAllDay { get; }
            public string Title { get; }
            public Stamp? Stamp { get; }
            /// <summary>
            /// Null until LoadImageAsync runs, and stays null when there is no stamp.
            /// </summary>
            public Bitmap? Bitmap { get; private set; }

            [DrawableRes]
            public int ResourceId { get; }

            public CalendarItemArgs CalendarItemArgs { get; }

            public WidgetScheduleItem(ICalendarItem item)
            {
                // Maps each concrete schedule kind to an owner kind and id. Routine occurrences
                // also carry their RepeatOrder, and external schedules use their calendar type and
                // string identifier instead of a numeric id. Any other type throws
                // NotSupportedException.
                CalendarItemArgs ScheduleArgs(ISchedule target)
                {
                    return target switch
                    {
                        Schedule one
                            => new CalendarItemArgs(Views.Helpers.WidgetOwnerType.Schedule, ClientScheduleId.UnsafeGetValue(one.Id)),
                        RoutineScheduleItem routine
                            => new CalendarItemArgs(Views.Helpers.WidgetOwnerType.RoutineSchedule, ClientRoutineId.UnsafeGetValue(routine.RoutineId), routine.RepeatOrder),
                        AnomalySchedule anomaly
                            => new CalendarItemArgs(Views.Helpers.WidgetOwnerType.AnomalySchedule, ClientAnomalyRoutineId.UnsafeGetValue(anomaly.AnomalyRoutineId)),
                        IExternalSchedule external
                            => new CalendarItemArgs(Views.Helpers.WidgetOwnerType.ExternalSchedule, external.Key.Type, external.Key.Identifier),
                        _ => throw new NotSupportedException(target.GetType().Name)
                    };
                }

                // The task counterpart of ScheduleArgs. Routine tasks carry the RepeatOrder, and
                // unknown task types throw.
                CalendarItemArgs TaskArgs(ITermedTask target)
                {
                    return target switch
                    {
                        TermedTask one
                            => new CalendarItemArgs(Views.Helpers.WidgetOwnerType.Task, ClientTaskId.UnsafeGetValue(one.Id)),
                        RoutineTaskItem routine
                            => new CalendarItemArgs(Views.Helpers.WidgetOwnerType.RoutineTask, ClientRoutineId.UnsafeGetValue(routine.RoutineId), routine.RepeatOrder),
                        AnomalyTask anomaly
                            => new CalendarItemArgs(Views.Helpers.WidgetOwnerType.AnomalyTask, ClientAnomalyRoutineId.UnsafeGetValue(anomaly.AnomalyRoutineId)),
                        _ => throw new NotSupportedException(target.GetType().Name)
                    };
                }


                // Items that are neither ISchedule nor ITermedTask throw. The schedule test comes
                // first, so an item implementing both becomes a schedule row.
                if (item is ISchedule schedule)
                {
                    Color = schedule.GetColor().ToAndroidColor();
                    StartTime = schedule.Term.StartsAt;
                    IsAllDay = schedule.IsAllday;
                    Title = schedule.Title;

                    // Only IStampSchedule items can have a stamp; every other schedule gets null.
                    Stamp = (schedule as IStampSchedule)?.Stamp;
                    ResourceId = Resource.Drawable.ic_indicator_event;
                    CalendarItemArgs = ScheduleArgs(schedule);
                }
                else if (item is ITermedTask task)
                {
                    Color = task.Color.ToAndroidColor();
                    StartTime = task.Term.StartsAt;
                    IsAllDay = task.IsAllday;
                    Title = task.Title;
                    Stamp = null;
                    // The icon shows whether the task is finished.
                    ResourceId = task.HasFinished ? Resource.Drawable.ic_check_box_checked : Resource.Drawable.ic_check_box_unchecked;
                    CalendarItemArgs = TaskArgs(task);
                }
                else
                {
                    throw new NotSupportedException(item.GetType().Name);
                }
            }

            public async Task LoadImageAsync()
            {
                // Rows without a stamp do no image I/O.
                if (Stamp == null) return;

                Bitmap = await Views.Helpers.StampHelper.LoadImageAsync(Stamp, Views.Helpers.StampUsage.WidgetScheduleList);
            }
        }

        /// <summary>
        /// The date row placed ahead of each non-empty day. Its Rokuyo is computed whether or not
        /// IsShowRokuyo is set.
        /// </summary>
        public class WidgetScheduleDayHeaderItem : IWidgetScheduleItem
        {
            public UserDate Date { get; }
            public Rokuyo Rokuyo { get; }
            public WidgetScheduleDayHeaderItem(UserDate date)
            {
                Date = date;
                Rokuyo = JapaneseCalendarHelper.GetRokuyo(date);
            }
        }

        /// <summary>
        /// Fields are written by integer key 0 to 4, so changing or reusing a key breaks reading
        /// data written with the old keys.
        /// </summary>
        [MessagePackObject(false)]
        public class CalendarItemArgs
        {
            [Key(0)]
            public Views.Helpers.WidgetOwnerType OwnerType { get; set; }

            [Key(1)]
            public long OwnerId { get; set; }

            [Key(2)]
            public RepeatOrder? OwnerRepeatOrder { get; set; }

            [Key(3)]
            public ExternalCalendarType? OwnerCalendarType { get; set; }

            [Key(4)]
            public string? OwnerIdentifier { get; set; }

            /// <summary>
            /// Used for numeric owners; OwnerCalendarType and OwnerIdentifier stay null.
            /// </summary>
            public CalendarItemArgs(Views.Helpers.WidgetOwnerType ownerType, long ownerId, RepeatOrder? ownerRepeatOrder = null)
            {
                OwnerType = ownerType;
                OwnerId = ownerId;
                OwnerRepeatOrder = ownerRepeatOrder;
            }

            /// <summary>
            /// Used for external schedules; OwnerId stays 0 and OwnerRepeatOrder stays null.
            /// </summary>
            public CalendarItemArgs(Views.Helpers.WidgetOwnerType ownerType, ExternalCalendarType ownerCalendarType, string ownerIdentifier)
            {
                OwnerType = ownerType;
                OwnerCalendarType = ownerCalendarType;
                OwnerIdentifier = ownerIdentifier;
            }
        }
    }
}
