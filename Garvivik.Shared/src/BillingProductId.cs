/*
 * Three readonly structs each wrap a single string so these three kinds of string value stay
 * distinct types. Equality uses string ==, which is ordinal and case-sensitive, and two null
 * values count as equal. Only the first struct carries DataContract and DebuggerDisplay and offers
 * an instance accessor besides the static one.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Garvivik.Shared
{
    /// <summary>
    /// アプリ内課金における商品IDを表す構造体です。
    /// </summary>
    [DataContract]
    [DebuggerDisplay("{ToString()}")]
    public readonly struct BillingProductId : IEquatable<BillingProductId>
    {
        /// <summary>
        /// A default instance holds null here.
        /// </summary>
        [DataMember]
        private readonly string _value;

        /// <summary>
        /// 値を指定してオブジェクトを初期化します。
        /// </summary>
        /// <param name="value">ID値</param>
        public BillingProductId(string value)
        {
            // The string is stored as given; null and empty values are not rejected.
            _value = value;
        }

        public static string UnsafeGetValue(BillingProductId id) => id._value;

        public string UnsafeGetValue() => _value;

        public override bool Equals(object obj)
        {
            return obj is BillingProductId id && Equals(id);
        }

        public override int GetHashCode()
        {
            // Calls GetHashCode on the string, so it needs a non-null value; a default instance
            // would throw NullReferenceException here.
            return _value.GetHashCode();
        }

        /// <summary>
        /// デバッグ向けの識別可能な文字列表現を返します。
        /// </summary>
        public override string ToString()
        {
            // Null prints as a question mark; an empty string prints as empty parentheses.
            return _value != null ? $"BillingProductId({_value})" : "BillingProductId(?)";
        }

        // note: 以下は net461 未満のための明示実装

        public bool Equals(BillingProductId other)
        {
            // Example: "abc" and "ABC" are unequal, while two default instances are equal because
            // null == null is true.
            return _value == other._value;
        }
    }

    /// <summary>
    /// アプリ内課金におけるレシートを表す構造体です。
    /// </summary>
    public readonly struct BillingReceipt : IEquatable<BillingReceipt> // note: not DebuggerDisplay
    {
        [DataMember]
        private readonly string _value;

        /// <summary>
        /// 値を指定してオブジェクトを初期化します。
        /// </summary>
        /// <param name="value">ID値</param>
        public BillingReceipt(string value)
        {
            _value = value;
        }

        /// <summary>
        /// Static accessor only; this struct has no instance UnsafeGetValue.
        /// </summary>
        public static string UnsafeGetValue(BillingReceipt id) => id._value;

        public override bool Equals(object obj)
        {
            return obj is BillingReceipt id && Equals(id);
        }

        public override int GetHashCode()
        {
            // Same precondition as the product id: the wrapped string must not be null.
            return _value.GetHashCode();
        }

        /// <summary>
        /// デバッグ向けの識別可能な文字列表現を返します。
        /// </summary>
        public override string ToString()
        {
            // The full receipt string is embedded in the result, so its length follows the stored
            // value.
            return _value != null ? $"BillingReceipt({_value})" : "BillingReceipt(?)";
        }

        // note: 以下は net461 未満のための明示実装

        public bool Equals(BillingReceipt other)
        {
            return _value == other._value;
        }
    }

    /// <summary>
    /// アプリ内課金におけるトランザクションIDを表す構造体です。
    /// </summary>
    public readonly struct BillingTransactionId : IEquatable<BillingTransactionId> // note: not DebuggerDisplay
    {
        [DataMember]
        private readonly string _value;

        /// <summary>
        /// 値を指定してオブジェクトを初期化します。
        /// </summary>
        /// <param name="value">ID値</param>
        public BillingTransactionId(string value)
        {
            _value = value;
        }

        public static string UnsafeGetValue(BillingTransactionId id) => id._value;

        public override bool Equals(object obj)
        {
            // A BillingProductId or BillingReceipt holding the same text is not equal to this
            // type.
            return obj is BillingTransactionId id && Equals(id);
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
            return _value != null ? $"BillingTransactionId({_value})" : "BillingTransactionId(?)";
        }

        // note: 以下は net461 未満のための明示実装

        public bool Equals(BillingTransactionId other)
        {
            return _value == other._value;
        }
    }
}
