/*
 * Holds a single long as its own identifier type, giving it value equality, a hash taken from the
 * long, numeric ordering through IComparable, and a debugger display that reads "?" for zero.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Garvivik.Shared
{
    [DataContract]
    [DebuggerDisplay("{ToString()}")]
    public readonly struct CalendarSetItemId : IObjectId<long>, IObjectId, IComparable<CalendarSetItemId>, IEquatable<CalendarSetItemId>
    {
        [DataMember]
        private readonly long _value;

        /// <summary>
        /// 長整数値を指定してオブジェクトを初期化します。
        /// </summary>
        /// <param name="value">ID値</param>
        public CalendarSetItemId(long value)
        {
            // Any long is stored unchanged; the struct adds no validation.
            this._value = value;
        }

        /// <summary>
        /// 長整数値である識別子を取り出します。
        /// </summary>
        public static long UnsafeGetValue(CalendarSetItemId id) => id._value;
        long IObjectId<long>.UnsafeGetValue() => UnsafeGetValue(this);

        public override bool Equals(object obj)
        {
            // Uses the type pattern, so a boxed CalendarSetItemId compares by value and anything
            // else, null included, returns false.
            return obj is CalendarSetItemId id && Equals(id);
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
            return _value != 0
                ? $"CalendarSetItemId({_value})"
                : "CalendarSetItemId(?)";
        }

        /// <summary>
        /// Sorting a list of these ids reaches this explicit member through
        /// Comparer&lt;CalendarSetItemId&gt;.Default.
        /// </summary>
        int IComparable<CalendarSetItemId>.CompareTo(CalendarSetItemId other) => _value.CompareTo(other._value);

        public bool Equals(CalendarSetItemId other)
        {
            return _value == other._value;
        }
    }
}
