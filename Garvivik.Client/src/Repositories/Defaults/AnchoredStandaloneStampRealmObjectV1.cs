/*
 * Stores, in Realm, a standalone stamp that has no owning routine or schedule ID. Instead it
 * records a UserId and an OriginDate as its reference date, and it is placed by an integer anchor
 * plus a float offset on each axis. The client-side StandaloneStampId is the primary key, and
 * ServerStandaloneStampId is nullable. Like the other anchored stamp records, it keeps client
 * timestamps and a synchronization state, and DoNotNotify suppresses woven change notification on
 * every property.
 */
using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

/// <summary>
/// 移動可能なアンカー持ちのバラ付きスタンプ
/// </summary>
[Preserve(AllMembers = true)]
public class AnchoredStandaloneStampRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<AnchoredStandaloneStampRealmObjectV1>, ISyncRealmObject
{
	#region プロパティ

	/// <summary>
	/// ピン止めされたバラ付きスタンプのクライアント側のIdを返す。
	/// </summary>
	/// <returns>主てのピン止めされたバラ付きスタンプのクライアント側のId</returns>
	[PrimaryKey]
	[DoNotNotify]
	public long StandaloneStampId { get; set; }

	/// <summary>
	/// ピン止めされたバラ付きスタンプのサーバー側のIdを返す。
	/// </summary>
	/// <returns>ピン止めされたバラ付きスタンプの サーバー側のID</returns>
	[DoNotNotify]
	public long? ServerStandaloneStampId { get; set; }

	/// <summary>
	/// ピン止めされたバラ付きスタンプが有効かどうかを返す。
	/// </summary>
	/// <returns>ピン止めされたバラ付きスタンプで有効な場合はtrue</returns>
	[DoNotNotify]
	public bool IsActive { get; set; }

	/// <summary>
	/// ユーザーのIdを返す。
	/// </summary>
	/// <returns>ユーザーのId</returns>
	[DoNotNotify]
	public int UserId { get; set; }

	/// <summary>
	/// スタンプの基準日を返す。
	/// </summary>
	/// <returns>スタンプの基準日</returns>
	[DoNotNotify]
	public DateTimeOffset OriginDate { get; set; }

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
	/// This is an explicit interface member. It returns the StandaloneStampId primary key through
	/// IUserDataRealmObject, so that code handling any user-data record can read its key in one
	/// way. This line must change along with the primary key property.
	/// </summary>
	long IUserDataRealmObject.PrimaryId =>
		StandaloneStampId;

	#endregion
}
