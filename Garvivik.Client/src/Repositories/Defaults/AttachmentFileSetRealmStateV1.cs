using Realms;

namespace Garvivik.Client.Repositories.Defaults;

#pragma warning disable IDE1006

/// <summary>
/// Realm オブジェクトクラス
/// </summary>
#pragma warning restore IDE1006
[Realms.Preserve(AllMembers = true, Conditional = false)]
public class AttachmentFileSetRealmStateV1 : RealmObject, IUserDataRealmStateObject
{
    /// <summary>
    /// AttachmentFileSet.attachment_file_set_id列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    [PrimaryKey]
    public long AttachmentFileSetId { get; set; }
    // ---

    /// <summary>
    /// AttachmentFileSet.target_type更新日時列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    public System.DateTimeOffset? TargetTypeUpdatedAt { get; set; }
    // ---

    /// <summary>
    /// AttachmentFileSet.is_active更新日時列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    public System.DateTimeOffset? IsActiveUpdatedAt { get; set; }
    // ---
}
