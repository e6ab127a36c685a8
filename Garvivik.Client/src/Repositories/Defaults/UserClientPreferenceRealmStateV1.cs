/*
 * Holds nullable timestamps for eight preference fields of one user client, keyed by UserClientId.
 * UserClientRealmStateV1 uses the same key name and type, so one client id can have an object in
 * each class, and each object is stored and queried on its own.
 */
using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;


[Preserve(AllMembers = true)]
public class UserClientPreferenceRealmStateV1 : RealmObject, IUserDataRealmStateObject
{
    [PrimaryKey]
    [DoNotNotify]
    public long UserClientId { get; set; }

    [DoNotNotify]
    public DateTimeOffset? ThemeIdUpdatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset? AnnouncementEnabledUpdatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset? PromotionEnabledUpdatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset? PasscodeEnabledUpdatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset? CalendarBandSizeUpdatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset? AttributesUpdatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset? BiometricLockStatusUpdatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset? CalendarDrawerTypeUpdatedAt { get; set; }
}
