/*
 * Keeps one Realm object per anomaly routine id, holding a nullable timestamp for each named field
 * of an anchored stamp; a null leaves that field with no stored time.
 */
using System;
using Garvivik.Shared;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

[Preserve(AllMembers = true)]
public class AnchoredAnomalyRoutineStampRealmStateV1 : RealmObject, IUserDataRealmStateObject
{
  /// <summary>
  /// Primary key, so Realm holds at most one state object for each anomaly routine id.
  /// </summary>
  [PrimaryKey]
  public long AnomalyRoutineId { get; set; }
  public DateTimeOffset? IsAnomalyRoutineStampActiveUpdatedAt { get; set; }
  public DateTimeOffset? IsAnchoredStampActiveUpdatedAt { get; set; }
  public DateTimeOffset? StampIdUpdatedAt { get; set; }
  public DateTimeOffset? AnchorXUpdatedAt { get; set; }
  public DateTimeOffset? OffsetXUpdatedAt { get; set; }
  public DateTimeOffset? AnchorYUpdatedAt { get; set; }
  public DateTimeOffset? OffsetYUpdatedAt { get; set; }
  public DateTimeOffset? PlacedAtUpdatedAt { get; set; }
}
