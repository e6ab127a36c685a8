#nullable enable
using System;
using System.Collections.Immutable;

namespace Garvivik.Shared
{
    /// <summary>
    /// Flags; a user may be tied to several services at once, e.g. 1 | 4 = 5.
    /// </summary>
    [Flags]
    public enum PlanAssignedService
    {
        None = 0,

        /// <summary>
        /// スマートパス連携デバイス
        /// </summary>
        SmartPassDevice = 1,

        /// <summary>
        /// mirai-e ルームサービス
        /// </summary>
        Miraie = 2,

        /// <summary>
        /// アプリパス
        /// </summary>
        AppPass = 4,

        /// <summary>
        /// Next free bit after AppPass, so it can combine with the others.
        /// </summary>
        SmartPassOpenId = 8,
    }
}
