/*
 * Holds a reminder margin in minutes. It checks the margin against a range that depends on whether
 * the event is all-day, and turns it into the time a reminder is raised.
 */
using System;
using JetBrains.Annotations;

namespace Garvivik.Shared
{
    public readonly struct MarginMinutes : IEquatable<MarginMinutes>, IComparable<MarginMinutes>
    {
        private readonly int _value;
        public static MarginMinutes Zero { get; } = new MarginMinutes(0);
        /// <summary>
        /// 8 * 60 * 24 = 11,520 minutes, which is 8 days. ScheduleMax below is 7 days, 10,080
        /// minutes.
        /// </summary>
        public static MarginMinutes AlldayMax { get; } = new MarginMinutes(8 * 60 * 24);
        public static MarginMinutes ScheduleMax { get; } = new MarginMinutes(7 * 60 * 24);
        public static MarginMinutes Min { get; } = new MarginMinutes(0);

        public MarginMinutes(int value)
        {
            _value = value;
        }

        [Pure]
        public OperationResult Validate(bool isAllday)
        {
            var max = isAllday ? AlldayMax : ScheduleMax;

            if (this > max)
            {
                return OperationResult.Failure(
                    $"{nameof(MarginMinutes)} の値 '{_value}' が有効範囲の最大値 '{UnsafeGetValue(max)}' より大きいため。");
            }

            if (this < Min)
            {
                return OperationResult.Failure(
                    $"{nameof(MarginMinutes)} の値 '{_value}' が有効範囲の最小値 '{UnsafeGetValue(Min)}' より小さいため。");
            }

            return OperationResult.Success();
        }

        [Pure]
        public UserDateTime ToRaisedAt(UserDateTime eventTime, bool isAllday)
            => eventTime.Add((isAllday ? TimeSpan.FromDays(1) : TimeSpan.Zero) - TimeSpan.FromMinutes(_value));

        [Pure]
        public TimeSpan ToTimeSpan() => TimeSpan.FromMinutes(_value);

        public static int UnsafeGetValue(MarginMinutes marginMinutes) => marginMinutes._value;

        public bool Equals(MarginMinutes other) => _value == other._value;

        public override bool Equals(object obj) =>
            obj is null ? false : (obj is MarginMinutes other ? Equals(other) : false);

        /// <summary>
        /// The hash is the minute count itself.
        /// </summary>
        public override int GetHashCode() => _value;
        public override string ToString() => $"{{{nameof(MarginMinutes)}: {_value}}}";
        public int CompareTo(MarginMinutes other) => _value.CompareTo(other._value);

        public static bool operator ==(MarginMinutes left, MarginMinutes right) => left.Equals(right);
        public static bool operator !=(MarginMinutes left, MarginMinutes right) => !left.Equals(right);
        /// <summary>
        /// Only &gt; and &lt; are defined; Validate relies on them, and there are no &lt;= or &gt;=
        /// operators.
        /// </summary>
        public static bool operator >(MarginMinutes left, MarginMinutes right) => left._value > right._value;
        public static bool operator <(MarginMinutes left, MarginMinutes right) => left._value < right._value;
    }
}
