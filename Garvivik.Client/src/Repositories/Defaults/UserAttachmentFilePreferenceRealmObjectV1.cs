/*
 * A persisted Realm record that ties a user and an attachment file to a string key. It has its own
 * local long id, an optional server id, and the same timestamp and synchronization fields as the
 * other records.
 */
using System;
using Garvivik.Client.Data;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

public class UserAttachmentFilePreferenceRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<UserAttachmentFilePreferenceRealmObjectV1>,  ISyncRealmObject
{	
	[PrimaryKey]
	[WovenProperty, Preserve]
	public long UserAttachmentFilePreferenceId { get; set; }

	[WovenProperty, Preserve]
	public long? ServerUserAttachmentFilePreferenceId { get; set; }

	[WovenProperty, Preserve]
	public int UserId { get; set; }

	[WovenProperty, Preserve]
	public long AttachmentFileId { get; set; }

	/// <summary>
	/// Required keeps the Realm column non-nullable, so AdditionalInformationKey must be set before
	/// the record is written; null! only satisfies the compiler.
	/// </summary>
	[Required]
	[WovenProperty, Preserve]
	public string AdditionalInformationKey { get; set; } = null!;

	[WovenProperty, Preserve]
	public DateTimeOffset ClientCreatedAt { get; set; }

	[WovenProperty, Preserve]
	public DateTimeOffset ClientUpdatedAt { get; set; }

	[WovenProperty, Preserve]
	public DateTimeOffset? ClientDeletedAt { get; set; }

	[WovenProperty, Preserve]
	public int SynchronizationState { get; set; }

	long IUserDataRealmObject.PrimaryId => UserAttachmentFilePreferenceId;
}
