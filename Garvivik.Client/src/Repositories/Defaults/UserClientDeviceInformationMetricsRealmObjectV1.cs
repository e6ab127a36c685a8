/*
 * Persists one device information value for a user client as a Realm row, keyed by a local long id
 * with a separate nullable server id. The explicit PrimaryId lets code working through
 * IUserDataRealmObject read that key.
 */
using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

/// <summary>
/// Preserve with Conditional set to false keeps every member through linking, so the Realm schema
/// does not lose properties.
/// </summary>
[Realms.Preserve(AllMembers = true, Conditional = false)]
public class UserClientDeviceInformationMetricsRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<UserClientDeviceInformationMetricsRealmObjectV1>, ISyncRealmObject
{
    [PrimaryKey, DoNotNotify]
    public long UserClientDeviceInformationMetricsId { get; set; }
    [DoNotNotify]
    public long? ServerUserClientDeviceInformationMetricsId { get; set; }
    [DoNotNotify]
    public long UserClientId { get; set; }
    [DoNotNotify]
    public int DeviceInformationKind { get; set; }
    /// <summary>
    /// Required keeps Value non-null in the Realm schema, so assigning null fails instead of being
    /// stored.
    /// </summary>
    [Required, DoNotNotify]
    public string Value { get; set; }
    [DoNotNotify]
    public DateTimeOffset ClientCreatedAt { get; set; }
    [DoNotNotify]
    public DateTimeOffset ClientUpdatedAt { get; set; }
    [DoNotNotify]
    public DateTimeOffset? ClientDeletedAt { get; set; }
    [DoNotNotify]
    public int SynchronizationState { get; set; }
    long IUserDataRealmObject.PrimaryId => this.UserClientDeviceInformationMetricsId;
}
