/*
 * Holds the per-field nullable timestamps for one task reminder: its user, task, reminder type and
 * margin fields, keyed by TaskReminderId.
 */
using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;


[Preserve(AllMembers = true)]
public class TaskReminderRealmStateV1 : RealmObject, IUserDataRealmStateObject
{
    /// <summary>
    /// As the primary key, each reminder id maps to at most one state object in a realm.
    /// </summary>
    [PrimaryKey]
    [DoNotNotify]
    public long TaskReminderId { get; set; }

    [DoNotNotify]
    public DateTimeOffset? UserIdUpdatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset? TaskIdUpdatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset? TaskReminderTypeUpdatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset? MarginMinutesUpdatedAt { get; set; }
}
