/*
 * Records one external calendar schedule for a user as a Realm object. The record is keyed locally
 * by a long id and can carry a server id. It pairs an integer calendar type and an external
 * calendar id with a required schedule identifier string. Client timestamps and a sync state
 * accompany it.
 */
using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

public class UserExternalScheduleHistoryRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<UserExternalScheduleHistoryRealmObjectV1>, ISyncRealmObject
{
    [PrimaryKey]
    [Preserve, DoNotNotify]
    public long UserExternalScheduleHistoryId { get; set; }

    [Preserve, DoNotNotify]
    public long? ServerUserExternalScheduleHistoryId { get; set; }

    [Preserve, DoNotNotify]
    public int UserId { get; set; }

    [Preserve, DoNotNotify]
    public int CalendarType { get; set; }

    [Preserve, DoNotNotify]
    public long ExternalCalendarId { get; set; }

    /// <summary>
    /// [Required] makes this Realm string column non-nullable. The empty-string initializer gives a
    /// new object a valid value before the identifier is assigned.
    /// </summary>
    [Required]
    [Preserve, DoNotNotify]
    public string ScheduleIdentifier { get; set; } = "";

    [Preserve, DoNotNotify]
    public DateTimeOffset ClientCreatedAt { get; set; }

    [Preserve, DoNotNotify]
    public DateTimeOffset ClientUpdatedAt { get; set; }

    [Preserve, DoNotNotify]
    public DateTimeOffset? ClientDeletedAt { get; set; }

    [Preserve, DoNotNotify]
    public int SynchronizationState { get; set; }

    long IUserDataRealmObject.PrimaryId => UserExternalScheduleHistoryId;
}
