/*
 * Maps one item's entry in a calendar set to a Realm row. It pairs CalendarSetId with an
 * ItemType/ItemId reference, a visibility flag and an optional color, and adds client timestamps
 * and an int sync state.
 */
using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

[Preserve(AllMembers = true)]
public class CalendarSetItemRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<CalendarSetItemRealmObjectV1>, ISyncRealmObject
{
    [PrimaryKey]
    [DoNotNotify]
    public long CalendarSetItemId { get; set; }

    [DoNotNotify]
    public long? ServerCalendarSetItemId { get; set; }

    [DoNotNotify]
    public long CalendarSetId { get; set; }

    [DoNotNotify]
    public int ItemType { get; set; }

    [DoNotNotify]
    public long ItemId { get; set; }

    [DoNotNotify]
    public bool IsVisible { get; set; }

    /// <summary>
    /// Nullable, unlike CalendarRealmObjectV1.DefaultColor, so a row can leave its color unset
    /// rather than storing 0.
    /// </summary>
    [DoNotNotify]
    public int? Color { get; set; }

    [DoNotNotify]
    public DateTimeOffset ClientCreatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset ClientUpdatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset? ClientDeletedAt { get; set; }

    [DoNotNotify]
    public int SynchronizationState { get; set; }
    
    long IUserDataRealmObject.PrimaryId => CalendarSetItemId;
}
