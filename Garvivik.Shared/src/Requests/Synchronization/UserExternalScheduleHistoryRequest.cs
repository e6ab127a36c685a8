/*
 * Sync request for one history row about an external schedule. It holds a calendar type, an
 * external calendar id and a free-form schedule identifier string, each wrapped in
 * RequestProperty.
 */
namespace Garvivik.Shared.Requests.Synchronization
{
    public class UserExternalScheduleHistoryRequest : SynchronizationRequestBase, IIdentifiable<UserExternalScheduleHistoryId>
    {
        /// <summary>
        /// カレンダー履歴ID
        /// </summary>
        public UserExternalScheduleHistoryId UserExternalScheduleHistoryId { get; set; }

        /// <summary>
        /// カレンダー種別
        /// </summary>
        public RequestProperty<ExternalCalendarType> CalendarType { get; set; }

        /// <summary>
        /// 外部連携カレンダーID
        /// </summary>
        public RequestProperty<ExternalCalendarId> ExternalCalendarId { get; set; }

        /// <summary>
        /// 予定識別子
        /// </summary>
        public RequestProperty<string> ScheduleIdentifier { get; set; }

        /// <summary>
        /// The id's summary lacks the [PK] tag the other requests carry, but ObjectId returns it,
        /// so it serves as the key all the same.
        /// </summary>
        UserExternalScheduleHistoryId IIdentifiable<UserExternalScheduleHistoryId>.ObjectId => UserExternalScheduleHistoryId;
    }
}
