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
                Garvivik.Shared.InitialCalendarType.MonthlyUnselected => "月カレンダー",
                Garvivik.Shared.InitialCalendarType.MonthlySelectedToday => "月カレンダー（当日選択済み）",
                Garvivik.Shared.InitialCalendarType.Weekly => "週カレンダー",
                Garvivik.Shared.InitialCalendarType.Daily => "日カレンダー",
                _ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
            };
    }
}
