/*
 * Gives the Japanese label for the vertical and horizontal scrolling monthly calendar types, and
 * throws for any other value.
 */
using System;

namespace Garvivik.Client
{
    public static class MonthlyCalendarTypeExtensions
    {
        public static string ToName(this Garvivik.Shared.MonthlyCalendarType type)
            => type switch
            {
                Garvivik.Shared.MonthlyCalendarType.Vertical => "縦スクロール",
                Garvivik.Shared.MonthlyCalendarType.Horizontal => "横スクロール",
                _ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
            };
    }
}
