/*
 * Holds one Realm object per standalone stamp id, with a nullable timestamp for each field: the
 * active flag, owner, origin date, stamp id and placement values.
 */
using System;
using Garvivik.Shared;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

[Preserve(AllMembers = true)]
public class AnchoredStandaloneStampRealmStateV1 : RealmObject, IUserDataRealmStateObject
{
  /// <summary>
  /// Primary key, so each standalone stamp has a single state row.
  /// </summary>
  [PrimaryKey]
  public long StandaloneStampId { get; set; }
  public DateTimeOffset? IsActiveUpdatedAt { get; set; }
  public DateTimeOffset? UserIdUpdatedAt { get; set; }
  public DateTimeOffset? OriginDateUpdatedAt { get; set; }
  public DateTimeOffset? StampIdUpdatedAt { get; set; }
  public DateTimeOffset? AnchorXUpdatedAt { get; set; }
  public DateTimeOffset? OffsetXUpdatedAt { get; set; }
  public DateTimeOffset? AnchorYUpdatedAt { get; set; }
  public DateTimeOffset? OffsetYUpdatedAt { get; set; }
  public DateTimeOffset? PlacedAtUpdatedAt { get; set; }
}
