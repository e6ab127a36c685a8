/*
 * Stores one link between a schedule template and a calendar label definition as a Realm object.
 * It carries an active flag and client timestamps alongside its sync state.
 */
using System;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

/// <summary>
/// V1スキーマのデフォルトスケジュールテンプレートラベルRealmオブジェクト
/// </summary>
public class ScheduleTemplateLabelRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<ScheduleTemplateLabelRealmObjectV1>, ISyncRealmObject
{
    [PrimaryKey]
    public virtual long ScheduleTemplateLabelId { get; set; }

    /// <summary>
    /// Nullable, so a label row can be saved before any server id is set.
    /// </summary>
    public virtual long? ServerScheduleTemplateLabelId { get; set; }

    public virtual long ScheduleTemplateId { get; set; }

    public virtual long CalendarLabelDefinitionId { get; set; }

    public virtual bool IsActive { get; set; }

    public virtual DateTimeOffset ClientCreatedAt { get; set; }

    public virtual DateTimeOffset ClientUpdatedAt { get; set; }

    public virtual DateTimeOffset? ClientDeletedAt { get; set; }

    public virtual int SynchronizationState { get; set; }

    /// <summary>
    /// Returns the local key, not the server id, even once the server id is filled in.
    /// </summary>
    long IUserDataRealmObject.PrimaryId => ScheduleTemplateLabelId;
}
