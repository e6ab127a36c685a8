/*
 * Stores, as a Realm object, one user's status for a stamp set: its name, reason, optional
 * commodity and SKU, activation time, optional end of use and client timestamps. Unlike the
 * position objects, it has no synchronization state field.
 */
using MongoDB.Bson;
using Realms;
using System;

namespace Garvivik.Client.Repositories.Defaults;

public class UserStampSetStatusRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<UserStampSetStatusRealmObjectV1>
{
	[PrimaryKey]
	public long UserStampSetStatusId { get; set; }
	public long? ServerUserStampSetStatusId { get; set; }
	public int UserId { get; set; }
	public int StampSetId { get; set; }
	/// <summary>
	/// Required makes Name a non-nullable column in Realm, so a null name cannot be stored.
	/// </summary>
	[Required]
	public string Name { get; set; }
	public int Reason { get; set; }
	public int? StampSetCommodityId { get; set; }
	public int? StampSetCommoditySKUId { get; set; }
	public DateTimeOffset ActivatedAt { get; set; }
	public int Status { get; set; }
	public DateTimeOffset? UsableUntil { get; set; }
	public DateTimeOffset ClientCreatedAt { get; set; }
	public DateTimeOffset ClientUpdatedAt { get; set; }
	public DateTimeOffset? ClientDeletedAt { get; set; }

	long IUserDataRealmObject.PrimaryId => UserStampSetStatusId;
}
