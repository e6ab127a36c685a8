/*
 * Records a single int statistic for a user client as a Realm row that carries a Month timestamp
 * and a Kind code. The row is keyed by its own local id and has an optional server id.
 */
using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

[Realms.Preserve(AllMembers = true, Conditional = false)]
public class UserClientStatisticsRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<UserClientStatisticsRealmObjectV1>, ISyncRealmObject
{
    [PrimaryKey, DoNotNotify]
    public long UserClientStatisticsId { get; set; }
    [DoNotNotify]
    public long? ServerUserClientStatisticsId { get; set; }
    /// <summary>
    /// UserClientId is not the key here, so one client can own many statistics rows.
    /// </summary>
    [DoNotNotify]
    public long UserClientId { get; set; }
    [DoNotNotify]
    public DateTimeOffset Month { get; set; }
    [DoNotNotify]
    public int Kind { get; set; }
    [DoNotNotify]
    public int Value { get; set; }
    [DoNotNotify]
    public DateTimeOffset ClientCreatedAt { get; set; }
    [DoNotNotify]
    public DateTimeOffset ClientUpdatedAt { get; set; }
    [DoNotNotify]
    public DateTimeOffset? ClientDeletedAt { get; set; }
    [DoNotNotify]
    public int SynchronizationState { get; set; }
    long IUserDataRealmObject.PrimaryId => this.UserClientStatisticsId;
}
