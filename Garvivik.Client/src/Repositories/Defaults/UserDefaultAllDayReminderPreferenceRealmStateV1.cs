using PropertyChanged;
using Realms;
using System;
using System.Runtime.CompilerServices;

namespace Garvivik.Client.Repositories.Defaults;

/// <summary>
/// 終日予定の初期リマインダーの好みを表現するオブジェクト。
/// </summary>
/// <inheritdoc cref="IUserDataRealmStateObject" />
[Preserve(AllMembers = true)]
public class UserDefaultAllDayReminderPreferenceRealmStateV1 : RealmObject, IUserDataRealmStateObject
{
    /// <summary>
    /// 終日予定の初期リマインダーの好みの識別子のバッキングフィールド。
    /// </summary>
    private long _userDefaultAllDayReminderPreferenceId;
    /// <summary>
    /// 終日予定の初期リマインダーの好みの識別子。
    /// </summary>
    [PrimaryKey, DoNotNotify]
    public long UserDefaultAllDayReminderPreferenceId { get; set; }

    /// <summary>
    /// 終日予定の初期リマインダーの好みのユーザー ID の最終更新日時のバッキングフィールド。
    /// </summary>
    private DateTimeOffset? _userIdUpdatedAt;
    /// <summary>
    /// 終日予定の初期リマインダーの好みのユーザー ID の最終更新日時。
    /// 値の取得には null 合体演算子を使用してください。
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset? UserIdUpdatedAt { get; set; }

    /// <summary>
    /// 終日予定の初期リマインダーの好みの余裕時間 (分) の最終更新日時のバッキングフィールド。
    /// </summary>
    private DateTimeOffset? _marginMinutesUpdatedAt;
    /// <summary>
    /// 終日予定の初期リマインダーの好みの余裕時間 (分) の最終更新日時。
    /// 値の取得には null 合体演算子を使用してください。
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset? MarginMinutesUpdatedAt { get; set; }
}
