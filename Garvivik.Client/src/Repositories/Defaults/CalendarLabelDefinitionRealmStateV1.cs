using Realms;

namespace Garvivik.Client.Repositories.Defaults;

#pragma warning disable IDE1006

/// <summary>
/// Realm オブジェクトクラス
/// </summary>
#pragma warning restore IDE1006
[Realms.Preserve(AllMembers = true, Conditional = false)]
public class CalendarLabelDefinitionRealmStateV1 : RealmObject, IUserDataRealmStateObject
{
    /// <summary>
    /// CalendarLabelDefinition.calendar_label_definition_id列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    [PrimaryKey]
    public long CalendarLabelDefinitionId { get; set; }
    // ---

    /// <summary>
    /// CalendarLabelDefinition.calendar_id更新日時列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    public System.DateTimeOffset? CalendarIdUpdatedAt { get; set; }
    // ---

    /// <summary>
    /// CalendarLabelDefinition.name更新日時列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    public System.DateTimeOffset? NameUpdatedAt { get; set; }
    // ---

    /// <summary>
    /// CalendarLabelDefinition.color更新日時列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    public System.DateTimeOffset? ColorUpdatedAt { get; set; }
    // ---

    /// <summary>
    /// CalendarLabelDefinition.attributes更新日時列
    /// </summary>
    [PropertyChanged.DoNotNotify]
    [Realms.PreserveAttribute]
    public System.DateTimeOffset? AttributesUpdatedAt { get; set; }
    // ---
}
