using System;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

/// <summary>
/// Realm-persisted note folder record, keyed by the local NoteFolderId. Name is a required,
/// non-null column that starts empty, ClientDeletedAt null means the folder is not deleted, and the
/// server ID stays null until the server assigns one.
/// </summary>
[Preserve(AllMembers = true, Conditional = false)]
public class NoteFolderRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<NoteFolderRealmObjectV1>, ISyncRealmObject
{
    /// <summary>
    /// ノートフォルダID
    /// </summary>
    [PrimaryKey]
    public long NoteFolderId { get; set; }

    /// <summary>
    /// サーバ側ノートフォルダ ID
    /// </summary>
    public long? ServerNoteFolderId { get; set; }

    /// <summary>
    /// 代替キーを返します
    /// </summary>
    long IUserDataRealmObject.PrimaryId => NoteFolderId;

    /// <summary>
    /// ノートフォルダ名
    /// </summary>
    [Required]
    public string Name { get; set; } = "";

    /// <summary>
    /// ノートフォルダ属性
    /// </summary>
    public int Attributes { get; set; }

    /// <summary>
    /// クライアント側作成時刻
    /// </summary>
    public DateTimeOffset ClientCreatedAt { get; set; }

    /// <summary>
    /// クライアント側更新時刻
    /// </summary>
    public DateTimeOffset ClientUpdatedAt { get; set; }

    /// <summary>
    /// クライアント側削除時刻
    /// </summary>
    public DateTimeOffset? ClientDeletedAt { get; set; }

    /// <summary>
    /// Synchronization status.
    /// </summary>
    public int SynchronizationState { get; set; }
}
