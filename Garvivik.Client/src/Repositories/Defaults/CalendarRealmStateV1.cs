using Realms;

namespace Garvivik.Client.Repositories.Defaults;

#pragma warning disable IDE1006

/// <summary>
/// Realm オブジェクトクラス
/// </summary>
#pragma warning restore IDE1006
[Realms.Preserve(AllMembers = true, Conditional = false)]
public class CalendarRealmStateV1 : RealmObject, IUserDataRealmStateObject
{
    /// <summary>
    /// Calendar.calendar_id列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    [PrimaryKey]
    public long CalendarId { get; set; }
    // ---

    /// <summary>
    /// Calendar.name更新日時列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    public System.DateTimeOffset? NameUpdatedAt { get; set; }
    // ---

    /// <summary>
    /// Calendar.default_color更新日時列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    public System.DateTimeOffset? DefaultColorUpdatedAt { get; set; }
    // ---

    /// <summary>
    /// Calendar.attributes更新日時列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    public System.DateTimeOffset? AttributesUpdatedAt { get; set; }
    // ---
}
