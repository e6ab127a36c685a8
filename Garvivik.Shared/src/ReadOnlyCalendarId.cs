/*
 * Wraps a long as a typed calendar identifier that serializes its single field through the data
 * contract and compares, equates and hashes purely by that value.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Garvivik.Shared
{
    [DataContract]
    [DebuggerDisplay("{ToString()}")]
    public readonly struct ReadOnlyCalendarId :
        IObjectId<long>,
        IComparable<ReadOnlyCalendarId>,
        IEquatable<ReadOnlyCalendarId>
    {
        [DataMember]
        readonly long _value;

        public ReadOnlyCalendarId(long value)
        {
            _value = value;
        }

        public static long UnsafeGetValue(ReadOnlyCalendarId id)
        {
            return id._value;
        }

        long IObjectId<long>.UnsafeGetValue() => UnsafeGetValue(this);

        public override bool Equals(object obj) => obj is ReadOnlyCalendarId && Equals((ReadOnlyCalendarId)obj);
        public override int GetHashCode() => _value.GetHashCode();
        /// <summary>
        /// A zero value, which is also the struct's default, prints as a question mark instead of a
        /// number.
        /// </summary>
        public override string ToString() => _value == default ? $"ReadOnlyCalendarId(?)" : $"ReadOnlyCalendarId({_value})";
        /// <summary>
        /// Implemented explicitly, so ordering is reachable only through the IComparable interface,
        /// such as in sorted collections.
        /// </summary>
        int IComparable<ReadOnlyCalendarId>.CompareTo(ReadOnlyCalendarId other) => _value.CompareTo(other._value);
        public bool Equals(ReadOnlyCalendarId other) => _value == other._value;

        public static ReadOnlyCalendarId PublicHolidayCalendar = new ReadOnlyCalendarId(1L);
    }
}
