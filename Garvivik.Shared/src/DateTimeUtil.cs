/*
 * Helpers for the shared date and time types: they cut DateTime, DateTimeOffset and TimeSpan
 * values down to a chosen precision, pick the earlier or later of two values, and build a one-hour
 * slot that starts at the next whole hour. JstOffset is the fixed +9 hour offset that the JST
 * date-time structs convert to. The NextHourInDay overloads all derive the slot from the UserTime
 * overload and then attach it to one or two dates.
 */
using System;

namespace Garvivik.Shared
{
    public static class DateTimeUtil
    {
        public static TimeSpan JstOffset { get; } = TimeSpan.FromHours(9);

        /// <summary>
        /// Removes the tick remainder modulo the precision's tick length. For example, with a
        /// precision worth 10 ticks, 1,234,567 ticks becomes 1,234,560.
        /// </summary>
        public static DateTime FloorToPrecision(this DateTime dateTime, DateTimePrecision precision)
        {
            return dateTime.AddTicks(-(dateTime.Ticks % ((long)precision)));
        }

        /// <summary>
        /// DateTimeOffset.Ticks counts the local clock time, so the cut applies to the wall-clock
        /// value under the current offset.
        /// </summary>
        public static DateTimeOffset FloorToPrecision(this DateTimeOffset dateTimeOffset, DateTimePrecision precision)
        {
            return dateTimeOffset.AddTicks(-(dateTimeOffset.Ticks % ((long)precision)));
        }

        /// <summary>
        /// For a negative span the C# % operator keeps the sign, so the value moves toward zero:
        /// -15 ticks at 10-tick precision becomes -10.
        /// </summary>
        public static TimeSpan FloorToPrecision(this TimeSpan timeSpan, DateTimePrecision precision)
        {
            return timeSpan.Subtract(TimeSpan.FromTicks(timeSpan.Ticks % (long)precision));
        }

        public static UserDate Earlier(this UserDate d1, UserDate d2) => d1 <= d2 ? d1 : d2;

        /// <summary>
        /// A null side loses to a value, and two nulls give null.
        /// </summary>
        public static UserDate? Earlier(this UserDate? d1, UserDate? d2) =>
            d1.HasValue ? (d2.HasValue ? Earlier(d1.Value, d2.Value) : d1) : d2;

        public static UserDate Later(this UserDate d1, UserDate d2) => d1 >= d2 ? d1 : d2;

        public static UserDateTime Earlier(this UserDateTime d1, UserDateTime d2) => d1 <= d2 ? d1 : d2;

        public static UserDateTime Later(this UserDateTime d1, UserDateTime d2) => d1 >= d2 ? d1 : d2;

        public static DateTimeOffset Earlier(this DateTimeOffset d1, DateTimeOffset d2) => d1 <= d2 ? d1 : d2;

        public static DateTimeOffset Later(this DateTimeOffset d1, DateTimeOffset d2) => d1 >= d2 ? d1 : d2;

        /// <summary>
        /// Example: 14:25 gives 15:00–16:00. From 23:00 onward no hour is added, so the start stays
        /// in the 23 o'clock hour instead of passing midnight.
        /// </summary>
        public static (UserTime StartAt, UserTime EndAt) NextHourInDay(UserTime time)
        {
            var startAt = time.TrimMinutes().Add(TimeSpan.FromHours(time.TimeSpan.Hours >= 23 ? 0 : 1));
            // The end is always one hour after the start, added through AddInDay.
            var endAt = startAt.AddInDay(TimeSpan.FromHours(1.0));

            return (startAt, endAt);
        }

        public static (UserDateTime StartAt, UserDateTime EndAt) NextHourInDay(UserDate date, UserTime time)
            => NextHourInDay(date, date, time);

        /// <summary>
        /// The start time goes on startsAt and the end time on endsAt, so a slot that crosses
        /// midnight can be placed across two dates.
        /// </summary>
        public static (UserDateTime StartAt, UserDateTime EndAt) NextHourInDay(UserDate startsAt, UserDate endsAt, UserTime time)
        {
            var t = NextHourInDay(time);

            return (startsAt.Add(t.StartAt), endsAt.Add(t.EndAt));
        }

        public static (UserDateTime? StartAt, UserDateTime? EndAt) NextHourInDay(UserDate? startsAt, UserDate? endsAt,
            UserTime time)
        {
            var t = NextHourInDay(time);

            // Each null date gives a null on its own side only; the other side is still computed.
            return (startsAt?.Add(t.StartAt) ?? (UserDateTime?) null, endsAt?.Add(t.EndAt) ?? (UserDateTime?) null);
        }
    }
}
