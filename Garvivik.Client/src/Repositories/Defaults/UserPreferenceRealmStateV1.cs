using PropertyChanged;
using Realms;
using System;
using System.Runtime.CompilerServices;

namespace Garvivik.Client.Repositories.Defaults;

/// <summary>
/// ユーザーの好みを表現するオブジェクト。
/// </summary>
/// <inheritdoc cref="IUserDataRealmStateObject" />
[Preserve(AllMembers = true)]
public class UserPreferenceRealmStateV1 : RealmObject, IUserDataRealmStateObject
{
    /// <summary>
    /// ユーザーの好みのユーザー ID のバッキングフィールド。
    /// </summary>
    private int _userId;
    /// <summary>
    /// ユーザーの好みのユーザー ID。
    /// </summary>
    [PrimaryKey, DoNotNotify]
    public int UserId { get; set; }

    /// <summary>
    /// ユーザーの好みのカレンダーの先頭の曜日の最終更新日時のバッキングフィールド。
    /// </summary>
    private DateTimeOffset? _headDayOfWeekUpdatedAt;
    /// <summary>
    /// ユーザーの好みのカレンダーの先頭の曜日の最終更新日時。
    /// 値の取得には null 合体演算子を使用してください。
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset? HeadDayOfWeekUpdatedAt { get; set; }

    /// <summary>
    /// ユーザーの好みの初期カレンダー種別の最終更新日時のバッキングフィールド。
    /// </summary>
    private DateTimeOffset? _initialCalendarTypeUpdatedAt;
    /// <summary>
    /// ユーザーの好みの初期カレンダー種別の最終更新日時。
    /// 値の取得には null 合体演算子を使用してください。
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset? InitialCalendarTypeUpdatedAt { get; set; }

    /// <summary>
    /// ユーザーの好みの月次カレンダーの表示リズムの最終更新日時のバッキングフィールド。
    /// </summary>
    private DateTimeOffset? _monthlyCalendarTypeUpdatedAt;
    /// <summary>
    /// ユーザーの好みの月次カレンダーの表示リズムの最終更新日時。
    /// 値の取得には null 合体演算子を使用してください。
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset? MonthlyCalendarTypeUpdatedAt { get; set; }

    /// <summary>
    /// ユーザーの好みの六曜の表示の最終更新日時のバッキングフィールド。
    /// </summary>
    private DateTimeOffset? _showRokuyoUpdatedAt;
    /// <summary>
    /// ユーザーの好みの六曜の表示の最終更新日時。
    /// 値の取得には null 合体演算子を使用してください。
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset? ShowRokuyoUpdatedAt { get; set; }

    /// <summary>
    /// ユーザーの好みの既定のカレンダー種別の最終更新日時のバッキングフィールド。
    /// </summary>
    private DateTimeOffset? _defaultCalendarTypeUpdatedAt;
    /// <summary>
    /// ユーザーの好みの既定のカレンダー種別の最終更新日時。
    /// 値の取得には null 合体演算子を使用してください。
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset? DefaultCalendarTypeUpdatedAt { get; set; }

    /// <summary>
    /// ユーザーの好みの既定の予定の外部カレンダー ID の最終更新日時のバッキングフィールド。
    /// </summary>
    private DateTimeOffset? _defaultExternalCalendarKeyUpdatedAt;
    /// <summary>
    /// ユーザーの好みの既定の予定の外部カレンダー ID の最終更新日時。
    /// 値の取得には null 合体演算子を使用してください。
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset? DefaultExternalCalendarKeyUpdatedAt { get; set; }

    /// <summary>
    /// ユーザーの好みの既定の予定の予定種別の最終更新日時のバッキングフィールド。
    /// </summary>
    private DateTimeOffset? _defaultScheduleTypeUpdatedAt;
    /// <summary>
    /// ユーザーの好みの既定の予定の予定種別の最終更新日時。
    /// 値の取得には null 合体演算子を使用してください。
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset? DefaultScheduleTypeUpdatedAt { get; set; }

    /// <summary>
    /// ユーザーの好みのタスクのカレンダー表示の最終更新日時のバッキングフィールド。
    /// </summary>
    private DateTimeOffset? _tasksVisibilityUpdatedAt;
    /// <summary>
    /// ユーザーの好みのタスクのカレンダー表示の最終更新日時。
    /// 値の取得には null 合体演算子を使用してください。
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset? TasksVisibilityUpdatedAt { get; set; }

    /// <summary>
    /// ユーザーの好みの終日の予定の外観の最終更新日時のバッキングフィールド。
    /// </summary>
    private DateTimeOffset? _alldayEventAppearanceUpdatedAt;
    /// <summary>
    /// ユーザーの好みの終日の予定の外観の最終更新日時。
    /// 値の取得には null 合体演算子を使用してください。
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset? AlldayEventAppearanceUpdatedAt { get; set; }

    /// <summary>
    /// ユーザーの好みの通常の予定の外観の最終更新日時のバッキングフィールド。
    /// </summary>
    private DateTimeOffset? _normalEventAppearanceUpdatedAt;
    /// <summary>
    /// ユーザーの好みの通常の予定の外観の最終更新日時。
    /// 値の取得には null 合体演算子を使用してください。
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset? NormalEventAppearanceUpdatedAt { get; set; }

    /// <summary>
    /// ユーザーの好みのスタンプ予定の表示形式の最終更新日時のバッキングフィールド。
    /// </summary>
    private DateTimeOffset? _stampScheduleShowTypeUpdatedAt;
    /// <summary>
    /// ユーザーの好みのスタンプ予定の表示形式の最終更新日時。
    /// 値の取得には null 合体演算子を使用してください。
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset? StampScheduleShowTypeUpdatedAt { get; set; }

    /// <summary>
    /// ユーザーの好みの祝休日扱いする曜日の最終更新日時のバッキングフィールド。
    /// </summary>
    private DateTimeOffset? _holidayDayOfWeeksUpdatedAt;
    /// <summary>
    /// ユーザーの好みの祝休日扱いする曜日の最終更新日時。
    /// 値の取得には null 合体演算子を使用してください。
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset? HolidayDayOfWeeksUpdatedAt { get; set; }

    /// <summary>
    /// ユーザーの好みのスターが付いたタスクの表示名の最終更新日時のバッキングフィールド。
    /// </summary>
    private DateTimeOffset? _starredTaskListNameUpdatedAt;
    /// <summary>
    /// ユーザーの好みのスターが付いたタスクの表示名の最終更新日時。
    /// 値の取得には null 合体演算子を使用してください。
    /// </summary>
    [DoNotNotify]
    public DateTimeOffset? StarredTaskListNameUpdatedAt { get; set; }
}
