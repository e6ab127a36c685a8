/*
 * Stores a per-widget-kind count for a user client as a Realm row with its own local key, a
 * nullable server id and the shared timestamp and synchronization fields, none of which raise
 * PropertyChanged notifications.
 */
using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

[Realms.Preserve(AllMembers = true, Conditional = false)]
public class UserClientWidgetCountMetricsRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<UserClientWidgetCountMetricsRealmObjectV1>, ISyncRealmObject
{
    [PrimaryKey, DoNotNotify]
    public long UserClientWidgetCountMetricsId { get; set; }
    [DoNotNotify]
    public long? ServerUserClientWidgetCountMetricsId { get; set; }
    [DoNotNotify]
    public long UserClientId { get; set; }
    [DoNotNotify]
    public int WidgetKind { get; set; }
    [DoNotNotify]
    public int Count { get; set; }
    [DoNotNotify]
    public DateTimeOffset ClientCreatedAt { get; set; }
    [DoNotNotify]
    public DateTimeOffset ClientUpdatedAt { get; set; }
    [DoNotNotify]
    public DateTimeOffset? ClientDeletedAt { get; set; }
    [DoNotNotify]
    public int SynchronizationState { get; set; }
    /// <summary>
    /// The explicit implementation returns the local key, never the server id, which may be null.
    /// </summary>
    long IUserDataRealmObject.PrimaryId => this.UserClientWidgetCountMetricsId;
}
