/*
 * Stores a user's account record as a Realm object keyed by the integer user ID, with email,
 * names, registration type, ad flag and client timestamps; unlike the neighbouring records it has
 * no server ID or synchronization state.
 */
using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

[Preserve(AllMembers = true, Conditional = false)]
public class UserRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<UserRealmObjectV1>
{
    [PrimaryKey]
    [DoNotNotify]
    public int UserId { get; set; }

    /// <summary>
    /// The null! initialiser only silences nullable warnings, so the property holds null until it
    /// is assigned.
    /// </summary>
    [DoNotNotify]
    public string EmailAddress { get; set; } = null!;

    [DoNotNotify]
    public string ScreenName { get; set; } = null!;

    [DoNotNotify]
    public string Name { get; set; } = null!;

    [DoNotNotify]
    public int RegistrationType { get; set; }

    [DoNotNotify]
    public bool IsAdHidden { get; set; }

    [DoNotNotify]
    public DateTimeOffset? EmailAddressVerifiedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset ClientCreatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset ClientUpdatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset? ClientDeletedAt { get; set; }

    /// <summary>
    /// The int key is widened to long to meet the shared PrimaryId contract.
    /// </summary>
    long IUserDataRealmObject.PrimaryId => UserId;
}
