/*
 * A Realm-stored calendar set with a local long key, an optional server id, owner, name, attribute
 * flags, client timestamps and a sync state.
 */
using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

/// <summary>
/// Preserve(AllMembers = true) stops the linker from removing these members when trimming.
/// </summary>
[Preserve(AllMembers = true)]
public class CalendarSetRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<CalendarSetRealmObjectV1>, ISyncRealmObject
{
    /// <summary>
    /// DoNotNotify keeps PropertyChanged.Fody from weaving its own change notifications into these
    /// Realm-managed setters.
    /// </summary>
    [PrimaryKey] [property: DoNotNotify] public long CalendarSetId { get; set; }
    [property: DoNotNotify] public long? ServerCalendarSetId { get; set; }
    [property: DoNotNotify] public int UserId { get; set; }
    [property: DoNotNotify] [Required] public string Name { get; set; }
    [property: DoNotNotify] public int Attributes { get; set; }
    [property: DoNotNotify] public DateTimeOffset ClientCreatedAt { get; set; }
    [property: DoNotNotify] public DateTimeOffset ClientUpdatedAt { get; set; }
    [property: DoNotNotify] public DateTimeOffset? ClientDeletedAt { get; set; }
    [property: DoNotNotify] public int SynchronizationState { get; set; }

    /// <summary>
    /// Because this is an explicit implementation, PrimaryId is reachable only through
    /// IUserDataRealmObject, and it returns the local CalendarSetId, not ServerCalendarSetId.
    /// </summary>
    long IUserDataRealmObject.PrimaryId => this.CalendarSetId;
}
