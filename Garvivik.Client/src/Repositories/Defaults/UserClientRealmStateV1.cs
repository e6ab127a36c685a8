/*
 * Holds nullable timestamps for the user, token, device, OS, app version and push token fields of
 * one user client, keyed by UserClientId. Each field has its own stamp, so setting one leaves the
 * others unchanged, nulls included.
 */
using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;


[Preserve(AllMembers = true)]
public class UserClientRealmStateV1 : RealmObject, IUserDataRealmStateObject
{
    [PrimaryKey]
    [DoNotNotify]
    public long UserClientId { get; set; }

    [DoNotNotify]
    public DateTimeOffset? UserIdUpdatedAt { get; set; }

    /// <summary>
    /// Only the time is kept here, not the token value.
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset? ClientAuthenticationTokenUpdatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset? DeviceTypeUpdatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset? DeviceAttributeUpdatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset? DeviceNameUpdatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset? OSUpdatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset? OSVersionUpdatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset? AppVersionUpdatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset? PushNotificationTokenUpdatedAt { get; set; }
}
