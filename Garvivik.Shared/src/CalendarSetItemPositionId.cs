/*
 * Makes this identifier a separate value type around one long; readonly struct instances are
 * copied by value, so passing one around shares no state, and every comparison uses the wrapped
 * number.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Garvivik.Shared
{
    [DataContract]
    [DebuggerDisplay("{ToString()}")]
    public readonly struct CalendarSetItemPositionId : IObjectId<long>, IObjectId, IComparable<CalendarSetItemPositionId>, IEquatable<CalendarSetItemPositionId>
    {
        /// <summary>
        /// Serialized through DataMember on the private field; its default is 0.
        /// </summary>
        [DataMember]
        private readonly long _value;

        /// <summary>
        /// 長整数値を指定してオブジェクトを初期化します。
        /// </summary>
        /// <param name="value">ID値</param>
        public CalendarSetItemPositionId(long value)
        {
            this._value = value;
        }

        /// <summary>
        /// 長整数値である識別子を取り出します。
        /// </summary>
        public static long UnsafeGetValue(CalendarSetItemPositionId id) => id._value;
        /// <summary>
        /// Explicit member; callers holding the concrete struct use the static UnsafeGetValue
        /// instead.
        /// </summary>
        long IObjectId<long>.UnsafeGetValue() => UnsafeGetValue(this);

        public override bool Equals(object obj)
        {
            return obj is CalendarSetItemPositionId id && Equals(id);
        }

        public override int GetHashCode()
        {
            // Two ids with the same value give the same hash, matching Equals.
            return _value.GetHashCode();
        }

        /// <summary>
        /// デバッグ向けの識別可能な文字列表現を返します。
        /// </summary>
        public override string ToString()
        {
            // Zero reads as CalendarSetItemPositionId(?) in the debugger.
            return _value != 0
                ? $"CalendarSetItemPositionId({_value})"
                : "CalendarSetItemPositionId(?)";
        }

        int IComparable<CalendarSetItemPositionId>.CompareTo(CalendarSetItemPositionId other) => _value.CompareTo(other._value);

        public bool Equals(CalendarSetItemPositionId other)
        {
            return _value == other._value;
        }
    }
}
