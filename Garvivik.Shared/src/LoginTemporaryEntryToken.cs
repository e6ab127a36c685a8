using System;

namespace Garvivik.Shared
{
	/// <summary>
	/// Token carried between sign-in steps; equality is by the wrapped string.
	/// </summary>
	public struct LoginTemporaryEntryToken : IEquatable<LoginTemporaryEntryToken>
	{
		private readonly string _value;

		public LoginTemporaryEntryToken(string value)
		{
			_value = value;
		}

		public static string UnsafeGetValue(LoginTemporaryEntryToken token) => token._value;

		/// <summary>
		/// Like the other tokens, shows only a hash and never the token itself.
		/// </summary>
		public override string ToString() => $"LoginTemporaryEntryToken (HashCode: {GetHashCode()})";

		public bool Equals(LoginTemporaryEntryToken other) => string.Equals(_value, other._value);

		public override bool Equals(object obj) => obj is LoginTemporaryEntryToken other && Equals(other);

		public override int GetHashCode() => _value?.GetHashCode() ?? 0;
	}
}
