using System.Runtime.Serialization;

namespace Garvivik.Shared;

/// <summary>
/// SyncControlJson上の統計データのID
/// </summary>
[DataContract]
public readonly partial struct UserClientStatisticsId : IObjectId<long>, IObjectId, IComparable<UserClientStatisticsId>, IEquatable<UserClientStatisticsId>
{
    /// <summary>
    /// Only the long value is a data member, so it alone is what the contract serializes.
    /// </summary>
    [DataMember]
    private readonly long _value;
}
