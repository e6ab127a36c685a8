/*
 * Stores a user's reference to an object, identified by an integer type code and a long object ID,
 * as a Realm object with local and optional server keys and client timestamps.
 */
using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

/// <summary>
/// Unlike its neighbours, this class does not implement ISyncRealmObject and has no
/// SynchronizationState property.
/// </summary>
[Preserve(AllMembers = true, Conditional = false)]
public class UserSpecialObjectReferenceRealmObjectV1 : RealmObject, IUserDataRealmObject,
    IIdComparable<UserSpecialObjectReferenceRealmObjectV1>
{
    [PrimaryKey]
    [DoNotNotify]
    public long UserSpecialObjectReferenceId { get; set; }

    [DoNotNotify]
    public long? ServerUserSpecialObjectReferenceId { get; set; }

    [DoNotNotify]
    public int UserId { get; set; }

    [DoNotNotify]
    public int ObjectReferenceType { get; set; }

    [DoNotNotify]
    public long ObjectId { get; set; }

    [DoNotNotify]
    public DateTimeOffset ClientCreatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset ClientUpdatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset? ClientDeletedAt { get; set; }

    long IUserDataRealmObject.PrimaryId => UserSpecialObjectReferenceId;
}
