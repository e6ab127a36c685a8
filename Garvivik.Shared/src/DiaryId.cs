/*
 * Wraps a long in its own identifier struct; value equality, hashing and ordering come from that
 * long, and DataContract serialization writes only the private field.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Garvivik.Shared
{
    [DataContract]
    [DebuggerDisplay("{ToString()}")]
    public readonly struct DiaryId : IObjectId<long>, IObjectId, IComparable<DiaryId>, IEquatable<DiaryId>
    {
        /// <summary>
        /// The whole state of the struct; default(DiaryId) holds 0.
        /// </summary>
        [DataMember]
        private readonly long _value;

        /// <summary>
        /// 長整数値を指定してオブジェクトを初期化します。
        /// </summary>
        /// <param name="value">ID値</param>
        public DiaryId(long value)
        {
            this._value = value;
        }

        /// <summary>
        /// 長整数値である識別子を取り出します。
        /// </summary>
        public static long UnsafeGetValue(DiaryId id) => id._value;
        /// <summary>
        /// Exposes the number to code that only knows IObjectId&lt;long&gt;.
        /// </summary>
        long IObjectId<long>.UnsafeGetValue() => UnsafeGetValue(this);

        public override bool Equals(object obj)
        {
            return obj is DiaryId id && Equals(id);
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
                ? $"DiaryId({_value})"
                : "DiaryId(?)";
        }

        /// <summary>
        /// Explicit, so sorting goes through IComparable&lt;DiaryId&gt;, for example via
        /// Comparer&lt;DiaryId&gt;.Default.
        /// </summary>
        int IComparable<DiaryId>.CompareTo(DiaryId other) => _value.CompareTo(other._value);

        public bool Equals(DiaryId other)
        {
            // Direct long comparison with no boxing.
            return _value == other._value;
        }
    }
}
