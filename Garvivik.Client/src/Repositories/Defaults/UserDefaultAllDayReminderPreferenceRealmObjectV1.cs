/*
 * Keeps a MarginMinutes value for a user as a Realm row keyed by a local id, with a nullable
 * server counterpart, and links it by an int UserId rather than a long client id.
 */
using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

[Realms.Preserve(AllMembers = true, Conditional = false)]
public class UserDefaultAllDayReminderPreferenceRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<UserDefaultAllDayReminderPreferenceRealmObjectV1>, ISyncRealmObject
{
    [PrimaryKey, DoNotNotify]
    public long UserDefaultAllDayReminderPreferenceId { get; set; }
    [DoNotNotify]
    public long? ServerUserDefaultAllDayReminderPreferenceId { get; set; }
    /// <summary>
    /// This row refers to UserId, unlike the client-scoped records that point at a UserClientId.
    /// </summary>
    [DoNotNotify]
    public int UserId { get; set; }
    [DoNotNotify]
    public int MarginMinutes { get; set; }
    [DoNotNotify]
    public DateTimeOffset ClientCreatedAt { get; set; }
    [DoNotNotify]
    public DateTimeOffset ClientUpdatedAt { get; set; }
    [DoNotNotify]
    public DateTimeOffset? ClientDeletedAt { get; set; }
    [DoNotNotify]
    public int SynchronizationState { get; set; }
    long IUserDataRealmObject.PrimaryId => this.UserDefaultAllDayReminderPreferenceId;
}
