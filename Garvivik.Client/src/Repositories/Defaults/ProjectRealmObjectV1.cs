using System;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

/// <summary>
/// Realm-persisted project record. The alternate key depends on whether the project is a root: when
/// ProjectId equals RootProjectId the folder ID is used, otherwise the project's own ID. For
/// example, project 7 with root 7 in folder 3 gives 3, while project 8 with root 7 gives 8.
/// </summary>
[Preserve(AllMembers = true, Conditional = false)]
public class ProjectRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<ProjectRealmObjectV1>, ISyncRealmObject
{
    /// <summary>
    /// プロジェクト ID
    /// </summary>
    [PrimaryKey]
    public long ProjectId { get; set; }

    /// <summary>
    /// サーバ側プロジェクト ID
    /// </summary>
    public long? ServerProjectId { get; set; }

    /// <summary>
    /// 代替キーを返します
    /// </summary>
    long IUserDataRealmObject.PrimaryId => ProjectId == RootProjectId ? ProjectFolderId : ProjectId;

    /// <summary>
    /// プロジェクトフォルダ ID
    /// </summary>
    public long ProjectFolderId { get; set; }

    /// <summary>
    /// ルートプロジェクト ID (ルートプロジェクト自身も含む)
    /// </summary>
    public long RootProjectId { get; set; }

    /// <summary>
    /// プロジェクト名
    /// </summary>
    [Required]
    public string Name { get; set; } = "";

    /// <summary>
    /// 既定の色
    /// </summary>
    public int DefaultColor { get; set; }

    /// <summary>
    /// プロジェクト属性
    /// </summary>
    public int Attributes { get; set; }

    /// <summary>
    /// 終了日時 (null は未終了)
    /// </summary>
    public DateTimeOffset? FinishedAt { get; set; }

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
