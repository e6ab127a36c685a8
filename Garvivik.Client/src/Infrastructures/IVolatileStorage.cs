#nullable enable

using System;
using Garvivik.Shared;

namespace Garvivik.Client.Infrastructures
{
    /// <summary>
    /// 揮発メモリの利用機構のインタフェースです。
    /// </summary>
    public interface IVolatileStorage
    {
        /// <summary>
        /// 現在の（進行中の）インバウンド同期のセッションIDを取得します。
        /// </summary>
        /// <returns>現在の（進行中の）インバウンド同期のセッションID。</returns>
        Guid GetCurrentInboundSyncSessionId();

        /// <summary>
        /// 現在の（進行中の）インバウンド同期のセッションIDを指定します。
        /// </summary>
        /// <param name="sessionId">現在の（進行中の）インバウンド同期のセッションID。</param>
        void SetCurrentInboundSyncSessionId(Guid sessionId);

        /// <summary>
        /// 現在の（進行中の）インバウンド同期のセッションIDをクリアします。
        /// </summary>
        void ClearCurrentInboundSyncSessionId();

        /// <summary>
        /// 現在の（進行中の）アウトバウンド同期のセッションIDを取得します。
        /// </summary>
        /// <returns>現在の（進行中の）アウトバウンド同期のセッションID。</returns>
        Guid GetCurrentOutboundSyncSessionId();

        /// <summary>
        /// 現在の（進行中の）アウトバウンド同期のセッションIDを指定します。
        /// </summary>
        /// <param name="sessionId">現在の（進行中の）アウトバウンド同期のセッションID。</param>
        void SetCurrentOutboundSyncSessionId(Guid sessionId);

        /// <summary>
        /// 現在の（進行中の）アウトバウンド同期のセッションIDをクリアします。
        /// </summary>
        void ClearCurrentOutboundSyncSessionId();

        /// <summary>
        /// 添付ファイルのアップロードに伴うオペレーションの進行中かどうかを取得します。
        /// </summary>
        /// <returns>オペレーションの進行中かどうかを表す値。</returns>
        bool IsUploadingAttachmentFiles();

        /// <summary>
        /// 添付ファイルのアップロードに伴うオペレーションの進行中かどうかを記録します。
        /// </summary>
        /// <param name="value">オペレーションの進行中かどうかを表す値。</param>
        void SetIsUploadingAttachmentFiles(bool value);

        /// <summary>
        /// Records the version of the previous run, for comparison against the running Version.
        /// </summary>
        void SetLastAppVersion(AppVersion version);

        /// <summary>
        /// Set when an update is detected; GetUpdatedAppVersion returns null when none was
        /// recorded.
        /// </summary>
        void SetUpdatedAppVersion(AppVersion version);

        /// <summary>
        /// バックグランドで起動された際に更新されたかどうかを取得します。
        /// </summary>
        AppVersion? GetUpdatedAppVersion();
    }
}
#nullable restore
