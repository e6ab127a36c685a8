/*
 * Formats a UserDateTime with the HH:mm pattern.
 */
using Garvivik.Shared;

namespace Garvivik.Client
{
    public static class UserDateTimeExtensions
    {
        public static string ToTimeString(this UserDateTime dateTime)
        {
            return dateTime.ToString("HH:mm");
        }
    }
}
