using Realms;

namespace Garvivik.Client.Repositories.Defaults;

#pragma warning disable IDE1006

/// <summary>
/// Realm オブジェクトクラス
/// </summary>
#pragma warning restore IDE1006
[Realms.Preserve(AllMembers = true, Conditional = false)]
public class AnomalyTaskRealmStateV1 : RealmObject, IUserDataRealmStateObject
{
    /// <summary>
    /// AnomalyTask.anomaly_routine_id列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    [PrimaryKey]
    public long AnomalyRoutineId { get; set; }
    // ---

    /// <summary>
    /// AnomalyTask.is_active更新日時列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    public System.DateTimeOffset? IsActiveUpdatedAt { get; set; }
    // ---

    /// <summary>
    /// AnomalyTask.project_id更新日時列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    public System.DateTimeOffset? ProjectIdUpdatedAt { get; set; }
    // ---

    /// <summary>
    /// AnomalyTask.calendar_color更新日時列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    public System.DateTimeOffset? CalendarColorUpdatedAt { get; set; }
    // ---

    /// <summary>
    /// AnomalyTask.attributes更新日時列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    public System.DateTimeOffset? AttributesUpdatedAt { get; set; }
    // ---

    /// <summary>
    /// AnomalyTask.comment更新日時列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    public System.DateTimeOffset? CommentUpdatedAt { get; set; }
    // ---

    /// <summary>
    /// AnomalyTask.location更新日時列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    public System.DateTimeOffset? LocationUpdatedAt { get; set; }
    // ---

    /// <summary>
    /// AnomalyTask.attachment_file_set_id更新日時列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    public System.DateTimeOffset? AttachmentFileSetIdUpdatedAt { get; set; }
    // ---
}
