/*
 * Records a nullable timestamp for each field of an anchored schedule stamp, including its
 * calendar id, as one Realm object per schedule id.
 */
using System;
using Garvivik.Shared;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

[Preserve(AllMembers = true)]
public class AnchoredScheduleStampRealmStateV1 : RealmObject, IUserDataRealmStateObject
{
  /// <summary>
  /// The schedule id is the only identity here, so each schedule has at most one state row.
  /// </summary>
  [PrimaryKey]
  public long ScheduleId { get; set; }
  public DateTimeOffset? IsActiveUpdatedAt { get; set; }
  public DateTimeOffset? CalendarIdUpdatedAt { get; set; }
  public DateTimeOffset? StampIdUpdatedAt { get; set; }
  public DateTimeOffset? AnchorXUpdatedAt { get; set; }
  public DateTimeOffset? OffsetXUpdatedAt { get; set; }
  public DateTimeOffset? AnchorYUpdatedAt { get; set; }
  public DateTimeOffset? OffsetYUpdatedAt { get; set; }
  public DateTimeOffset? PlacedAtUpdatedAt { get; set; }
}
