/*
 * Stores, in Realm, a routine stamp placed by an integer anchor plus a float offset on each axis,
 * with its placement time and client create, update and delete times. The client-side RoutineId is
 * the primary key, and ServerRoutineId is nullable. A single IsActive flag covers the stamp. Every
 * property carries DoNotNotify, so woven change notification is suppressed.
 */
using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

/// <summary>
/// 移動可能なアンカー持ちのルーチンスタンプ
/// </summary>
[Preserve(AllMembers = true)]
public class AnchoredRoutineStampRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<AnchoredRoutineStampRealmObjectV1>, ISyncRealmObject
{
	#region プロパティ

	/// <summary>
	/// ピン止めされたルーチンスタンプのクライアント側のIdを返す。
	/// </summary>
	/// <returns>主てのピン止めされたルーチンスタンプのクライアント側のId</returns>
	[PrimaryKey]
	[DoNotNotify]
	public long RoutineId { get; set; }

	/// <summary>
	/// ピン止めされたルーチンスタンプのサーバー側のIdを返す。
	/// </summary>
	/// <returns>ピン止めされたルーチンスタンプの サーバー側のID</returns>
	[DoNotNotify]
	public long? ServerRoutineId { get; set; }

	/// <summary>
	/// ピン止めされたルーチンスタンプが有効かどうかを返す。
	/// </summary>
	/// <returns>ピン止めされたルーチンスタンプで有効な場合はtrue</returns>
	[DoNotNotify]
	public bool IsActive { get; set; }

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
	/// This is an explicit interface member. It returns the RoutineId primary key to code that
	/// works through IUserDataRealmObject, while the class's own public members do not show it.
	/// </summary>
	long IUserDataRealmObject.PrimaryId =>
		RoutineId;

	#endregion
}
