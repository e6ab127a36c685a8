using Newtonsoft.Json;

namespace Garvivik.Shared.Requests.Synchronization
{

    /// <summary>
    /// Per-user calendar and task settings. Unlike the other sync requests it has no key property
    /// and does not implement IIdentifiable, so each user holds a single instance. HeadDayOfWeek
    /// and HolidayDayOfWeeks share the DayOfWeeks type, one for the first day of the week and one
    /// for the holiday set.
    /// </summary>
    public class UserPreferenceRequest : SynchronizationRequestBase
    {
        /// <summary>
        /// 週の始まり
        /// </summary>
        public RequestProperty<DayOfWeeks> HeadDayOfWeek { get; set; }

        /// <summary>
        /// 初期カレンダー指定
        /// </summary>
        public RequestProperty<InitialCalendarType> InitialCalendarType { get; set; }

        /// <summary>
        /// 月間スケジュール初期表示設定
        /// </summary>
        public RequestProperty<MonthlyCalendarType> MonthlyCalendarType { get; set; }

        /// <summary>
        /// 六曜表示設定
        /// </summary>
        public RequestProperty<bool> ShowRokuyo { get; set; }

        /// <summary>
        /// デフォルトカレンダー
        /// </summary>
        public RequestProperty<CalendarType> DefaultCalendarType { get; set; }

        /// <summary>
        /// デフォルト外部連携カレンダーキー
        /// </summary>
        public RequestProperty<string> DefaultExternalCalendarKey { get; set; }

        /// <summary>
        /// 予定デフォルト
        /// </summary>
        public RequestProperty<DefaultScheduleType> DefaultScheduleType { get; set; }

        /// <summary>
        /// タスク表示設定
        /// </summary>
        public RequestProperty<TasksVisibility> TasksVisibility { get; set; }

        /// <summary>
        /// 終日予定表示スタイル
        /// </summary>
        public RequestProperty<CalendarEventAppearance> AlldayEventAppearance { get; set; }

        /// <summary>
        /// 時刻予定表示スタイル
        /// </summary>
        public RequestProperty<CalendarEventAppearance> NormalEventAppearance { get; set; }

        /// <summary>
        /// スタンプリスト表示設定
        /// </summary>
        public RequestProperty<StampScheduleShowType> StampScheduleShowType { get; set; }

        /// <summary>
        /// 休日の曜日
        /// </summary>
        public RequestProperty<DayOfWeeks> HolidayDayOfWeeks { get; set; }

        /// <summary>
        /// 重要のタスクリストの名前
        /// </summary>
        public RequestProperty<string> StarredTaskListName { get; set; }
    }
}
