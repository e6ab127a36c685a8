using System;
using Realms;

namespace Garvivik.Client.Repositories.Defaults;

/// <summary>
/// Realm-persisted note record keyed by the local NoteId, which is also its alternate key. Title,
/// TitleFurigana and Body are required columns that start as empty strings rather than null.
/// ServerNoteId and AttachmentFileSetId may be null, and ModifiedAt is tracked apart from the
/// client-side timestamps.
/// </summary>
[Preserve(AllMembers = true, Conditional = false)]
public class NoteRealmObjectV1 : RealmObject, IUserDataRealmObject, IIdComparable<NoteRealmObjectV1>, ISyncRealmObject
{
    /// <summary>
    /// ノートID
    /// </summary>
    [PrimaryKey]
    public long NoteId { get; set; }

    /// <summary>
    /// サーバ側ノートID
    /// </summary>
    public long? ServerNoteId { get; set; }

    /// <summary>
    /// 代替キーを返します
    /// </summary>
    long IUserDataRealmObject.PrimaryId => NoteId;

    /// <summary>
    /// ノートブック ID
    /// </summary>
    public long NotebookId { get; set; }

    /// <summary>
    /// 作成者ユーザID
    /// </summary>
    public int CreatorUserId { get; set; }

    /// <summary>
    /// ノート名
    /// </summary>
    [Required]
    public string Title { get; set; } = "";

    /// <summary>
    /// ノートふりがな
    /// </summary>
    [Required]
    public string TitleFurigana { get; set; } = "";

    /// <summary>
    /// ノート本文 (Markdown)
    /// </summary>
    [Required]
    public string Body { get; set; } = "";

    /// <summary>
    /// ファイルセット ID
    /// </summary>
    public long? AttachmentFileSetId { get; set; }

    /// <summary>
    /// 更新日時
    /// </summary>
    public DateTimeOffset ModifiedAt { get; set; }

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
