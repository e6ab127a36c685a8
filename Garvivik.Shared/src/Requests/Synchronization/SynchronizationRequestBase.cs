using Newtonsoft.Json;

namespace Garvivik.Shared.Requests.Synchronization
{
    /// <summary>
    /// Common timestamps for every synced entity. ClientUpdatedAt is a plain value and is always
    /// sent; the other two may be left unspecified.
    /// </summary>
    public abstract class SynchronizationRequestBase {
        /// <summary>
        /// クライアントが作った時間
        /// </summary>
        public RequestProperty<JstClientDateTime> ClientCreatedAt { get; set; }

        /// <summary>
        /// クライアントが条件変更をして、サーバーに申し立てた時間
        /// </summary>
        public JstClientDateTime ClientUpdatedAt { get; set; }
        /// <summary>
        /// クライアントが物理削除をしたとデータベースに記録するか - Client's physical deletion.
        /// </summary>
        public RequestProperty<JstClientDateTime?> ClientDeletedAt { get; set; }
    }
}
