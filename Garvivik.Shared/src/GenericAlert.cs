/*
 * Holds an alert identifier and an alert token as DataContract value types. Equality is decided by
 * the wrapped value alone.
 */
using System;
using System.Runtime.Serialization;

namespace Garvivik.Shared
{
    [DataContract]
    public readonly struct GenericAlertId : IEquatable<GenericAlertId>, IComparable<GenericAlertId>
    {
        /// <summary>
        /// Marked [DataMember], so DataContractSerializer reads and writes this private readonly
        /// field directly.
        /// </summary>
        [DataMember] private readonly int _value;

        public GenericAlertId(int value)
        {
            _value = value;
        }

        public override bool Equals(object obj) =>
            obj is GenericAlertId value ? Equals(value) : false;

        public override int GetHashCode() => _value.GetHashCode();
        public override string ToString() => $"GenericAlertId({_value})";
        /// <summary>
        /// Implemented explicitly, so ordering works only through
        /// IComparable&lt;GenericAlertId&gt;, for example in sorted collections.
        /// </summary>
        int IComparable<GenericAlertId>.CompareTo(GenericAlertId other) => _value.CompareTo(other._value);
        public bool Equals(GenericAlertId other) => _value == other._value;
    }

    [DataContract]
    public readonly struct GenericAlertToken : IEquatable<GenericAlertToken>
    {
        [DataMember] private readonly string? _value;

        public GenericAlertToken(string value)
        {
            _value = value;
        }

        public override string ToString() => "GenericAlertToken (" + _value + ")";

        /// <summary>
        /// Uses ordinal string equality. A default token and one built from null are equal.
        /// </summary>
        public bool Equals(GenericAlertToken other) => string.Equals(_value, other._value);

        public override bool Equals(object? obj) =>
            obj is null ? false : (obj is GenericAlertToken other ? Equals(other) : false);

        /// <summary>
        /// A null value hashes to 0, which matches the null-equals-null rule in Equals.
        /// </summary>
        public override int GetHashCode() => _value?.GetHashCode() ?? 0;
    }
}
