/*
 * Stores, as a Realm object, one user's status for a theme in the same shape as the stamp set
 * status: name, reason, optional commodity and SKU, activation, optional end of use and client
 * timestamps.
 */
using MongoDB.Bson;
using Realms;
using System;

namespace Garvivik.Client.Repositories.Defaults;

public class UserThemeStatusRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<UserThemeStatusRealmObjectV1>
{
	[PrimaryKey]
	public long UserThemeStatusId { get; set; }
	public long? ServerUserThemeStatusId { get; set; }
	public int UserId { get; set; }
	public int ThemeId { get; set; }
	/// <summary>
	/// Required makes Name a non-nullable column in Realm, so a null name cannot be stored.
	/// </summary>
	[Required]
	public string Name { get; set; }
	public int Reason { get; set; }
	public int? ThemeCommodityId { get; set; }
	public int? ThemeCommoditySKUId { get; set; }
	public DateTimeOffset ActivatedAt { get; set; }
	public int Status { get; set; }
	public DateTimeOffset? UsableUntil { get; set; }
	public DateTimeOffset ClientCreatedAt { get; set; }
	public DateTimeOffset ClientUpdatedAt { get; set; }
	public DateTimeOffset? ClientDeletedAt { get; set; }

	long IUserDataRealmObject.PrimaryId => UserThemeStatusId;
}
