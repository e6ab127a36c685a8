/*
 * Sync request for one default reminder setting for all-day events. Its key is a plain id, and
 * only MarginMinutes is wrapped in RequestProperty.
 */
namespace Garvivik.Shared.Requests.Synchronization
{
    public class UserDefaultAllDayReminderPreferenceRequest : SynchronizationRequestBase, IIdentifiable<UserDefaultAllDayReminderPreferenceId>
    {
        /// <summary>
        /// [PK]
        /// ユーザーの終日イベントのデフォルトアラーム設定ID
        /// </summary>
        public UserDefaultAllDayReminderPreferenceId UserDefaultAllDayReminderPreferenceId { get; set; }

        /// <summary>
        /// 予定の開始時点から何分前に通知を送るか
        /// </summary>
        public RequestProperty<MarginMinutes> MarginMinutes { get; set; }

        /// <summary>
        /// Explicit implementation; ObjectId is reached only through the interface and returns the
        /// key property as it is.
        /// </summary>
        UserDefaultAllDayReminderPreferenceId IIdentifiable<UserDefaultAllDayReminderPreferenceId>.ObjectId => UserDefaultAllDayReminderPreferenceId;
    }
}
