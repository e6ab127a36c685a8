using System;
using System.Globalization;

namespace Garvivik.Client.Droid.Interop
{
    /// <summary>
    /// カレンダープロバイダーのイベント (Events._id) の ID。
    /// ToString gives the plain number, because it is passed as a selection argument and parsed
    /// back with long.Parse.
    /// </summary>
    public readonly struct CalendarProviderEventIdentifier : IEquatable<CalendarProviderEventIdentifier>
    {
        readonly long _value;

        public CalendarProviderEventIdentifier(long value)
        {
            _value = value;
        }

        public long UnsafeGetValue() => _value;

        public bool Equals(CalendarProviderEventIdentifier other) => _value == other._value;

        public static bool operator ==(CalendarProviderEventIdentifier left, CalendarProviderEventIdentifier right) => left.Equals(right);

        public static bool operator !=(CalendarProviderEventIdentifier left, CalendarProviderEventIdentifier right) => !left.Equals(right);

        public override bool Equals(object obj) => obj is CalendarProviderEventIdentifier other && Equals(other);

        public override int GetHashCode() => _value.GetHashCode();

        public override string ToString() => _value.ToString(CultureInfo.InvariantCulture);
    }
}
