/*
 * Stores when a user last used a given stamp, as a Realm object with a local long key, an optional
 * server ID, client created, updated and deleted times and an integer sync state.
 */
using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

[Preserve(AllMembers = true, Conditional = false)]
public class UserStampHistoryRealmObjectV1 : RealmObject, IUserDataRealmObject,
    IIdComparable<UserStampHistoryRealmObjectV1>, ISyncRealmObject
{
    [PrimaryKey]
    [DoNotNotify]
    public long UserStampHistoryId { get; set; }

    [DoNotNotify]
    public long? ServerUserStampHistoryId { get; set; }

    [DoNotNotify]
    public int UserId { get; set; }

    [DoNotNotify]
    public int StampId { get; set; }

    /// <summary>
    /// LastUsedAt is non-nullable, unlike ClientDeletedAt, so every entry holds a value, which is
    /// DateTimeOffset's default if it is never set.
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset LastUsedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset ClientCreatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset ClientUpdatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset? ClientDeletedAt { get; set; }

    [DoNotNotify]
    public int SynchronizationState { get; set; }

    long IUserDataRealmObject.PrimaryId => UserStampHistoryId;
}
