/*
 * Wraps a long as a typed ID that equates, hashes and orders by that long alone; a value of zero
 * prints as a question mark instead of a number.
 */
using System;
using System.Runtime.Serialization;

namespace Garvivik.Shared
{
	/// <summary>
	/// Typed long ID; the private field is a DataMember so that DataContract serialization keeps
	/// it.
	/// </summary>
	[DataContract]
	public struct UserClientDeviceInformationMetricsId : IObjectId<long>, IComparable<UserClientDeviceInformationMetricsId>, IEquatable<UserClientDeviceInformationMetricsId>
	{
		[DataMember]
		private readonly long _value;

		public UserClientDeviceInformationMetricsId(long value)
		{
			_value = value;
		}

		public static long UnsafeGetValue(UserClientDeviceInformationMetricsId id) => id._value;
		/// <summary>
		/// This explicit interface member forwards to the static accessor, so code holding only an
		/// IObjectId&lt;long&gt; still reaches the raw value.
		/// </summary>
		long IObjectId<long>.UnsafeGetValue() => UnsafeGetValue(this);

		public override bool Equals(object obj) => obj is UserClientDeviceInformationMetricsId other && Equals(other);

		public override int GetHashCode() => _value.GetHashCode();

		/// <summary>
		/// For example, value 5 prints UserClientDeviceInformationMetricsId(5), while value 0
		/// prints UserClientDeviceInformationMetricsId(?).
		/// </summary>
		public override string ToString() => _value != 0 ? $"UserClientDeviceInformationMetricsId({_value})" : "UserClientDeviceInformationMetricsId(?)";

		/// <summary>
		/// Because this is explicit, CompareTo is reachable only through IComparable; order follows
		/// the raw long, so 3 sorts before 7.
		/// </summary>
		int IComparable<UserClientDeviceInformationMetricsId>.CompareTo(UserClientDeviceInformationMetricsId other) => _value.CompareTo(other._value);

		public bool Equals(UserClientDeviceInformationMetricsId other) => _value == other._value;
	}
}
