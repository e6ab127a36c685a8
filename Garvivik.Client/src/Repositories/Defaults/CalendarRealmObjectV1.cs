/*
 * Maps a calendar to a Realm row keyed by CalendarId, with a nullable server id, a required name,
 * an int default color, int attributes, client timestamps and an int sync state.
 */
using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

[Preserve(AllMembers = true)]
public class CalendarRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<CalendarRealmObjectV1>, ISyncRealmObject
{
    [PrimaryKey]
    [DoNotNotify]
    public long CalendarId { get; set; }

    [DoNotNotify]
    public long? ServerCalendarId { get; set; }

    [Required]
    [DoNotNotify]
    public string Name { get; set; } = string.Empty;

    [DoNotNotify]
    public int DefaultColor { get; set; }

    [DoNotNotify]
    public int Attributes { get; set; }

    [DoNotNotify]
    public DateTimeOffset ClientCreatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset ClientUpdatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset? ClientDeletedAt { get; set; }

    [DoNotNotify]
    public int SynchronizationState { get; set; }
    
    /// <summary>
    /// As an explicit implementation, PrimaryId is visible only through IUserDataRealmObject, and
    /// because it is a getter-only computed property it is not stored as a column.
    /// </summary>
    long IUserDataRealmObject.PrimaryId => CalendarId;
}
