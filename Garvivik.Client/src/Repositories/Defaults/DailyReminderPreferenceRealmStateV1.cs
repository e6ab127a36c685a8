/*
 * Stores one record per daily reminder preference id with a nullable DateTimeOffset stamp for each
 * of five fields: user id, user client id, enabled flag, ringtone and margin minutes.
 */
using System;
using Realms;
using PropertyChanged;
using System.Linq.Expressions;

namespace Garvivik.Client.Repositories.Defaults;

#pragma warning disable 1591
#pragma warning disable 8618
#pragma warning disable 8669

[Preserve(AllMembers = true)]
public class DailyReminderPreferenceRealmStateV1 : RealmObject, IUserDataRealmStateObject
{
    /// <summary>
    /// Primary key: adding a second record with this id fails unless the add is done as an update.
    /// </summary>
    [PrimaryKey]
    [DoNotNotify]
    [Preserve]
    public long DailyReminderPreferenceId { get; set; }


    [DoNotNotify]
    [Preserve]
    public DateTimeOffset? UserIdUpdatedAt { get; set; }


    [DoNotNotify]
    [Preserve]
    public DateTimeOffset? UserClientIdUpdatedAt { get; set; }


    [DoNotNotify]
    [Preserve]
    public DateTimeOffset? IsEnabledUpdatedAt { get; set; }


    [DoNotNotify]
    [Preserve]
    public DateTimeOffset? RingtoneUpdatedAt { get; set; }


    [DoNotNotify]
    [Preserve]
    public DateTimeOffset? MarginMinutesUpdatedAt { get; set; }
}
