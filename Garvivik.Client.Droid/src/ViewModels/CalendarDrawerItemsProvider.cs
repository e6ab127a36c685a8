/*
 * Builds the rows of a calendar day drawer in a fixed order: calendar items, each followed by a
 * divider (or a placeholder when there are none), standalone stamps, overdue tasks when the day is
 * today, and the diary last. The list is built synchronously once in the constructor, then rebuilt
 * on the task pool whenever Update is called, the day reports an update, or an overdue-task load
 * finishes; these signals are throttled by 300 ms. Overdue tasks are cached in _overdueTasks,
 * where null means "not loaded". A build that finds null starts a background load and leaves the
 * section out. When the load finishes, it fills the cache and signals another build, which then
 * shows the tasks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Serialization.Calendar;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Logics.Domains.ToDo;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Shared.Disposables;
using Garvivik.Shared.Linq;

namespace Garvivik.Client.Droid.ViewModels
{
    public class CalendarDrawerItemsProvider : IDisposable
    {
        /// <summary>
        /// At most this many overdue rows are shown; for example, 13 overdue tasks give 10 task
        /// rows plus one "more" row.
        /// </summary>
        private const int _overdueTaskCountLimit = 10;

        /// <summary>
        /// Rebuild signal raised by Update and by a finished overdue-task load; the day's own
        /// updates are merged in alongside it.
        /// </summary>
        private readonly Subject<Unit> _updated = new Subject<Unit>();
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        private readonly ReactiveProperty<IReadOnlyList<ItemBase>> _items = new ReactiveProperty<IReadOnlyList<ItemBase>>();
        private readonly CalendarDay _day;

        /// <summary>
        /// Null means the cache is not loaded or was invalidated, while a non-null list, even an
        /// empty one, means it was loaded.
        /// </summary>
        private IReadOnlyList<ITermedTask> _overdueTasks;

        public UserDate Date => _day.Date;
        public IReadOnlyReactiveProperty<IReadOnlyList<ItemBase>> Items => _items;

        public CalendarDrawerItemsProvider(CalendarDay day)
        {
            _day = day;

            // The first build runs on the constructing thread, so Items has a value at once; on
            // today's date this build also starts the first overdue load.
            _items.Value = EnumerateItems().ToArray();

            // Throttle lets through only the last signal of a burst arriving within 300 ms, so
            // several quick updates cause one rebuild; ObserveOn moves enumeration to the task
            // pool, so Items is set from a pool thread.
            _updated
                .Merge(
                    _day.Updated
                        .Do(_ => InvalidateOverdueTasksCache())
                        .Select(_ => Unit.Default))
                .Throttle(TimeSpan.FromMilliseconds(300))
                .ObserveOn(TaskPoolScheduler.Default)
                .Select(_ => EnumerateItems().ToArray())
                .SubscribeWeakWithLogging(x => _items.Value = x)
                .AddTo(_disposables);
        }

        public void Dispose()
        {
            _disposables.Dispose();
        }

        /// <summary>
        /// The cache is cleared first, so the rebuild this triggers reloads overdue tasks instead
        /// of showing stale ones.
        /// </summary>
        public void Update()
        {
            InvalidateOverdueTasksCache();
            _updated.OnNext(Unit.Default);
        }

        private IEnumerable<ItemBase> EnumerateItems()
        {
            // Today comes from the application clock, and the overdue section appears only when
            // the drawer's date equals it.
            var today = GarvivikApplication.Current.Clock.Now().UserDate;

            // Schedules and tasks are merged into one array and sorted together with the drawer
            // comparer, so the two kinds are interleaved rather than kept in separate groups.
            var calendarItems = _day.Schedules.Cast<ICalendarItem>().Concat(_day.Tasks).ToArray();
            if (calendarItems.Any())
            {
                Array.Sort(calendarItems, SortComparers.CalendarItemInDrawer);
                foreach (var calendarItem in calendarItems)
                {
                    yield return new CalendarItem(calendarItem);
                    yield return Divider.Instance;
                }
            }
            else
            {
                yield return PlaceholderOfCalendarItem.Instance;
                yield return Divider.Instance;
            }

            // Only stamps of type StandaloneStamp are shown, and they all go into a single list
            // row.
            var standaloneStamps = _day.Stamps.OfType<StandaloneStamp>().ToArray();
            if (standaloneStamps.Any())
            {
                yield return new StandaloneStampList(standaloneStamps);
                yield return Divider.Instance;
            }

            if (Date == today)
            {
                // The field is read once into a local, so the null check and the later use see the
                // same list even if another thread invalidates the cache meanwhile.
                var overdueTasks = _overdueTasks;
                if (overdueTasks is null)
                {
                    // The load runs without being awaited, so this build has no overdue section;
                    // the load's completion signal triggers the build that shows it.
                    LoadOverdueTasksAsync().Forget();
                }
                else if (overdueTasks.Any())
                {
                    yield return HeaderOfOverdueTask.Instance;
                    foreach (var overdueTask in overdueTasks.Take(_overdueTaskCountLimit))
                    {
                        yield return new OverdueTaskItem(overdueTask);
                    }

                    if (overdueTasks.Count > _overdueTaskCountLimit)
                    {
                        yield return OverdueTaskMoreItem.Instance;
                    }
                }
            }

            // The diary header and row are always produced, and a day without a diary gets a
            // date-only DiaryItem whose Diary is null.
            yield return HeaderOfDiary.Instance;
            var diary = _day.Diaries.FirstOrDefault();
            yield return diary is null ? new DiaryItem(_day.Date) : new DiaryItem(diary);
        }

        private void InvalidateOverdueTasksCache()
        {
            _overdueTasks = null;
        }

        /// <summary>
        /// Builds a WeeklyTaskList and reads its Overdue bucket on a pool thread. Each entry is
        /// resolved by its family type to a normal task, a routine occurrence (using RepeatOrder)
        /// or an anomaly routine. Unknown types and ids that no longer resolve become null and are
        /// dropped.
        /// </summary>
        private static Task<IReadOnlyList<ITermedTask>> GetOverdueTasksAsync()
        {
            return Task.Run<IReadOnlyList<ITermedTask>>(
                () =>
                {
                    var list = new WeeklyTaskList();
                    list.Initialize();

                    return list.Items[WeekItem.Overdue]
                        .Select(x => x.Id.Type switch
                        {
                            TaskFamilyType.Normal =>
                            TaskBase.GetOrNull(x.Id.Value.Cast(ClientObjectId.Task)) as ITermedTask,
                            TaskFamilyType.Routine =>
                            Routine.GetItemOrNull(x.Id.Value.Cast(ClientObjectId.Routine), x.Id.RepeatOrder) as ITermedTask,
                            TaskFamilyType.Anomaly =>
                            Routine.GetItemOrNull(x.Id.Value.Cast(ClientObjectId.AnomalyRoutine)) as ITermedTask,
                            _ => null,
                        })
                        .WhereNotNull()
                        .ToArray();
                });
        }

        private async Task LoadOverdueTasksAsync()
        {
            // The cache is filled before the signal is raised, so the throttled rebuild finds a
            // non-null list.
            _overdueTasks = await GetOverdueTasksAsync();

            _updated.OnNext(Unit.Default);
        }

        /// <summary>
        /// Each row kind reports a distinct ItemType so consumers can branch on the kind; rows
        /// without data are singletons with private constructors.
        /// </summary>
        public abstract class ItemBase
        {
            public abstract ItemType Type { get; }
        }

        public enum ItemType
        {
            Divider,
            CalendarItem,
            PlaceholderOfCalendarItem,
            StandaloneStampList,
            HeaderOfOverdueTask,
            PlaceholderOfOverdueTask,
            OverdueTask,
            OverdueTaskMore,
            HeaderOfDiary,
            Diary,
        }

        public class Divider : ItemBase
        {
            public override ItemType Type => ItemType.Divider;

            private Divider()
            {
            }

            public static Divider Instance { get; } = new Divider();
        }

        public class HeaderOfDiary : ItemBase
        {
            public override ItemType Type => ItemType.HeaderOfDiary;

            private HeaderOfDiary()
            {
            }

            public static HeaderOfDiary Instance { get; } = new HeaderOfDiary();
        }

        public class HeaderOfOverdueTask : ItemBase
        {
            public override ItemType Type => ItemType.HeaderOfOverdueTask;

            private HeaderOfOverdueTask()
            {
            }

            public static HeaderOfOverdueTask Instance { get; } = new HeaderOfOverdueTask();
        }

        public class PlaceholderOfCalendarItem : ItemBase
        {
            public override ItemType Type => ItemType.PlaceholderOfCalendarItem;

            private PlaceholderOfCalendarItem()
            {
            }

            public static PlaceholderOfCalendarItem Instance { get; } = new PlaceholderOfCalendarItem();
        }

        public class PlaceholderOfOverdueTask : ItemBase
        {
            public override ItemType Type => ItemType.PlaceholderOfOverdueTask;

            private PlaceholderOfOverdueTask()
            {
            }

            public static PlaceholderOfOverdueTask Instance { get; } = new PlaceholderOfOverdueTask();
        }

        public class CalendarItem : ItemBase
        {
            public override ItemType Type => ItemType.CalendarItem;

            public ICalendarItem Item { get; }

            public CalendarItem(ICalendarItem item)
            {
                Item = item;
            }

            /// <summary>
            /// Returns parameters only when the item supports attachments and has an attachment
            /// file set id; otherwise it returns null.
            /// </summary>
            public ICalendarItemParameters GetAttachmentDetailParametersOrNull()
            {
                if (!(Item is IAttachmentEditable editable))
                {
                    return null;
                }

                if (!editable.AttachmentFileSetId.HasValue)
                {
                    return null;
                }

                return Item.ToParameters();
            }
        }

        public class OverdueTaskItem : ItemBase
        {
            public override ItemType Type => ItemType.OverdueTask;

            public ITermedTask Task { get; }

            public OverdueTaskItem(ITermedTask task)
            {
                Task = task;
            }
        }

        public class OverdueTaskMoreItem : ItemBase
        {
            public override ItemType Type => ItemType.OverdueTaskMore;

            private OverdueTaskMoreItem()
            {
            }

            public static OverdueTaskMoreItem Instance { get; } = new OverdueTaskMoreItem();
        }

        public class StandaloneStampList : ItemBase
        {
            public override ItemType Type => ItemType.StandaloneStampList;

            public IReadOnlyList<StandaloneStamp> Stamps { get; }

            public StandaloneStampList(IReadOnlyList<StandaloneStamp> stamps)
            {
                Stamps = stamps;
            }
        }

        public class DiaryItem : ItemBase
        {
            public override ItemType Type => ItemType.Diary;

            public UserDate Date { get; }
            public Diary Diary { get; }

            public DiaryItem(UserDate date)
            {
                Date = date;
            }

            /// <summary>
            /// Chains to the date constructor so Date always matches the diary's own date.
            /// </summary>
            public DiaryItem(Diary diary)
                : this(diary.Date)
            {
                Diary = diary;
            }

            public ICalendarItemParameters GetAttachmentDetailParametersOrNull()
            {
                if (!(Diary is IAttachmentEditable editable))
                {
                    return null;
                }

                if (!editable.AttachmentFileSetId.HasValue)
                {
                    return null;
                }

                return Diary.ToParameters();
            }
        }
    }
}
