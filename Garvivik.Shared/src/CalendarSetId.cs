/*
 * Wraps a long as a strongly typed identifier whose equality, hash code and sort order come only
 * from that number; the private field is the sole data member for serialization.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Garvivik.Shared
{
    [DataContract]
    [DebuggerDisplay("{ToString()}")]
    public readonly struct CalendarSetId : IObjectId<long>, IObjectId, IComparable<CalendarSetId>, IEquatable<CalendarSetId>
    {
        /// <summary>
        /// Readonly, so an instance never changes after construction.
        /// </summary>
        [DataMember]
        private readonly long _value;

        /// <summary>
        /// 長整数値を指定してオブジェクトを初期化します。
        /// </summary>
        /// <param name="value">ID値</param>
        public CalendarSetId(long value)
        {
            this._value = value;
        }

        /// <summary>
        /// 長整数値である識別子を取り出します。
        /// </summary>
        public static long UnsafeGetValue(CalendarSetId id) => id._value;
        /// <summary>
        /// Interface path to the raw number for generic code over IObjectId&lt;long&gt;.
        /// </summary>
        long IObjectId<long>.UnsafeGetValue() => UnsafeGetValue(this);

        public override bool Equals(object obj)
        {
            return obj is CalendarSetId id && Equals(id);
        }

        public override int GetHashCode()
        {
            return _value.GetHashCode();
        }

        /// <summary>
        /// デバッグ向けの識別可能な文字列表現を返します。
        /// </summary>
        public override string ToString()
        {
            // Non-zero values show the number; zero shows as CalendarSetId(?).
            return _value != 0
                ? $"CalendarSetId({_value})"
                : "CalendarSetId(?)";
        }

        /// <summary>
        /// Example: ids 7 and 12 order 7 before 12; equal values return 0.
        /// </summary>
        int IComparable<CalendarSetId>.CompareTo(CalendarSetId other) => _value.CompareTo(other._value);

        public bool Equals(CalendarSetId other)
        {
            return _value == other._value;
        }
    }
}
