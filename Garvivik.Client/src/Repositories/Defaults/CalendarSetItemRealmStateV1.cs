using Realms;

namespace Garvivik.Client.Repositories.Defaults;

#pragma warning disable IDE1006

/// <summary>
/// Realm オブジェクトクラス
/// </summary>
#pragma warning restore IDE1006
[Realms.Preserve(AllMembers = true, Conditional = false)]
public class CalendarSetItemRealmStateV1 : RealmObject, IUserDataRealmStateObject
{
    /// <summary>
    /// CalendarSetItem.calendar_set_item_id列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    [PrimaryKey]
    public long CalendarSetItemId { get; set; }
    // ---

    /// <summary>
    /// CalendarSetItem.calendar_set_id更新日時列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    public System.DateTimeOffset? CalendarSetIdUpdatedAt { get; set; }
    // ---

    /// <summary>
    /// CalendarSetItem.item_type更新日時列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    public System.DateTimeOffset? ItemTypeUpdatedAt { get; set; }
    // ---

    /// <summary>
    /// CalendarSetItem.item_id更新日時列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    public System.DateTimeOffset? ItemIdUpdatedAt { get; set; }
    // ---

    /// <summary>
    /// CalendarSetItem.is_visible更新日時列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    public System.DateTimeOffset? IsVisibleUpdatedAt { get; set; }
    // ---

    /// <summary>
    /// CalendarSetItem.color更新日時列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    public System.DateTimeOffset? ColorUpdatedAt { get; set; }
    // ---
}
