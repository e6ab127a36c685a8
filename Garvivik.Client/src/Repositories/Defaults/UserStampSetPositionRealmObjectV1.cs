/*
 * Stores, as a Realm object, where one user places a stamp set, whether it is hidden, client-side
 * timestamps and a synchronization state.
 */
using MongoDB.Bson;
using Realms;
using System;

namespace Garvivik.Client.Repositories.Defaults;

public class UserStampSetPositionRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<UserStampSetPositionRealmObjectV1>, ISyncRealmObject
{
	[PrimaryKey]
	public long UserStampSetPositionId { get; set; }
	public long? ServerUserStampSetPositionId { get; set; }
	public int UserId { get; set; }
	public int StampSetId { get; set; }
	public int Position { get; set; }
	public bool Hidden { get; set; }
	public DateTimeOffset DownloadedAt { get; set; }
	public DateTimeOffset ClientCreatedAt { get; set; }
	public DateTimeOffset ClientUpdatedAt { get; set; }
	public DateTimeOffset? ClientDeletedAt { get; set; }
	public int SynchronizationState { get; set; }

	/// <summary>
	/// Explicit implementation: PrimaryId can be reached only through the interface, and it returns
	/// the local key rather than the nullable server id.
	/// </summary>
	long IUserDataRealmObject.PrimaryId => UserStampSetPositionId;
}
