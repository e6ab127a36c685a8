using System;
using System.Globalization;

namespace Garvivik.Client.Droid.Interop
{
    /// <summary>
    /// カレンダープロバイダーのカレンダー (Calendars._id) の ID。
    /// ToString gives the plain number, because it is passed as a selection argument and parsed
    /// back with long.Parse.
    /// </summary>
    public readonly struct CalendarProviderCalendarIdentifier : IEquatable<CalendarProviderCalendarIdentifier>
    {
        readonly long _value;

        public CalendarProviderCalendarIdentifier(long value)
        {
            _value = value;
        }

        public long UnsafeGetValue() => _value;

        public bool Equals(CalendarProviderCalendarIdentifier other) => _value == other._value;

        public static bool operator ==(CalendarProviderCalendarIdentifier left, CalendarProviderCalendarIdentifier right) => left.Equals(right);

        public static bool operator !=(CalendarProviderCalendarIdentifier left, CalendarProviderCalendarIdentifier right) => !left.Equals(right);

        public override bool Equals(object obj) => obj is CalendarProviderCalendarIdentifier other && Equals(other);

        public override int GetHashCode() => _value.GetHashCode();

        public override string ToString() => _value.ToString(CultureInfo.InvariantCulture);
    }
}
