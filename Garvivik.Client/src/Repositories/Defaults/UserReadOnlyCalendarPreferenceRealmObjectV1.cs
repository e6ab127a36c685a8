/*
 * Stores one user's colour choice for a read-only calendar as a Realm object, with a local long
 * key, an optional server-side ID, client timestamps and an integer synchronization state.
 */
using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

[Preserve(AllMembers = true, Conditional = false)]
public class UserReadOnlyCalendarPreferenceRealmObjectV1 : RealmObject, IUserDataRealmObject,
    IIdComparable<UserReadOnlyCalendarPreferenceRealmObjectV1>, ISyncRealmObject
{
    /// <summary>
    /// Realm allows one stored object per key value, and DoNotNotify here and on each property
    /// below stops PropertyChanged weaving from adding change events.
    /// </summary>
    [PrimaryKey]
    [DoNotNotify]
    public long UserReadOnlyCalendarPreferenceId { get; set; }

    [DoNotNotify]
    public long? ServerUserReadOnlyCalendarPreferenceId { get; set; }

    [DoNotNotify]
    public int UserId { get; set; }

    [DoNotNotify]
    public long ReadOnlyCalendarId { get; set; }

    [DoNotNotify]
    public int Color { get; set; }

    [DoNotNotify]
    public DateTimeOffset ClientCreatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset ClientUpdatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset? ClientDeletedAt { get; set; }

    [DoNotNotify]
    public int SynchronizationState { get; set; }

    /// <summary>
    /// This explicit implementation exposes the local key, not the server ID, and only through an
    /// IUserDataRealmObject reference.
    /// </summary>
    long IUserDataRealmObject.PrimaryId => UserReadOnlyCalendarPreferenceId;
}
