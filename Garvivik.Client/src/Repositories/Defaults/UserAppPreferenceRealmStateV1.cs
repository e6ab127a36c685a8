/*
 * Keeps nullable timestamps for three app-preference fields of one user, keyed by that user's id.
 */
using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;


[Preserve(AllMembers = true)]
public class UserAppPreferenceRealmStateV1 : RealmObject, IUserDataRealmStateObject
{
    /// <summary>
    /// This key is an int, while every other state object shown here uses a long key.
    /// </summary>
    [PrimaryKey]
    [DoNotNotify]
    public int UserId { get; set; }

    [DoNotNotify]
    public DateTimeOffset? BadgeTypeUpdatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset? ShowOSCalendarUpdatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset? NoteSortTypeUpdatedAt { get; set; }
}
