/*
 * Stores one reminder margin for a schedule template as a Realm object. It is linked to the
 * template by ScheduleTemplateId and keyed by its own id.
 */
using System;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

/// <summary>
/// V1スキーマのデフォルトスケジュールテンプレートリマインダーRealmオブジェクト
/// </summary>
public class ScheduleTemplateReminderRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<ScheduleTemplateReminderRealmObjectV1>, ISyncRealmObject
{
    [PrimaryKey]
    public virtual long ScheduleTemplateReminderId { get; set; }

    public virtual long? ServerScheduleTemplateReminderId { get; set; }

    /// <summary>
    /// Not a key, so one template can have several reminder rows.
    /// </summary>
    public virtual long ScheduleTemplateId { get; set; }

    public virtual int MarginMinutes { get; set; }

    public virtual DateTimeOffset ClientCreatedAt { get; set; }

    public virtual DateTimeOffset ClientUpdatedAt { get; set; }

    public virtual DateTimeOffset? ClientDeletedAt { get; set; }

    public virtual int SynchronizationState { get; set; }

    /// <summary>
    /// Returns the reminder's own id rather than the template id it points to.
    /// </summary>
    long IUserDataRealmObject.PrimaryId => ScheduleTemplateReminderId;
}
