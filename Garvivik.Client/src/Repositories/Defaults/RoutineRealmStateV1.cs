/*
 * Stores, per routine, an optional timestamp for each of sixteen routine fields, from creator,
 * type and title through time zone, attributes and the repeat and finish settings. Records are
 * found by RoutineId. A null value leaves that field's time unset.
 */
using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

/// <summary>
/// Preserve with AllMembers keeps the linker from removing any property, so the Realm schema can
/// still find each one.
/// </summary>
[Preserve(AllMembers = true)]
public class RoutineRealmStateV1 : RealmObject, IUserDataRealmStateObject
{
	/// <summary>
	/// Realm allows one object per primary key, so each routine has at most one of these records.
	/// </summary>
	[PrimaryKey]
	[DoNotNotify]
	public long RoutineId { get; set; }

	[DoNotNotify]
	public DateTimeOffset? CreatorUserIdUpdatedAt { get; set; }

	[DoNotNotify]
	public DateTimeOffset? RoutineTypeUpdatedAt { get; set; }

	[DoNotNotify]
	public DateTimeOffset? TitleUpdatedAt { get; set; }

	[DoNotNotify]
	public DateTimeOffset? StartTimeUpdatedAt { get; set; }

	[DoNotNotify]
	public DateTimeOffset? EndTimeUpdatedAt { get; set; }

	[DoNotNotify]
	public DateTimeOffset? IsAllDayUpdatedAt { get; set; }

	[DoNotNotify]
	public DateTimeOffset? TimeZoneUpdatedAt { get; set; }

	[DoNotNotify]
	public DateTimeOffset? AttributesUpdatedAt { get; set; }

	[DoNotNotify]
	public DateTimeOffset? IntervalUpdatedAt { get; set; }

	[DoNotNotify]
	public DateTimeOffset? RepeatTypeUpdatedAt { get; set; }

	[DoNotNotify]
	public DateTimeOffset? RepeatParameter1UpdatedAt { get; set; }

	[DoNotNotify]
	public DateTimeOffset? RepeatParameter2UpdatedAt { get; set; }

	[DoNotNotify]
	public DateTimeOffset? RepeatStartsOnUpdatedAt { get; set; }

	[DoNotNotify]
	public DateTimeOffset? FinishTypeUpdatedAt { get; set; }

	[DoNotNotify]
	public DateTimeOffset? RepeatCountUpdatedAt { get; set; }

	[DoNotNotify]
	public DateTimeOffset? RepeatEndsOnUpdatedAt { get; set; }
}
