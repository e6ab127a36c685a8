/*
 * Maps the placement of one item within a calendar set to a Realm row. CalendarSetId and the
 * ItemType/ItemId pair point to the entry, Position holds its order, and the client timestamps and
 * int sync state follow the same layout as the other records.
 */
using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

[Preserve(AllMembers = true)]
public class CalendarSetItemPositionRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<CalendarSetItemPositionRealmObjectV1>, ISyncRealmObject
{
    [PrimaryKey]
    [DoNotNotify]
    public long CalendarSetItemPositionId { get; set; }

    [DoNotNotify]
    public long? ServerCalendarSetItemPositionId { get; set; }

    [DoNotNotify]
    public long CalendarSetId { get; set; }

    [DoNotNotify]
    public int ItemType { get; set; }

    [DoNotNotify]
    public long ItemId { get; set; }

    /// <summary>
    /// Unlike the nullable Position on attachment files, this one is non-nullable, so an unset
    /// value reads as 0.
    /// </summary>
    [DoNotNotify]
    public int Position { get; set; }

    [DoNotNotify]
    public DateTimeOffset ClientCreatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset ClientUpdatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset? ClientDeletedAt { get; set; }

    [DoNotNotify]
    public int SynchronizationState { get; set; }
    
    long IUserDataRealmObject.PrimaryId => CalendarSetItemPositionId;
}
