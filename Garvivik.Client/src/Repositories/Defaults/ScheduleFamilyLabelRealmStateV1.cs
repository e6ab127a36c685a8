/*
 * Stores an optional timestamp for each of four fields of a schedule family label. The record is
 * keyed by ScheduleFamilyLabelId.
 */
using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

[Preserve(AllMembers = true)]
public class ScheduleFamilyLabelRealmStateV1 : RealmObject, IUserDataRealmStateObject
{
	/// <summary>
	/// A plain Realm add rejects a second object with the same key, so an existing label record
	/// must be updated rather than added again.
	/// </summary>
	[PrimaryKey]
	[DoNotNotify]
	public long ScheduleFamilyLabelId { get; set; }

	[DoNotNotify]
	public DateTimeOffset? ScheduleFamilyTypeUpdatedAt { get; set; }

	[DoNotNotify]
	public DateTimeOffset? ScheduleFamilyIdUpdatedAt { get; set; }

	[DoNotNotify]
	public DateTimeOffset? CalendarLabelDefinitionIdUpdatedAt { get; set; }

	[DoNotNotify]
	public DateTimeOffset? IsActiveUpdatedAt { get; set; }
}
