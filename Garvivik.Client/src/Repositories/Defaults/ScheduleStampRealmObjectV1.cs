/*
 * Persists a stamp placed on a schedule as a Realm object. It is keyed by a local id and holds an
 * optional server id, placement coordinates and client timestamps, which the sync interfaces it
 * implements expose.
 */
using System;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

/// <summary>
/// V1スキーマのデフォルトスケジュールステッカーRealmオブジェクト
/// </summary>
public class ScheduleStampRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<ScheduleStampRealmObjectV1>, ISyncRealmObject
{
    /// <summary>
    /// Realm keeps this key unique across stored stamps.
    /// </summary>
    [PrimaryKey]
    public virtual long ScheduleId { get; set; }

    public virtual long? ServerScheduleId { get; set; }

    public virtual long CalendarId { get; set; }

    public virtual int StampId { get; set; }

    public virtual float PositionX { get; set; }

    public virtual float PositionY { get; set; }

    public virtual DateTimeOffset PlacedAt { get; set; }

    public virtual DateTimeOffset ClientCreatedAt { get; set; }

    public virtual DateTimeOffset ClientUpdatedAt { get; set; }

    public virtual DateTimeOffset? ClientDeletedAt { get; set; }

    public virtual int SynchronizationState { get; set; }

    /// <summary>
    /// Explicit implementation computed from ScheduleId, so code working through
    /// IUserDataRealmObject always reads the stored key.
    /// </summary>
    long IUserDataRealmObject.PrimaryId => ScheduleId;
}
