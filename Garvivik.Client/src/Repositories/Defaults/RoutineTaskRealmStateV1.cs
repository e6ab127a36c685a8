/*
 * Stores an optional timestamp for each of seven task fields, including project, calendar color
 * and attachments. The record is keyed by RoutineId, so a routine has at most one task state
 * record.
 */
using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

[Preserve(AllMembers = true)]
public class RoutineTaskRealmStateV1 : RealmObject, IUserDataRealmStateObject
{
	[PrimaryKey]
	[DoNotNotify]
	public long RoutineId { get; set; }

	[DoNotNotify]
	public DateTimeOffset? IsActiveUpdatedAt { get; set; }

	[DoNotNotify]
	public DateTimeOffset? ProjectIdUpdatedAt { get; set; }

	[DoNotNotify]
	public DateTimeOffset? AttributesUpdatedAt { get; set; }

	/// <summary>
	/// CalendarColor has its own timestamp, apart from the Color timestamp in the schedule state
	/// record.
	/// </summary>
	[DoNotNotify]
	public DateTimeOffset? CalendarColorUpdatedAt { get; set; }

	[DoNotNotify]
	public DateTimeOffset? CommentUpdatedAt { get; set; }

	[DoNotNotify]
	public DateTimeOffset? LocationUpdatedAt { get; set; }

	[DoNotNotify]
	public DateTimeOffset? AttachmentFileSetIdUpdatedAt { get; set; }
}
