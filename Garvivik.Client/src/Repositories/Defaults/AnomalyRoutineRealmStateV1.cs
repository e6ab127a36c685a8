/*
 * Stores one Realm object per anomaly routine id, with a separate nullable timestamp for every
 * routine field, from its routine link and repeat order through title, timing and attributes.
 */
using System;
using Garvivik.Shared;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

[Preserve(AllMembers = true)]
public class AnomalyRoutineRealmStateV1 : RealmObject, IUserDataRealmStateObject
{
  /// <summary>
  /// Must be unique among stored objects of this type.
  /// </summary>
  [PrimaryKey]
  public long AnomalyRoutineId { get; set; }
  public DateTimeOffset? RoutineIdUpdatedAt { get; set; }
  public DateTimeOffset? RepeatOrderUpdatedAt { get; set; }
  public DateTimeOffset? IsActiveUpdatedAt { get; set; }
  public DateTimeOffset? AnomalyRoutineTypeUpdatedAt { get; set; }
  public DateTimeOffset? TitleUpdatedAt { get; set; }
  public DateTimeOffset? StartDateUpdatedAt { get; set; }
  public DateTimeOffset? StartTimeUpdatedAt { get; set; }
  public DateTimeOffset? EndTimeUpdatedAt { get; set; }
  /// <summary>
  /// Tracked apart from the start and end times, so each of these three can carry its own
  /// timestamp.
  /// </summary>
  public DateTimeOffset? IsAllDayUpdatedAt { get; set; }
  public DateTimeOffset? AttributesUpdatedAt { get; set; }
}
