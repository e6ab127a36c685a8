/*
 * Persists a user client's device and authentication details as a Realm object keyed by
 * UserClientId. The strings marked Required cannot hold null, so they must be set before the
 * object is added to a Realm. PushNotificationToken is the one string that may be null, and
 * PrimaryId exposes the key through IUserDataRealmObject.
 */
using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

[Realms.Preserve(AllMembers = true, Conditional = false)]
public class UserClientRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<UserClientRealmObjectV1>, ISyncRealmObject
{
    [PrimaryKey, DoNotNotify]
    public long UserClientId { get; set; }
    [DoNotNotify]
    public int UserId { get; set; }
    [Required, DoNotNotify]
    public string ClientAuthenticationToken { get; set; }
    [DoNotNotify]
    public int DeviceType { get; set; }
    [DoNotNotify]
    public int DeviceAttribute { get; set; }
    [Required, DoNotNotify]
    public string DeviceName { get; set; }
    [Required, DoNotNotify]
    public string OS { get; set; }
    [Required, DoNotNotify]
    public string OSVersion { get; set; }
    [Required, DoNotNotify]
    public string AppVersion { get; set; }
    /// <summary>
    /// Without Required and with a nullable type, Realm treats this string as optional, so null is
    /// a valid stored value.
    /// </summary>
    [DoNotNotify]
    public string? PushNotificationToken { get; set; }
    [DoNotNotify]
    public DateTimeOffset ClientCreatedAt { get; set; }
    [DoNotNotify]
    public DateTimeOffset ClientUpdatedAt { get; set; }
    [DoNotNotify]
    public DateTimeOffset? ClientDeletedAt { get; set; }
    [DoNotNotify]
    public int SynchronizationState { get; set; }
    long IUserDataRealmObject.PrimaryId => this.UserClientId;
}
