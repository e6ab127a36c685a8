/*
 * A persisted Realm record for a task, keyed by a local long id. It holds an optional server id,
 * scheduling times, free-text fields, parent and root task ids, and a synchronization state stored
 * as an int.
 */
using System;
using Garvivik.Client.Data;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

public class TaskRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<TaskRealmObjectV1>,  ISyncRealmObject
{	
    [PrimaryKey]
    [WovenProperty, Preserve]
    public long TaskId { get; set; }

    [WovenProperty, Preserve]
    public long? ServerTaskId { get; set; }

    [WovenProperty, Preserve]
    public long ProjectId { get; set; }

    [WovenProperty, Preserve]
    public int CreatorUserId { get; set; }

    /// <summary>
    /// Required makes the Realm column non-nullable. The null! initializer only silences compiler
    /// nullability warnings, so Title must get a real string before the object is added to a realm.
    /// </summary>
    [Required]
    [WovenProperty, Preserve]
    public string Title { get; set; } = null!;

    /// <summary>
    /// Realm stores DateTimeOffset values as UTC instants, so the original offset is not kept when
    /// the task is read back.
    /// </summary>
    [WovenProperty, Preserve]
    public DateTimeOffset? StartsAt { get; set; }

    [WovenProperty, Preserve]
    public DateTimeOffset? EndsAt { get; set; }

    [WovenProperty, Preserve]
    public bool IsAllDay { get; set; }

    [WovenProperty, Preserve]
    public int? TimeZone { get; set; }

    [WovenProperty, Preserve]
    public int Status { get; set; }

    [WovenProperty, Preserve]
    public DateTimeOffset? StatusChangedAt { get; set; }

    [WovenProperty, Preserve]
    public int Attributes { get; set; }

    [WovenProperty, Preserve]
    public int? CalendarColor { get; set; }

    [WovenProperty, Preserve]
    public string? Comment { get; set; }

    [WovenProperty, Preserve]
    public string? Location { get; set; }

    [WovenProperty, Preserve]
    public long? AttachmentFileSetId { get; set; }

    [WovenProperty, Preserve]
    public int HierarchicalLevel { get; set; }

    [WovenProperty, Preserve]
    public long? ParentTaskId { get; set; }

    [WovenProperty, Preserve]
    public long RootTaskId { get; set; }

    [WovenProperty, Preserve]
    public DateTimeOffset ClientCreatedAt { get; set; }

    [WovenProperty, Preserve]
    public DateTimeOffset ClientUpdatedAt { get; set; }

    [WovenProperty, Preserve]
    public DateTimeOffset? ClientDeletedAt { get; set; }

    [WovenProperty, Preserve]
    public int SynchronizationState { get; set; }

    /// <summary>
    /// Explicit interface member that exposes TaskId as the generic id, reachable only through an
    /// IUserDataRealmObject reference.
    /// </summary>
    long IUserDataRealmObject.PrimaryId => TaskId;
}
