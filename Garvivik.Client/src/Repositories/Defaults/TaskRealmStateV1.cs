/*
 * Stores one task's per-field timestamps as a Realm object, with one nullable DateTimeOffset for
 * each task field from ProjectId through RootTaskId. A stamp stays null until something assigns
 * it, so null means no time is recorded for that field. Every property is excluded from the
 * PropertyChanged weaver, and Preserve stops the linker from trimming these members.
 */
using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;


[Preserve(AllMembers = true)]
public class TaskRealmStateV1 : RealmObject, IUserDataRealmStateObject
{
    /// <summary>
    /// Realm primary key, so a realm holds at most one object per TaskId; adding a second object
    /// with the same id without update mode throws.
    /// </summary>
    [PrimaryKey]
    [DoNotNotify]
    public long TaskId { get; set; }

    /// <summary>
    /// Realm stores DateTimeOffset values in UTC, so the offset used on write is not returned on
    /// read, but comparisons between stamps are unaffected.
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset? ProjectIdUpdatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset? CreatorUserIdUpdatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset? TitleUpdatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset? StartsAtUpdatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset? EndsAtUpdatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset? IsAllDayUpdatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset? TimeZoneUpdatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset? StatusUpdatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset? StatusChangedAtUpdatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset? AttributesUpdatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset? CalendarColorUpdatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset? CommentUpdatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset? LocationUpdatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset? AttachmentFileSetIdUpdatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset? HierarchicalLevelUpdatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset? ParentTaskIdUpdatedAt { get; set; }

    [DoNotNotify]
    public DateTimeOffset? RootTaskIdUpdatedAt { get; set; }
}
