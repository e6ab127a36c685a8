/*
 * Distinguishes this identifier from other numeric ids by wrapping one long in a readonly struct;
 * Equals, GetHashCode and the explicit IComparable member each work only on that long.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Garvivik.Shared
{
    [DataContract]
    [DebuggerDisplay("{ToString()}")]
    public readonly struct DailyReminderPreferenceId : IObjectId<long>, IObjectId, IComparable<DailyReminderPreferenceId>, IEquatable<DailyReminderPreferenceId>
    {
        [DataMember]
        private readonly long _value;

        /// <summary>
        /// 長整数値を指定してオブジェクトを初期化します。
        /// </summary>
        /// <param name="value">ID値</param>
        public DailyReminderPreferenceId(long value)
        {
            // Stores the argument as given; the struct never alters it afterwards.
            this._value = value;
        }

        /// <summary>
        /// 長整数値である識別子を取り出します。
        /// </summary>
        public static long UnsafeGetValue(DailyReminderPreferenceId id) => id._value;
        long IObjectId<long>.UnsafeGetValue() => UnsafeGetValue(this);

        public override bool Equals(object obj)
        {
            // Returns false for null or for a boxed value of another type, even if it wraps the
            // same number.
            return obj is DailyReminderPreferenceId id && Equals(id);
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
            // Example: value 5 yields DailyReminderPreferenceId(5); value 0 yields
            // DailyReminderPreferenceId(?).
            return _value != 0
                ? $"DailyReminderPreferenceId({_value})"
                : "DailyReminderPreferenceId(?)";
        }

        /// <summary>
        /// Ascending order follows the long: -1, 0, 3.
        /// </summary>
        int IComparable<DailyReminderPreferenceId>.CompareTo(DailyReminderPreferenceId other) => _value.CompareTo(other._value);

        public bool Equals(DailyReminderPreferenceId other)
        {
            return _value == other._value;
        }
    }
}
