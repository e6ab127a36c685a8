/*
 * Stores a routine's schedule settings in Realm: whether it is active, which calendar it belongs
 * to, an optional color, comment, location and attachment file set, a flag field and stamp
 * visibility. It also keeps the same client timestamps and synchronization state as the other
 * routine objects. Its primary key is RoutineId itself, so Realm holds at most one schedule row
 * per routine id, and IUserDataRealmObject reads that key through PrimaryId.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

[Preserve(AllMembers = true)] // https://github.com/realm/realm-dotnet/blob/master/CHANGELOG.md#1100-2025-08-12
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class RoutineScheduleRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<RoutineScheduleRealmObjectV1>, ISyncRealmObject
{
    #region Primary Key

    [PrimaryKey, DoNotNotify]
    public long RoutineId { get; set; }

    #endregion Primary Key

    #region Server Referrer

    [DoNotNotify]
    public long? ServerRoutineId { get; set; }

    #endregion Server Referrer

    [DoNotNotify]
    public bool IsActive { get; set; }

    [DoNotNotify]
    public long CalendarId { get; set; }

    [DoNotNotify]
    public int? Color { get; set; }

    [DoNotNotify]
    public string? Comment { get; set; }

    [DoNotNotify]
    public string? Location { get; set; }

    /// <summary>
    /// <see cref="RoutineScheduleRealmObjectFlags"/>
    /// </summary>
    [DoNotNotify]
    public int Attributes { get; set; }

    /// <summary>
    /// Null when the schedule has no attachment file set; the initializer sets that value
    /// explicitly.
    /// </summary>
    [DoNotNotify]
    public long? AttachmentFileSetId { get; set; } = null;

    [DoNotNotify]
    public bool StampVisibility { get; set; }

    #region Client Columns

    [DoNotNotify]
    public DateTimeOffset ClientCreatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset ClientUpdatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset? ClientDeletedAt { get; set; }

    [DoNotNotify]
    public int SynchronizationState { get; set; }

    #endregion Client Columns

    #region Garvivik Members

    long IUserDataRealmObject.PrimaryId => RoutineId;

    #endregion Garvivik Members
}
