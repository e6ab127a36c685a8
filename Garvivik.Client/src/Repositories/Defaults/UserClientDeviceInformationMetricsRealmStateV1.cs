/*
 * Keeps nullable timestamps for the user client, device information kind and value fields of one
 * device-information metrics record, keyed by its id.
 */
using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;


[Preserve(AllMembers = true)]
public class UserClientDeviceInformationMetricsRealmStateV1 : RealmObject, IUserDataRealmStateObject
{
    /// <summary>
    /// As the primary key, it is unique per realm.
    /// </summary>
    [PrimaryKey]
    [DoNotNotify]
    public long UserClientDeviceInformationMetricsId { get; set; }

    [DoNotNotify]
    public DateTimeOffset? UserClientIdUpdatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset? DeviceInformationKindUpdatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset? ValueUpdatedAt { get; set; }
}
