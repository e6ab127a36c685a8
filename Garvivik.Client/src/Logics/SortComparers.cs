/*
 * Supplies the client's sort orders as shared IComparer instances built with Comparer.Create: one
 * for projects, one for stamp sets and three for calendar items. Each calendar comparison checks a
 * chain of keys and returns at the first nonzero result. The keys are calendar-term start,
 * zero-length span, all-day flag, time of day of the item's own term and item type, and the three
 * comparisons differ only in the order and sign of those keys. When every key ties, both items
 * fall into one type branch, which breaks ties further. An item of any other type makes the
 * comparison throw.
 */
using System;
using System.Collections.Generic;
using Garvivik.Client.Interop;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Logics.Domains.Stamp;
using Garvivik.Client.Repositories;
using Garvivik.Shared;

namespace Garvivik.Client.Logics
{
    public static class SortComparers
    {
        /// <summary>
        /// The numeric values set the type rank used by CalendarItemComparison and
        /// CalendarItemComparisonForDrawer: read-only schedules first (1), then tasks, schedules
        /// and external schedules.
        /// </summary>
        private enum CalendarItemType
        {
            ReadOnlySchedule = 1,
            Task,
            Schedule,
            ExternalSchedule,
        }

        /// <summary>
        /// Orders by calendar-term start, then spans with a length before zero-length ones, then
        /// all-day before timed, then the term's time of day, then type rank, then the per-type
        /// tie-breakers.
        /// </summary>
        private static int CalendarItemComparison(ICalendarItem x, ICalendarItem y)
        {
            // The first matching case wins, so an item that matches several patterns gets the rank
            // of the earliest one.
            CalendarItemType ItemTypeOrder(ICalendarItem obj)
            {
                switch (obj)
                {
                    case ReadOnlySchedule _:
                        return CalendarItemType.ReadOnlySchedule;
                    case IExternalSchedule _:
                        return CalendarItemType.ExternalSchedule;
                    case IGarvivikSchedule _:
                        return CalendarItemType.Schedule;
                    case ITermedTask _:
                        return CalendarItemType.Task;
                    default:
                        // Any ICalendarItem outside these four types cannot be ranked, so sorting
                        // a list that contains one throws.
                        throw new InvalidOperationException();
                }
            }

            bool IsAllday(ICalendarItem obj)
            {
                switch (obj)
                {
                    case ReadOnlySchedule schedule:
                        return schedule.IsAllday;
                    case IExternalSchedule schedule:
                        return schedule.IsAllday;
                    case IGarvivikSchedule schedule:
                        return schedule.IsAllday;
                    case ITermedTask task:
                        return task.IsAllday;
                    default:
                        throw new InvalidOperationException();
                }
            }

            // The term read here is each type's own Term, separate from the CalendarTerm used for
            // the other keys.
            ScheduleTermBase Term(ICalendarItem obj)
            {
                switch (obj)
                {
                    case ReadOnlySchedule schedule:
                        return schedule.Term;
                    case IExternalSchedule schedule:
                        return schedule.Term;
                    case IGarvivikSchedule schedule:
                        return schedule.Term;
                    case ITermedTask task:
                        return task.Term;
                    default:
                        throw new InvalidOperationException();
                }
            }

            int a;
            if ((a = x.CalendarTerm.Start.CompareTo(y.CalendarTerm.Start)) != 0) return a;
            // false sorts before true, so if x has Start == End and y does not, this gives 1 and x
            // goes after y.
            if ((a = (x.CalendarTerm.Start == x.CalendarTerm.End).CompareTo(y.CalendarTerm.Start == y.CalendarTerm.End)) != 0) return a;
            // Negated so that all-day items come first: for x all-day and y timed,
            // true.CompareTo(false) is 1, and the negation makes it -1.
            if ((a = -(IsAllday(x).CompareTo(IsAllday(y)))) != 0) return a;
            // Only the time of day is compared, so 09:00 sorts before 13:30 even when the two
            // terms start on different dates.
            if ((a = Term(x).StartsAt.TimeOfDay.CompareTo(Term(y).StartsAt.TimeOfDay)) != 0) return a;
            if ((a = ((int)ItemTypeOrder(x)).CompareTo((int)ItemTypeOrder(y))) != 0) return a;

            // Reaching this point means both items got the same rank from ItemTypeOrder, whose
            // cases run in this same order, so y matches the same case and the cast on y succeeds.
            switch (x)
            {
                case ReadOnlySchedule xs:
                {
                    var ys = (ReadOnlySchedule)y;
                    if ((a = xs.GetCalendar().CompareTo(ys.GetCalendar())) != 0)
                        return a;
                    // Negated: among items still tied, the one ending later comes first.
                    if ((a = (-x.CalendarTerm.End.CompareTo(y.CalendarTerm.End))) != 0) return a;
                    // The id is the last key, so two distinct read-only schedules never compare
                    // equal here.
                    return ReadOnlyScheduleId.UnsafeGetValue(xs.Id)
                        .CompareTo(ReadOnlyScheduleId.UnsafeGetValue(ys.Id));
                }
                case IExternalSchedule xs:
                {
                    var ys = (IExternalSchedule)y;
                    if ((a = ExternalCalendarHelper.Compare(xs.SortableCalendar, ys.SortableCalendar)) != 0) return a;
                    if ((a = (-x.CalendarTerm.End.CompareTo(y.CalendarTerm.End))) != 0) return a;
                    // An ordinal title comparison is the last key, so two external schedules with
                    // equal titles compare as equal.
                    return String.Compare(xs.Title, ys.Title, StringComparison.Ordinal);
                }
                case IGarvivikSchedule xs:
                {
                    var ys = (IGarvivikSchedule)y;
                    if ((a = xs.GetLabel().CompareTo(ys.GetLabel())) != 0) return a;
                    if ((a = (-x.CalendarTerm.End.CompareTo(y.CalendarTerm.End))) != 0) return a;
                    return xs.Id.CompareTo(ys.Id);
                }
                case ITermedTask xs:
                {
                    var ys = (ITermedTask)y;
                    if ((a = xs.Project.CompareTo(ys.Project)) != 0) return a;
                    if ((a = (-x.CalendarTerm.End.CompareTo(y.CalendarTerm.End))) != 0) return a;
                    return xs.Id.CompareTo(ys.Id);
                }
                default:
                {
                    throw new InvalidOperationException("不明な型");
                }
            }
        }

        /// <summary>
        /// Uses the same keys as CalendarItemComparison but in a different order: all-day first,
        /// then start, then time of day, then zero-length span, then type rank and the per-type
        /// tie-breakers.
        /// </summary>
        private static int CalendarItemComparisonForDrawer(ICalendarItem x, ICalendarItem y)
        {
            CalendarItemType ItemTypeOrder(ICalendarItem obj)
            {
                switch (obj)
                {
                    case ReadOnlySchedule _:
                        return CalendarItemType.ReadOnlySchedule;
                    case IExternalSchedule _:
                        return CalendarItemType.ExternalSchedule;
                    case IGarvivikSchedule _:
                        return CalendarItemType.Schedule;
                    case ITermedTask _:
                        return CalendarItemType.Task;
                    default:
                        throw new InvalidOperationException();
                }
            }

            bool IsAllday(ICalendarItem obj)
            {
                switch (obj)
                {
                    case ReadOnlySchedule schedule:
                        return schedule.IsAllday;
                    case IExternalSchedule schedule:
                        return schedule.IsAllday;
                    case IGarvivikSchedule schedule:
                        return schedule.IsAllday;
                    case ITermedTask task:
                        return task.IsAllday;
                    default:
                        throw new InvalidOperationException();
                }
            }

            ScheduleTermBase Term(ICalendarItem obj)
            {
                switch (obj)
                {
                    case ReadOnlySchedule schedule:
                        return schedule.Term;
                    case IExternalSchedule schedule:
                        return schedule.Term;
                    case IGarvivikSchedule schedule:
                        return schedule.Term;
                    case ITermedTask task:
                        return task.Term;
                    default:
                        throw new InvalidOperationException();
                }
            }

            int a;
            if ((a = -(IsAllday(x).CompareTo(IsAllday(y)))) != 0) return a;
            if ((a = x.CalendarTerm.Start.CompareTo(y.CalendarTerm.Start)) != 0) return a;
            if ((a = Term(x).StartsAt.TimeOfDay.CompareTo(Term(y).StartsAt.TimeOfDay)) != 0) return a;
            if ((a = (x.CalendarTerm.Start == x.CalendarTerm.End).CompareTo(y.CalendarTerm.Start == y.CalendarTerm.End)) != 0) return a;
            if ((a = ((int)ItemTypeOrder(x)).CompareTo((int)ItemTypeOrder(y))) != 0) return a;

            switch (x)
            {
                case ReadOnlySchedule xs:
                {
                    var ys = (ReadOnlySchedule)y;
                    if ((a = xs.GetCalendar().CompareTo(ys.GetCalendar())) != 0)
                        return a;
                    if ((a = (-x.CalendarTerm.End.CompareTo(y.CalendarTerm.End))) != 0) return a;
                    return ReadOnlyScheduleId.UnsafeGetValue(xs.Id)
                        .CompareTo(ReadOnlyScheduleId.UnsafeGetValue(ys.Id));
                }
                case IExternalSchedule xs:
                {
                    var ys = (IExternalSchedule)y;
                    if ((a = ExternalCalendarHelper.Compare(xs.SortableCalendar, ys.SortableCalendar)) != 0) return a;
                    if ((a = (-x.CalendarTerm.End.CompareTo(y.CalendarTerm.End))) != 0) return a;
                    return String.Compare(xs.Title, ys.Title, StringComparison.Ordinal);
                }
                case IGarvivikSchedule xs:
                {
                    var ys = (IGarvivikSchedule)y;
                    if ((a = xs.GetLabel().CompareTo(ys.GetLabel())) != 0) return a;
                    if ((a = (-x.CalendarTerm.End.CompareTo(y.CalendarTerm.End))) != 0) return a;
                    return xs.Id.CompareTo(ys.Id);
                }
                case ITermedTask xs:
                {
                    var ys = (ITermedTask)y;
                    if ((a = xs.Project.CompareTo(ys.Project)) != 0) return a;
                    if ((a = (-x.CalendarTerm.End.CompareTo(y.CalendarTerm.End))) != 0) return a;
                    return xs.Id.CompareTo(ys.Id);
                }
                default:
                {
                    throw new InvalidOperationException("不明な型");
                }
            }
        }

        /// <summary>
        /// Unlike the other two orders, timed items come before all-day items here, and the type
        /// ranks are reversed.
        /// </summary>
        private static int CalendarItemComparisonForStickyNotificationBar(ICalendarItem x, ICalendarItem y)
        {
            // Ranks tasks 0, schedules 1, external schedules 2 and read-only schedules 3, so tasks
            // lead when every earlier key ties.
            int ItemTypeOrder(ICalendarItem obj)
            {
                switch (obj)
                {
                    case ITermedTask _:
                        return 0;
                    case IGarvivikSchedule _:
                        return 1;
                    case IExternalSchedule _:
                        return 2;
                    case ReadOnlySchedule _:
                        return 3;
                    default:
                        throw new InvalidOperationException();
                }
            }

            bool IsAllday(ICalendarItem obj)
            {
                switch (obj)
                {
                    case ReadOnlySchedule schedule:
                        return schedule.IsAllday;
                    case IExternalSchedule schedule:
                        return schedule.IsAllday;
                    case IGarvivikSchedule schedule:
                        return schedule.IsAllday;
                    case ITermedTask task:
                        return task.IsAllday;
                    default:
                        throw new InvalidOperationException();
                }
            }

            ScheduleTermBase Term(ICalendarItem obj)
            {
                switch (obj)
                {
                    case ReadOnlySchedule schedule:
                        return schedule.Term;
                    case IExternalSchedule schedule:
                        return schedule.Term;
                    case IGarvivikSchedule schedule:
                        return schedule.Term;
                    case ITermedTask task:
                        return task.Term;
                    default:
                        throw new InvalidOperationException();
                }
            }

            int a;
            // This key is not negated, so a timed item (false) sorts before an all-day item
            // (true).
            if ((a = IsAllday(x).CompareTo(IsAllday(y))) != 0) return a;
            if ((a = x.CalendarTerm.Start.CompareTo(y.CalendarTerm.Start)) != 0) return a;
            if ((a = Term(x).StartsAt.TimeOfDay.CompareTo(Term(y).StartsAt.TimeOfDay)) != 0) return a;
            if ((a = (x.CalendarTerm.Start == x.CalendarTerm.End).CompareTo(y.CalendarTerm.Start == y.CalendarTerm.End)) != 0) return a;
            // The local ranks are already ints, so no enum cast is needed.
            if ((a = (ItemTypeOrder(x)).CompareTo(ItemTypeOrder(y))) != 0) return a;

            switch (x)
            {
                case ReadOnlySchedule xs:
                    {
                        var ys = (ReadOnlySchedule)y;
                        if ((a = xs.GetCalendar().CompareTo(ys.GetCalendar())) != 0)
                            return a;
                        // Negated: among items still tied, the one ending later comes first.
                        if ((a = (-x.CalendarTerm.End.CompareTo(y.CalendarTerm.End))) != 0) return a;
                        return ReadOnlyScheduleId.UnsafeGetValue(xs.Id)
                            .CompareTo(ReadOnlyScheduleId.UnsafeGetValue(ys.Id));
                    }
                case IExternalSchedule xs:
                    {
                        var ys = (IExternalSchedule)y;
                        if ((a = ExternalCalendarHelper.Compare(xs.SortableCalendar, ys.SortableCalendar)) != 0) return a;
                        if ((a = (-x.CalendarTerm.End.CompareTo(y.CalendarTerm.End))) != 0) return a;
                        return String.Compare(xs.Title, ys.Title, StringComparison.Ordinal);
                    }
                case IGarvivikSchedule xs:
                    {
                        var ys = (IGarvivikSchedule)y;
                        if ((a = xs.GetLabel().CompareTo(ys.GetLabel())) != 0) return a;
                        if ((a = (-x.CalendarTerm.End.CompareTo(y.CalendarTerm.End))) != 0) return a;
                        return xs.Id.CompareTo(ys.Id);
                    }
                case ITermedTask xs:
                    {
                        var ys = (ITermedTask)y;
                        if ((a = xs.Project.CompareTo(ys.Project)) != 0) return a;
                        if ((a = (-x.CalendarTerm.End.CompareTo(y.CalendarTerm.End))) != 0) return a;
                        return xs.Id.CompareTo(ys.Id);
                    }
                default:
                    {
                        throw new InvalidOperationException("不明な型");
                    }
            }
        }

        /// <summary>
        /// The inbox project comes first, then projects sort by name and then by ProjectId.
        /// </summary>
        public static IComparer<ProjectData> Project { get; } = Comparer<ProjectData>.Create((x, y) =>
        {
            // Matching ProjectIds return 0 at once, so the same project never hits the inbox or
            // name checks.
            var xId = x.ProjectId;
            var yId = y.ProjectId;
            if (xId == yId) return default;

            var xIsBookmarked = x.Attributes.HasFlag(ProjectAttributes.Inbox);
            var yIsBookmarked = y.Attributes.HasFlag(ProjectAttributes.Inbox);
            // Returning the int extremes instead of -1 or 1 still gives only the sign
            // Comparer.Create callers rely on; when both or neither project is the inbox, the name
            // check decides.
            if (xIsBookmarked && !yIsBookmarked) return Int32.MinValue;
            if (!xIsBookmarked && yIsBookmarked) return Int32.MaxValue;

            int a;
            // string.CompareTo compares culturally, not ordinally, and ProjectId breaks ties
            // between equal names.
            if ((a = x.Name.CompareTo(y.Name)) != 0) return a;
            return xId.CompareTo(yId);
        });

        /// <summary>
        /// Wraps CalendarItemComparison for use with sorts and sorted collections.
        /// </summary>
        public static IComparer<ICalendarItem> CalendarItem { get; } = Comparer<ICalendarItem>.Create(CalendarItemComparison);

        /// <summary>
        /// Wraps CalendarItemComparisonForDrawer, which puts all-day items ahead of every timed
        /// item.
        /// </summary>
        public static IComparer<ICalendarItem> CalendarItemInDrawer { get; } = Comparer<ICalendarItem>.Create(CalendarItemComparisonForDrawer);

        /// <summary>
        /// Wraps CalendarItemComparisonForStickyNotificationBar, which puts timed items first and
        /// tasks ahead of schedules.
        /// </summary>
        public static IComparer<ICalendarItem> CalendarItemInStickyNotificationBar { get; } = Comparer<ICalendarItem>.Create(CalendarItemComparisonForStickyNotificationBar);

        /// <summary>
        /// Orders stamp sets by Position ascending, then the most recent download first, then the
        /// most recent purchase first.
        /// </summary>
        public static IComparer<IOrderableStampSet> Stamp { get; } = Comparer<IOrderableStampSet>.Create((x, y) =>
        {
            int a;
            if ((a = x.Position.CompareTo(y.Position)) != 0) return a;
            // Negated so a later DownloadDateTime sorts earlier, e.g. a set downloaded today comes
            // before one downloaded last week at the same position.
            if ((a = -(x.DownloadDateTime.CompareTo(y.DownloadDateTime))) != 0) return a;
            return -(x.PurchaseDateTime.CompareTo(y.PurchaseDateTime));
        });
    }
}
