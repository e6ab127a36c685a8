/*
 * A persisted Realm record of one user's app preferences, keyed directly by the user id, so a
 * realm holds at most one such row per user id.
 */
using System;
using Garvivik.Client.Data;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

public class UserAppPreferenceRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<UserAppPreferenceRealmObjectV1>,  ISyncRealmObject
{	
	[PrimaryKey]
	[WovenProperty, Preserve]
	public int UserId { get; set; }

	[WovenProperty, Preserve]
	public int BadgeType { get; set; }

	[WovenProperty, Preserve]
	public bool ShowOSCalendar { get; set; }

	[WovenProperty, Preserve]
	public int NoteSortType { get; set; }

	[WovenProperty, Preserve]
	public DateTimeOffset ClientCreatedAt { get; set; }

	[WovenProperty, Preserve]
	public DateTimeOffset ClientUpdatedAt { get; set; }

	[WovenProperty, Preserve]
	public DateTimeOffset? ClientDeletedAt { get; set; }

	[WovenProperty, Preserve]
	public int SynchronizationState { get; set; }

	/// <summary>
	/// The int UserId widens implicitly to long here, so user 42 yields PrimaryId 42 with no loss
	/// of value.
	/// </summary>
	long IUserDataRealmObject.PrimaryId => UserId;
}
