/*
 * Persists one user's default calendar label preference as a Realm object. It holds a local long
 * primary key, an optional server id, the user, an integer target, the chosen label definition id,
 * client timestamps and an integer synchronization state. The explicit PrimaryId lets shared
 * user-data code read the local key.
 */
using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

public class UserDefaultCalendarLabelDefinitionPreferenceRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<UserDefaultCalendarLabelDefinitionPreferenceRealmObjectV1>, ISyncRealmObject
{
    /// <summary>
    /// Realm keeps this key unique per object type, so adding another object with the same value
    /// throws unless the write is done as an update.
    /// </summary>
    [PrimaryKey]
    [Preserve, DoNotNotify]
    public long UserDefaultCalendarLabelDefinitionPreferenceId { get; set; }

    [Preserve, DoNotNotify]
    public long? ServerUserDefaultCalendarLabelDefinitionPreferenceId { get; set; }

    [Preserve, DoNotNotify]
    public int UserId { get; set; }

    [Preserve, DoNotNotify]
    public int DefaultCalendarLabelTarget { get; set; }

    [Preserve, DoNotNotify]
    public long CalendarLabelDefinitionId { get; set; }

    [Preserve, DoNotNotify]
    public bool IsActive { get; set; }

    [Preserve, DoNotNotify]
    public DateTimeOffset ClientCreatedAt { get; set; }

    [Preserve, DoNotNotify]
    public DateTimeOffset ClientUpdatedAt { get; set; }

    [Preserve, DoNotNotify]
    public DateTimeOffset? ClientDeletedAt { get; set; }

    [Preserve, DoNotNotify]
    public int SynchronizationState { get; set; }

    long IUserDataRealmObject.PrimaryId => UserDefaultCalendarLabelDefinitionPreferenceId;
}
