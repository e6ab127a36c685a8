using PropertyChanged;
using Realms;
using System;
using System.Runtime.CompilerServices;

namespace Garvivik.Client.Repositories.Defaults;

/// <summary>
/// 利用者外部予定記録を表現するオブジェクト。
/// </summary>
/// <inheritdoc cref="IUserDataRealmStateObject" />
[Preserve(AllMembers = true)]
public class UserExternalScheduleHistoryRealmStateV1 : RealmObject, IUserDataRealmStateObject
{
    /// <summary>
    /// 利用者外部予定記録の識別子のバッキングフィールド。
    /// </summary>
    private long _userExternalScheduleHistoryId;
    /// <summary>
    /// 利用者外部予定記録の識別子。
    /// </summary>
    [PrimaryKey, DoNotNotify]
    public long UserExternalScheduleHistoryId { get; set; }

    /// <summary>
    /// 利用者外部予定記録のユーザー ID の最終更新日時のバッキングフィールド。
    /// </summary>
    private DateTimeOffset? _userIdUpdatedAt;
    /// <summary>
    /// 利用者外部予定記録のユーザー ID の最終更新日時。
    /// 値の取得には null 合体演算子を使用してください。
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset? UserIdUpdatedAt { get; set; }

    /// <summary>
    /// 利用者外部予定記録のカレンダー種別の最終更新日時のバッキングフィールド。
    /// </summary>
    private DateTimeOffset? _calendarTypeUpdatedAt;
    /// <summary>
    /// 利用者外部予定記録のカレンダー種別の最終更新日時。
    /// 値の取得には null 合体演算子を使用してください。
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset? CalendarTypeUpdatedAt { get; set; }

    /// <summary>
    /// 利用者外部予定記録の外部カレンダー識別子の最終更新日時のバッキングフィールド。
    /// </summary>
    private DateTimeOffset? _externalCalendarIdUpdatedAt;
    /// <summary>
    /// 利用者外部予定記録の外部カレンダー識別子の最終更新日時。
    /// 値の取得には null 合体演算子を使用してください。
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset? ExternalCalendarIdUpdatedAt { get; set; }

    /// <summary>
    /// 利用者外部予定記録の予定識別子の最終更新日時のバッキングフィールド。
    /// </summary>
    private DateTimeOffset? _scheduleIdentifierUpdatedAt;
    /// <summary>
    /// 利用者外部予定記録の予定識別子の最終更新日時。
    /// 値の取得には null 合体演算子を使用してください。
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset? ScheduleIdentifierUpdatedAt { get; set; }
}
