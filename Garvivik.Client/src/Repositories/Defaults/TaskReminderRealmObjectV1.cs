/*
 * A persisted Realm record for a reminder on a task. It refers to the task and user by plain ids
 * rather than Realm links, and holds a type code, a margin in minutes and synchronization fields.
 */
using System;
using Garvivik.Client.Data;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

public class TaskReminderRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<TaskReminderRealmObjectV1>, ISyncRealmObject
{
	[PrimaryKey]
	[WovenProperty, Preserve]
	public long TaskReminderId { get; set; }

	[WovenProperty, Preserve]
	public long? ServerTaskReminderId { get; set; }

	[WovenProperty, Preserve]
	public int UserId { get; set; }

	[WovenProperty, Preserve]
	public long TaskId { get; set; }

	[WovenProperty, Preserve]
	public int TaskReminderType { get; set; }

	[WovenProperty, Preserve]
	public int MarginMinutes { get; set; }
		
	[WovenProperty, Preserve]
	public DateTimeOffset ClientCreatedAt { get; set; }

	[WovenProperty, Preserve]
	public DateTimeOffset ClientUpdatedAt { get; set; }

	[WovenProperty, Preserve]
	public DateTimeOffset? ClientDeletedAt { get; set; }

	[WovenProperty, Preserve]
	public int SynchronizationState { get; set; }

	/// <summary>
	/// Exposes TaskReminderId as the generic id, but only through an IUserDataRealmObject
	/// reference, since the member is implemented explicitly.
	/// </summary>
	long IUserDataRealmObject.PrimaryId => TaskReminderId;
}
