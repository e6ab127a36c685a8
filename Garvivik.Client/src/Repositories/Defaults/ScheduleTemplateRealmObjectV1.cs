/*
 * Persists a reusable schedule template as a Realm object. It has a required template title plus
 * optional values for schedule title, start and end time, all-day flag, color, comment and
 * location, with a server id, client timestamps and sync state.
 */
using System;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

/// <summary>
/// V1スキーマのデフォルトスケジュールテンプレートRealmオブジェクト
/// </summary>
public class ScheduleTemplateRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<ScheduleTemplateRealmObjectV1>, ISyncRealmObject
{
    [PrimaryKey]
    public virtual long ScheduleTemplateId { get; set; }

    public virtual long? ServerScheduleTemplateId { get; set; }

    public virtual long CalendarId { get; set; }

    public virtual int UserId { get; set; }

    /// <summary>
    /// Required makes Realm store this as a non-null string, and the empty default lets a new
    /// template satisfy that before a title is assigned.
    /// </summary>
    [Required]
    public virtual string TemplateTitle { get; set; } = string.Empty;

    /// <summary>
    /// Unlike TemplateTitle this may be null, as may every field below that has a nullable type.
    /// </summary>
    public virtual string? ScheduleTitle { get; set; }

    public virtual int? StartTime { get; set; }

    public virtual int? EndTime { get; set; }

    public virtual bool? IsAllDay { get; set; }

    public virtual int? DefaultColor { get; set; }

    public virtual string? Comment { get; set; }

    public virtual string? Location { get; set; }

    public virtual DateTimeOffset ClientCreatedAt { get; set; }

    public virtual DateTimeOffset ClientUpdatedAt { get; set; }

    public virtual DateTimeOffset? ClientDeletedAt { get; set; }

    public virtual int SynchronizationState { get; set; }

    long IUserDataRealmObject.PrimaryId => ScheduleTemplateId;
}
