/*
 * Records in Realm where a stamp sits on a routine: the stamp id, an X and Y position as floats
 * and the time it was placed, with the client timestamps and synchronization state common to the
 * routine objects. The row is keyed by RoutineId, so a routine id can hold only one stamp row at a
 * time.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

[Preserve(AllMembers = true)] // https://github.com/realm/realm-dotnet/blob/master/CHANGELOG.md#1100-2025-08-12
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class RoutineStampRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<RoutineStampRealmObjectV1>, ISyncRealmObject
{
    // NOTE: Mapping table
    #region Primary Key

    [PrimaryKey, DoNotNotify]
    public long RoutineId { get; set; }

    #endregion Primary Key

    #region Server Referrer

    [DoNotNotify]
    public long? ServerRoutineId { get; set; }

    #endregion Server Referrer

    [DoNotNotify]
    public int StampId { get; set; }

    [DoNotNotify]
    public float PositionX { get; set; }

    [DoNotNotify]
    public float PositionY { get; set; }

    [DoNotNotify]
    public DateTimeOffset PlacedAt { get; set; }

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

    /// <summary>
    /// Exposes RoutineId as the generic id read through IUserDataRealmObject.
    /// </summary>
    long IUserDataRealmObject.PrimaryId => RoutineId;

    #endregion Garvivik Members
}
