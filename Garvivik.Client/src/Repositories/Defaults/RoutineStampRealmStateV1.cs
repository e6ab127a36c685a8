/*
 * Stores an optional timestamp for the stamp id, each position coordinate and the placement time.
 * There is at most one record per RoutineId.
 */
using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

[Preserve(AllMembers = true)]
public class RoutineStampRealmStateV1 : RealmObject, IUserDataRealmStateObject
{
	[PrimaryKey]
	[DoNotNotify]
	public long RoutineId { get; set; }

	[DoNotNotify]
	public DateTimeOffset? StampIdUpdatedAt { get; set; }

	/// <summary>
	/// X and Y have separate timestamps, so the time for each coordinate is kept on its own.
	/// </summary>
	[DoNotNotify]
	public DateTimeOffset? PositionXUpdatedAt { get; set; }

	[DoNotNotify]
	public DateTimeOffset? PositionYUpdatedAt { get; set; }

	[DoNotNotify]
	public DateTimeOffset? PlacedAtUpdatedAt { get; set; }
}
