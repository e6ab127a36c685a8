using System;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

/// <summary>
/// Realm-persisted project folder record keyed by the local ProjectFolderId, which also serves as
/// its alternate key. Name is required and starts empty, the server ID stays null until one is
/// assigned, and a null ClientDeletedAt marks a folder that is not deleted.
/// </summary>
[Preserve(AllMembers = true, Conditional = false)]
public class ProjectFolderRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<ProjectFolderRealmObjectV1>, ISyncRealmObject
{
    /// <summary>
    /// プロジェクトフォルダ ID
    /// </summary>
    [PrimaryKey]
    public long ProjectFolderId { get; set; }

    /// <summary>
    /// サーバ側プロジェクト フォルダ ID
    /// </summary>
    public long? ServerProjectFolderId { get; set; }

    /// <summary>
    /// 代替キーを返します
    /// </summary>
    long IUserDataRealmObject.PrimaryId => ProjectFolderId;

    /// <summary>
    /// プロジェクトフォルダ名
    /// </summary>
    [Required]
    public string Name { get; set; } = "";

    /// <summary>
    /// プロジェクトフォルダ属性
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
