/*
 * A zero-based repeat position that may hold a negative raw value. Only a raw value of 0 or more,
 * where IsReserved is true, maps to a RepeatCount. Equality, ordering and hashing use the raw int.
 */
using System;

namespace Garvivik.Shared
{
    public readonly struct RepeatOrder : IEquatable<RepeatOrder>, IComparable<RepeatOrder>
    {
        private readonly int _rawValue;

        public bool IsReserved => _rawValue >= 0;

        public RepeatOrder(int rawValue)
        {
            _rawValue = rawValue;
        }

        /// <summary>
        /// Raw 0 gives count 1, and raw -1 gives null. For raw int.MaxValue the + 1 wraps to
        /// int.MinValue in an unchecked context, and the RepeatCount constructor then throws.
        /// </summary>
        public RepeatCount? ToRepeatCount() => IsReserved ? new RepeatCount(_rawValue + 1) : (RepeatCount?) null;

        /// <summary>
        /// Exposes the raw value, negative values included, for callers that store it directly.
        /// </summary>
        public static int GetRawValue(RepeatOrder repeatOrder) => repeatOrder._rawValue;

        public static bool operator ==(RepeatOrder left, RepeatOrder right) => left.Equals(right);

        public static bool operator !=(RepeatOrder left, RepeatOrder right) => !left.Equals(right);

        public bool Equals(RepeatOrder other) => _rawValue == other._rawValue;

        public override bool Equals(object obj) =>
            obj is null ? false : (obj is RepeatOrder other ? Equals(other) : false);

        /// <summary>
        /// The hash is the raw value itself, which agrees with Equals.
        /// </summary>
        public override int GetHashCode() => _rawValue;

        public override string ToString() => $"RepeatOrder({_rawValue})";

        public int CompareTo(RepeatOrder other) => _rawValue.CompareTo(other._rawValue);
    }
}
