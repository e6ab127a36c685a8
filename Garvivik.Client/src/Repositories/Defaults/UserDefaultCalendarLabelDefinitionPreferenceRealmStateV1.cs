using PropertyChanged;
using Realms;
using System;
using System.Runtime.CompilerServices;

namespace Garvivik.Client.Repositories.Defaults;

/// <summary>
/// 既定のカレンダーのラベルの定義の好みを表現するオブジェクト。
/// </summary>
/// <inheritdoc cref="IUserDataRealmStateObject" />
[Preserve(AllMembers = true)]
public class UserDefaultCalendarLabelDefinitionPreferenceRealmStateV1 : RealmObject, IUserDataRealmStateObject
{
    /// <summary>
    /// 既定のカレンダーのラベルの定義の好みの識別子のバッキングフィールド。
    /// </summary>
    private long _userDefaultCalendarLabelDefinitionPreferenceId;
    /// <summary>
    /// 既定のカレンダーのラベルの定義の好みの識別子。
    /// </summary>
    [PrimaryKey, DoNotNotify]
    public long UserDefaultCalendarLabelDefinitionPreferenceId { get; set; }

    /// <summary>
    /// 既定のカレンダーのラベルの定義の好みのユーザー ID の最終更新日時のバッキングフィールド。
    /// </summary>
    private DateTimeOffset? _userIdUpdatedAt;
    /// <summary>
    /// 既定のカレンダーのラベルの定義の好みのユーザー ID の最終更新日時。
    /// 値の取得には null 合体演算子を使用してください。
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset? UserIdUpdatedAt { get; set; }

    /// <summary>
    /// 既定のカレンダーのラベルの定義の好みの対象の最終更新日時のバッキングフィールド。
    /// </summary>
    private DateTimeOffset? _defaultCalendarLabelTargetUpdatedAt;
    /// <summary>
    /// 既定のカレンダーのラベルの定義の好みの対象の最終更新日時。
    /// 値の取得には null 合体演算子を使用してください。
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset? DefaultCalendarLabelTargetUpdatedAt { get; set; }

    /// <summary>
    /// 既定のカレンダーのラベルの定義の好みのカレンダーのラベルの定義の識別子の最終更新日時のバッキングフィールド。
    /// </summary>
    private DateTimeOffset? _calendarLabelDefinitionIdUpdatedAt;
    /// <summary>
    /// 既定のカレンダーのラベルの定義の好みのカレンダーのラベルの定義の識別子の最終更新日時。
    /// 値の取得には null 合体演算子を使用してください。
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset? CalendarLabelDefinitionIdUpdatedAt { get; set; }

    /// <summary>
    /// 既定のカレンダーのラベルの定義の好みの有効化の最終更新日時のバッキングフィールド。
    /// </summary>
    private DateTimeOffset? _isActiveUpdatedAt;
    /// <summary>
    /// 既定のカレンダーのラベルの定義の好みの有効化の最終更新日時。
    /// 値の取得には null 合体演算子を使用してください。
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset? IsActiveUpdatedAt { get; set; }
}
