using System;

namespace Garvivik.Shared
{
	/// <summary>
	/// Token carried between sign-in steps; equality is by the wrapped string.
	/// </summary>
	public struct LoginTemporaryEntryToken : IEquatable<LoginTemporaryEntryToken>
	{
		private readonly string _value;
	}
}
