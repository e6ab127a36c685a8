/*
 * Stores, in Realm, an anomaly routine stamp placed by an integer anchor plus a float offset on
 * each axis, along with the placement time and the client create, update and delete times. The
 * primary key is the client-side AnomalyRoutineId, and the server-side ID is nullable. Unlike the
 * other anchored stamp records, it has separate active flags for the stamp and for its anchor.
 * DoNotNotify suppresses woven change notification on every property, and Preserve keeps all
 * members from being trimmed.
 */
using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

/// <summary>
/// 移動可能なアンカー持ちの変則ルーチンスタンプ
/// </summary>
[Preserve(AllMembers = true)]
public class AnchoredAnomalyRoutineStampRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<AnchoredAnomalyRoutineStampRealmObjectV1>, ISyncRealmObject
{
	#region プロパティ

	/// <summary>
	/// ピン止めされた変則ルーチンスタンプのクライアント側のIdを返す。
	/// </summary>
	/// <returns>主てのピン止めされた変則ルーチンスタンプのクライアント側のId</returns>
	[PrimaryKey]
	[DoNotNotify]
	public long AnomalyRoutineId { get; set; }

	/// <summary>
	/// ピン止めされた変則ルーチンスタンプのサーバー側のIdを返す。
	/// </summary>
	/// <returns>ピン止めされた変則ルーチンスタンプの サーバー側のID</returns>
	[DoNotNotify]
	public long? ServerAnomalyRoutineId { get; set; }

	/// <summary>
	/// ピン止めされた変則ルーチンスタンプが有効かどうかを返す。
	/// </summary>
	/// <returns>ピン止めされた変則ルーチンスタンプが有効な場合はtrue</returns>
	[DoNotNotify]
	public bool IsAnomalyRoutineStampActive { get; set; }

	/// <summary>
	/// ピン止めされたアンカーが有効かどうかを返す。
	/// </summary>
	/// <returns>ピン止めされたアンカーが有効な場合はtrue</returns>
	[DoNotNotify]
	public bool IsAnchoredStampActive { get; set; }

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
	/// This is an explicit interface member, so only code that holds the object as
	/// IUserDataRealmObject sees PrimaryId. It returns the AnomalyRoutineId primary key, so
	/// changing the key property means updating this line as well.
	/// </summary>
	long IUserDataRealmObject.PrimaryId =>
		AnomalyRoutineId;

	#endregion
}
