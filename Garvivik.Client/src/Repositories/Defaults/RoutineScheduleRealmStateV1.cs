/*
 * Stores an optional timestamp for each of eight schedule fields, such as calendar, color,
 * location and stamp visibility. The record is keyed by RoutineId, so a routine has at most one
 * schedule state record.
 */
using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

[Preserve(AllMembers = true)]
public class RoutineScheduleRealmStateV1 : RealmObject, IUserDataRealmStateObject
{
	[PrimaryKey]
	[DoNotNotify]
	public long RoutineId { get; set; }

	/// <summary>
	/// DoNotNotify keeps the PropertyChanged weaver from adding change notification to this
	/// property. Every property in these records carries it.
	/// </summary>
	[DoNotNotify]
	public DateTimeOffset? IsActiveUpdatedAt { get; set; }

	[DoNotNotify]
	public DateTimeOffset? CalendarIdUpdatedAt { get; set; }

	[DoNotNotify]
	public DateTimeOffset? ColorUpdatedAt { get; set; }

	[DoNotNotify]
	public DateTimeOffset? CommentUpdatedAt { get; set; }

	[DoNotNotify]
	public DateTimeOffset? LocationUpdatedAt { get; set; }

	[DoNotNotify]
	public DateTimeOffset? AttributesUpdatedAt { get; set; }

	[DoNotNotify]
	public DateTimeOffset? AttachmentFileSetIdUpdatedAt { get; set; }

	[DoNotNotify]
	public DateTimeOffset? StampVisibilityUpdatedAt { get; set; }
}
