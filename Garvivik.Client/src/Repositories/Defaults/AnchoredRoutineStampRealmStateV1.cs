/*
 * Keeps one Realm object per routine id, with a separate nullable timestamp for each tracked field
 * of an anchored routine stamp.
 */
using System;
using Garvivik.Shared;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

/// <summary>
/// Preserve keeps every member from being stripped when the app is trimmed, so Realm can still find
/// these properties.
/// </summary>
[Preserve(AllMembers = true)]
public class AnchoredRoutineStampRealmStateV1 : RealmObject, IUserDataRealmStateObject
{
  [PrimaryKey]
  public long RoutineId { get; set; }
  public DateTimeOffset? IsActiveUpdatedAt { get; set; }
  public DateTimeOffset? StampIdUpdatedAt { get; set; }
  public DateTimeOffset? AnchorXUpdatedAt { get; set; }
  public DateTimeOffset? OffsetXUpdatedAt { get; set; }
  public DateTimeOffset? AnchorYUpdatedAt { get; set; }
  public DateTimeOffset? OffsetYUpdatedAt { get; set; }
  public DateTimeOffset? PlacedAtUpdatedAt { get; set; }
}
