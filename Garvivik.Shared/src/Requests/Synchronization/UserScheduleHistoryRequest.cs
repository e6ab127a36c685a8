/*
 * Sync request for one schedule history row. It is keyed by its own id and points to a calendar id
 * and a schedule id, both wrapped in RequestProperty.
 */
using Newtonsoft.Json;

namespace Garvivik.Shared.Requests.Synchronization
{

    public class UserScheduleHistoryRequest : SynchronizationRequestBase, IIdentifiable<UserScheduleHistoryId>
    {
        /// <summary>
        /// [PK]
        /// スケジュール履歴ID
        /// </summary>
        public UserScheduleHistoryId UserScheduleHistoryId { get; set; }

        /// <summary>
        /// カレンダーID
        /// </summary>
        public RequestProperty<CalendarId> CalendarId { get; set; }

        /// <summary>
        /// スケジュールID
        /// </summary>
        public RequestProperty<ScheduleId> ScheduleId { get; set; }

        /// <summary>
        /// Explicit implementation; ObjectId is reached only through the interface and returns the
        /// history id, not the schedule id.
        /// </summary>
        UserScheduleHistoryId IIdentifiable<UserScheduleHistoryId>.ObjectId => UserScheduleHistoryId;
    }
}
