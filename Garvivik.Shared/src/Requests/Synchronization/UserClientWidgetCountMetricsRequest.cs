/*
 * Sync request for one widget count record. Its key is the metrics id. UserClientId here is only a
 * wrapped field like WidgetKind and Count, not the key.
 */
namespace Garvivik.Shared.Requests.Synchronization
{
    public class UserClientWidgetCountMetricsRequest : SynchronizationRequestBase, IIdentifiable<UserClientWidgetCountMetricsId>
    {
        /// <summary>
        /// [PK]
        /// ユーザークライアントウィジェットカウントメトリクスID
        /// </summary>
        public UserClientWidgetCountMetricsId UserClientWidgetCountMetricsId { get; set; }

        /// <summary>
        /// ユーザークライアントID
        /// </summary>
        public RequestProperty<UserClientId> UserClientId { get; set; }

        /// <summary>
        /// ウィジェット種別
        /// </summary>
        public RequestProperty<WidgetKind> WidgetKind { get; set; }

        /// <summary>
        /// カウント
        /// </summary>
        public RequestProperty<int> Count { get; set; }

        /// <summary>
        /// Explicit implementation that returns the metrics id, so code that goes through
        /// IIdentifiable sees that id and not the client id.
        /// </summary>
        UserClientWidgetCountMetricsId IIdentifiable<UserClientWidgetCountMetricsId>.ObjectId => UserClientWidgetCountMetricsId;
    }
}
