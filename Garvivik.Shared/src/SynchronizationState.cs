#nullable enable
using System.Collections.Immutable;

namespace Garvivik.Shared
{
    /// <summary>
    /// Pending states are small numbers and Synchronized is 255, so any value below 255 still needs
    /// sending.
    /// </summary>
    public enum SynchronizationState
    {
        /// <summary>
        /// SQLite 上に追加されているが同期用サーバーには送信されていない状態
        /// </summary>
        NotAdded = 1,

        /// <summary>
        /// SQLite 上で編集されているが同期用サーバーには送信されていない状態
        /// </summary>
        Modified = 2, // 0 にしない（同期用サーバー側で使う値）

        /// <summary>
        /// 同期済み
        /// </summary>
        Synchronized = 255
    }
}
