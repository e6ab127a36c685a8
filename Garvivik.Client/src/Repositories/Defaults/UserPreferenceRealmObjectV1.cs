/*
 * Holds a user's calendar and task display preferences as a Realm object. Its primary key is the
 * user id itself, so each user can have at most one row. It stores integer view and appearance
 * settings, a Rokuyo flag, an optional default external calendar key, a required starred task list
 * name, client timestamps and a sync state.
 */
using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

public class UserPreferenceRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<UserPreferenceRealmObjectV1>, ISyncRealmObject
{
    /// <summary>
    /// Because UserId is the primary key, saving preferences for a user who already has a row needs
    /// an update-mode write.
    /// </summary>
    [PrimaryKey]
    [Preserve, DoNotNotify]
    public int UserId { get; set; }

    [Preserve, DoNotNotify]
    public int HeadDayOfWeek { get; set; }

    [Preserve, DoNotNotify]
    public int InitialCalendarType { get; set; }

    [Preserve, DoNotNotify]
    public int MonthlyCalendarType { get; set; }

    [Preserve, DoNotNotify]
    public bool ShowRokuyo { get; set; }

    [Preserve, DoNotNotify]
    public int DefaultCalendarType { get; set; }

    /// <summary>
    /// This string is nullable, unlike StarredTaskListName, so a null value can be stored.
    /// </summary>
    [Preserve, DoNotNotify]
    public string? DefaultExternalCalendarKey { get; set; }

    [Preserve, DoNotNotify]
    public int DefaultScheduleType { get; set; }

    [Preserve, DoNotNotify]
    public int TasksVisibility { get; set; }

    [Preserve, DoNotNotify]
    public int AlldayEventAppearance { get; set; }

    [Preserve, DoNotNotify]
    public int NormalEventAppearance { get; set; }

    [Preserve, DoNotNotify]
    public int StampScheduleShowType { get; set; }

    [Preserve, DoNotNotify]
    public int HolidayDayOfWeeks { get; set; }

    /// <summary>
    /// [Required] disallows null in Realm. The "" initializer keeps new objects valid until a name
    /// is set.
    /// </summary>
    [Required]
    [Preserve, DoNotNotify]
    public string StarredTaskListName { get; set; } = "";

    [Preserve, DoNotNotify]
    public DateTimeOffset ClientCreatedAt { get; set; }

    [Preserve, DoNotNotify]
    public DateTimeOffset ClientUpdatedAt { get; set; }

    [Preserve, DoNotNotify]
    public DateTimeOffset? ClientDeletedAt { get; set; }

    [Preserve, DoNotNotify]
    public int SynchronizationState { get; set; }

    /// <summary>
    /// The int UserId is widened to long to fit the interface's long PrimaryId. For example, user
    /// 42 yields 42L.
    /// </summary>
    long IUserDataRealmObject.PrimaryId => UserId;
}
