/*
 * Two timestamp types, one for client time and one for server time. Every value is converted to
 * the fixed +9 hour offset and cut to microsecond precision when it is built. Both serialize as
 * the JST wall-clock tick count divided by 10 and rebuild it by multiplying by 10. This only
 * round-trips exactly because the constructor already dropped the tick digits that the division
 * would lose. The server type's constructor is internal; its nested ForClient class gives the
 * public way to create it and to read it back.
 */
using System;

namespace Garvivik.Shared
{
    [System.Diagnostics.DebuggerDisplay("{ToString()}")]
    public readonly struct JstClientDateTime : IComparable<JstClientDateTime>, IEquatable<JstClientDateTime>
    {
        private readonly DateTimeOffset _dateTimeOffset;

        public int Year => _dateTimeOffset.Year;

        public int Month => _dateTimeOffset.Month;

        public int Day => _dateTimeOffset.Day;

        /// <summary>
        /// Midnight JST of the same calendar day. It uses the year, month and day after conversion
        /// to +9.
        /// </summary>
        public JstClientDateTime GetDate() => new JstClientDateTime(Year, Month, Day);

        /// <summary>
        /// Converting before cutting means the stored ticks and serialized values count JST
        /// wall-clock time, whatever offset the input had.
        /// </summary>
        public JstClientDateTime(DateTimeOffset dateTimeOffset)
        {
            _dateTimeOffset = dateTimeOffset
                .ToOffset(DateTimeUtil.JstOffset)
                .FloorToPrecision(DateTimePrecision.Microseconds);
        }

        public JstClientDateTime(int year, int month, int day)
        {
            _dateTimeOffset = new DateTimeOffset(year, month, day, 0, 0, 0, DateTimeUtil.JstOffset);
        }

        /// <summary>
        /// Passes back through the main constructor, so the result is again JST and cut to the same
        /// precision.
        /// </summary>
        public JstClientDateTime Add(TimeSpan timeSpan) => new JstClientDateTime(_dateTimeOffset.Add(timeSpan));

        public JstClientDateTime AddYears(int years) => new JstClientDateTime(_dateTimeOffset.AddYears(years));

        /// <summary>
        /// Midnight, 1 January 2001, at +9.
        /// </summary>
        public static JstClientDateTime MinValue = new JstClientDateTime(2001, 1, 1);

        public override bool Equals(object obj) => obj is JstClientDateTime value ? Equals(value) : false;

        /// <summary>
        /// DateTimeOffset hashing and == compare the UTC instant. Because every value uses the same
        /// offset, this matches comparing wall-clock times.
        /// </summary>
        public override int GetHashCode() => _dateTimeOffset.GetHashCode();

        /// <summary>
        /// The trailing 𝓒 marks client time in debugger output; the server type uses 𝓢.
        /// </summary>
        public override string ToString() => $"{_dateTimeOffset:s}𝓒";

        public string ToString(string format) => _dateTimeOffset.ToString(format);

        public int CompareTo(JstClientDateTime other) => _dateTimeOffset.CompareTo(other._dateTimeOffset);

        public bool Equals(JstClientDateTime other) => _dateTimeOffset == other._dateTimeOffset;

        public static DateTimeOffset ToDateTimeOffset(JstClientDateTime value) => value._dateTimeOffset;

        /// <summary>
        /// Only string is supported: it returns the tick count divided by 10 as decimal text. Any
        /// other T throws NotSupportedException.
        /// </summary>
        public T Serialize<T>()
            where T : class
        {
            var type = typeof(T);

            if (typeof(T) == typeof(string))
            {
                // Ticks are local JST ticks, so the result counts units of 10 ticks since
                // 0001-01-01 in JST wall time. For example, 1,234,567 ticks is written as
                // "123456".
                return (T)(object)(_dateTimeOffset.Ticks / 10).ToString();
            }

            throw new NotSupportedException(type.Name + "へのシリアライズはサポートされていません。");
        }

        public long SerializeToLong()
            => _dateTimeOffset.Ticks / 10;

        public static JstClientDateTime Deserialize(string json)
        {
            // long.Parse throws on text that is not an integer. A product outside DateTimeOffset's
            // tick range makes its constructor throw. The ticks are read as JST wall time, which
            // matches Serialize.
            var ticks = long.Parse(json) * 10;

            return new JstClientDateTime(new DateTimeOffset(ticks, DateTimeUtil.JstOffset));
        }

        public static JstClientDateTime Deserialize(long value)
        {
            var ticks = value * 10;

            return new JstClientDateTime(new DateTimeOffset(ticks, DateTimeUtil.JstOffset));
        }

        public static bool operator ==(JstClientDateTime left, JstClientDateTime right) => left.Equals(right);

        public static bool operator !=(JstClientDateTime left, JstClientDateTime right) => !left.Equals(right);

        public static bool operator <=(JstClientDateTime left, JstClientDateTime right) => left.CompareTo(right) <= 0;

        public static bool operator >=(JstClientDateTime left, JstClientDateTime right) => left.CompareTo(right) >= 0;

        public static bool operator <(JstClientDateTime left, JstClientDateTime right) => left.CompareTo(right) < 0;

        public static bool operator >(JstClientDateTime left, JstClientDateTime right) => left.CompareTo(right) > 0;

        /// <summary>
        /// The elapsed TimeSpan between the two instants; it is negative when left is earlier.
        /// </summary>
        public static TimeSpan operator -(JstClientDateTime left, JstClientDateTime right) =>
            left._dateTimeOffset - right._dateTimeOffset;

        public static JstClientDateTime Earlier(JstClientDateTime d1, JstClientDateTime d2) => d1 <= d2 ? d1 : d2;

        /// <summary>
        /// A null side loses to a value, and two nulls give null.
        /// </summary>
        public static JstClientDateTime? Earlier(JstClientDateTime? d1, JstClientDateTime? d2) =>
            d1.HasValue ? (d2.HasValue ? Earlier(d1.Value, d2.Value) : d1) : d2;
    }

    [System.Diagnostics.DebuggerDisplay("{ToString()}")]
    public readonly struct JstServerDateTime : IComparable<JstServerDateTime>, IEquatable<JstServerDateTime>
    {
        private readonly DateTimeOffset _dateTimeOffset;

        public int Year => _dateTimeOffset.Year;

        public int Month => _dateTimeOffset.Month;

        public int Day => _dateTimeOffset.Day;

        /// <summary>
        /// Internal, so code outside this assembly creates values through ForClient.Create. It
        /// applies the same JST conversion and cut as the client type.
        /// </summary>
        internal JstServerDateTime(DateTimeOffset dateTimeOffset)
        {
            _dateTimeOffset = dateTimeOffset
                .ToOffset(DateTimeUtil.JstOffset)
                .FloorToPrecision(DateTimePrecision.Microseconds);
        }

        public override bool Equals(object obj) => obj is JstServerDateTime value ? Equals(value) : false;

        public override int GetHashCode() => _dateTimeOffset.GetHashCode();

        public override string ToString() => $"{_dateTimeOffset:s}𝓢";

        public string ToString(string format) => _dateTimeOffset.ToString(format);

        public int CompareTo(JstServerDateTime other) => _dateTimeOffset.CompareTo(other._dateTimeOffset);

        public bool Equals(JstServerDateTime other) => _dateTimeOffset == other._dateTimeOffset;

        /// <summary>
        /// Internal; ForClient.ToDateTimeOffset exposes it publicly.
        /// </summary>
        internal static DateTimeOffset ToDateTimeOffset(JstServerDateTime value) => value._dateTimeOffset;

        public T Serialize<T>()
            where T : class
        {
            var type = typeof(T);

            if (typeof(T) == typeof(string))
            {
                // Same encoding as the client type: JST local ticks divided by 10, as decimal
                // text.
                return (T)(object)(_dateTimeOffset.Ticks / 10).ToString();
            }

            throw new NotSupportedException(type.Name + "へのシリアライズはサポートされていません。");
        }

        public long SerializeToLong()
            => _dateTimeOffset.Ticks / 10;

        /// <summary>
        /// Same decoding as the client type. Any input that does not parse as a long throws.
        /// </summary>
        public static JstServerDateTime Deserialize(string json)
        {
            var ticks = long.Parse(json) * 10;

            return new JstServerDateTime(new DateTimeOffset(ticks, DateTimeUtil.JstOffset));
        }

        public static JstServerDateTime Deserialize(long value)
        {
            var ticks = value * 10;

            return new JstServerDateTime(new DateTimeOffset(ticks, DateTimeUtil.JstOffset));
        }

        public static bool operator ==(JstServerDateTime left, JstServerDateTime right) => left.Equals(right);

        public static bool operator !=(JstServerDateTime left, JstServerDateTime right) => !left.Equals(right);

        /// <summary>
        /// Only &lt; and &gt; are defined here; code that needs &lt;= or &gt;= calls CompareTo
        /// directly.
        /// </summary>
        public static bool operator <(JstServerDateTime left, JstServerDateTime right) => left.CompareTo(right) < 0;

        public static bool operator >(JstServerDateTime left, JstServerDateTime right) => left.CompareTo(right) > 0;

        public static class ForClient
        {
            public static JstServerDateTime Create(DateTimeOffset dateTimeOffset)
                => new JstServerDateTime(dateTimeOffset);

            public static DateTimeOffset ToDateTimeOffset(JstServerDateTime value) => JstServerDateTime.ToDateTimeOffset(value);
        }
    }
}
