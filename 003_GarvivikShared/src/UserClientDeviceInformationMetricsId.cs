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
	}
}
