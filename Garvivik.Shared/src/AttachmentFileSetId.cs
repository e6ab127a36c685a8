/*
 * Holds one long as an identifier with value semantics; as a readonly struct with a single field
 * it copies cheaply, and default(AttachmentFileSetId) stands for the value 0.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Garvivik.Shared
{
    [DataContract]
    [DebuggerDisplay("{ToString()}")]
    public readonly struct AttachmentFileSetId : IObjectId<long>, IObjectId, IComparable<AttachmentFileSetId>, IEquatable<AttachmentFileSetId>
    {
        [DataMember]
        private readonly long _value;

        /// <summary>
        /// 長整数値を指定してオブジェクトを初期化します。
        /// </summary>
        /// <param name="value">ID値</param>
        public AttachmentFileSetId(long value)
        {
            // No range check: any long, including 0 and negatives, is stored as is.
            this._value = value;
        }

        /// <summary>
        /// 長整数値である識別子を取り出します。
        /// </summary>
        public static long UnsafeGetValue(AttachmentFileSetId id) => id._value;
        /// <summary>
        /// Lets code working with IObjectId&lt;long&gt; read the number without knowing the
        /// concrete id type.
        /// </summary>
        long IObjectId<long>.UnsafeGetValue() => UnsafeGetValue(this);

        public override bool Equals(object obj)
        {
            return obj is AttachmentFileSetId id && Equals(id);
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
            // Used by the DebuggerDisplay attribute; a zero value shows as a question mark.
            return _value != 0
                ? $"AttachmentFileSetId({_value})"
                : "AttachmentFileSetId(?)";
        }

        int IComparable<AttachmentFileSetId>.CompareTo(AttachmentFileSetId other) => _value.CompareTo(other._value);

        public bool Equals(AttachmentFileSetId other)
        {
            return _value == other._value;
        }
    }
}
