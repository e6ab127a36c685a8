/*
 * Wraps a DateTime whose Kind is set to Unspecified. When built from a DateTime, the value is
 * reduced to second precision through DateTimeUtil.FloorToPrecision. Comparison, equality, hashing
 * and subtraction all work on that DateTime. Serialization writes it as the count of whole seconds
 * since DateTime.MinValue. Date and TimeOfDay split the value into this library's UserDate and
 * UserTime types.
 */
using System;
using System.Diagnostics;

namespace Garvivik.Shared
{
    /// <summary>
    /// ユーザーの言葉として認識される日時です。
    /// </summary>
    [DebuggerDisplay("{ToString()}")]
    public readonly struct UserDateTime : IComparable<UserDateTime>, IEquatable<UserDateTime>, IFormattable
    {
        private readonly DateTime _dateTime;

        public int Year => _dateTime.Year;

        public int Month => _dateTime.Month;

        public int Day => _dateTime.Day;

        public int Hour => _dateTime.Hour;

        public int Minute => _dateTime.Minute;

        public int Second => _dateTime.Second;

        public UserDate Date => new UserDate(Year, Month, Day);

        public UserTime TimeOfDay => new UserTime(_dateTime.TimeOfDay);

        /// <summary>
        /// <see cref="DateTime"/>から初期化します。
        /// </summary>
        /// <param name="dateTime">日時です。</param>
        public UserDateTime(DateTime dateTime)
        {
            // SpecifyKind drops any Utc or Local marking without shifting the clock time, so two
            // values with the same wall-clock time compare equal.
            _dateTime = DateTimeUtil.FloorToPrecision(DateTime.SpecifyKind(dateTime, DateTimeKind.Unspecified),
                DateTimePrecision.Seconds);
        }

        public UserDateTime(int year, int month, int day, int hour=0, int minute=0, int second=0)
        {
            // The components are whole seconds, so no precision step is needed; DateTime's
            // constructor throws for out-of-range values.
            _dateTime = new DateTime(year, month, day, hour, minute, second, DateTimeKind.Unspecified);
        }

        public T Serialize<T>() where T : class
        {
            var className = typeof(T);

            if (typeof(T) == typeof(string))
            {
                // Ticks count 100-nanosecond units since DateTime.MinValue, so dividing by
                // TicksPerSecond gives whole seconds. One hour past DateTime.MinValue serializes
                // as 3600.
                return (T)(object)(_dateTime.Ticks / TimeSpan.TicksPerSecond).ToString();
            }

            throw new NotSupportedException($"{className.Name}へのシリアライズはサポートされていません。");
        }
        public long SerializeToLong()
        {
            return _dateTime.Ticks / TimeSpan.TicksPerSecond;
        }
        public static UserDateTime Deserialize(string json)
        {
            // Multiplying by TicksPerSecond reverses SerializeToLong. long.Parse throws for
            // non-numeric text, and DateTime's constructor throws for negative or too-large tick
            // counts.
            var ticks = (long.Parse(json)) * TimeSpan.TicksPerSecond;
            return new UserDateTime(new DateTime(ticks));
        }

        public static UserDateTime Deserialize(long value)
        {
            var ticks = value * TimeSpan.TicksPerSecond;
            return new UserDateTime(new DateTime(ticks));
        }

        public static bool operator ==(UserDateTime left, UserDateTime right) => left.Equals(right);

        public static bool operator !=(UserDateTime left, UserDateTime right) => !left.Equals(right);

        public static bool operator <(UserDateTime left, UserDateTime right) => left.CompareTo(right) < 0;

        public static bool operator <=(UserDateTime left, UserDateTime right) => left.CompareTo(right) <= 0;

        public static bool operator >(UserDateTime left, UserDateTime right) => left.CompareTo(right) > 0;

        public static bool operator >=(UserDateTime left, UserDateTime right) => left.CompareTo(right) >= 0;

        public static TimeSpan operator -(UserDateTime left, UserDateTime right) => left._dateTime - right._dateTime;

        public static DateTime ToDateTime(UserDateTime value) => value._dateTime;

        /// <summary>
        /// With Kind Unspecified, DateTimeOffset treats the value as local time and uses the local
        /// time zone's offset for that moment.
        /// </summary>
        public static DateTimeOffset ToDateTimeOffset(UserDateTime value) => new DateTimeOffset(value._dateTime);

        public DateTimeOffset ToDateTimeOffset() => ToDateTimeOffset(this);
        
        public override bool Equals(object obj)
        {
            return obj is UserDateTime userDateTime && Equals(userDateTime);
        }

        public override int GetHashCode()
        {
            return _dateTime.GetHashCode();
        }

        public override string ToString()
        {
            return $"{_dateTime:s}𝓤";
        }

        public string ToString(string format)
        {
            return _dateTime.ToString(format);
        }

        public string ToString(string format, IFormatProvider formatProvider)
        {
            return _dateTime.ToString(format, formatProvider);
        }

        public int CompareTo(UserDateTime other)
        {
            return _dateTime.CompareTo(other._dateTime);
        }

        /// <summary>
        /// DateTime equality compares ticks only and ignores Kind.
        /// </summary>
        public bool Equals(UserDateTime other) => _dateTime == other._dateTime;

        public UserDateTime Add(TimeSpan value)
        {
            // The sum goes back through the DateTime constructor, so the same precision step
            // applies to it.
            return new UserDateTime(_dateTime.Add(value));
        }

        /// <summary>
        /// Keeps the date, hour and minute and sets seconds to 0, so 10:15:42 becomes 10:15:00.
        /// </summary>
        public UserDateTime TrimSeconds() => new UserDateTime(Year, Month, Day, Hour, Minute, second: 0);
    }
}
