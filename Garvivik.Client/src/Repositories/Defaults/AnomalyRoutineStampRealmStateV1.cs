using Realms;

namespace Garvivik.Client.Repositories.Defaults;

#pragma warning disable IDE1006

/// <summary>
/// Realm オブジェクトクラス
/// </summary>
#pragma warning restore IDE1006
[Realms.Preserve(AllMembers = true, Conditional = false)]
public class AnomalyRoutineStampRealmStateV1 : RealmObject, IUserDataRealmStateObject
{
    /// <summary>
    /// AnomalyRoutineStamp.anomaly_routine_id列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    [PrimaryKey]
    public long AnomalyRoutineId { get; set; }
    // ---

    /// <summary>
    /// AnomalyRoutineStamp.is_active更新日時列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    public System.DateTimeOffset? IsActiveUpdatedAt { get; set; }
    // ---

    /// <summary>
    /// AnomalyRoutineStamp.stamp_id更新日時列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    public System.DateTimeOffset? StampIdUpdatedAt { get; set; }
    // ---

    /// <summary>
    /// AnomalyRoutineStamp.position_x更新日時列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    public System.DateTimeOffset? PositionXUpdatedAt { get; set; }
    // ---

    /// <summary>
    /// AnomalyRoutineStamp.position_y更新日時列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    public System.DateTimeOffset? PositionYUpdatedAt { get; set; }
    // ---

    /// <summary>
    /// AnomalyRoutineStamp.placed_at更新日時列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    public System.DateTimeOffset? PlacedAtUpdatedAt { get; set; }
    // ---
}
