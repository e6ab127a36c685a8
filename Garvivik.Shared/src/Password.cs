/*
 * Wraps a password string so that it does not show up in ToString output. The raw text is
 * available only through the static UnsafeGetValue.
 */
namespace Garvivik.Shared
{
    public readonly struct Password : System.IEquatable<Password>
    {
        private readonly string? _value;

        /// <summary>
        /// False for both null and empty. A default(Password) also has no value.
        /// </summary>
        public bool HasValue => !string.IsNullOrEmpty(_value);

        public Password(string? value)
        {
            _value = value;
        }

        public static string? UnsafeGetValue(Password password) => password._value;
        /// <summary>
        /// Prints only the hash code, never the text. On .NET Core string hash codes are randomized
        /// for each process, so this output differs between runs.
        /// </summary>
        public override string ToString() => $"Password (HashCode: {GetHashCode()})";
        /// <summary>
        /// Ordinal comparison; two passwords that both hold null are equal.
        /// </summary>
        public bool Equals(Password other) => string.Equals(_value, other._value);

        public override bool Equals(object obj) =>
            obj is null ? false : (obj is Password other ? Equals(other) : false);

        public override int GetHashCode() => _value?.GetHashCode() ?? 0;
    }
}
