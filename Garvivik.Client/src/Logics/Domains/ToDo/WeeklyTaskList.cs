/*
 * Groups to-do tasks and routine occurrences under eight keys: each of the seven days starting
 * today, plus one Overdue key with no date. WeekItem is that key, pairing an optional date with a
 * display label. The constructor fixes the keys once. GetInitialDataCore puts overdue tasks under
 * Overdue and spreads in-window tasks over each day they span. It then asks GetRoutineItemGroup
 * for every routine and key pair, and finally keeps only keys that hold data, sorted by date. The
 * IsMatchForKey overloads decide which key a routine or an occurrence belongs to.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Garvivik.Client;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Logics.Procedures.ToDo;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Collections.Generic;
using Garvivik.Shared.Linq;
using TaskHelper = Garvivik.Client.Logics.Procedures.ToDo.TaskHelper;

namespace Garvivik.Client.Logics.Domains.ToDo
{
    public readonly struct WeekItem
    {
        /// <summary>
        /// Overdue is the only key without a date; the unused int parameter only separates its
        /// constructor from the public one.
        /// </summary>
        public static readonly WeekItem Overdue = new WeekItem(0);

        private readonly UserDate? _date;

        public UserDate? Date => _date;
        public string DisplayString { get; }

        private WeekItem(int _)
        {
            _date = null;
            DisplayString = "期限を過ぎたタスク";
        }

        /// <summary>
        /// Only today and tomorrow get a prefix; with today as day D, a key for D+1 gets the
        /// tomorrow prefix and D+2 shows just the date.
        /// </summary>
        public WeekItem(UserDate date, UserDate today)
        {
            _date = date;
            DisplayString = date.ToShortWithDayString();
            if (date == today)
            {
                DisplayString = "今日 " + DisplayString;
            }
            else if (date == today.AddDays(1))
            {
                DisplayString = "明日 " + DisplayString;
            }
        }

        public class Comparer : IComparer<WeekItem>
        {
            /// <summary>
            /// Only Date is compared. The default nullable comparer puts null before any value, so
            /// Overdue sorts ahead of the days.
            /// </summary>
            public int Compare(WeekItem x, WeekItem y) => Comparer<UserDate?>.Default.Compare(x.Date, y.Date);
        }
    }

    public class WeeklyTaskList : TaskListBase<WeekItem>
    {
        private readonly IReadOnlyList<WeekItem> _allKeys;

        /// <summary>
        /// Keys are equal when both have no date or both have the same date; DisplayString takes no
        /// part in equality.
        /// </summary>
        public override IEqualityComparer<WeekItem> KeyComparer { get; } = new AdHocEqualityComparer<WeekItem>(
            (x, y) =>
            {
                var xDate = x.Date;
                var yDate = y.Date;
                if (xDate.HasValue != yDate.HasValue)
                {
                    return false;
                }

                return xDate == null || xDate.GetValueOrDefault() == yDate.GetValueOrDefault();
            },
            x => x.GetHashCode()
        );

        public WeeklyTaskList()
        {
            var today = Now.UserDate;
            // Yields today through today+6, then Overdue, which is eight keys fixed for the life
            // of the instance.
            _allKeys = Enumerable
                .Range(0, 7)
                .Select(x => new WeekItem(today.AddDays(x), today))
                .Concat(WeekItem.Overdue)
                .ToArray();
        }

        public override ITaskListItem CreateTask(string title, bool isStarred)
        {
            var newItem = CreateTask(
                projectId: null,
                labelDefinitionId: null,
                parentTaskId: null,
                date: Now.UserDate,
                title: title,
                isStarred: isStarred
            );

            // A task without a start time is returned but not placed under any key.
            if (!newItem.StartsAt.HasValue)
            {
                return newItem;
            }

            Items.Add(new WeekItem(newItem.StartsAt.Value.Date, Now.UserDate), newItem);
            return newItem;
        }

        protected override IndexedLookupBase<WeekItem, ITaskListItem> GetInitialData() =>
            new IndexedLookupWithoutEmptyKey<WeekItem, ITaskListItem>(GetInitialDataCore());

        private SortedList<WeekItem, List<ITaskListItem>> GetInitialDataCore()
        {
            var clockNow = Now;
            var now = clockNow.ClientDateTime;
            var thisYearFirstDay = clockNow.UserDate;
            // The window is inclusive: with today as day D, it runs from D to D+6.
            var thisYearLastDay = thisYearFirstDay.AddDays(6);

            var taskItemsByDate = new MutableLookup<WeekItem, DefaultTaskListItem>();
            var routines = default(IReadOnlyList<TaskListRoutineDataBundle>);
            using (var repo = DbRepositories.TaskList())
            {
                var taskCache = new Dictionary<ClientTaskId, TaskData>();
                var projectCache = new Dictionary<ClientProjectId, ProjectData>();
                // A task counts as overdue only once the whole day after its deadline has begun.
                // The deadline is EndsAt, or StartsAt when there is no end. A deadline on day D at
                // 15:00 turns overdue at the start of D+1. Tasks with neither time never qualify.
                var tasks = repo.GetTasksNotFinished(
                        fastFilter: x => TaskHelper.IsAvailableTask(
                            task: x, now: now, taskCache: taskCache, projectCache: projectCache,
                            taskFetcher: id => repo.GetTaskByIdOrNull(id),
                            projectFetcher: id => repo.GetProjectByIdOrNull(id),
                            keepUntilNextMidnight: true
                        ) && (x.EndsAt ?? x.StartsAt) is UserDateTime deadline
                          && clockNow.DateTimeOffset >= UserDateTime.ToDateTime(deadline.Add(TimeSpan.FromDays(1)).Date.ToUserDateTime())
                    );
                // Routines are read inside the repository scope but only used after it is
                // disposed.
                routines = repo.GetRoutinesBefore(thisYearLastDay, Now.ClientDateTime);

                // 期限切れを追加する
                var overdueItems = tasks.Select(x => DefaultTaskListItem.FromDataBundle(UserId, x));
                WeekItem overdueKey = WeekItem.Overdue;
                foreach (var x in overdueItems)
                {
                    taskItemsByDate.Add(overdueKey, x);
                }

                // 期限内を追加する
                foreach (var x in repo.GetTasksBetween(
                    from: thisYearFirstDay,
                    to: thisYearLastDay,
                    fastFilter: x => (x.StartsAt != null || x.EndsAt != null) && TaskHelper.IsAvailableTask(
                        task: x, now: now,
                        taskCache: taskCache, projectCache: projectCache,
                        taskFetcher: id => repo.GetTaskByIdOrNull(id),
                        projectFetcher: id => repo.GetProjectByIdOrNull(id),
                        keepUntilNextMidnight: true
                    )
                ).Select(x => DefaultTaskListItem.FromDataBundle(UserId, x)))
                {
                    // A missing start falls back to the end date and vice versa. A task spanning
                    // D-2 to D+2, with today D, gives 5 days but is added only under D, D+1 and
                    // D+2.
                    var s = x.StartsAt?.Date ?? x.EndsAt.Value.Date;
                    var e = x.EndsAt?.Date ?? x.StartsAt.Value.Date;
                    foreach (int d in Enumerable.Range(0, e - s + 1))
                    {
                        var key = s.AddDays(d);
                        if (key < thisYearFirstDay || key > thisYearLastDay)
                        {
                            continue;
                        }

                        taskItemsByDate.Add(new WeekItem(key, Now.UserDate), x);
                    }
                }
            }

            // Each routine is tested against all eight keys. Only non-empty groups are stored, and
            // each of their occurrences is passed to AddKeepRepeatOrder.
            var routineItemsByDate = new MutableLookup<WeekItem, TaskListBase.RoutineItemGroup>();
            foreach (var x in routines)
            {
                foreach (var key in _allKeys)
                {
                    var itemGroup = GetRoutineItemGroup(x, key, now);
                    if (itemGroup.Items.Count > 0)
                    {
                        routineItemsByDate[key].Add(itemGroup);
                        foreach (var y in itemGroup.Items)
                        {
                            AddKeepRepeatOrder(y.RoutineId, y.RepeatOrder);
                        }
                    }
                }
            }

            // 存在するデータだけに絞り込む
            return _allKeys
                .Where(x => taskItemsByDate[x].Any() || routineItemsByDate[x].Any())
                .ToSortedList(
                    keySelector: x => x,
                    elementSelector: x => TaskListBase.MergeAndSort(taskItemsByDate[x], routineItemsByDate[x]).ToList(),
                    comparer: new WeekItem.Comparer()
                );
        }

        /// <summary>
        /// Builds one key's routine items. Anomaly tasks come first and are skipped when cancelled,
        /// when their project is finished, or when they start after endDate. Generated occurrences
        /// follow, skipping repeat orders already taken by an anomaly. A finished item is shown
        /// only if it starts today or later, or its repeat order is kept, and its status change
        /// time passes IsVisibleFinishedTask. An unfinished item is shown whenever it matches the
        /// key.
        /// </summary>
        protected override TaskListBase.RoutineItemGroup GetRoutineItemGroup(TaskListRoutineDataBundle bundle, WeekItem key, JstClientDateTime now)
        {
            // A SortedSet drops any item its comparer ranks equal to one already present.
            var items = new SortedSet<IRoutineTaskListItem>(TaskListBase.RoutineItemSortCoparer);

            var today = new UserDate(now.Year, now.Month, now.Day);
            // The window ends at today+6, or earlier if the calendar's last date comes first.
            var endDate = DateTimeUtil.Earlier(today.AddDays(6), Calendar.Calendar.LastDate);

            // 外れタスクが非表示でなければ生成する
            foreach (var y in bundle.AnomalyTasks)
            {
                // 外れタスクの非表示属性付きは判定しない
                if (y.AnomalyRoutine.Attributes.HasFlag(AnomalyRoutineAttributes.Cancelled))
                {
                    continue;
                }

                // 終了したプロジェクトの非表示属性付きは判定しない
                if (y.Project.FinishedAt == null)
                {
                    if (y.AnomalyRoutine.StartDate <= endDate)
                    {
                        var item = new AnomalyTaskListItem(y, bundle);
                        if (IsMatchForKey(item, key))
                        {
                            if (item.IsFinished)
                            {
                                // 開始が今週であるか、エフェクトを保留して1週間以内か
                                if (item.ActualStartsAt.Date >= today ||
                                    IsKeepRepeatOrder(item.RoutineId, item.RepeatOrder))
                                {
                                    // 完了日時が1週間以内のみ追加する
                                    if (item.StatusChangedAt.HasValue)
                                    {
                                        if (TaskHelper.IsVisibleFinishedTask(now, item.StatusChangedAt.Value))
                                        {
                                            items.Add(item);
                                        }
                                    }
                                }
                            }
                            else if (item.ActualStartsAt.Date < today)
                            {
                                // 開始が今週より前であれば常に追加する
                                items.Add(item);
                            }
                            else
                            {
                                items.Add(item);
                            }
                        }
                    }
                }
            }

            // 作成可能かつ終了したプロジェクトでなければ生成する
            if (bundle.CanGenerateRoutineItem && bundle.RoutineTask != null && bundle.Project != null)
            {
                if (bundle.Project.FinishedAt == null)
                {
                    foreach (var x in bundle.DateProvider.EnumerateDates())
                    {
                        // 有効期限外であれば終了する
                        var (userDate, repeatCount) = x;
                        var date = userDate;
                        var repeatOrder = repeatCount.ToRepeatOrder();
                        if (date > endDate)
                        {
                            // This stops at the first date past endDate instead of skipping it, so
                            // no later dates are examined.
                            break;
                        }

                        // An occurrence replaced by an anomaly task was already handled above, so
                        // generating it here would show it twice.
                        if (bundle.AnomalyRepeatOrders.Contains(repeatOrder))
                        {
                            continue;
                        }

                        var item = new RoutineTaskListItem(repeatOrder, bundle);
                        if (IsMatchForKey(item, key))
                        {
                            // 終了している場合
                            if (item.IsFinished)
                            {
                                // 開始が今週から先であるか、エフェクトを保留して1週間以内か
                                if (item.ActualStartsAt.Date >= today ||
                                    IsKeepRepeatOrder(item.RoutineId, item.RepeatOrder))
                                {
                                    // 完了日時が1週間以内のみ追加する
                                    if (item.StatusChangedAt.HasValue)
                                    {
                                        if (TaskHelper.IsVisibleFinishedTask(now, item.StatusChangedAt.Value))
                                        {
                                            items.Add(item);
                                        }
                                    }
                                }
                            }
                            else if (item.ActualStartsAt.Date < today)
                            {
                                // 開始が今週より前であれば常に追加する
                                items.Add(item);
                            }
                            else
                            {
                                items.Add(item);
                            }
                        }
                    }
                }
            }
            return new TaskListBase.RoutineItemGroup(bundle.Routine.RoutineId, items, bundle.Position?.Position);
        }

        protected override TaskListRoutineDataBundle GetByRoutineIdOrNull(ClientRoutineId routineId)
        {
            using (var repository = DbRepositories.TaskList())
            {
                // A fresh repository is opened for each lookup and disposed before returning.
                return repository.GetRoutineBundleOrNull(routineId);
            }
        }

        /// <summary>
        /// Every routine is offered all eight keys; filtering happens per key in IsMatchForKey.
        /// </summary>
        protected override IEnumerable<WeekItem> GetKeys(TaskListRoutineDataBundle bundle) => _allKeys;

        protected override bool IsMatchForKey(IRoutineTaskListItem item, WeekItem key)
        {
            // A day key matches when the occurrence span covers that date. With today as D, an
            // occurrence from D-1 to D+1 matches D and D+1 but not Overdue.
            if (key.Date != null)
            {
                return item.ActualStartsAt.Date <= key.Date.Value && item.ActualEndsAt.Date >= key.Date.Value;
            }
            // Overdue matches only occurrences that ended before today.
            return item.ActualEndsAt.Date < Now.UserDate;
        }

        protected override bool IsMatchForKey(TaskListRoutineDataBundle bundle, WeekItem key)
        {
            // Overdue always matches. A day key fails only if the repeat starts after that date or
            // ends before it; with no end date, the repeat is open-ended.
            if (key.Date == null)
            {
                return true;
            }
            var date = key.Date.Value;

            var repeatStartsOn = bundle.Routine.RepeatStartsOn;
            if (repeatStartsOn > date)
            {
                return false;
            }

            var finishSettings = bundle.DateProvider.FinishSettings;
            var repeatEnd = finishSettings.RepeatEndsOn;
            if (repeatEnd != null)
            {
                if (repeatEnd < date)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
