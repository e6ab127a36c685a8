using System;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

/// <summary>
/// Realm-persisted shared project label record. Unlike the other records, its alternate key is
/// UserId rather than its own primary key, so every label of one user yields the same alternate
/// key. UserId is an int, and it widens to long without loss.
/// </summary>
[Preserve(AllMembers = true, Conditional = false)]
public class ProjectGlobalLabelDefinitionRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<ProjectGlobalLabelDefinitionRealmObjectV1>, ISyncRealmObject
{
    /// <summary>
    /// プロジェクトグローバルラベル定義 ID
    /// </summary>
    [PrimaryKey]
    public long ProjectGlobalLabelDefinitionId { get; set; }

    /// <summary>
    /// サーバ側プロジェクトグローバルラベル定義 ID
    /// </summary>
    public long? ServerProjectGlobalLabelDefinitionId { get; set; }

    /// <summary>
    /// 代替キー (ユーザID) を返します
    /// </summary>
    long IUserDataRealmObject.PrimaryId => UserId;

    /// <summary>
    /// ユーザID
    /// </summary>
    public int UserId { get; set; }

    /// <summary>
    /// プロジェクトグローバルラベル名
    /// </summary>
    [Required]
    public string Name { get; set; } = "";

    /// <summary>
    /// 色
    /// </summary>
    public int Color { get; set; }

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
