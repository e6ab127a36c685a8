/*
 * Stores a user's display preference for one routine family, with an optional colour and an
 * optional star flag, as a Realm object. It has a local long key, an optional server ID, client
 * created, updated and deleted times, and an integer sync state.
 */
using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

[Preserve(AllMembers = true, Conditional = false)]
public class UserRoutineFamilyPreferenceRealmObjectV1 : RealmObject, IUserDataRealmObject,
    IIdComparable<UserRoutineFamilyPreferenceRealmObjectV1>, ISyncRealmObject
{
    [PrimaryKey]
    [DoNotNotify]
    public long UserRoutineFamilyPreferenceId { get; set; }

    [DoNotNotify]
    public long? ServerUserRoutineFamilyPreferenceId { get; set; }

    [DoNotNotify]
    public int UserId { get; set; }

    /// <summary>
    /// The family type is kept as a raw int, not as an enum.
    /// </summary>
    [DoNotNotify]
    public int RoutineFamilyType { get; set; }

    [DoNotNotify]
    public long RoutineFamilyId { get; set; }

    /// <summary>
    /// Color and IsStarred are nullable independently, so either can stay unset while the other
    /// holds a value.
    /// </summary>
    [DoNotNotify]
    public int? Color { get; set; }

    [DoNotNotify]
    public bool? IsStarred { get; set; }

    [DoNotNotify]
    public DateTimeOffset ClientCreatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset ClientUpdatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset? ClientDeletedAt { get; set; }

    [DoNotNotify]
    public int SynchronizationState { get; set; }

    long IUserDataRealmObject.PrimaryId => UserRoutineFamilyPreferenceId;
}
