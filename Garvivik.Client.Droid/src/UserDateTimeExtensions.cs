/*
 * Converts a UserDateTime to epoch milliseconds by filling an ICU calendar for the given locale in
 * the default time zone.
 */
using Android.Icu.Util;
using Java.Util;
using Garvivik.Shared;

namespace Garvivik.Client.Droid
{
    public static class UserDateTimeExtensions
    {
        public static long ToMilliseconds(this UserDateTime value, Locale locale)
        {
            var c = Android.Icu.Util.Calendar.GetInstance(locale);
            // ICU months are zero-based, so month 1 becomes 0. Milliseconds are not set and keep
            // the current time's value.
            c.Set(value.Year, value.Month - 1, value.Day,
                value.Hour, value.Minute, value.Second);
            return c.TimeInMillis;
        }
    }
}
