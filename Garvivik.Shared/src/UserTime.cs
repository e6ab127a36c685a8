/*
 * Represents a time as a signed whole number of seconds, which may go past one day or below zero.
 * TimeSpan, ToString and the add methods convert that count to and from TimeSpan. Equality and
 * ordering compare the seconds alone. Serialization writes the count as decimal text, as
 * BitConverter bytes, or as the int itself, and Deserialize rebuilds it through the TimeSpan
 * constructor.
 */
using System;
using System.Diagnostics;

namespace Garvivik.Shared
{
    /// <summary>
    /// ユーザーの言葉として認識される時刻です。
    /// </summary>
    [DebuggerDisplay("{ToString()}")]
    public readonly struct UserTime : IComparable<UserTime>, IEquatable<UserTime>
    {
        /// <summary>
        /// 秒。
        /// </summary>
        public int Seconds { get; }

        public TimeSpan TimeSpan => TimeSpan.FromSeconds(Seconds);

        public UserTime(TimeSpan timeSpan)
        {
            // The value passes through DateTimeUtil.FloorToPrecision at second precision and is
            // then range-checked. A TimeSpan beyond int's range of seconds therefore throws
            // instead of wrapping in the cast.
            var totalSeconds = DateTimeUtil.FloorToPrecision(timeSpan, DateTimePrecision.Seconds).TotalSeconds;
            if (totalSeconds > int.MaxValue) { throw new ArgumentOutOfRangeException(nameof(timeSpan)); }

            if (totalSeconds < int.MinValue) { throw new ArgumentOutOfRangeException(nameof(timeSpan)); }

            Seconds = (int)totalSeconds;
        }

        public UserTime(int seconds)
        {
            Seconds = seconds;
        }

        public T Serialize<T>() where T : class
        {
            var className = typeof(T);

            if (typeof(T) == typeof(string))
            {
                return (T)(object)Seconds.ToString();
            }

            if (typeof(T) == typeof(byte[]))
            {
                // BitConverter produces four bytes in the machine's byte order, so the byte form
                // depends on the platform's endianness.
                return (T)(object)BitConverter.GetBytes(Seconds);
            }

            throw new NotSupportedException($"{className.Name}へのシリアライズはサポートされていません。");
        }
        public int SerializeToInt()
        {
            return Seconds;
        }

        public static UserTime Deserialize(string json)
        {
            // int.Parse throws for text that is not an integer within int's range.
            var seconds = int.Parse(json);
            return new UserTime(TimeSpan.FromSeconds(seconds));
        }

        public static UserTime Deserialize(int value)
        {
            var seconds = value;
            return new UserTime(TimeSpan.FromSeconds(seconds));
        }

        /// <summary>
        /// The sum can exceed one day or fall below zero; no bounds are applied here.
        /// </summary>
        public UserTime Add(TimeSpan time) => new UserTime(TimeSpan + time);

        /// <summary>
        /// Keeps the result on the same day as this time. Adding 2 hours to 23:00 crosses into the
        /// next day, so the result is 23:59:00 of this day; subtracting 2 hours from 01:00 gives a
        /// negative time, so the result is Zero.
        /// </summary>
        public UserTime AddInDay(TimeSpan time)
        {
            var result = Add(time);
            if (result.TimeSpan.Days > TimeSpan.Days)
            {
                // 日を跨ぐなら、最大値を返す。
                return new UserTime(TimeSpan.FromDays(TimeSpan.Days) + TimeSpan.FromHours(23) + TimeSpan.FromMinutes(59));
            }
            if (result.TimeSpan.Days < TimeSpan.Days || result < Zero) { return Zero; }

            return result;
        }

        /// <summary>
        /// Drops minutes and seconds but keeps days and hours, so 3725 seconds (1:02:05) becomes
        /// 3600.
        /// </summary>
        public UserTime TrimMinutes() => new UserTime(new TimeSpan(TimeSpan.Days, TimeSpan.Hours, 0, 0));

        public static UserTime Zero { get; } = new UserTime(0);

        public static UserTime OneDay { get; } = new UserTime(86400);

        /// <summary>
        /// One second less than OneDay, which is 23:59:59.
        /// </summary>
        public static UserTime OneDayExclusive { get; } = new UserTime(86399);

        public static bool operator ==(UserTime left, UserTime right) => left.Equals(right);

        public static bool operator !=(UserTime left, UserTime right) => !left.Equals(right);

        public static bool operator <(UserTime left, UserTime right) => left.CompareTo(right) < 0;

        public static bool operator <=(UserTime left, UserTime right) => left.CompareTo(right) <= 0;

        public static bool operator >(UserTime left, UserTime right) => left.CompareTo(right) > 0;

        public static bool operator >=(UserTime left, UserTime right) => left.CompareTo(right) >= 0;

        public override bool Equals(object obj)
        {
            return obj is UserTime userTime && Equals(userTime);
        }

        public override int GetHashCode()
        {
            return Seconds.GetHashCode();
        }

        public override string ToString()
        {
            // Hours are printed from TotalHours so that values of a day or more do not wrap: 90061
            // seconds prints as 25:01:01 followed by the marker character.
            return $"{(int)TimeSpan.TotalHours:00}:{TimeSpan:mm\\:ss}𝓤";
        }

        public int CompareTo(UserTime other) => Seconds.CompareTo(other.Seconds);

        public bool Equals(UserTime other) => Seconds == other.Seconds;
    }
}
