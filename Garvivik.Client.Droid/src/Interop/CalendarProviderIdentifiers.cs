using System.Globalization;

namespace Garvivik.Client.Droid.Interop
{
    // カレンダープロバイダーの各行 (Calendars / Events / Instances / Reminders) の _id。
    // ToString gives the plain number, because it is passed as a selection argument and parsed
    // back with long.Parse.

    public readonly record struct CalendarProviderCalendarIdentifier(long Value)
    {
        public long UnsafeGetValue() => Value;

        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    public readonly record struct CalendarProviderEventIdentifier(long Value)
    {
        public long UnsafeGetValue() => Value;

        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    public readonly record struct CalendarProviderInstanceIdentifier(long Value)
    {
        public long UnsafeGetValue() => Value;

        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    public readonly record struct CalendarProviderReminderIdentifier(long Value)
    {
        public long UnsafeGetValue() => Value;

        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }
}
