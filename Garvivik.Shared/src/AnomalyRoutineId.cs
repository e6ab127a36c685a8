/*
 * Wraps a single long as a distinct identifier type so ids of different kinds cannot be mixed;
 * equality, hashing and ordering all defer to that long, and DataContract serialization carries
 * only the private field.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Garvivik.Shared
{
    [DataContract]
    [DebuggerDisplay("{ToString()}")]
    public readonly struct AnomalyRoutineId : IObjectId<long>, IObjectId, IComparable<AnomalyRoutineId>, IEquatable<AnomalyRoutineId>
    {
        /// <summary>
        /// The only serialized member; a default instance holds 0.
        /// </summary>
        [DataMember]
        private readonly long _value;

        /// <summary>
        /// 長整数値を指定してオブジェクトを初期化します。
        /// </summary>
        /// <param name="value">ID値</param>
        public AnomalyRoutineId(long value)
        {
            this._value = value;
        }

        /// <summary>
        /// 長整数値である識別子を取り出します。
        /// </summary>
        public static long UnsafeGetValue(AnomalyRoutineId id) => id._value;
        /// <summary>
        /// Explicit interface member, reachable only through an IObjectId&lt;long&gt; reference; it
        /// forwards to the static accessor.
        /// </summary>
        long IObjectId<long>.UnsafeGetValue() => UnsafeGetValue(this);

        public override bool Equals(object obj)
        {
            return obj is AnomalyRoutineId id && Equals(id);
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
            // Zero, the value of default(AnomalyRoutineId), prints as a question mark instead of
            // the number.
            return _value != 0
                ? $"AnomalyRoutineId({_value})"
                : "AnomalyRoutineId(?)";
        }

        int IComparable<AnomalyRoutineId>.CompareTo(AnomalyRoutineId other) => _value.CompareTo(other._value);

        public bool Equals(AnomalyRoutineId other)
        {
            return _value == other._value;
        }
    }
}
