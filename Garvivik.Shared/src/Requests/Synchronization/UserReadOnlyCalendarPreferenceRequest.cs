/*
 * Sync request linking a read-only calendar to a color. The color is a plain Color inside
 * RequestProperty, not the nullable Color? that the routine and task preferences use.
 */
using Garvivik.Shared.Media;

namespace Garvivik.Shared.Requests.Synchronization
{
    public class UserReadOnlyCalendarPreferenceRequest : SynchronizationRequestBase, IIdentifiable<UserReadOnlyCalendarPreferenceId>
    {
        /// <summary>
        /// [PK]
        /// ユーザー読み取り専用カレンダー設定ID
        /// </summary>
        public UserReadOnlyCalendarPreferenceId UserReadOnlyCalendarPreferenceId { get; set; }

        /// <summary>
        /// 読み取り専用カレンダーID
        /// </summary>
        public RequestProperty<ReadOnlyCalendarId> ReadOnlyCalendarId { get; set; }

        /// <summary>
        /// 色情報
        /// </summary>
        public RequestProperty<Color> Color { get; set; }

        /// <summary>
        /// Explicit implementation; ObjectId is reached only through the interface and returns the
        /// preference id, not the calendar id.
        /// </summary>
        UserReadOnlyCalendarPreferenceId IIdentifiable<UserReadOnlyCalendarPreferenceId>.ObjectId => UserReadOnlyCalendarPreferenceId;
    }
}
