/*
 * Turns each initial calendar type into a fixed Japanese label: month calendar, month calendar
 * with today already selected, week calendar and day calendar.
 */
using System;

namespace Garvivik.Client
{
    public static class InitialCalendarTypeExtensions
    {
        /// <summary>
        /// Only the four listed types have labels; any other value throws.
        /// </summary>
        public static string ToName(this Garvivik.Shared.InitialCalendarType type)
            => type switch
            {
                Garvivik.Shared.InitialCalendarType.Month => "月カレンダー",
                Garvivik.Shared.InitialCalendarType.MonthWithDrawer => "月カレンダー（当日選択済み）",
                Garvivik.Shared.InitialCalendarType.Week => "週カレンダー",
                Garvivik.Shared.InitialCalendarType.Day => "日カレンダー",
                _ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
            };
    }
}
