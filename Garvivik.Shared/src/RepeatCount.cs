/*
 * A count of repetitions that is at least 1. It is stored as value minus one, so
 * default(RepeatCount) means 1 rather than an invalid 0. It converts to the zero-based RepeatOrder
 * and can list the counts between two bounds.
 */
using System;
using System.Collections.Generic;

namespace Garvivik.Shared
{
    public readonly struct RepeatCount : IEquatable<RepeatCount>, IComparable<RepeatCount>
    {
        /// <summary>
        /// Because the value is stored minus one, a zeroed struct already holds the smallest valid
        /// count, 1.
        /// </summary>
        private readonly int _valueMinusOne;
        public int Value => _valueMinusOne + 1;

        public RepeatCount(int value)
        {
            // Zero and negative counts are rejected with ArgumentOutOfRangeException.
            if (value < 1)
            {
                throw new ArgumentOutOfRangeException();
            }

            _valueMinusOne = value - 1;
        }

        /// <summary>
        /// Gives null instead of throwing when the value is below 1.
        /// </summary>
        public static RepeatCount? CreateOrNull(int value)
        {
            return value < 1 ? default : (RepeatCount?)new RepeatCount(value);
        }

        /// <summary>
        /// A count of 3 becomes RepeatOrder(2). RepeatOrder.ToRepeatCount reverses this.
        /// </summary>
        public RepeatOrder ToRepeatOrder() => new RepeatOrder(Value - 1);

        /// <summary>
        /// Both bounds are included and the direction follows their order. 2 to 4 gives 2, 3, 4; 4
        /// to 2 gives 4, 3, 2. Equal bounds take the else branch and give the single value.
        /// </summary>
        public IEnumerable<RepeatCount> Enumerate(RepeatCount other)
        {
            if (this < other)
            {
                for (var value = Value; value <= other.Value; value++)
                {
                    yield return new RepeatCount(value);
                }
            }
            else
            {
                for (var value = Value; value >= other.Value; --value)
                {
                    yield return new RepeatCount(value);
                }
            }
        }

        public static bool operator >(RepeatCount left, RepeatCount right) => left._valueMinusOne > right._valueMinusOne;

        public static bool operator <(RepeatCount left, RepeatCount right) => left._valueMinusOne < right._valueMinusOne;

        /// <summary>
        /// Goes through the constructor, so adding a negative number that brings the result below 1
        /// throws.
        /// </summary>
        public static RepeatCount operator +(RepeatCount left, int count) => new RepeatCount(left.Value + count);

        public static RepeatCount operator ++(RepeatCount left) => left + 1;

        /// <summary>
        /// There is no == operator, so equality checks must call Equals.
        /// </summary>
        public bool Equals(RepeatCount other) => _valueMinusOne == other._valueMinusOne;

        public override bool Equals(object obj) =>
            obj is null ? false : (obj is RepeatCount other ? Equals(other) : false);

        public override int GetHashCode() => _valueMinusOne;

        public override string ToString() => $"RepeatCount({Value})";

        public int CompareTo(RepeatCount other) => _valueMinusOne.CompareTo(other._valueMinusOne);
    }
}
