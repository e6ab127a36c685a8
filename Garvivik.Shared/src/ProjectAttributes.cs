#nullable enable
using System;
using System.Collections.Immutable;

namespace Garvivik.Shared
{
    /// <summary>
    /// Flags; Child and Restricted may be set together with Inbox.
    /// </summary>
    [Flags]
    public enum ProjectAttributes
    {
        None = 0,

        /// <summary>
        /// 受信箱プロジェクト
        /// </summary>
        Inbox = 1,

        /// <summary>
        /// 子プロジェクト
        /// </summary>
        Child = 2,

        /// <summary>
        /// 制限プロジェクト
        /// クライアントはこの状態のプロジェクトを操作してはならない
        /// </summary>
        Restricted = 4,
    }
}
