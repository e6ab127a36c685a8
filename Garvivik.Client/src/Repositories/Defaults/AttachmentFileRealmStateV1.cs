using Realms;

namespace Garvivik.Client.Repositories.Defaults;

#pragma warning disable IDE1006

/// <summary>
/// Realm オブジェクトクラス
/// </summary>
#pragma warning restore IDE1006
[Realms.Preserve(AllMembers = true, Conditional = false)]
public class AttachmentFileRealmStateV1 : RealmObject, IUserDataRealmStateObject
{
    /// <summary>
    /// AttachmentFile.attachment_file_id列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    [PrimaryKey]
    public long AttachmentFileId { get; set; }
    // ---

    /// <summary>
    /// AttachmentFile.attachment_file_set_id更新日時列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    public System.DateTimeOffset? AttachmentFileSetIdUpdatedAt { get; set; }
    // ---

    /// <summary>
    /// AttachmentFile.uploader_user_id更新日時列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    public System.DateTimeOffset? UploaderUserIdUpdatedAt { get; set; }
    // ---

    /// <summary>
    /// AttachmentFile.name更新日時列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    public System.DateTimeOffset? NameUpdatedAt { get; set; }
    // ---

    /// <summary>
    /// AttachmentFile.mime_type更新日時列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    public System.DateTimeOffset? MimeTypeUpdatedAt { get; set; }
    // ---

    /// <summary>
    /// AttachmentFile.image_width更新日時列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    public System.DateTimeOffset? ImageWidthUpdatedAt { get; set; }
    // ---

    /// <summary>
    /// AttachmentFile.image_height更新日時列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    public System.DateTimeOffset? ImageHeightUpdatedAt { get; set; }
    // ---

    /// <summary>
    /// AttachmentFile.position更新日時列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    public System.DateTimeOffset? PositionUpdatedAt { get; set; }
    // ---

    /// <summary>
    /// AttachmentFile.client_attached_at更新日時列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    public System.DateTimeOffset? ClientAttachedAtUpdatedAt { get; set; }
    // ---

    /// <summary>
    /// AttachmentFile.outbox_file_name更新日時列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    public System.DateTimeOffset? OutboxFileNameUpdatedAt { get; set; }
    // ---
}
