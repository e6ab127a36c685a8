/*
 * Holds a template's ordering value as a separate Realm object, keyed by the template's own id.
 */
using System;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

/// <summary>
/// V1スキーマのデフォルトスケジュールテンプレートポジションRealmオブジェクト
/// </summary>
public class ScheduleTemplatePositionRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<ScheduleTemplatePositionRealmObjectV1>, ISyncRealmObject
{
    /// <summary>
    /// Using the template id as the primary key allows at most one position row per template.
    /// </summary>
    [PrimaryKey]
    public virtual long ScheduleTemplateId { get; set; }

    public virtual long? ServerScheduleTemplateId { get; set; }

    public virtual int Position { get; set; }

    public virtual DateTimeOffset ClientCreatedAt { get; set; }

    public virtual DateTimeOffset ClientUpdatedAt { get; set; }

    public virtual DateTimeOffset? ClientDeletedAt { get; set; }

    public virtual int SynchronizationState { get; set; }

    /// <summary>
    /// Returns the template id, since that is this row's key.
    /// </summary>
    long IUserDataRealmObject.PrimaryId => ScheduleTemplateId;
}
