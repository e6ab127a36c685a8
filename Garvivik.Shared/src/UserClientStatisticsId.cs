/*
 * Wraps a long as a typed statistics identifier whose equality, hash and ordering all depend only
 * on that number.
 */
using System;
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

    public UserClientStatisticsId(long value)
    {
        _value = value;
    }

    /// <summary>
    /// Static accessor for the raw long; the explicit interface member below forwards to it.
    /// </summary>
    public static long UnsafeGetValue(UserClientStatisticsId id) => id._value;
    long IObjectId<long>.UnsafeGetValue() => UnsafeGetValue(this);

    /// <summary>
    /// Null or any boxed value of another type is unequal.
    /// </summary>
    public override bool Equals(object obj) => obj is UserClientStatisticsId other && Equals(other);

    public override int GetHashCode() => _value.GetHashCode();

    /// <summary>
    /// Zero prints as a question mark, e.g. 0 gives "UserClientStatisticsId(?)" while 42 gives
    /// "UserClientStatisticsId(42)".
    /// </summary>
    public override string ToString() => _value != 0 ? $"UserClientStatisticsId({_value})" : "UserClientStatisticsId(?)";

    /// <summary>
    /// Explicit implementation, so ordering by the long is reachable only through an
    /// IComparable&lt;UserClientStatisticsId&gt; reference.
    /// </summary>
    int IComparable<UserClientStatisticsId>.CompareTo(UserClientStatisticsId other) => _value.CompareTo(other._value);

    public bool Equals(UserClientStatisticsId other) => _value == other._value;
}
