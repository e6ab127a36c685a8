/*
 * Maps a calendar label definition to a Realm row keyed by its local id. The row is tied to a
 * calendar through CalendarId and carries a name, an int color, int attributes, client timestamps
 * and an int sync state.
 */
using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

[Preserve(AllMembers = true)]
public class CalendarLabelDefinitionRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<CalendarLabelDefinitionRealmObjectV1>, ISyncRealmObject
{
    [PrimaryKey]
    [DoNotNotify]
    public long CalendarLabelDefinitionId { get; set; }

    [DoNotNotify]
    public long? ServerCalendarLabelDefinitionId { get; set; }

    [DoNotNotify]
    public long CalendarId { get; set; }

    /// <summary>
    /// Required means Realm refuses null, so Name starts as an empty string and a new object can be
    /// added before it is named.
    /// </summary>
    [Required]
    [DoNotNotify]
    public string Name { get; set; } = string.Empty;

    [DoNotNotify]
    public int Color { get; set; }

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
    
    long IUserDataRealmObject.PrimaryId => CalendarLabelDefinitionId;
}
