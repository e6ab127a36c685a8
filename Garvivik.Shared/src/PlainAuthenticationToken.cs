/*
 * Wraps an authentication token string so that ToString never shows it. The raw value is read only
 * through the static UnsafeGetValue.
 */
using System;

namespace Garvivik.Shared
{
    public readonly struct PlainAuthenticationToken : IEquatable<PlainAuthenticationToken>
    {
        private readonly string? _value;

        /// <summary>
        /// False for null or empty, which includes default(PlainAuthenticationToken).
        /// </summary>
        public bool HasValue => !string.IsNullOrEmpty(_value);

        public PlainAuthenticationToken(string? value)
        {
            _value = value;
        }

        public static string? UnsafeGetValue(PlainAuthenticationToken plainAuthenticationToken)
            => plainAuthenticationToken._value;

        /// <summary>
        /// Shows only the hash code. On .NET Core string hashes are randomized for each process, so
        /// this text cannot link values between runs.
        /// </summary>
        public override string ToString() => $"AuthenticationToken (HashCode: {GetHashCode()})";
        /// <summary>
        /// Ordinal string equality; two null tokens are equal.
        /// </summary>
        public bool Equals(PlainAuthenticationToken other) => string.Equals(_value, other._value);

        public override bool Equals(object obj) =>
            obj is null ? false : (obj is PlainAuthenticationToken other ? Equals(other) : false);

        /// <summary>
        /// A null value hashes to 0, which matches the null-equals-null rule in Equals.
        /// </summary>
        public override int GetHashCode() => _value?.GetHashCode() ?? 0;
    }
}
