/*
 * Stores, in Realm, a schedule stamp placed by an integer anchor plus a float offset on each axis.
 * It also keeps a CalendarId, a single IsActive flag, the placement time, the client create,
 * update and delete times, and a synchronization state. The client-side ScheduleId is the primary
 * key, and ServerScheduleId is nullable. DoNotNotify suppresses woven change notification on every
 * property.
 */
using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

/// <summary>
/// 移動可能なアンカー持ちの予定スタンプ
/// </summary>
[Preserve(AllMembers = true)]
public class AnchoredScheduleStampRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<AnchoredScheduleStampRealmObjectV1>, ISyncRealmObject
{
	#region プロパティ

	/// <summary>
	/// ピン止めされた予定スタンプのクライアント側のIdを返す。
	/// </summary>
	/// <returns>主てのピン止めされた予定スタンプのクライアント側のId</returns>
	[PrimaryKey]
	[DoNotNotify]
	public long ScheduleId { get; set; }

	/// <summary>
	/// ピン止めされた予定スタンプのサーバー側のIdを返す。
	/// </summary>
	/// <returns>ピン止めされた予定スタンプの サーバー側のID</returns>
	[DoNotNotify]
	public long? ServerScheduleId { get; set; }

	/// <summary>
	/// ピン止めされた予定スタンプが有効かどうかを返す。
	/// </summary>
	/// <returns>ピン止めされた予定スタンプで有効な場合はtrue</returns>
	[DoNotNotify]
	public bool IsActive { get; set; }

	/// <summary>
	/// カレンダーの識別Idを返す。
	/// </summary>
	[DoNotNotify]
	public long CalendarId { get; set; }

	/// <summary>
	/// スタンプのIdを返す。
	/// </summary>
	/// <returns>スタンプのId</returns>
	[DoNotNotify]
	public int StampId { get; set; }

	/// <inheritdoc/>
	[DoNotNotify]
	public int AnchorX { get; set; }

	/// <inheritdoc/>
	[DoNotNotify]
	public float OffsetX { get; set; }

	/// <inheritdoc/>
	[DoNotNotify]
	public int AnchorY { get; set; }

	/// <inheritdoc/>
	[DoNotNotify]
	public float OffsetY { get; set; }

	/// <inheritdoc/>
	[DoNotNotify]
	public DateTimeOffset PlacedAt { get; set; }

	/// <inheritdoc/>
	[DoNotNotify]
	public DateTimeOffset ClientCreatedAt { get; set; }

	/// <inheritdoc/>
	[DoNotNotify]
	public DateTimeOffset ClientUpdatedAt { get; set; }

	/// <inheritdoc/>
	[DoNotNotify]
	public DateTimeOffset? ClientDeletedAt { get; set; }

	/// <inheritdoc/>
	[DoNotNotify]
	public int SynchronizationState { get; set; }

	/// <summary>
	/// This is an explicit interface member. It returns the ScheduleId primary key to callers that
	/// use IUserDataRealmObject, so generic user-data code can read the key without knowing this
	/// type.
	/// </summary>
	long IUserDataRealmObject.PrimaryId =>
		ScheduleId;

	#endregion
}
