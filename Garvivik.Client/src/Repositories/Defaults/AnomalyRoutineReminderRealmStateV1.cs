/*
 * Keeps one Realm object per anomaly routine reminder id, with a nullable timestamp for each of
 * its four fields.
 */
using System;
using Garvivik.Shared;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

[Preserve(AllMembers = true)]
public class AnomalyRoutineReminderRealmStateV1 : RealmObject, IUserDataRealmStateObject
{
  /// <summary>
  /// Unique key, one state object per reminder.
  /// </summary>
  [PrimaryKey]
  public long AnomalyRoutineReminderId { get; set; }
  public DateTimeOffset? UserIdUpdatedAt { get; set; }
  public DateTimeOffset? AnomalyRoutineIdUpdatedAt { get; set; }
  public DateTimeOffset? AnomalyRoutineReminderTypeUpdatedAt { get; set; }
  public DateTimeOffset? MarginMinutesUpdatedAt { get; set; }
}
