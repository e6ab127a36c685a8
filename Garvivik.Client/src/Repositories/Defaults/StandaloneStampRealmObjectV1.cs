/*
 * Persists a stamp placed outside any schedule as a Realm object. It is tied to a user and an
 * origin date rather than to a schedule, with coordinates, placement time and client timestamps.
 */
using System;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

/// <summary>
/// V1スキーマのデフォルトスケジュール外ステッカーRealmオブジェクト
/// </summary>
public class StandaloneStampRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<StandaloneStampRealmObjectV1>, ISyncRealmObject
{
    [PrimaryKey]
    public virtual long StandaloneStampId { get; set; }

    public virtual long? ServerStandaloneStampId { get; set; }

    /// <summary>
    /// Replaces the CalendarId link used by ScheduleStampRealmObjectV1, since this stamp has no
    /// schedule.
    /// </summary>
    public virtual int UserId { get; set; }

    public virtual DateTimeOffset OriginDate { get; set; }

    public virtual int StampId { get; set; }

    public virtual float PositionX { get; set; }

    public virtual float PositionY { get; set; }

    public virtual DateTimeOffset PlacedAt { get; set; }

    public virtual DateTimeOffset ClientCreatedAt { get; set; }

    public virtual DateTimeOffset ClientUpdatedAt { get; set; }

    public virtual DateTimeOffset? ClientDeletedAt { get; set; }

    public virtual int SynchronizationState { get; set; }

    /// <summary>
    /// Returns StandaloneStampId, the key Realm keeps unique, to code working through
    /// IUserDataRealmObject.
    /// </summary>
    long IUserDataRealmObject.PrimaryId => StandaloneStampId;
}
