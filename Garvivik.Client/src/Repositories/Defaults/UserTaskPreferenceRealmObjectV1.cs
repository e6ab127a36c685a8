/*
 * Stores, as a Realm object, one user's preferences for a task, an optional color and a star flag,
 * with client timestamps and a synchronization state.
 */
using MongoDB.Bson;
using Realms;
using System;

namespace Garvivik.Client.Repositories.Defaults;

public class UserTaskPreferenceRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<UserTaskPreferenceRealmObjectV1>, ISyncRealmObject
{
	[PrimaryKey]
	public long UserTaskPreferenceId { get; set; }
	public long? ServerUserTaskPreferenceId { get; set; }
	public int UserId { get; set; }
	public long TaskId { get; set; }
	/// <summary>
	/// Nullable, so a preference can exist with no color set.
	/// </summary>
	public int? Color { get; set; }
	public bool IsStarred { get; set; }
	public DateTimeOffset ClientCreatedAt { get; set; }
	public DateTimeOffset ClientUpdatedAt { get; set; }
	public DateTimeOffset? ClientDeletedAt { get; set; }
	public int SynchronizationState { get; set; }

	long IUserDataRealmObject.PrimaryId => UserTaskPreferenceId;
}
