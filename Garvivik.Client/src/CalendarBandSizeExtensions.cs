/*
 * Maps each calendar band size to a one-character Japanese label; any other value falls back to
 * its number as text.
 */
using Garvivik.Shared;

namespace Garvivik.Client
{
    public static class CalendarBandSizeExtensions
    {
        public static string ToName(this CalendarBandSize type)
            => type switch
            {
                CalendarBandSize.Small => "小",
                CalendarBandSize.Medium => "中",
                CalendarBandSize.Large => "大",
                _ => ((int)type).ToString()
            };
    }
}
