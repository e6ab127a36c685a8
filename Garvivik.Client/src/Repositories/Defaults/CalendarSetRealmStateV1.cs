/*
 * Stores one record per calendar set id holding nullable DateTimeOffset stamps for its user id,
 * name and attributes.
 */
using System;
using Realms;
using PropertyChanged;
using System.Linq.Expressions;

namespace Garvivik.Client.Repositories.Defaults;

#pragma warning disable 1591
#pragma warning disable 8618
#pragma warning disable 8669

[Preserve(AllMembers = true)]
public class CalendarSetRealmStateV1 : RealmObject, IUserDataRealmStateObject
{
    [PrimaryKey]
    [DoNotNotify]
    [Preserve]
    public long CalendarSetId { get; set; }


    /// <summary>
    /// Null means no stamp is stored for that field; Realm keeps DateTimeOffset values in UTC, so
    /// the original offset is not kept.
    /// </summary>
    [DoNotNotify]
    [Preserve]
    public DateTimeOffset? UserIdUpdatedAt { get; set; }


    [DoNotNotify]
    [Preserve]
    public DateTimeOffset? NameUpdatedAt { get; set; }


    [DoNotNotify]
    [Preserve]
    public DateTimeOffset? AttributesUpdatedAt { get; set; }
}
