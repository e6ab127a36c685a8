/*
 * Stores an optional timestamp for each of four reminder fields, including the routine it belongs
 * to and its margin in minutes.
 */
using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

[Preserve(AllMembers = true)]
public class RoutineReminderRealmStateV1 : RealmObject, IUserDataRealmStateObject
{
	/// <summary>
	/// The key is the reminder's own id rather than RoutineId, so each reminder gets its own
	/// record.
	/// </summary>
	[PrimaryKey]
	[DoNotNotify]
	public long RoutineReminderId { get; set; }

	[DoNotNotify]
	public DateTimeOffset? UserIdUpdatedAt { get; set; }

	[DoNotNotify]
	public DateTimeOffset? RoutineIdUpdatedAt { get; set; }

	[DoNotNotify]
	public DateTimeOffset? RoutineReminderTypeUpdatedAt { get; set; }

	[DoNotNotify]
	public DateTimeOffset? MarginMinutesUpdatedAt { get; set; }
}
