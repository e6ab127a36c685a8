/*
 * Stores an optional timestamp for each of five task status fields, such as the status, its repeat
 * order and its routine. The record is keyed by its own status id rather than by RoutineId.
 */
using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

[Preserve(AllMembers = true)]
public class RoutineTaskStatusRealmStateV1 : RealmObject, IUserDataRealmStateObject
{
	[PrimaryKey]
	[DoNotNotify]
	public long RoutineTaskStatusId { get; set; }

	[DoNotNotify]
	public DateTimeOffset? RoutineIdUpdatedAt { get; set; }

	[DoNotNotify]
	public DateTimeOffset? RepeatOrderUpdatedAt { get; set; }

	[DoNotNotify]
	public DateTimeOffset? IsActiveUpdatedAt { get; set; }

	[DoNotNotify]
	public DateTimeOffset? StatusUpdatedAt { get; set; }

	/// <summary>
	/// This is the timestamp kept for the StatusChangedAt field, not that field's own value.
	/// </summary>
	[DoNotNotify]
	public DateTimeOffset? StatusChangedAtUpdatedAt { get; set; }
}
