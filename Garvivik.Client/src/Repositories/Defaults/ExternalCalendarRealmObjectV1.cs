using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

[Preserve(AllMembers = true)]
public class ExternalCalendarRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<ExternalCalendarRealmObjectV1>, ISyncRealmObject
{
    [PrimaryKey] [property: DoNotNotify] public long ExternalCalendarId { get; set; }
    [property: DoNotNotify] public long? ServerExternalCalendarId { get; set; }
    [property: DoNotNotify] public int UserId { get; set; }
    /// <summary>
    /// Kept as a raw int, and nothing in this class interprets its values.
    /// </summary>
    [property: DoNotNotify] public int CalendarType { get; set; }
    /// <summary>
    /// [Required] means Realm refuses a null Token.
    /// </summary>
    [property: DoNotNotify] [Required] public string Token { get; set; }
    [property: DoNotNotify] public DateTimeOffset ClientCreatedAt { get; set; }
    [property: DoNotNotify] public DateTimeOffset ClientUpdatedAt { get; set; }
    [property: DoNotNotify] public DateTimeOffset? ClientDeletedAt { get; set; }
    [property: DoNotNotify] public int SynchronizationState { get; set; }

    /// <summary>
    /// PrimaryId returns the local ExternalCalendarId, not the nullable server id.
    /// </summary>
    long IUserDataRealmObject.PrimaryId => this.ExternalCalendarId;
}
