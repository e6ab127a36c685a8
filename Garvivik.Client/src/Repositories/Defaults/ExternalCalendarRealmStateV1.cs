/*
 * Stores one record per external calendar id with nullable DateTimeOffset stamps for the user id,
 * calendar type and token fields.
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
public class ExternalCalendarRealmStateV1 : RealmObject, IUserDataRealmStateObject
{
    [PrimaryKey]
    [DoNotNotify]
    [Preserve]
    public long ExternalCalendarId { get; set; }


    [DoNotNotify]
    [Preserve]
    public DateTimeOffset? UserIdUpdatedAt { get; set; }


    [DoNotNotify]
    [Preserve]
    public DateTimeOffset? CalendarTypeUpdatedAt { get; set; }


    /// <summary>
    /// Only a time is kept here, not the token itself.
    /// </summary>
    [DoNotNotify]
    [Preserve]
    public DateTimeOffset? TokenUpdatedAt { get; set; }
}
