/*
 * Strongly typed long identifier: two instances are equal exactly when their wrapped values are
 * equal, the hash is the long's own hash, and sorting follows the numeric order of the value.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Garvivik.Shared
{
    [DataContract]
    [DebuggerDisplay("{ToString()}")]
    public readonly struct AnomalyRoutineReminderId : IObjectId<long>, IObjectId, IComparable<AnomalyRoutineReminderId>, IEquatable<AnomalyRoutineReminderId>
    {
        [DataMember]
        private readonly long _value;

        /// <summary>
        /// 長整数値を指定してオブジェクトを初期化します。
        /// </summary>
        /// <param name="value">ID値</param>
        public AnomalyRoutineReminderId(long value)
        {
            this._value = value;
        }

        /// <summary>
        /// 長整数値である識別子を取り出します。
        /// </summary>
        public static long UnsafeGetValue(AnomalyRoutineReminderId id) => id._value;
        long IObjectId<long>.UnsafeGetValue() => UnsafeGetValue(this);

        public override bool Equals(object obj)
        {
            // A boxed value of any other type, including a different id struct holding the same
            // number, compares unequal.
            return obj is AnomalyRoutineReminderId id && Equals(id);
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
                ? $"AnomalyRoutineReminderId({_value})"
                : "AnomalyRoutineReminderId(?)";
        }

        /// <summary>
        /// Implemented explicitly, so a direct CompareTo call needs an
        /// IComparable&lt;AnomalyRoutineReminderId&gt; cast; Comparer&lt;T&gt;.Default and sorted
        /// collections use it through the interface.
        /// </summary>
        int IComparable<AnomalyRoutineReminderId>.CompareTo(AnomalyRoutineReminderId other) => _value.CompareTo(other._value);

        public bool Equals(AnomalyRoutineReminderId other)
        {
            return _value == other._value;
        }
    }
}
