/*
 * Gives full and one-character Japanese names for days of the week, and moves a day forward by a
 * number of days. Values outside the seven defined days make the naming methods throw.
 */
using System;

namespace Garvivik.Client
{
    public static class DayOfWeekExtensions
    {
        /// <summary>
        /// The number of days in a week.
        /// </summary>
        public const int Count = 7;

        public static string ToName(this DayOfWeek dow)
            => dow switch
            {
                DayOfWeek.Sunday => "日曜日",
                DayOfWeek.Monday => "月曜日",
                DayOfWeek.Tuesday => "火曜日",
                DayOfWeek.Wednesday => "水曜日",
                DayOfWeek.Thursday => "木曜日",
                DayOfWeek.Friday => "金曜日",
                DayOfWeek.Saturday => "土曜日",
                _ => throw new ArgumentOutOfRangeException(nameof(dow), dow, null)
            };

        public static string ToShortName(this DayOfWeek dow)
            => dow switch
            {
                DayOfWeek.Sunday => "日",
                DayOfWeek.Monday => "月",
                DayOfWeek.Tuesday => "火",
                DayOfWeek.Wednesday => "水",
                DayOfWeek.Thursday => "木",
                DayOfWeek.Friday => "金",
                DayOfWeek.Saturday => "土",
                _ => throw new ArgumentOutOfRangeException(nameof(dow), dow, null)
            };

        /// <summary>
        /// The sum wraps modulo 7 for non-negative totals. For example, Friday (5) plus 3 is 8 % 7
        /// = 1, which is Monday, and Sunday plus 14 stays Sunday.
        /// </summary>
        public static DayOfWeek AfterDays(this DayOfWeek dow, int days)
            => (DayOfWeek)(((int)dow + days) % 7);
    }
}
