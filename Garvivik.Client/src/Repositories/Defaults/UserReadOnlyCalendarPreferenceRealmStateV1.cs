using PropertyChanged;
using Realms;
using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;

namespace Garvivik.Client.Repositories.Defaults;

/// <summary>
/// 利用者が重ね合わせるための読み取り専用カレンダーの色を表現するオブジェクト。
/// </summary>
/// <inheritdoc cref="IUserDataRealmStateObject" />
[Preserve(AllMembers = true)]
public class UserReadOnlyCalendarPreferenceRealmStateV1 : RealmObject, IUserDataRealmStateObject
{
    /// <summary>
    /// 利用者が重ね合わせるための読み取り専用カレンダーの色の識別子のバッキングフィールド。
    /// </summary>
    private long _userReadOnlyCalendarPreferenceId;
    /// <summary>
    /// 利用者が重ね合わせるための読み取り専用カレンダーの色の識別子。
    /// </summary>
    [PrimaryKey, DoNotNotify]
    public long UserReadOnlyCalendarPreferenceId { get; set; }

    /// <summary>
    /// 利用者が重ね合わせるための読み取り専用カレンダーの色のユーザー ID の最終更新日時のバッキングフィールド。
    /// </summary>
    private DateTimeOffset? _userIdUpdatedAt;
    /// <summary>
    /// 利用者が重ね合わせるための読み取り専用カレンダーの色のユーザー ID の最終更新日時。
    /// 値の取得には null 合体演算子を使用してください。
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset? UserIdUpdatedAt { get; set; }

    /// <summary>
    /// 利用者が重ね合わせるための読み取り専用カレンダーの色の読み取り専用カレンダー ID の最終更新日時のバッキングフィールド。
    /// </summary>
    private DateTimeOffset? _readOnlyCalendarIdUpdatedAt;
    /// <summary>
    /// 利用者が重ね合わせるための読み取り専用カレンダーの色の読み取り専用カレンダー ID の最終更新日時。
    /// 値の取得には null 合体演算子を使用してください。
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset? ReadOnlyCalendarIdUpdatedAt { get; set; }

    /// <summary>
    /// 利用者が重ね合わせるための読み取り専用カレンダーの色の色の最終更新日時のバッキングフィールド。
    /// </summary>
    private DateTimeOffset? _colorUpdatedAt;
    /// <summary>
    /// 利用者が重ね合わせるための読み取り専用カレンダーの色の色の最終更新日時。
    /// 値の取得には null 合体演算子を使用してください。
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset? ColorUpdatedAt { get; set; }
}
