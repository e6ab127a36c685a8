/*
 * Gives this identifier a distinct readonly struct type over one long; every member derives its
 * result from that single value, so equality, hash code and sort order stay consistent with each
 * other.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Garvivik.Shared
{
    [DataContract]
    [DebuggerDisplay("{ToString()}")]
    public readonly struct ExternalCalendarId : IObjectId<long>, IObjectId, IComparable<ExternalCalendarId>, IEquatable<ExternalCalendarId>
    {
        /// <summary>
        /// Sole data member written by DataContractSerializer.
        /// </summary>
        [DataMember]
        private readonly long _value;

        /// <summary>
        /// 長整数値を指定してオブジェクトを初期化します。
        /// </summary>
        /// <param name="value">ID値</param>
        public ExternalCalendarId(long value)
        {
            this._value = value;
        }

        /// <summary>
        /// 長整数値である識別子を取り出します。
        /// </summary>
        public static long UnsafeGetValue(ExternalCalendarId id) => id._value;
        /// <summary>
        /// Interface implementation forwarding to the static accessor, so both read the same field.
        /// </summary>
        long IObjectId<long>.UnsafeGetValue() => UnsafeGetValue(this);

        public override bool Equals(object obj)
        {
            return obj is ExternalCalendarId id && Equals(id);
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
            // Zero shows as a question mark rather than the number.
            return _value != 0
                ? $"ExternalCalendarId({_value})"
                : "ExternalCalendarId(?)";
        }

        /// <summary>
        /// Ordering is ascending by the wrapped long.
        /// </summary>
        int IComparable<ExternalCalendarId>.CompareTo(ExternalCalendarId other) => _value.CompareTo(other._value);

        public bool Equals(ExternalCalendarId other)
        {
            return _value == other._value;
        }
    }
}
