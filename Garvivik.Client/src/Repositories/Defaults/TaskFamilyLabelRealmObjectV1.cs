/*
 * A persisted Realm record that links a label definition to a task family. It is keyed by a local
 * long id and carries an optional server id, timestamps and a synchronization state stored as
 * plain numbers.
 */
using System;
using Garvivik.Client.Data;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

public class TaskFamilyLabelRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<TaskFamilyLabelRealmObjectV1>,  ISyncRealmObject
{	
	/// <summary>
	/// Realm enforces uniqueness on this key, so adding a second record with the same value fails
	/// unless it is written as an update.
	/// </summary>
	[PrimaryKey]
	[WovenProperty, Preserve]
	public long TaskFamilyLabelId { get; set; }

	[WovenProperty, Preserve]
	public long? ServerTaskFamilyLabelId { get; set; }

	[WovenProperty, Preserve]
	public int TaskFamilyType { get; set; }

	[WovenProperty, Preserve]
	public long TaskFamilyId { get; set; }

	[WovenProperty, Preserve]
	public int LabelType { get; set; }

	[WovenProperty, Preserve]
	public long ProjectLabelDefinitionId { get; set; }

	[WovenProperty, Preserve]
	public bool IsActive { get; set; }

	[WovenProperty, Preserve]
	public DateTimeOffset ClientCreatedAt { get; set; }

	[WovenProperty, Preserve]
	public DateTimeOffset ClientUpdatedAt { get; set; }

	[WovenProperty, Preserve]
	public DateTimeOffset? ClientDeletedAt { get; set; }

	[WovenProperty, Preserve]
	public int SynchronizationState { get; set; }

	long IUserDataRealmObject.PrimaryId => TaskFamilyLabelId;
}
