using System;
using System.Globalization;

namespace Garvivik.Client.Droid.Interop
{
    /// <summary>
    /// カレンダープロバイダーのリマインダー (Reminders._id) の ID。
    /// ToString gives the plain number, because it is passed as a selection argument and parsed
    /// back with long.Parse.
    /// </summary>
    public readonly struct CalendarProviderReminderIdentifier : IEquatable<CalendarProviderReminderIdentifier>
    {
        readonly long _value;

        public CalendarProviderReminderIdentifier(long value)
        {
            _value = value;
        }

        public long UnsafeGetValue() => _value;

        public bool Equals(CalendarProviderReminderIdentifier other) => _value == other._value;

        public static bool operator ==(CalendarProviderReminderIdentifier left, CalendarProviderReminderIdentifier right) => left.Equals(right);

        public static bool operator !=(CalendarProviderReminderIdentifier left, CalendarProviderReminderIdentifier right) => !left.Equals(right);

        public override bool Equals(object obj) => obj is CalendarProviderReminderIdentifier other && Equals(other);

        public override int GetHashCode() => _value.GetHashCode();

        public override string ToString() => _value.ToString(CultureInfo.InvariantCulture);
    }
}
