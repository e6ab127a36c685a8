/*
 * Formats UserDate values as Japanese labels for month and day, year, year and month, or the full
 * date with a weekday. It also finds the first and last date of a date's month.
 */
using Garvivik.Shared;

// ReSharper disable once CheckNamespace

namespace Garvivik.Client
{
    public static class UserDateExtensions
    {
        public static string ToShortString(this UserDate date) => date.ToString("M月d日");

        /// <summary>
        /// The weekday comes from DayOfWeekExtensions.ToShortName, which throws for an undefined
        /// day.
        /// </summary>
        public static string ToShortWithDayString(this UserDate date) => date.ToShortString() + "(" + date.DayOfWeek.ToShortName() + ")";

        public static string ToYearString(this UserDate date) => $"{date.Year}年";

        public static string ToYearMonthString(this UserDate date) => $"{date.Year}年{date.Month}月";

        public static string ToLongString(this UserDate date) => $"{date.Year}年{date.ToShortWithDayString()}";

        public static UserDate GetFirstDateOfMonth(this UserDate date) => new UserDate((int) date.Year, (int) date.Month, 1);

        /// <summary>
        /// Moves forward a month, snaps to day 1, then steps back one day, so month lengths and
        /// leap years need no calculation here.
        /// </summary>
        public static UserDate GetLastDateOfMonth(this UserDate date) => date.AddMonths(1).GetFirstDateOfMonth().AddDays(-1);
    }
}
