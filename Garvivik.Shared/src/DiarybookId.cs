/*
 * Typed identifier over a long that keeps this kind of id apart from others at compile time while
 * comparing, hashing and ordering exactly like the underlying number.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Garvivik.Shared
{
    [DataContract]
    [DebuggerDisplay("{ToString()}")]
    public readonly struct DiarybookId : IObjectId<long>, IObjectId, IComparable<DiarybookId>, IEquatable<DiarybookId>
    {
        [DataMember]
        private readonly long _value;

        /// <summary>
        /// 長整数値を指定してオブジェクトを初期化します。
        /// </summary>
        /// <param name="value">ID値</param>
        public DiarybookId(long value)
        {
            // Any long is accepted, including 0, which also results from default(DiarybookId).
            this._value = value;
        }

        /// <summary>
        /// 長整数値である識別子を取り出します。
        /// </summary>
        public static long UnsafeGetValue(DiarybookId id) => id._value;
        long IObjectId<long>.UnsafeGetValue() => UnsafeGetValue(this);

        public override bool Equals(object obj)
        {
            // Boxed values of other types, or null, give false.
            return obj is DiarybookId id && Equals(id);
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
            // Example: new DiarybookId(9) displays DiarybookId(9); a zero value displays
            // DiarybookId(?).
            return _value != 0
                ? $"DiarybookId({_value})"
                : "DiarybookId(?)";
        }

        /// <summary>
        /// Numeric order, so 2 sorts before 15.
        /// </summary>
        int IComparable<DiarybookId>.CompareTo(DiarybookId other) => _value.CompareTo(other._value);

        public bool Equals(DiarybookId other)
        {
            return _value == other._value;
        }
    }
}
