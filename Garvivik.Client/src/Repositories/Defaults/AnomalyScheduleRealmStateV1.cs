using Realms;

namespace Garvivik.Client.Repositories.Defaults;

#pragma warning disable IDE1006

/// <summary>
/// Realm オブジェクトクラス
/// </summary>
#pragma warning restore IDE1006
[Realms.Preserve(AllMembers = true, Conditional = false)]
public class AnomalyScheduleRealmStateV1 : RealmObject, IUserDataRealmStateObject
{
    /// <summary>
    /// AnomalySchedule.anomaly_routine_id列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    [PrimaryKey]
    public long AnomalyRoutineId { get; set; }
    // ---

    /// <summary>
    /// AnomalySchedule.is_active更新日時列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    public System.DateTimeOffset? IsActiveUpdatedAt { get; set; }
    // ---

    /// <summary>
    /// AnomalySchedule.calendar_id更新日時列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    public System.DateTimeOffset? CalendarIdUpdatedAt { get; set; }
    // ---

    /// <summary>
    /// AnomalySchedule.color更新日時列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    public System.DateTimeOffset? ColorUpdatedAt { get; set; }
    // ---

    /// <summary>
    /// AnomalySchedule.comment更新日時列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    public System.DateTimeOffset? CommentUpdatedAt { get; set; }
    // ---

    /// <summary>
    /// AnomalySchedule.location更新日時列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    public System.DateTimeOffset? LocationUpdatedAt { get; set; }
    // ---

    /// <summary>
    /// AnomalySchedule.attributes更新日時列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    public System.DateTimeOffset? AttributesUpdatedAt { get; set; }
    // ---

    /// <summary>
    /// AnomalySchedule.stamp_visibility更新日時列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    public System.DateTimeOffset? StampVisibilityUpdatedAt { get; set; }
    // ---

    /// <summary>
    /// AnomalySchedule.attachment_file_set_id更新日時列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    public System.DateTimeOffset? AttachmentFileSetIdUpdatedAt { get; set; }
    // ---
}
