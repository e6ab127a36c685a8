using Realms;

namespace Garvivik.Client.Repositories.Defaults;

#pragma warning disable IDE1006

/// <summary>
/// Realm オブジェクトクラス
/// </summary>
#pragma warning restore IDE1006
[Realms.Preserve(AllMembers = true, Conditional = false)]
public class CalendarSetItemPositionRealmStateV1 : RealmObject, IUserDataRealmStateObject
{
    /// <summary>
    /// CalendarSetItemPosition.calendar_set_item_position_id列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    [PrimaryKey]
    public long CalendarSetItemPositionId { get; set; }
    // ---

    /// <summary>
    /// CalendarSetItemPosition.calendar_set_id更新日時列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    public System.DateTimeOffset? CalendarSetIdUpdatedAt { get; set; }
    // ---

    /// <summary>
    /// CalendarSetItemPosition.item_type更新日時列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    public System.DateTimeOffset? ItemTypeUpdatedAt { get; set; }
    // ---

    /// <summary>
    /// CalendarSetItemPosition.item_id更新日時列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    public System.DateTimeOffset? ItemIdUpdatedAt { get; set; }
    // ---

    /// <summary>
    /// CalendarSetItemPosition.position更新日時列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    public System.DateTimeOffset? PositionUpdatedAt { get; set; }
    // ---
}
