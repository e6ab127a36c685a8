/*
 * Stores one history entry that pairs a user with a calendar ID and a schedule ID, as a Realm
 * object. It holds a local long key, an optional server ID, client created, updated and deleted
 * times, and an integer sync state.
 */
using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

[Preserve(AllMembers = true, Conditional = false)]
public class UserScheduleHistoryRealmObjectV1 : RealmObject, IUserDataRealmObject,
    IIdComparable<UserScheduleHistoryRealmObjectV1>, ISyncRealmObject
{
    [PrimaryKey]
    [DoNotNotify]
    public long UserScheduleHistoryId { get; set; }

    [DoNotNotify]
    public long? ServerUserScheduleHistoryId { get; set; }

    [DoNotNotify]
    public int UserId { get; set; }

    [DoNotNotify]
    public long CalendarId { get; set; }

    [DoNotNotify]
    public long ScheduleId { get; set; }

    [DoNotNotify]
    public DateTimeOffset ClientCreatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset ClientUpdatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset? ClientDeletedAt { get; set; }

    [DoNotNotify]
    public int SynchronizationState { get; set; }

    /// <summary>
    /// The interface sees the local key, so code written against IUserDataRealmObject never reads
    /// ServerUserScheduleHistoryId.
    /// </summary>
    long IUserDataRealmObject.PrimaryId => UserScheduleHistoryId;
}
