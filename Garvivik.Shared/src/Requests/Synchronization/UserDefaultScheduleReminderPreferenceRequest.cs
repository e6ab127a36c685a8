/*
 * Sync request for one default reminder setting for events that are not all-day. It has the same
 * shape as the all-day request but a different key type. Only MarginMinutes is wrapped.
 */
namespace Garvivik.Shared.Requests.Synchronization
{
    public class UserDefaultScheduleReminderPreferenceRequest : SynchronizationRequestBase, IIdentifiable<UserDefaultScheduleReminderPreferenceId>
    {
        /// <summary>
        /// [PK]
        /// ユーザーの終日イベント以外のイベントのデフォルトアラーム設定ID
        /// </summary>
        public UserDefaultScheduleReminderPreferenceId UserDefaultScheduleReminderPreferenceId { get; set; }

        /// <summary>
        /// 予定の開始時点から何分前に通知を送るか
        /// </summary>
        public RequestProperty<MarginMinutes> MarginMinutes { get; set; }

        /// <summary>
        /// Explicit implementation; ObjectId is reached only through the interface and returns the
        /// key property as it is.
        /// </summary>
        UserDefaultScheduleReminderPreferenceId IIdentifiable<UserDefaultScheduleReminderPreferenceId>.ObjectId => UserDefaultScheduleReminderPreferenceId;
    }
}
