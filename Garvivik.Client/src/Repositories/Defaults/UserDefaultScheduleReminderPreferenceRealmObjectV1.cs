/*
 * Persists a user's default schedule reminder margin as a Realm object. It has a local long key,
 * an optional server id, client timestamps and a synchronization state. PrimaryId exposes the
 * local key to user-data code.
 */
using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

public class UserDefaultScheduleReminderPreferenceRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<UserDefaultScheduleReminderPreferenceRealmObjectV1>, ISyncRealmObject
{
    [PrimaryKey]
    [Preserve, DoNotNotify]
    public long UserDefaultScheduleReminderPreferenceId { get; set; }

    [Preserve, DoNotNotify]
    public long? ServerUserDefaultScheduleReminderPreferenceId { get; set; }

    [Preserve, DoNotNotify]
    public int UserId { get; set; }

    /// <summary>
    /// Stored as a plain int with no range check here, so zero or negative minutes are kept as
    /// written.
    /// </summary>
    [Preserve, DoNotNotify]
    public int MarginMinutes { get; set; }

    [Preserve, DoNotNotify]
    public DateTimeOffset ClientCreatedAt { get; set; }

    [Preserve, DoNotNotify]
    public DateTimeOffset ClientUpdatedAt { get; set; }

    [Preserve, DoNotNotify]
    public DateTimeOffset? ClientDeletedAt { get; set; }

    [Preserve, DoNotNotify]
    public int SynchronizationState { get; set; }

    long IUserDataRealmObject.PrimaryId => UserDefaultScheduleReminderPreferenceId;
}
