/*
 * Stores, as a Realm object, where one user orders a task family of a given type within a project,
 * with client timestamps and a synchronization state.
 */
using MongoDB.Bson;
using Realms;
using System;

namespace Garvivik.Client.Repositories.Defaults;

public class UserTaskFamilyPositionRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<UserTaskFamilyPositionRealmObjectV1>, ISyncRealmObject
{
	[PrimaryKey]
	public long UserTaskFamilyPositionId { get; set; }
	public long? ServerUserTaskFamilyPositionId { get; set; }
	public int UserId { get; set; }
	public long ProjectId { get; set; }
	public int Position { get; set; }
	public int TaskFamilyType { get; set; }
	public long TaskFamilyId { get; set; }
	public DateTimeOffset ClientCreatedAt { get; set; }
	public DateTimeOffset ClientUpdatedAt { get; set; }
	public DateTimeOffset? ClientDeletedAt { get; set; }
	public int SynchronizationState { get; set; }

	/// <summary>
	/// Reached only through the interface, PrimaryId returns the local key rather than the nullable
	/// server id.
	/// </summary>
	long IUserDataRealmObject.PrimaryId => UserTaskFamilyPositionId;
}
