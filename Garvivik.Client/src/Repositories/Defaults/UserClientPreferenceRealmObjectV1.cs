/*
 * Stores one user client's preference settings as a Realm object whose primary key is the client
 * id itself, so each client id maps to at most one row. Flags and numeric codes sit beside the
 * shared timestamp and synchronization fields, and none of them raise PropertyChanged
 * notifications.
 */
using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

[Realms.Preserve(AllMembers = true, Conditional = false)]
public class UserClientPreferenceRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<UserClientPreferenceRealmObjectV1>, ISyncRealmObject
{
    [PrimaryKey, DoNotNotify]
    public long UserClientId { get; set; }
    [DoNotNotify]
    public int ThemeId { get; set; }
    [DoNotNotify]
    public bool AnnouncementEnabled { get; set; }
    [DoNotNotify]
    public bool PromotionEnabled { get; set; }
    [DoNotNotify]
    public bool PasscodeEnabled { get; set; }
    [DoNotNotify]
    public int CalendarBandSize { get; set; }
    [DoNotNotify]
    public int Attributes { get; set; }
    [DoNotNotify]
    public int BiometricLockStatus { get; set; }
    [DoNotNotify]
    public int CalendarDrawerType { get; set; }
    [DoNotNotify]
    public DateTimeOffset ClientCreatedAt { get; set; }
    [DoNotNotify]
    public DateTimeOffset ClientUpdatedAt { get; set; }
    [DoNotNotify]
    public DateTimeOffset? ClientDeletedAt { get; set; }
    [DoNotNotify]
    public int SynchronizationState { get; set; }
    /// <summary>
    /// PrimaryId returns UserClientId here, not a separate preference id, because the client id is
    /// the key.
    /// </summary>
    long IUserDataRealmObject.PrimaryId => this.UserClientId;
}
