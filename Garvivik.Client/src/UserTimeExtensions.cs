/*
 * Formats a UserTime as total hours and minutes, so 25 h 30 min gives 25:30, not 01:30.
 */
using Garvivik.Shared;

namespace Garvivik.Client
{
    public static class UserTimeExtensions
    {
        public static string ToTimeString(this UserTime time)
        {
            var span = time.TimeSpan;
            return $"{(int) span.TotalHours:00}:{span.Minutes:00}";
        }
    }
}
