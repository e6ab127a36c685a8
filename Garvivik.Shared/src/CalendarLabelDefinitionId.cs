/*
 * Distinct value type carrying one long, so this kind of identifier cannot be confused with other
 * numeric ids; it supports value equality, numeric ordering and data contract serialization of its
 * single field.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Garvivik.Shared
{
    [DataContract]
    [DebuggerDisplay("{ToString()}")]
    public readonly struct CalendarLabelDefinitionId : IObjectId<long>, IObjectId, IComparable<CalendarLabelDefinitionId>, IEquatable<CalendarLabelDefinitionId>
    {
        [DataMember]
        private readonly long _value;

        /// <summary>
        /// 長整数値を指定してオブジェクトを初期化します。
        /// </summary>
        /// <param name="value">ID値</param>
        public CalendarLabelDefinitionId(long value)
        {
            this._value = value;
        }

        /// <summary>
        /// 長整数値である識別子を取り出します。
        /// </summary>
        public static long UnsafeGetValue(CalendarLabelDefinitionId id) => id._value;
        /// <summary>
        /// Forwards to the static accessor so both paths read the same field.
        /// </summary>
        long IObjectId<long>.UnsafeGetValue() => UnsafeGetValue(this);

        public override bool Equals(object obj)
        {
            // Pattern matching accepts only a boxed CalendarLabelDefinitionId; null yields false.
            return obj is CalendarLabelDefinitionId id && Equals(id);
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
                ? $"CalendarLabelDefinitionId({_value})"
                : "CalendarLabelDefinitionId(?)";
        }

        /// <summary>
        /// Delegates to long.CompareTo: returns negative, zero or positive as this value is less
        /// than, equal to or greater than the other.
        /// </summary>
        int IComparable<CalendarLabelDefinitionId>.CompareTo(CalendarLabelDefinitionId other) => _value.CompareTo(other._value);

        public bool Equals(CalendarLabelDefinitionId other)
        {
            return _value == other._value;
        }
    }
}
