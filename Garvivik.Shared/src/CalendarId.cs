/*
 * Typed wrapper over a long id; CompareTo, Equals and GetHashCode each delegate straight to the
 * wrapped number, so order, equality and hashing agree with one another.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Garvivik.Shared
{
    [DataContract]
    [DebuggerDisplay("{ToString()}")]
    public readonly struct CalendarId : IObjectId<long>, IObjectId, IComparable<CalendarId>, IEquatable<CalendarId>
    {
        [DataMember]
        private readonly long _value;

        /// <summary>
        /// 長整数値を指定してオブジェクトを初期化します。
        /// </summary>
        /// <param name="value">ID値</param>
        public CalendarId(long value)
        {
            // The value is stored unchecked; 0 is allowed and equals default(CalendarId).
            this._value = value;
        }

        /// <summary>
        /// 長整数値である識別子を取り出します。
        /// </summary>
        public static long UnsafeGetValue(CalendarId id) => id._value;
        /// <summary>
        /// Explicit, so it is visible only through the interface.
        /// </summary>
        long IObjectId<long>.UnsafeGetValue() => UnsafeGetValue(this);

        public override bool Equals(object obj)
        {
            return obj is CalendarId id && Equals(id);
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
            // Example: new CalendarId(42) prints CalendarId(42), while new CalendarId(0) prints
            // CalendarId(?).
            return _value != 0
                ? $"CalendarId({_value})"
                : "CalendarId(?)";
        }

        int IComparable<CalendarId>.CompareTo(CalendarId other) => _value.CompareTo(other._value);

        public bool Equals(CalendarId other)
        {
            // Plain long comparison, with no boxing, unlike the object overload above.
            return _value == other._value;
        }
    }
}
