/*
 * Gives this identifier its own value type around a long, so the compiler rejects passing another
 * kind of id where this one is expected; equality, hashing and ordering all use the wrapped
 * number.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Garvivik.Shared
{
    [DataContract]
    [DebuggerDisplay("{ToString()}")]
    public readonly struct AttachmentFileId : IObjectId<long>, IObjectId, IComparable<AttachmentFileId>, IEquatable<AttachmentFileId>
    {
        /// <summary>
        /// Marked DataMember so DataContractSerializer writes the private field; it is the struct's
        /// whole state.
        /// </summary>
        [DataMember]
        private readonly long _value;

        /// <summary>
        /// 長整数値を指定してオブジェクトを初期化します。
        /// </summary>
        /// <param name="value">ID値</param>
        public AttachmentFileId(long value)
        {
            this._value = value;
        }

        /// <summary>
        /// 長整数値である識別子を取り出します。
        /// </summary>
        public static long UnsafeGetValue(AttachmentFileId id) => id._value;
        long IObjectId<long>.UnsafeGetValue() => UnsafeGetValue(this);

        public override bool Equals(object obj)
        {
            return obj is AttachmentFileId id && Equals(id);
        }

        public override int GetHashCode()
        {
            // Equal values give equal hashes, which keeps the struct usable as a dictionary key.
            return _value.GetHashCode();
        }

        /// <summary>
        /// デバッグ向けの識別可能な文字列表現を返します。
        /// </summary>
        public override string ToString()
        {
            return _value != 0
                ? $"AttachmentFileId({_value})"
                : "AttachmentFileId(?)";
        }

        /// <summary>
        /// Ordering is plain numeric: 3 sorts before 10, and negative values sort before zero.
        /// </summary>
        int IComparable<AttachmentFileId>.CompareTo(AttachmentFileId other) => _value.CompareTo(other._value);

        public bool Equals(AttachmentFileId other)
        {
            return _value == other._value;
        }
    }
}
