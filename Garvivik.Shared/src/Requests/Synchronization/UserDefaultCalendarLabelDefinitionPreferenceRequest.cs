/*
 * Sync request for one default calendar label setting. It is keyed by its own preference id and
 * links a DefaultCalendarLabelTarget to a label definition id, with an IsActive flag. Each of
 * these three fields is wrapped in RequestProperty.
 */
namespace Garvivik.Shared.Requests.Synchronization
{
    public class UserDefaultCalendarLabelDefinitionPreferenceRequest : SynchronizationRequestBase, IIdentifiable<UserDefaultCalendarLabelDefinitionPreferenceId>
    {
        /// <summary>
        /// [PK]
        /// ユーザーのデフォルトカレンダーラベル定義設定ID
        /// </summary>
        public UserDefaultCalendarLabelDefinitionPreferenceId UserDefaultCalendarLabelDefinitionPreferenceId { get; set; }

        /// <summary>
        /// カレンダーラベル定義設定対象
        /// </summary>
        public RequestProperty<DefaultCalendarLabelTarget> DefaultCalendarLabelTarget { get; set; }

        /// <summary>
        /// カレンダーラベル定義ID
        /// </summary>
        public RequestProperty<CalendarLabelDefinitionId> CalendarLabelDefinitionId { get; set; }

        /// <summary>
        /// 有効
        /// </summary>
        public RequestProperty<bool> IsActive { get; set; }

        /// <summary>
        /// Explicit implementation; ObjectId is reached only through the interface and returns the
        /// plain key, not any of the wrapped ids.
        /// </summary>
        UserDefaultCalendarLabelDefinitionPreferenceId IIdentifiable<UserDefaultCalendarLabelDefinitionPreferenceId>.ObjectId => UserDefaultCalendarLabelDefinitionPreferenceId;
    }
}
