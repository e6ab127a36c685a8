using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

[Preserve(AllMembers = true)]
public class DailyReminderPreferenceRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<DailyReminderPreferenceRealmObjectV1>, ISyncRealmObject
{
    [PrimaryKey] [property: DoNotNotify] public long DailyReminderPreferenceId { get; set; }
    [property: DoNotNotify] public long? ServerDailyReminderPreferenceId { get; set; }
    [property: DoNotNotify] public int UserId { get; set; }
    [property: DoNotNotify] public long UserClientId { get; set; }
    /// <summary>
    /// This nullable bool can be true, false or unset, so readers must treat null apart from false.
    /// </summary>
    [property: DoNotNotify] public bool? IsEnabled { get; set; }
    /// <summary>
    /// Ringtone has no [Required], unlike Name, Body and Token, so Realm stores it as a nullable
    /// string.
    /// </summary>
    [property: DoNotNotify] public string Ringtone { get; set; }
    [property: DoNotNotify] public int MarginMinutes { get; set; }
    [property: DoNotNotify] public DateTimeOffset ClientCreatedAt { get; set; }
    [property: DoNotNotify] public DateTimeOffset ClientUpdatedAt { get; set; }
    [property: DoNotNotify] public DateTimeOffset? ClientDeletedAt { get; set; }
    [property: DoNotNotify] public int SynchronizationState { get; set; }

    long IUserDataRealmObject.PrimaryId => this.DailyReminderPreferenceId;
}
