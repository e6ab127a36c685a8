/*
 * Describes how a routine reminder is stored in Realm: a row with its own key that refers to a
 * routine through RoutineId, a reminder type and a margin in minutes, plus the client timestamps
 * and synchronization state kept alongside the other routine objects. Every property opts out of
 * generated change notifications.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

[Preserve(AllMembers = true)] // https://github.com/realm/realm-dotnet/blob/master/CHANGELOG.md#1100-2025-08-12
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class RoutineReminderRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<RoutineReminderRealmObjectV1>, ISyncRealmObject
{
    #region Primary Key

    [PrimaryKey, DoNotNotify]
    public long RoutineReminderId { get; set; }

    #endregion Primary Key

    #region Server Referrer

    [DoNotNotify]
    public long? ServerRoutineReminderId { get; set; }

    #endregion Server Referrer

    [DoNotNotify]
    public int UserId { get; set; } = default!;

    /// <summary>
    /// RoutineId is not a key here, so several reminder rows may carry the same RoutineId, unlike
    /// the schedule and stamp rows that are keyed on it.
    /// </summary>
    [DoNotNotify]
    public long RoutineId { get; set; } = default!;

    [DoNotNotify]
    public int RoutineReminderType { get; set; }

    [DoNotNotify]
    public int MarginMinutes { get; set; }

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

    long IUserDataRealmObject.PrimaryId => RoutineReminderId;

    #endregion Garvivik Members
}
